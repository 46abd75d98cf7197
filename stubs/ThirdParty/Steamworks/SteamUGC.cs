// Stand-in for Steamworks.NET (namespace Steamworks): Workshop downloads. There is no Steam client,
// so no download can be started.
namespace Steamworks
{
    public static class SteamUGC
    {
        /// <summary>Returns false: the download cannot be started without a Steam client.</summary>
        public static bool DownloadItem(PublishedFileId_t nPublishedFileID, bool bHighPriority)
        {
            return false;
        }
    }
}
