using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the aircraft liveries: the built-in ones, assigned per aircraft type in the inspector and
/// named after their airline or paint scheme, and the custom ones that airline mods bring, made
/// by LiveryImporter. Custom liveries are kept as templates under an inactive holder object, so the
/// templates stay hidden while the copies made from them are active.
/// </summary>
public class LiveryController : SingletonNonDestroy<LiveryController>
{
    [Serializable]
    public class AircraftLiveries
    {
        public string aircraftType;
        public GameObject[] liveries;
    }

    public AircraftLiveries[] aircraftLiveries;

    private readonly Dictionary<string, GameObject> customLiveries = new Dictionary<string, GameObject>();
    private Transform customLiveryHolder;

    /// <summary>
    /// Finds the livery of the given name for an aircraft type, custom liveries first. Names are
    /// matched without regard to case.
    /// </summary>
    public bool TryGetLivery(string aircraftType, string liveryName, out GameObject livery)
    {
        if (customLiveries.TryGetValue(GetCustomLiveryKey(aircraftType, liveryName), out livery))
        {
            return true;
        }

        for (int i = 0; i < aircraftLiveries.Length; i++)
        {
            if (!string.Equals(aircraftLiveries[i].aircraftType, aircraftType, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            GameObject[] liveries = aircraftLiveries[i].liveries;
            for (int j = 0; j < liveries.Length; j++)
            {
                if (liveries[j] != null && string.Equals(liveries[j].name, liveryName, StringComparison.OrdinalIgnoreCase))
                {
                    livery = liveries[j];
                    return true;
                }
            }
        }

        livery = null;
        return false;
    }

    /// <summary>
    /// The first built-in livery of an aircraft type, which custom liveries are made from.
    /// </summary>
    public bool TryGetBaseLivery(string aircraftType, out GameObject livery)
    {
        for (int i = 0; i < aircraftLiveries.Length; i++)
        {
            if (string.Equals(aircraftLiveries[i].aircraftType, aircraftType, StringComparison.OrdinalIgnoreCase) && aircraftLiveries[i].liveries.Length > 0)
            {
                livery = aircraftLiveries[i].liveries[0];
                return livery != null;
            }
        }

        livery = null;
        return false;
    }

    /// <summary>
    /// Adds a custom livery template. A later one of the same aircraft type and name replaces the
    /// earlier one.
    /// </summary>
    public void AddCustomLivery(string aircraftType, string liveryName, GameObject livery)
    {
        string key = GetCustomLiveryKey(aircraftType, liveryName);
        if (customLiveries.TryGetValue(key, out GameObject oldLivery) && oldLivery != null)
        {
            Destroy(oldLivery);
        }

        if (customLiveryHolder == null)
        {
            GameObject holder = new GameObject("CustomLiveries");
            holder.SetActive(false);
            customLiveryHolder = holder.transform;
            customLiveryHolder.SetParent(transform, false);
        }

        livery.transform.SetParent(customLiveryHolder, false);
        customLiveries[key] = livery;
    }

    /// <summary>
    /// Drops the custom liveries; the next game loads its mods, and their liveries, again.
    /// </summary>
    public void ResetForMainMenu()
    {
        foreach (GameObject livery in customLiveries.Values)
        {
            if (livery != null)
            {
                Destroy(livery);
            }
        }
        customLiveries.Clear();
    }

    private static string GetCustomLiveryKey(string aircraftType, string liveryName)
    {
        return (aircraftType + "/" + liveryName).ToLowerInvariant();
    }
}
