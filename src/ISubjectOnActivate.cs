/// <summary>
/// Keeps activation observers and notifies them; pairs with IObserverOnActivate.
/// </summary>
public interface ISubjectOnActivate
{
    void NotifyObserversOnActivate();
    void SubscribeToActivate(IObserverOnActivate observer);
    void UnsubscribeFromActivate(IObserverOnActivate observer);
}
