/*
 * Forwards show/hide notifications to action, ignoring forceValue. action must be set first.
 */
using System;

public class ObserverWrapper : IObserverOnShowHide
{
    public Action<bool> action;

    public void NotifyOnShowHide(bool value, bool forceValue = false)
    {
        action.Invoke(value);
    }
}
