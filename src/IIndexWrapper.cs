/// <summary>
/// Exposes a read-write IndexWrapper on the implementing object.
/// </summary>
public interface IIndexWrapper
{
    IndexWrapper IndexWrapper { get; set; }
}
