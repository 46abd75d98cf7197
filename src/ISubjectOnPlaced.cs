/// <summary>
/// Keeps placement observers and notifies them; pairs with IObserverOnPlaced.
/// </summary>
public interface ISubjectOnPlaced
{
    void NotifyObserversOnPlaced();
    void SubscribeToPlaced(IObserverOnPlaced observer);
    void UnsubscribeFromPlaced(IObserverOnPlaced observer);
}
