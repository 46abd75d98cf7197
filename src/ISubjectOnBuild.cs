/// <summary>
/// Keeps build observers and notifies them; pairs with IObserverOnBuild.
/// </summary>
public interface ISubjectOnBuild
{
    void NotifyObserversOnBuild();
    void SubscribeToBuild(IObserverOnBuild observer);
    void UnsubscribeFromBuild(IObserverOnBuild observer);
}
