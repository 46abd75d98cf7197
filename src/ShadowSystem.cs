using UnityEngine;
using System.Collections.Generic;
using MEC;

/// <summary>
/// A single coroutine sets colour, visibility and sun-based position for every subscribed shadow,
/// spreading the work across frames.
/// </summary>
public class ShadowSystem : Singleton<ShadowSystem>
{
    // --- Parameters ---

    List<ShadowHandler> shadows;
    /// <summary>
    /// Mirrors the list so Subscribe rejects duplicates quickly; both collections must always
    /// change together.
    /// </summary>
    HashSet<ShadowHandler> shadowsContains;

    void Awake()
    {
        base.Awake();
        shadows = new List<ShadowHandler>(512);
        shadowsContains = new HashSet<ShadowHandler>();
    }

    void Start()
    {
        // Started through Unity's StartCoroutine, so each yielded Timing.WaitForOneFrame value
        // simply waits one frame.
        StartCoroutine(UpdateShadowsLoop());
    }

    // --- Functions ---
    public void Subscribe(ShadowHandler shadow)
    {
        if(!shadowsContains.Contains(shadow))
        {
            shadowsContains.Add(shadow);
            shadows.Add(shadow);
        }
    }

    // Own thing because it doesn't follow the same path as other functions, better to have less conditionals
    public IEnumerator<float> UpdateShadowsLoop()
    {
        // batch when to split this alg, in terms of time it's waiting
        int counter = 0;

        while (true)
        {
            // Read once per pass, so every shadow in a pass gets the same colour.
            Color outsideColor = Singleton<EnvironmentController>.Instance.GetCurrentOutsideShadowColor();

            for (int i = 0; i < shadows.Count; i++)
            {
                ShadowHandler shadow = shadows[i];
                // Shadows with shouldUpdateShadow false stay in the list but are skipped.
                if (shadow.shouldUpdateShadow) // sub/unsub certain object without removing it from queue
                {
                    if (shadow.ShadowSprite == null) // object is destroyed? unsub
                    {
                        Unsubscribe(shadow);
                    }
                    else
                    {
                        shadow.ShadowSprite.color = outsideColor;

                        // basically at night time, turn off sprite renderer and objects
                        if (outsideColor.a < 0.01f)
                        {
                            shadow.ShadowSprite.enabled = false;
                            yield return Timing.WaitForOneFrame;
                        }
                        else
                        {
                            // turn on shadow sprite
                            shadow.ShadowSprite.enabled = true;

                            // update shadow position based on sun's angle
                            if (shadow.fixedShadowRotation)
                                shadow.transform.eulerAngles = new Vector3(0, 0, Singleton<EnvironmentController>.Instance.currentSunAngle);
                            else
                            {
                                // Scaled by distance, e.g. distance 2 at cos 0.6, sin 0.8 puts the
                                // shadow at (1.2, 1.6) from its parent.
                                Vector2 unitaryCirclePosition = new Vector2(EnvironmentController.cosAngle, EnvironmentController.sinAngle) * shadow.shadowDistance;

                                Vector2 parentPosition;
                                if (!shadow.parentObjectIsMoving)
                                    parentPosition = shadow.cachedReferenceTransformPosition;
                                else
                                    parentPosition = shadow.referenceTransform.position;

                                // every object needs its relative height to stack them up in the shadow height
                                shadow.transform.position = new(parentPosition.x + (unitaryCirclePosition.x), parentPosition.y + (unitaryCirclePosition.y), 0);                       
                                // Setting the world position zeroes z, so the local z is restored
                                // to shadowHeight for stacking.
                                shadow.transform.localPosition = new Vector3(shadow.transform.localPosition.x, shadow.transform.localPosition.y, shadow.shadowHeight);
                            }

                            // batching
                            if (++counter > 20)
                            {
                                counter = 0;
                                yield return Timing.WaitForOneFrame;
                            }
                        }
                    }
                }
            }

            // Guarantees at least a frame between passes, even with no subscribers.
            yield return Timing.WaitForOneFrame;
        }
    }

    public void Unsubscribe(ShadowHandler shadow)
    {
        shadows.Remove(shadow);
        shadowsContains.Remove(shadow);
    }
}
