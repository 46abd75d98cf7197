/*
 * Loads mod-defined franchise type names and aircraft types from every JSON file in a given folder
 * into two static collections, which the rest of the game reads through lookup and array-copy
 * methods. Each file is parsed into a wrapper, and its array is merged in with duplicates skipped.
 * A file whose parse throws ArgumentException is logged and reported in a dialog, and loading goes
 * on with the next file. Lookups find nothing until the matching load method has run.
 */
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public static class CustomEnums
{
    /// <summary>
    /// Names stay in the order they were added, with no nulls or duplicates, because AddStringRange
    /// filters them.
    /// </summary>
    private static readonly List<string> franchiseTypes = new();
    /// <summary>
    /// Keyed by aircraft id. When several files define the same id, the entry added first is kept.
    /// </summary>
    private static readonly Dictionary<string, AircraftType> aircraftTypes = new();

    public static void LoadFranchiseTypes(string franchiseTypesFolder)
    {
        var files = Directory.GetFiles(franchiseTypesFolder, "*.json");
        for (int i = 0; i < files.Length; i++)
        {
            string file = files[i].Replace("\\", "/");
            try
            {
                Wrapper<string> stringWrapper = Wrapper<string>.CreateFromJSON(Utils.ReadFile(file));
                AddStringRange(franchiseTypes, stringWrapper.array);
            }
            catch (System.ArgumentException e)
            {
                Debug.LogError("Could not load a correct franchise type. JSON not vaild!");
                Debug.LogException(e);
                DialogPanel.Instance.ShowMessagePanel("An error occurred while reading a modded JSON file form: " + Path.GetFileName(file), false, TMPro.TextAlignmentOptions.Center);
            }
        }
    }

    public static string[] GetFranchiseArray()
    {
        // Returns a copy, so callers cannot change the loaded list through it.
        return franchiseTypes.ToArray();
    }

    /// <summary>
    /// See if our current franchise type matches any in our list.
    /// If not return an empty string.
    /// </summary>
    public static string FranchiseType(string franchiseType)
    {
        //Search our list of franchise types for any matches
        for (int i = 0; i < franchiseTypes.Count; i++)
        {
            // The comparison is case-sensitive and ordinal, and the argument must not be null. For
            // example, with "Hotel" loaded, "Hotel" returns the stored string and "hotel" returns
            // "".
            if (franchiseType.Equals(franchiseTypes[i]))
            {
                return franchiseTypes[i];
            }
        }
        //If non are found, return an empty string
        return "";
    }

    public static void LoadAircraftTypes(string aircraftTypeFolder)
    {
        var files = Directory.GetFiles(aircraftTypeFolder, "*.json");
        foreach (var file in files)
        {
            var filePath = file.Replace("\\", "/");
            try
            {
                Wrapper<AircraftType> aircraftWrapper = Wrapper<AircraftType>.CreateFromJSON(Utils.ReadFile(filePath));
                AddAircrafTypeRange(aircraftWrapper.array);
            }
            catch (System.ArgumentException e)
            {
                Debug.LogError("Could not load aircraft types. JSON not vaild!");
                Debug.LogException(e);
                DialogPanel.Instance.ShowMessagePanel("An error occurred while reading a modded JSON file form: " + Path.GetFileName(filePath), false, TMPro.TextAlignmentOptions.Center);
            }
        }
    }

    private static void AddAircrafTypeRange(AircraftType[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            // Besides skipping duplicates, this check stops Dictionary.Add from throwing
            // ArgumentException, which the loader's catch would report as invalid JSON.
            if (!aircraftTypes.ContainsKey(array[i].id))
                aircraftTypes.Add(array[i].id, array[i]);
        }
    }

    public static bool TryGetAircraftType(string id, out AircraftType aircraftType)
    {
        // The id must not be null, because the dictionary lookup throws on a null key.
        return aircraftTypes.TryGetValue(id, out aircraftType);
    }

    public static string[] GetAircraftArray()
    {
        // Returns a fresh array of the loaded ids only, not the AircraftType values.
        return aircraftTypes.Keys.ToArray();
    }

    private static void AddStringRange(List<string> listToAdd, string[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            var item = array[i];
            // Contains is a linear scan, so merging n names costs roughly n squared comparisons.
            if (item != null && !listToAdd.Contains(item))
            {
                listToAdd.Add(item);
            }
        }
    }
}

[System.Serializable]
public struct AircraftType
{
    public string id;
    public Enums.GenericSize size;

    /// <summary>
    /// Folds the eight-step size into three buckets. Gigantic, Huge and VeryLarge become Large;
    /// Large and Medium become Medium; everything else, including any unlisted value, becomes
    /// Small. For example, a GenericSize.Large aircraft reports Medium.
    /// </summary>
    public Enums.ThreeStepScale Size
    {
        get
        {
            switch (size)
            {
                case Enums.GenericSize.Gigantic:
                    return Enums.ThreeStepScale.Large;
                case Enums.GenericSize.Huge:
                    return Enums.ThreeStepScale.Large;
                case Enums.GenericSize.VeryLarge:
                    return Enums.ThreeStepScale.Large;
                case Enums.GenericSize.Large:
                    return Enums.ThreeStepScale.Medium;
                case Enums.GenericSize.Medium:
                    return Enums.ThreeStepScale.Medium;
                case Enums.GenericSize.Small:
                    return Enums.ThreeStepScale.Small;
                case Enums.GenericSize.VerySmall:
                    return Enums.ThreeStepScale.Small;
                case Enums.GenericSize.Tiny:
                    return Enums.ThreeStepScale.Small;
                default:
                    return Enums.ThreeStepScale.Small;
            }
        }
    }
}
