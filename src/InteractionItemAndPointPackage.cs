/// <summary>
/// Bundles a candidate interaction item with its chosen interaction point and a cost, so the
/// package can sit in a Heap ordered by FCost.
/// </summary>
[System.Serializable]
public class InteractionItemAndPointPackage : IHeapItem<InteractionItemAndPointPackage>
{
	public InteractionItemModel interactionItem;
	public InteractionOccupancyData interactionPoint;

	public int HeapIndex { get; set; }
	public float FCost { get; set; }

	public InteractionItemAndPointPackage()
	{
		interactionItem = null;
		interactionPoint = null;
	}

	public InteractionItemAndPointPackage(InteractionItemModel interactionItem, InteractionOccupancyData interactionPoint)
	{
		this.interactionItem = interactionItem;
		this.interactionPoint = interactionPoint;
	}

	/// <summary>
	/// Has the same sign as FCost.CompareTo(other.FCost): costs 5 and 8 give a negative result, and
	/// 8 and 5 give a positive one.
	/// </summary>
	public int CompareItemTo(InteractionItemAndPointPackage other)
	{
		return -other.FCost.CompareTo(FCost);
	}

	public InteractionItemAndPointPackage SetPackageContent(InteractionItemModel interactionItem, InteractionOccupancyData interactionPoint)
	{
		this.interactionItem = interactionItem;
		this.interactionPoint = interactionPoint;
		return this;
	}
}
