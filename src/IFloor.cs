/// <summary>
/// Read-write integer floor index for objects placed on a floor.
/// </summary>
public interface IFloor
{
    int Floor { get; set; }
}
