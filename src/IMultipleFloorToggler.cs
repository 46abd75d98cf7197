/// <summary>
/// Indexable object that shows or hides itself for a given floor.
/// </summary>
public interface IMultipleFloorToggler : IIndexable
{
    void ShowHide(int floor);
}
