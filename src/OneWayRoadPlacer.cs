/// <summary>
/// Placeable object that sets its object type to None after base Awake; PrePlacement calls the base
/// without forwarding the template.
/// </summary>
public class OneWayRoadPlacer : PlaceableObject
{
	protected override void Awake()
	{
		base.Awake();

		this.objectType = Enums.ObjectType.None;
	}

	public override void PrePlacement(TemplateObject t = null)
	{
		base.PrePlacement();
	}
}
