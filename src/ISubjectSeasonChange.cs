using UnityEngine;

public interface ISubjectSeasonChange
{
    /// <summary>
    /// Season values come packed in one Vector4, as IObserverSeasonChange receives them.
    /// </summary>
    void NotifyObserversSeasonChange(Vector4 seasonValues);
    void SubscribeToSeasonChange(IObserverSeasonChange observer);
    void UnsubscribeFromSeasonChange(IObserverSeasonChange observer);
}
