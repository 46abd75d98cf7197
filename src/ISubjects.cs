/// <summary>
/// Generic subject that subscribes, unsubscribes and notifies observers of type T.
/// </summary>
public interface ISubjects<T>
{
    void NotifyObservers();
    void Subscribe(T observer);
    void Unsubscribe(T observer);
}
