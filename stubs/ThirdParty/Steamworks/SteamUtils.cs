// Stand-in for Steamworks.NET (namespace Steamworks): the running app's id. Steam gives a launched
// game its id in the SteamAppId environment variable; without it the id is 0.
using System;

namespace Steamworks
{
    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            uint appId;
            uint.TryParse(Environment.GetEnvironmentVariable("SteamAppId"), out appId);
            return new AppId_t(appId);
        }
    }
}
