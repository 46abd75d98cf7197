/// <summary>
/// Exposes an object's cost as a read-only float.
/// </summary>
public interface ICostable
{
    float ObjectCost { get; }
}
