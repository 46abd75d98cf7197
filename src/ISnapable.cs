/// <summary>
/// Exposes the size an object snaps by.
/// </summary>
public interface ISnapable
{
    float SnapSize { get; }
}
