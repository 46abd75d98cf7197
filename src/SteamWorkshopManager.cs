using LapinerTools.Steam.Data;

/// <summary>
/// Queues the mods the player subscribed to on the Steam Workshop. ModManager calls this only while
/// Steam is running.
/// </summary>
public static class SteamWorkshopManager
{
    public static void InitializeWorkshop()
    {
        ModManager.QueryWorkshopItemList(1u, OnSubscribedItemsReceived);
    }

    /// <summary>
    /// A failed query is handed on as an empty list, so the workshop pass still counts as done and
    /// the mod loading does not wait for it forever.
    /// </summary>
    private static void OnSubscribedItemsReceived(WorkshopItemListEventArgs callback)
    {
        WorkshopItemList itemList = callback.IsError || callback.ItemList == null ? new WorkshopItemList() : callback.ItemList;
        ModManager.InitalizeSteamWorkshopMods(itemList);
    }
}
