/// <summary>
/// Callback raised when five minutes have passed.
/// </summary>
public interface IObserverFiveMinutesTime
{
    void NotifyFiveMinutesHasPassed();
}
