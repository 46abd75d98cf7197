/*
 * Receives season values packed into a Vector4.
 */
using UnityEngine;

public interface IObserverSeasonChange
{
    void NotifySeasonChanged(Vector4 seasonValues);
}
