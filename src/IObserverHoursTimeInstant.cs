/// <summary>
/// Second hourly callback, separate from the regular hourly one.
/// </summary>
public interface IObserverHoursTimeInstant
{
    void NotifyHourHasPassedInstant();
}
