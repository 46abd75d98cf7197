using Steamworks;

/// <summary>
/// Answers whether the player owns each downloadable content pack. Every answer is asked of the
/// store each time; without a running store client nothing counts as owned.
/// </summary>
public static class DLCManager
{
    private const uint HelicopterDLCAppID = 1300001;
    private const uint SupersonicDLCAppID = 1300002;
    private const uint VintageDLCAppID = 1300003;
    private const uint BeastsOfTheEastDLCAppID = 1300004;

    public static bool OwnsHelicopterDLC => OwnsDLC(HelicopterDLCAppID);

    public static bool OwnsSupersonicDLC => OwnsDLC(SupersonicDLCAppID);

    public static bool OwnsVintageDLC => OwnsDLC(VintageDLCAppID);

    public static bool OwnsBeastsOfTheEastDLC => OwnsDLC(BeastsOfTheEastDLCAppID);

    private static bool OwnsDLC(uint appID)
    {
        if (!SteamManager.Initialized)
        {
            return false;
        }

        return SteamApps.BIsDlcInstalled(new AppId_t(appID));
    }
}
