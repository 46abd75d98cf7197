/// <summary>
/// Keeps removal observers and notifies them; pairs with IObserverOnRemove.
/// </summary>
public interface ISubjectOnRemove
{
    void NotifyObserversOnRemove();
    void SubscribeToRemove(IObserverOnRemove observer);
    void UnsubscribeFromRemove(IObserverOnRemove observer);
}
