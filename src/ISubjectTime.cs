/*
 * Time source that notifies by time unit and takes minute, hour and day observers through
 * overloads.
 */
using static Enums;

public interface ISubjectTime
{
    void NotifyObservers(TimeUnit timeUnit);

    /// <summary>
    /// Only minute, hour and day observers have overloads; other time observers are not accepted
    /// here.
    /// </summary>
    void Subscribe(IObserverMinutesTime observer);
    void Subscribe(IObserverHoursTime observer);
    void Subscribe(IObserverDaysTime observer);

    void Unsubscribe(IObserverMinutesTime observer);
    void Unsubscribe(IObserverHoursTime observer);
    void Unsubscribe(IObserverDaysTime observer);
}
