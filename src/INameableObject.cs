/// <summary>
/// Read-write object name plus a flag saying whether naming is allowed.
/// </summary>
public interface INameableObject
{
    bool IsNameable { get; }
    string ObjectName { get; set; }
}
