/// <summary>
/// Read-write flag marking an object as planned.
/// </summary>
public interface IPlanable
{
    bool IsPlanned { get; set; }
}
