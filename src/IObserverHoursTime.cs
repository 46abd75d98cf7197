/// <summary>
/// Callback raised when an hour has passed.
/// </summary>
public interface IObserverHoursTime
{
    void NotifyHourHasPassed();
}
