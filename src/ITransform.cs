/// <summary>
/// Joins IPosition, IFloorPosition and IRotation so one reference carries all three.
/// </summary>
public interface ITransform : IPosition, IFloorPosition, IRotation
{
}
