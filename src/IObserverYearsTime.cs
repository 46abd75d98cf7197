/// <summary>
/// Callback raised when a year has passed.
/// </summary>
public interface IObserverYearsTime
{
    void NotifyYearHasPassed();
}
