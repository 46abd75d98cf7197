/// <summary>
/// Joins IFloor, IShowOnFloor and IMultipleFloorToggler so one reference carries all three.
/// </summary>
public interface IMultipleFloorObject : IFloor, IShowOnFloor, IMultipleFloorToggler
{
}
