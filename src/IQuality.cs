/// <summary>
/// Exposes a read-only quality value stored in one byte.
/// </summary>
public interface IQuality
{
    byte Quality { get; }
}
