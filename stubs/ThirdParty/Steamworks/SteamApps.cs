// Stand-in for Steamworks.NET (namespace Steamworks): ownership of downloadable content. With no
// store client nothing is owned; only a test's own call of SetDlcInstalledForTest changes that.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamApps
    {
        private static readonly HashSet<uint> installedDlc = new HashSet<uint>();

        /// <summary>Whether the DLC with this app id is owned and installed (false unless a test set it).</summary>
        public static bool BIsDlcInstalled(AppId_t appID)
        {
            lock (installedDlc)
            {
                return installedDlc.Contains(appID.m_AppId);
            }
        }

        /// <summary>
        /// Test hook only: marks a DLC as installed or not for the rest of the process. Nothing in
        /// the game, its start-up or its settings may call this.
        /// </summary>
        public static void SetDlcInstalledForTest(AppId_t appID, bool installed)
        {
            lock (installedDlc)
            {
                if (installed)
                {
                    installedDlc.Add(appID.m_AppId);
                }
                else
                {
                    installedDlc.Remove(appID.m_AppId);
                }
            }
        }
    }
}
