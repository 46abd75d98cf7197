/// <summary>
/// Keeps inoperate observers and notifies them; pairs with IObserverOnInoperate.
/// </summary>
public interface ISubjectOnInoperate
{
    void NotifyObserversOnInoperate();
    void SubscribeToInoperate(IObserverOnInoperate observer);
    void UnsubscribeFromInoperate(IObserverOnInoperate observer);
}
