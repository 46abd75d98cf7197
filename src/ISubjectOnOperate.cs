/// <summary>
/// Keeps operate observers and notifies them; pairs with IObserverOnOperate.
/// </summary>
public interface ISubjectOnOperate
{
    void NotifyObserversOnOperate();
    void SubscribeToOperate(IObserverOnOperate observer);
    void UnsubscribeFromOperate(IObserverOnOperate observer);
}
