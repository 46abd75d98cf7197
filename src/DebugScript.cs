/*
 * Prints a log message when the object is enabled, disabled or destroyed, each switched on by its
 * own flag.
 */
using UnityEngine;


public class DebugScript : MonoBehaviour
{
    public bool onEnable, onDisable, onDestroyed;
    
    public void OnEnable()
    {
        if (onEnable)
            print("Enabled");
    }

    public void OnDisable()
    {
        if (onDisable)
            print("Disabled");
    }

    public void OnDestroyed()
    {
        if (onDestroyed)
            print("Destroyed");
    }
}
