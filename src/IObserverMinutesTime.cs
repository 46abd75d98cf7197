/// <summary>
/// Callback raised when a minute has passed.
/// </summary>
public interface IObserverMinutesTime
{
    void NotifyMinuteHasPassed();
}
