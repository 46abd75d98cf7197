/*
 * Moves a light to follow the mouse's world position while outside lights should be on.
 * EnableLight starts a per-frame coroutine; DisableLight clears isEnabled, and the coroutine turns
 * the light off on its next frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MouseLightHandler : Singleton<MouseLightHandler>
{
    public bool isEnabled; //set in the editor to be changed when the mouse light is disabled
    public float height = 75f;
    private Light mouseLight;

    private void Awake()
    {
        base.Awake();

        mouseLight = GetComponent<Light>();
        mouseLight.enabled = false;
    }

    public void EnableLight()
    {
        if (LightController.Instance.OutsideLightsShouldBeTurnedOn)
        {
            // This check keeps a second coroutine from starting while one already runs.
            if (!isEnabled)
            {
                mouseLight.enabled = true;
                StartCoroutine(UpdateMouseLightPosition());
            }
        }
    }

    public void DisableLight()
    {
        //this will cause the coroutine loop to break
        isEnabled = false;
    }

    private IEnumerator UpdateMouseLightPosition()
    {
        isEnabled = true;
        while (true)
        {
            Vector3 radarMousePos = CameraController.Instance.GetWorldPosFromMousePos();
            // The light takes the mouse's x and y, with z at -height, so the default 75 puts it at
            // z = -75.
            transform.position = new Vector3(radarMousePos.x, radarMousePos.y, -height);

            if (!isEnabled)
            {
                break;
            }
            yield return null;
        }
        mouseLight.enabled = false;
    }
}
