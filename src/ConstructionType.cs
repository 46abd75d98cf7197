/// <summary>
/// Holds three byte codes: ToBuild defaults to 0, ToDemolish 1, Planned 2.
/// </summary>
public class ConstructionType
{
    public byte ToBuild;
    public byte ToDemolish = 1;
    public byte Planned = 2;
}
