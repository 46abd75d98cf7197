/*
 * Keeps a list of toggleable objects with no duplicates and passes one on/off value to each of
 * them, in the order they were added.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ToggleSystem
{
    readonly List<IToggleable> toggles = new List<IToggleable>();

    public void Add(IToggleable type)
    {
        // Adding an item that is already present is ignored, so each item is toggled only once per
        // call.
        if (!toggles.Contains(type))
        {
            toggles.Add(type);
        }
    }
    
    public void Remove(IToggleable type)
    {
        if (toggles.Contains(type))
        {
            toggles.Remove(type);
        }
    }

    public void Toggle(bool value)
    {
        for (int i = 0; i < toggles.Count; i++)
        {
            toggles[i].Toggle(value);
        }
    }
}
