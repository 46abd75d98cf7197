// Stand-in for the Steam Workshop upload/download package (namespace LapinerTools.Steam): the
// entry the game queries, subscribes and uploads through. No Steam client is behind it: the
// user's subscribed list is empty and uploads and unsubscriptions report an error.
using System;
using LapinerTools.Steam.Data;

namespace LapinerTools.Steam
{
    public class SteamWorkshopMain
    {
        private const string NoClient = "Steam is not running, the Workshop cannot be reached.";

        public static SteamWorkshopMain Instance { get; } = new SteamWorkshopMain();

        /// <summary>Answers at once with the page of subscribed items, which is empty. Returns whether the request was made.</summary>
        public bool GetSubscribedItemList(uint page, Action<WorkshopItemListEventArgs> p_callback)
        {
            p_callback?.Invoke(new WorkshopItemListEventArgs { ItemList = new WorkshopItemList() });
            return true;
        }

        /// <summary>Reports an error at once: there is no Workshop to unsubscribe from.</summary>
        public void Unsubscribe(WorkshopItem p_item, Action<WorkshopItemEventArgs> p_callback)
        {
            p_callback?.Invoke(new WorkshopItemEventArgs { IsError = true, ErrorMessage = NoClient, Item = p_item });
        }

        /// <summary>A new, unpublished update whose content is the given folder.</summary>
        public WorkshopItemUpdate GetItemUpdateFromFolder(string p_itemContentFolderPath)
        {
            return new WorkshopItemUpdate { ContentPath = p_itemContentFolderPath };
        }

        /// <summary>Reports an error at once: there is no Workshop to upload to.</summary>
        public void Upload(WorkshopItemUpdate p_itemUpdate, Action<WorkshopItemUpdateEventArgs> p_callback)
        {
            p_callback?.Invoke(new WorkshopItemUpdateEventArgs { IsError = true, ErrorMessage = NoClient, Item = p_itemUpdate });
        }
    }
}
