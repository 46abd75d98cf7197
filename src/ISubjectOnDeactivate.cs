/// <summary>
/// Keeps deactivation observers and notifies them; pairs with IObserverOnDeactivate.
/// </summary>
public interface ISubjectOnDeactivate
{
    void NotifyObserversOnDeactivate();
    void SubscribeToDeactivate(IObserverOnDeactivate observer);
    void UnsubscribeFromDeactivate(IObserverOnDeactivate observer);
}
