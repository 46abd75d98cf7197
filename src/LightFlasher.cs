/*
 * Alternates two sprite lights between a bright and a faded colour once per second for as long as
 * the component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightFlasher : MonoBehaviour
{
    public SpriteRenderer light1;
    public SpriteRenderer light2;

    public Color bright;
    public Color fade;

    private Coroutine flashRoutine;

    /// <summary>
    /// A random start delay of 0 to 2 seconds keeps flashers enabled together out of step; each
    /// second one light is bright while the other is faded.
    /// </summary>
    IEnumerator FlashLights()
    {
        yield return new WaitForSeconds(Utils.RandomRangeF(0, 2));
        
        while (true)
        {
            light1.color = bright;
            light2.color = fade;
            yield return new WaitForSeconds(1);

            light1.color = fade;
            light2.color = bright;
            yield return new WaitForSeconds(1);
        }
    }

    void OnEnable()
    {
        flashRoutine = StartCoroutine(FlashLights());
    }

    void OnDisable()
    {
        // Re-enabling later starts a fresh loop with a new random delay.
        if (flashRoutine != null) StopCoroutine(flashRoutine);
        flashRoutine = null;
    }
}
