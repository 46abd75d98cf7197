/// <summary>
/// Objects that join or leave an area and report a terminal number.
/// </summary>
public interface IAreaObject
{
    void AddObjectToArea();
    void RemoveObjectFromArea();

    int TerminalNumber { get; }
}
