/// <summary>
/// Single check reporting whether the object is connected.
/// </summary>
public interface IRoadConnectableObject
{
    bool IsConnected();
}
