/*
 * Finds, loads and publishes mods. InitializeMods scans the local mod folder, and
 * InitalizeSteamWorkshopMods goes through subscribed Steam Workshop items. A mod is queued when
 * its ModData.json reads, its id is in the activated list and it has not been loaded yet; queuing
 * hands its Companies, Products and Templates subfolders to the business and template controllers.
 * Two flags record when each source is done, and ModsQueued reports true only once both are set.
 * The upload methods write a ModData.json beside a save or template, send the folder to the
 * Workshop through LapinerTools, and report the outcome in a dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class ModManager {

    /// <summary>
    /// Setting the property writes both flags at once, for example false before a new load. Reading
    /// it needs both sources finished.
    /// </summary>
    public static bool ModsQueued {
        get {
            return workshopModsQueued && nativeModsQueued;
        }
        set {
            workshopModsQueued = value;
            nativeModsQueued = value;
        }
    }
    private static bool workshopModsQueued, nativeModsQueued;
    /// <summary>
    /// Ids already queued, so a mod found both locally and through the Workshop is queued only once
    /// until ResetLoadedMods clears the set.
    /// </summary>
    private static readonly HashSet<string> loadedMods = new HashSet<string>();
    public static void InitializeMods() {
        // Without Steam, the Workshop side counts as finished right away, so the local scan alone
        // can make ModsQueued true.
        if (!SteamManager.Initialized) {
            workshopModsQueued = true;
        } else {
            SteamWorkshopManager.InitializeWorkshop();
        }

        //Load Native Mods
        string modPath = GetModPath();
        // Creating the folder first stops Directory.GetDirectories from throwing when the folder
        // does not exist yet.
        Utils.CreateFolderIfNotExist(modPath);
        string[] modFolders = Directory.GetDirectories(modPath);
        for (int i = 0; i < modFolders.Length; i++) {
            // GetModData runs before the activation check and may give an old mod a brand-new id.
            // That new id is not yet in the activated list, so such a mod is skipped on this pass.
            if (GetModData(modFolders[i], out ModData modData) && IsModActivated(modData.id) && !loadedMods.Contains(modData.id)) {
                QueueMods(modFolders[i]);
                loadedMods.Add(modData.id);
            }
        }
        nativeModsQueued = true;
    }

    /// <summary>
    /// Items that are not subscribed or have no local folder are skipped. Each installed item is
    /// asked to update first, but Steam downloads run asynchronously, so this pass reads whatever
    /// is on disk now.
    /// </summary>
    public static void InitalizeSteamWorkshopMods(LapinerTools.Steam.Data.WorkshopItemList itemList){
        for (int i = 0; i < itemList.Items.Count; i++) {
            LapinerTools.Steam.Data.WorkshopItem item = itemList.Items[i];
            if (!item.IsSubscribed) continue;
            if (string.IsNullOrEmpty(item.InstalledLocalFolder)) continue;
            //Attempt to update the mod to latest version
            AttemptDownloadMod(item);

            if (GetModData(item.InstalledLocalFolder, out ModData modData) && IsModActivated(modData.id) && !loadedMods.Contains(modData.id)) {
                QueueMods(item.InstalledLocalFolder);
                loadedMods.Add(modData.id);
            }
        }
        workshopModsQueued = true;
    }

    /// <summary>
    /// Compares the last 9 or 8 characters of each subfolder path with Companies, Templates or
    /// Products. A path ending in, say, MyCompanies still matches.
    /// </summary>
    private static void QueueMods(string path) {
        string[] subFolders = Directory.GetDirectories(path);
        for (int i = 0; i < subFolders.Length; i++) {
            if (Utils.SafeSubstring(subFolders[i], subFolders[i].Length - 9, 9).Equals("Companies")) {
                SingletonNonDestroy<BusinessController>.Instance.QueueBusiness(false, new string[] { subFolders[i] });
            }
            if (Utils.SafeSubstring(subFolders[i], subFolders[i].Length - 8, 8).Equals("Products")) {
                SingletonNonDestroy<BusinessController>.Instance.QueueProducts(new string[] { subFolders[i] });
            }
            if (Utils.SafeSubstring(subFolders[i], subFolders[i].Length - 9, 9).Equals("Templates")) {
                Singleton<TemplateController>.Instance.QueueTemplates(false, new string[] { subFolders[i] });
            }
        }
    }

    public static void ResetLoadedMods() {
        loadedMods.Clear();
    }

    /// <summary>
    /// Windows keeps mods in the roaming AppData folder; other systems under Unity's persistent data path.
    /// </summary>
    public static string GetModPath() {
        string path = "";
        // A case-insensitive substring test on the reported OS name.
        if (SystemInfo.operatingSystem.ToLower().Contains("windows")) {
            path = (Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/Zalreno Studios/Airport CEO/Mods");
        } else {
            path = Application.persistentDataPath + "/Mods";
        }
        return path;
    }
    public static string[] GetNativeModsFolders() {
        string path = GetModPath();
        Utils.CreateFolderIfNotExist(path);
        return Directory.GetDirectories(path);
    }

    /// <summary>
    /// Returns false if the folder or its ModData.json is missing, or if reading throws
    /// ArgumentException; other exception types reach the caller. A file with no id gets a new
    /// GUID, which is written back to disk, so reading a mod can change it.
    /// </summary>
    public static bool GetModData(string path, out ModData modData) {
        modData = default;
        if (!Directory.Exists(path)) {
            Debug.LogError("Could not find mod directory: " + path);
            return false;
        }
        string[] files = Directory.GetFiles(path, "ModData.json");
        if (files.Length == 0) {
            Debug.Log("Could not find ModData.json details at path: " + path);
            return false;
        }
        try {
            modData = Utils.CreateFromJSON<ModData>(Utils.ReadFile(files[0]));
            if (string.IsNullOrEmpty(modData.id)) {
                //Probably old mod. Add a GUID for assignment.
                modData.id = Guid.NewGuid().ToString();
                WriteModDataJson(modData, path);
            }
        } catch (ArgumentException ex) {
            Debug.LogError("Could not load or write a ModData.json file. JSON seems invalid! " + path);
            Debug.LogException(ex);
            return false;
        }
        return true;
    }

    /// <summary>
    /// A refused request is reported to the same callback as an error. When Steam is not
    /// initialized, the callback is never called.
    /// </summary>
    public static void QueryWorkshopItemList(uint page, Action<LapinerTools.Steam.Data.WorkshopItemListEventArgs> p_callback) {
        if (!SteamManager.Initialized) return;
        if (!LapinerTools.Steam.SteamWorkshopMain.Instance.GetSubscribedItemList(page: page, p_callback: p_callback)) {
            LapinerTools.Steam.Data.WorkshopItemListEventArgs callback = new LapinerTools.Steam.Data.WorkshopItemListEventArgs {
                IsError = true
            };
            p_callback(callback);
        }
    }

    /// <summary>
    /// Mods that fail to read are logged and left out. path is filled in here because ModData does
    /// not serialize it.
    /// </summary>
    public static ModData[] GetAllNativeMods() {
        string[] folders = GetNativeModsFolders();
        List<ModData> modDatas = new List<ModData>();
        for (int i = 0; i < folders.Length; i++) {
            if (!GetModData(folders[i], out ModData modData)) {
                Debug.LogError("Could not load a mod data!");
                continue;
            }
            modData.path = folders[i];
            modDatas.Add(modData);
        }
        return modDatas.ToArray();
    }

    /// <summary>
    /// Compares ids exactly, with case-sensitive ordinal string equality, against a copy of the
    /// activated list.
    /// </summary>
    public static bool IsModActivated(string modId) {
        string[] activatedMods = GameSettingManager.ActivatedMods.ToArray();
        for (int i = 0; i < activatedMods.Length; i++) {
            if (activatedMods[i].Equals(modId)) return true;
        }
        return false;
    }

    public static void ActivateMod(string modID) {
        GameSettingManager.ActivateMod(modID);
    }

    public static void DeactivateMod(string modID) {
        GameSettingManager.DeActivateMod(modID);
    }

    public static void AttemptDownloadMod(LapinerTools.Steam.Data.WorkshopItem item) {
        // Returns early for items that are unsubscribed, or installed, up to date and present on
        // disk. Otherwise it asks Steam for a high-priority download.
        if (!item.IsSubscribed || (item.IsInstalled && !item.IsUpdateNeeded && Directory.Exists(item.InstalledLocalFolder))) return;
        if (!Steamworks.SteamUGC.DownloadItem(item.SteamNative.m_nPublishedFileId, true)) Debug.Log("Could not update workshop item: " + item.Name);
    }

    /// <summary>
    /// Fills a Workshop update from ModData. tags must not be null, or ToList throws.
    /// </summary>
    public static void UploadMod(ModData modData, string path, bool isSave) {
        LapinerTools.Steam.Data.WorkshopItemUpdate item = LapinerTools.Steam.SteamWorkshopMain.Instance.GetItemUpdateFromFolder(path);
        item.Name = modData.name;
        item.ContentPath = path;
        item.Description = modData.description;
        item.IconPath = Path.Combine(path, modData.iconFileName);
        item.Tags = modData.tags.ToList();
        if (item.ChangeNote == null) item.ChangeNote = "";
        // If either the Steam-side id or the stored publishedFileId is 0, the update's id is set
        // to Invalid.
        if (item.SteamNative.m_nPublishedFileId.m_PublishedFileId == 0 || modData.publishedFileId == 0) {
            item.SteamNative.m_nPublishedFileId = Steamworks.PublishedFileId_t.Invalid;
        }
        if (isSave) {
            LapinerTools.Steam.SteamWorkshopMain.Instance.Upload(item, p_callback: UploadSaveCallback);
        } else {
            LapinerTools.Steam.SteamWorkshopMain.Instance.Upload(item, p_callback: UploadCallback);
        }
        
    }

    /// <summary>
    /// Both upload callbacks do the same work, and both close the progress panel whatever the
    /// outcome.
    /// </summary>
    private static void UploadCallback(LapinerTools.Steam.Data.WorkshopItemUpdateEventArgs callback) {
        if (callback.IsError) {
            Debug.LogError("Error in uploading : " + callback.Item.Name);
            DialogPanel.Instance.ShowMessagePanel("Error in uploading to Steam Workshop. Error message: " + callback.ErrorMessage);
        } else {
            SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(Enums.AchievementType.TheContributor);
            DialogPanel.Instance.ShowMessagePanel("Upload Successful! Expect up to 10 minutes before your item is visible in Steam Workshop.");
        }
        InternetInteractionPanel.Instance.TogglePanel(false);
    }

    private static void UploadSaveCallback(LapinerTools.Steam.Data.WorkshopItemUpdateEventArgs callback) {
        if (callback.IsError) {
            Debug.LogError("Error in uploading : " + callback.Item.Name);
            DialogPanel.Instance.ShowMessagePanel("Error in uploading to Steam Workshop. Error message: " + callback.ErrorMessage);
        } else {
            SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(Enums.AchievementType.TheContributor);
            DialogPanel.Instance.ShowMessagePanel("Upload Successful! Expect up to 10 minutes before your item is visible in Steam Workshop.");
        }
        InternetInteractionPanel.Instance.TogglePanel(false);
    }

    public static GameDataArrayWrapper GetGameData(string path) {
        string fileDataString = Utils.ReadFile(path + "/GameData.json");
        return Utils.CreateFromJSON<GameDataArrayWrapper>(fileDataString);
    }

    /// <summary>
    /// Uploads a save folder to the Steam Workshop.
    /// </summary>
    /// <param name="path"></param>
    /// <param name="title"></param>
    /// <param name="description"></param>
    public static void UploadSave(string path, string title, string description) {
        // publishedFileId is always 0 here, so UploadMod always sets the Steam id to Invalid for
        // saves.
        ModData modData = new ModData {
            id = Guid.NewGuid().ToString(),
            name = title,
            description = description,
            path = path,
            author = "",
            iconFileName = "icon.png",
            publishedFileId = 0,
            modType = "Save",
            tags = new string[] { "Save" }
        };

        // The default icon is copied from the game's DataFiles folder only when the save folder
        // has none.
        if (!File.Exists(path + "/" + modData.iconFileName)) {
            File.Copy(Application.dataPath + "/DataFiles/" + modData.iconFileName, path + "/" + modData.iconFileName);
        }

        // A failed write is shown in a dialog, but the upload still goes ahead.
        if (!Utils.TryWriteFile(JsonUtility.ToJson(modData), path + "/ModData.json", out string msg)) {
            DialogPanel.Instance.ShowMessagePanel("Error when writing mod file to: " + path + "/ModData.json");
        }
        Debug.Log("Upload Save");
        InternetInteractionPanel.Instance.SetText("UPLOADING");
        UploadMod(modData, path, isSave: true);
    }

    /// <summary>
    /// Builds the folders mod path/name/Templates/name, then copies in the template JSON and image,
    /// and the image again as the mod icon. If a template with that name already exists, it stops
    /// with a localized message and leaves the folders it created.
    /// </summary>
    public static void UploadTemplateFromWorld(Template template) {
        string path = GetModPath();
        string modPath = Path.Combine(path, template.name);
        string companyTemplatesFolder = Path.Combine(modPath, "Templates");
        string flightTemplateFolder = Path.Combine(companyTemplatesFolder, template.name);
        Utils.CreateFolderIfNotExist(path);
        Utils.CreateFolderIfNotExist(modPath);
        Utils.CreateFolderIfNotExist(companyTemplatesFolder);
        Utils.CreateFolderIfNotExist(flightTemplateFolder);

        string templateFilePath = Path.Combine(flightTemplateFolder, template.name + ".json");
        if (File.Exists(templateFilePath)) {
            //Template already exists with name
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValueVariables("ModManager.cs.key.0", template.name));
            return;
        }

        File.Copy(Path.Combine(template.path, template.name + ".json"), templateFilePath);
        File.Copy(Path.Combine(template.path, template.name + "_image.jpg"), Path.Combine(flightTemplateFolder, template.name + "_image.jpg"));
        File.Copy(Path.Combine(template.path, template.name + "_image.jpg"), Path.Combine(modPath, "icon.jpg"));
        ModData modData = new ModData {
            id = Guid.NewGuid().ToString(),
            name = template.name,
            description = template.description,
            path = modPath,
            iconFileName = "icon.jpg",
            author = "",
            publishedFileId = 0,
            modType = "Template",
            tags = template.tags
        };
        // As with saves, a failed write is shown, but the upload still goes ahead.
        if (!Utils.TryWriteFile(JsonUtility.ToJson(modData), modData.path + "/ModData.json", out string msg)) {
            DialogPanel.Instance.ShowMessagePanel("Error when writing mod file to: " + modData.path + "/ModData.json");
        }
        Debug.Log("Upload Template");
        UploadMod(modData, modData.path, isSave: false);
    }

    /// <summary>
    /// Writes only over an existing ModData.json in path. If there is none, it logs an error and
    /// writes nothing.
    /// </summary>
    public static void WriteModDataJson(ModData modData, string path) {
        string[] files = Directory.GetFiles(path, "ModData.json");
        if (files.Length == 0) {
            Debug.LogError("Could not find ModData.Json at: " + path);
            return;
        }
        if (!Utils.TryWriteFile(JsonUtility.ToJson(modData), files[0], out string msg)) {
            DialogPanel.Instance.ShowMessagePanel("Error when writing moddata file to: " + path);
        }
    }

    /// <summary>
    /// Sets the id once: a mod that already has a non-zero publishedFileId is left unchanged.
    /// ModData is a struct, so the caller's own copy is not updated.
    /// </summary>
    public static void WritePublishedIDToModData(ModData modData, ulong publishedFileId, string path) {
        if (modData.publishedFileId != 0) return;
        modData.publishedFileId = publishedFileId;
        WriteModDataJson(modData, path);
    }
}


/// <summary>
/// Serialized with JsonUtility to ModData.json. path is marked NonSerialized, so it is filled in
/// after loading, for example by GetAllNativeMods.
/// </summary>
public struct ModData {
    public string id;
    public ulong publishedFileId;
    public string name;
    public string description;
    public string author;
    public string version;
    public string iconFileName;
    public string modType;
    public string[] tags;

    [NonSerialized]
    public string path;
    /// <summary>
    /// True only when modType is "save" in any letter case, which is the value UploadSave writes as
    /// "Save".
    /// </summary>
    public bool IsPlayable {
        get {
            if (string.IsNullOrEmpty(modType)) return false;
            return modType.ToLower().Equals("save");
        }
    }
}
