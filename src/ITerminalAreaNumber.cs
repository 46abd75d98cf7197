/// <summary>
/// Exposes a read-only terminal number.
/// </summary>
public interface ITerminalAreaNumber
{
    int TerminalNumber { get; }
}
