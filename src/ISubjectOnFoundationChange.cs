/*
 * Keeps foundation-change observers and hands them the new foundation type when notifying; pairs
 * with IObserverOnFoundationChange.
 */
using static Enums;

public interface ISubjectOnFoundationChange
{
    void NotifyObserversOnFoundationChange(FoundationType newFoundation);
    void SubscribeToFoundationChange(IObserverOnFoundationChange observer);
    void UnsubscribeFromFoundationChange(IObserverOnFoundationChange observer);
}
