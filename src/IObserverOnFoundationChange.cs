/*
 * Receives the new foundation type from ISubjectOnFoundationChange.
 */
using static Enums;

public interface IObserverOnFoundationChange
{
    void NotifyOnFoundationChange(FoundationType newFoundation);
}
