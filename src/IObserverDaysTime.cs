/// <summary>
/// Callback raised when a day has passed.
/// </summary>
public interface IObserverDaysTime
{
    void NotifyDayHasPassed();
}
