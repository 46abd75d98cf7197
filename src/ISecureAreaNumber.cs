/// <summary>
/// Exposes a read-only zone area number.
/// </summary>
public interface ISecureAreaNumber
{
    int ZoneAreaNumber { get; }
}
