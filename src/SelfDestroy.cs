using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Waits, fades and returns the object to the pool instead of destroying it. Listeners get the
/// transform before the fade starts.
/// </summary>
public class SelfDestroy : MonoBehaviour
{
    // destroys objects that have a particle system component attached
    public bool shouldHaveParticleSystemAttached = false;
    private bool enableImmediateSelfDestroy = false;

    // --- Action ---
    public Action<Transform> onDestroy;
    public void Start()
    {
        // The flag is only set when a particle system is actually present.
        if (shouldHaveParticleSystemAttached && transform.GetComponent<ParticleSystem>() != null)
        {
            // In this case, we need a particle system.
            // If it has one, proceed normally (swap to self destroy when particle ends)
            enableImmediateSelfDestroy = true;
        }
    }

    // --- Functions ---
    public void SetSelfDestroyer(float yieldTimeInSeconds, bool randomizeYieldTime)
    {
        // The factor of 0.75 to 1.75 turns 2 s into a delay between 1.5 s and 3.5 s.
        if (randomizeYieldTime)
            yieldTimeInSeconds *= Utils.RandomRangeF(0.75f, 1.75f);

        StartCoroutine(SimulateSelfDestroy(yieldTimeInSeconds));
    }

    // This coroutine handles the extended time of destroy for renderers
    private IEnumerator SimulateSelfDestroy(float yieldTimeInSeconds)
    {
        // wait for traffic to disapear before proceeding
        yield return new WaitForSeconds(yieldTimeInSeconds);

        // fire destroy
        onDestroy?.Invoke(transform);

        yield return StartCoroutine(Singleton<UIController>.Instance.FadeComponentColor(transform, new Color(1, 1, 1, 0), Utils.fadeTimeLength500));

        // Runs only after the fade finishes, so the object goes back to the pool fully
        // transparent.
        Singleton<ObjectPoolController>.Instance.RestoreObjectToPool(gameObject);
    }

    // This performs an "immediate" self destroy, as it waits for any OnParticleSystemStopped events to destroy itself
    private void PerformImmediateSelfDestroy()
    {
        if (enableImmediateSelfDestroy)
            Destroy(gameObject);
    }

    // --- Events ---
    public void PlayParticleEffect()
    {
        if (shouldHaveParticleSystemAttached)
            transform.GetComponent<ParticleSystem>().Play();
    }

    /// <summary>
    /// Unity calls this when the attached particle system stops. Destroying the object also ends
    /// any SimulateSelfDestroy still running on it.
    /// </summary>
    private void OnParticleSystemStopped()
    {
        PerformImmediateSelfDestroy();
    }
}
