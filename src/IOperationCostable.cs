/// <summary>
/// Exposes an object's operations cost as a read-only float.
/// </summary>
public interface IOperationCostable
{
    float OperationsCost { get; }
}
