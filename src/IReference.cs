/// <summary>
/// Exposes the object's Reference.
/// </summary>
public interface IReference
{
    Reference Reference { get; }
}
