using System;
using System.Collections;
using UnityEngine;

public class TimedDestroy : MonoBehaviour
{
    // single use class, only for freelaning objects that need to be checked once until they die to destroy themselves

    public void SetTimedDestroy(Func<bool> wait, Action onDestroy, float initialDelay = 0)
    {
        StartCoroutine(DestroyAfterFnishedPlay(wait, onDestroy, initialDelay));
    }

    IEnumerator DestroyAfterFnishedPlay(Func<bool> wait, Action onDestroy, float initialDelay)
    {
        // initial time frame
        yield return new WaitForSeconds(initialDelay + 0.1f);

        // Polled once per frame. onDestroy never runs if the object is deactivated before wait
        // returns false.
        while (wait())
        {
            yield return null;
        }

        // destroy itself
        onDestroy();
    }
}
