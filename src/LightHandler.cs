/*
 * Registers the light sprites found under the listed folders with the LightController, doing so in
 * Awake only when isSimpelLights is set.
 */
using UnityEngine;

public class LightHandler : MonoBehaviour
{
    [Tooltip("Fill with the folders containing sprite renders with lights.")]
    public Transform[] lightFolders;
    public Enums.LightingMode lightingMode;
    public bool isSimpelLights;

    public void Awake()
    {
        if (isSimpelLights)
        {
            EnableLights();
        }
    }

    public void EnableLights()
    {
        // Only direct children of each folder are registered, each with this handler's
        // lightingMode; deeper descendants are not.
        for(int i = 0; i < lightFolders.Length; i++)
        {

            for(int j = 0; j < lightFolders[i].childCount; j++)
            {
                Singleton<LightController>.Instance.AddLightToList(lightFolders[i].GetChild(j).gameObject, lightingMode);
            }
        }
    }
}
