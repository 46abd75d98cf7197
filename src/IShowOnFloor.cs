/// <summary>
/// Decides whether an object should be visible on a given floor.
/// </summary>
public interface IShowOnFloor
{
    bool ShouldShowOnFloor(int floor);
}
