/// <summary>
/// Joins IPosition and IFloor so one reference gives both position and floor.
/// </summary>
public interface ICameraFollowable : IPosition, IFloor
{
}
