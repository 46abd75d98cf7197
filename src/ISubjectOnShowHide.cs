/// <summary>
/// Keeps show-hide observers; its notify passes only the value, not the force flag.
/// </summary>
public interface ISubjectOnShowHide
{
    void NotifyObserversOnShowHide(bool value);
    void SubscribeToShowHide(IObserverOnShowHide observer);
    void UnsubscribeFromShowHide(IObserverOnShowHide observer);
}
