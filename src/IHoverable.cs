/// <summary>
/// Enter and exit callbacks for hovering.
/// </summary>
public interface IHoverable
{
    void OnEnter();
    void OnExit();
}
