/// <summary>
/// Single interaction hook with no arguments.
/// </summary>
public interface INodeInteractable
{
    void Interact();
}
