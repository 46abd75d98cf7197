/// <summary>
/// Second per-minute callback, separate from the regular minute one.
/// </summary>
public interface IObserverMinutesTimeInstant
{
    void NotifyMinuteHasPassedInstant();
}
