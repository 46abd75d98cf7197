/// <summary>
/// Callback raised when half an hour has passed.
/// </summary>
public interface IObserverHalfHourTime
{
    void NotifyHalfHourHasPassed();
}
