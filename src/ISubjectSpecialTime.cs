/// <summary>
/// Subscribing returns an index that must be passed back to unsubscribe.
/// </summary>
public interface ISubjectSpecialTime
{
    int SubscribeSpecial(IObserverSpecialMinute observer);
    void NotifySpecialObservers();
    void UnsubscribeSpecial(IObserverSpecialMinute observer, int index);
}
