/// <summary>
/// Single callback asking an implementer to recheck its connections.
/// </summary>
public interface IConnectionObserver
{
    void CheckConnections();
}
