/// <summary>
/// Receives a visibility value; forceValue is false when omitted.
/// </summary>
public interface IObserverOnShowHide
{
    void NotifyOnShowHide(bool value, bool forceValue = false);
}
