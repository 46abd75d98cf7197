// Stand-in for the Steam Workshop upload/download package (namespace LapinerTools.Steam.Data): the
// item, list, update and result records the game reads and fills.
using System;
using System.Collections.Generic;
using Steamworks;

namespace LapinerTools.Steam.Data
{
    /// <summary>The Steam-side record of an item: its published file id.</summary>
    public class SteamNativeData
    {
        public PublishedFileId_t m_nPublishedFileId;
    }

    /// <summary>A Workshop item as listed for the user.</summary>
    public class WorkshopItem
    {
        public string Name { get; set; }
        public string PreviewImageURL { get; set; }
        public string InstalledLocalFolder { get; set; }
        public bool IsSubscribed { get; set; }
        public bool IsInstalled { get; set; }
        public bool IsUpdateNeeded { get; set; }
        public SteamNativeData SteamNative { get; set; } = new SteamNativeData();
    }

    /// <summary>One page of items.</summary>
    public class WorkshopItemList
    {
        public List<WorkshopItem> Items { get; set; } = new List<WorkshopItem>();
    }

    /// <summary>What is sent when an item is published or updated.</summary>
    public class WorkshopItemUpdate
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string ContentPath { get; set; }
        public string IconPath { get; set; }
        public List<string> Tags { get; set; } = new List<string>();
        public string ChangeNote { get; set; }
        public SteamNativeData SteamNative { get; set; } = new SteamNativeData();
    }

    public class WorkshopItemListEventArgs : EventArgs
    {
        public bool IsError { get; set; }
        public WorkshopItemList ItemList { get; set; }
    }

    public class WorkshopItemEventArgs : EventArgs
    {
        public bool IsError { get; set; }
        public string ErrorMessage { get; set; }
        public WorkshopItem Item { get; set; }
    }

    public class WorkshopItemUpdateEventArgs : EventArgs
    {
        public bool IsError { get; set; }
        public string ErrorMessage { get; set; }
        public WorkshopItemUpdate Item { get; set; }
    }
}
