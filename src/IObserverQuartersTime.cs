/// <summary>
/// Callback raised when a quarter has passed.
/// </summary>
public interface IObserverQuartersTime
{
    void NotifyQuarterHasPassed();
}
