/// <summary>
/// Sets an on-off state from a bool.
/// </summary>
public interface IToggleable
{
    void Toggle(bool value);
}
