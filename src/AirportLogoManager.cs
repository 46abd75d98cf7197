/*
 * Builds a shared static list of logo settings. Built-in logos come first, from the Default logo
 * folders, and their count is recorded so that mod logos appended later can be removed without
 * touching them. Mod logos are read from local mod folders and from Workshop items. Each logo
 * lives in its own folder holding one JSON file. InitializeAirportLogoManager must run first,
 * since only it creates the list.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AirportLogoManager
{
    public static List<LogoSettings> airportLogos;
    /// <summary>
    /// Number of built-in entries at the front of airportLogos; with 8 defaults and 3 mod logos,
    /// ClearMods removes indices 8 to 10 and leaves 8.
    /// </summary>
    private static int nbrDefaultLogos;

    public static void InitializeAirportLogoManager()
    {
        if (airportLogos != null)
        {
            airportLogos.Clear();
        }

        airportLogos = new List<LogoSettings>();

        string[] folders;
        try
        {
            // If the Default folder is missing, the catch supplies an empty array, so
            // initialization still finishes with zero built-in logos.
            folders = Directory.GetDirectories(Path.Combine(Application.dataPath, "DataFiles/AirportLogos/Default"));
        }
        catch
        {
            folders = new string[0];
            MonoBehaviour.print("Couldn't find default logos!");
        }

        AddLogosFromDirectories(folders);
        nbrDefaultLogos = airportLogos.Count;
    }

    private static void AddLogosFromDirectories(string[] path)
    {
        for (int i = 0; i < path.Length; i++)
        {
            string[] files = Directory.GetFiles(path[i], "*.json");
            // A folder with no JSON file or with several is logged and skipped, because a logo's
            // settings must come from a single file.
            if(files.Length == 0)
            {
                Debug.LogError("NO JSON FILES IN FOLDER "+path[i]);
            }
            else if(files.Length > 1)
            {
                Debug.LogError("MULTIPLE JSON FILES IN FOLDER " + path[i]);
            }
            else
            {
                string json = Utils.ReadFile(files[0]);
                LogoSettings l;
                try
                {
                    l = JsonUtility.FromJson<LogoSettings>(json);
                }
                catch(System.Exception e)
                {
                    Debug.LogError("ERROR IN JSON-FILE "+files[0]+":\n"+e);
                    continue;
                }
                // The stored logoPath is relative to the logo's own folder, so logo.png in folder
                // X becomes X/logo.png.
                l.logoPath = Path.Combine(path[i], l.logoPath);
                airportLogos.Add(l);
            }
        }
    }

    public static void LoadAirportLogoMods()
    {
        string modPath = ModManager.GetModPath();
        Utils.CreateFolderIfNotExist(modPath);

        string[] allFolders = Directory.GetDirectories(modPath);

        for (int i = 0; i < allFolders.Length; i++)
        {
            try
            {
                string text = Utils.ReadFile(allFolders[i] + "/ModData.json");
                if (!ModManager.IsModActivated(JsonUtility.FromJson<ModData>(text).id))
                {
                    continue;
                }
                string[] subDirectories = Directory.GetDirectories(allFolders[i]);
                for (int j = 0; j < subDirectories.Length; j++)
                {
                    // Matches subfolders whose last 12 characters spell airportlogos in any case;
                    // each folder inside such a subfolder is one logo.
                    if (Utils.SafeSubstring(subDirectories[j], subDirectories[j].Length - 12, 12).ToLower().Equals("airportlogos"))
                    {
                        AddLogosFromDirectories(Directory.GetDirectories(subDirectories[j]));
                    }
                }
            }
            catch (System.Exception message)
            {
                MonoBehaviour.print(message);
            }
        }
    }

    public static void ReloadAllLogos()
    {
        airportLogos.Clear();
        AddLogosFromDirectories(Directory.GetDirectories(Path.Combine(Application.dataPath, "DataFiles/AirportLogos/Default")));
        GetLogoMods();
    }

    public static void GetLogoMods()
    {
        // Mod entries are dropped first so that repeated calls don't add them twice. Workshop
        // logos arrive later through OnItemsCallCompleted, while local mods load right away.
        ClearMods();
        ModManager.QueryWorkshopItemList(1u, OnItemsCallCompleted);

        LoadAirportLogoMods();
    }

    private static void OnItemsCallCompleted(LapinerTools.Steam.Data.WorkshopItemListEventArgs callback)
    {
        if (!callback.IsError)
        {
            List<LapinerTools.Steam.Data.WorkshopItem> items = callback.ItemList.Items;

            for (int i = 0; i < items.Count; i++)
            {
                // An item adds logos only if its ModData reads, it carries the Logo tag, it is
                // installed and it is activated.
                if (ModManager.GetModData(items[i].InstalledLocalFolder, out var data) && Utils.Contains(data.tags, "Logo") && items[i].IsInstalled && GameSettingManager.ActivatedMods.Contains(data.id))
                {
                    AddLogosFromDirectories(Directory.GetDirectories(Path.Combine(items[i].InstalledLocalFolder, "AirportLogos")));
                }
            }
        }
    }

    public static void ClearMods()
    {
        airportLogos.RemoveRange(nbrDefaultLogos,airportLogos.Count-nbrDefaultLogos);
    }
}
