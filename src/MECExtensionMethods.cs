/*
 * Wraps an MEC float coroutine so it ends once any of one, two or three given GameObjects is
 * destroyed or inactive in the hierarchy. Each overload checks its objects before advancing the
 * wrapped coroutine and passes the yielded values through unchanged.
 */
using MEC;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public static class MECExtensionMethods
{
    // CancelWith: automatically close the coroutine based on the event of a parent object
    public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject)
    {
        // Off Timing's main thread the checks and MoveNext are skipped and the current value is
        // yielded again; the Unity bool cast is false for destroyed objects.
        while (Timing.MainThread != Thread.CurrentThread || ((bool)gameObject && gameObject.activeInHierarchy && coroutine.MoveNext()))
        {
            yield return coroutine.Current;
        }
    }

    public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject1, GameObject gameObject2)
    {
        while (Timing.MainThread != Thread.CurrentThread || ((bool)gameObject1 && gameObject1.activeInHierarchy && (bool)gameObject2 && gameObject2.activeInHierarchy && coroutine.MoveNext()))
        {
            yield return coroutine.Current;
        }
    }

    public static IEnumerator<float> CancelWith(this IEnumerator<float> coroutine, GameObject gameObject1, GameObject gameObject2, GameObject gameObject3)
    {
        while (Timing.MainThread != Thread.CurrentThread || ((bool)gameObject1 && gameObject1.activeInHierarchy && (bool)gameObject2 && gameObject2.activeInHierarchy && (bool)gameObject3 && gameObject3.activeInHierarchy && coroutine.MoveNext()))
        {
            yield return coroutine.Current;
        }
    }
}
