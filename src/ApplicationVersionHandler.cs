using System;
using System.Linq;

using UnityEngine;



public class ApplicationVersionHandler : Singleton<ApplicationVersionHandler>
{
    private static string buildVersion = "";

    #region Fields

    /// <summary>
    /// The version string is given a leading space so that "alpha 1.2-3" becomes " alpha 1.2-3".
    /// The major part is then the text before the first space, which is empty here.
    /// </summary>
    public string ApplicationMajorVersion { get { return GetApplicationVersionString().Substring(0, GetApplicationVersionString().IndexOf(" ")); } }
    /// <summary>
    /// Splitting " alpha 1.2-3" on space and dot gives index 1 as "alpha", so int.Parse succeeds
    /// only if the layout is different from that.
    /// </summary>
    public int ApplicationMinorVersion {  get { return int.Parse(GetApplicationVersionString().Split(' ', '.')[1]); } }
    public int ApplicationRevisionVersion {  get { return int.Parse(GetApplicationVersionString().Split('.', '-')[1]); } }
    /// <summary>
    /// The build number is the part after the last dash, for example 3 in "1.2-3".
    /// </summary>
    public int ApplicationBuildVersion { get { return int.Parse(GetApplicationVersionString().Split('-').Last()); } }
    #endregion

    #region Methods

    public string GetApplicationVersionString()
    {
        return " " + Application.version;
    }

    public string GetShortApplicationVersionString()
    {
        return ApplicationMinorVersion + "." + ApplicationRevisionVersion + "-" + ApplicationBuildVersion;
    }

    public bool VersionsMatchOrAreInferior(ApplicationVersion applicationVersion)
    {
        string majorVersion = ApplicationMajorVersion;
        int minorVersion = ApplicationMinorVersion;
        int revisionVersion = ApplicationRevisionVersion;
        int buildVersion = ApplicationBuildVersion;
        bool flag = true;
        // A release stage earlier than the one required fails straight away; a major type not
        // listed adds no stage check.
        switch (applicationVersion.majorVersionType)
        {
            case "full":
            {
                if (majorVersion.Equals("pre-alpha") || majorVersion.Equals("alpha") || majorVersion.Equals("beta"))
                {
                    flag = false;
                }
                break;
            }
            case "beta":
            {
                if (majorVersion.Equals("pre-alpha") || majorVersion.Equals("alpha"))
                {
                    flag = false;
                }
                break;
            }
            case "alpha":
            {
                if (majorVersion.Equals("pre-alpha"))
                {
                    flag = false;
                }
                break;
            }
        }

        if (flag)
        {
            // Each part is compared on its own rather than in order, so 2.0-0 does not count as at
            // least 1.5-9.
            flag = applicationVersion.minorVersionNumber <= minorVersion && applicationVersion.revisionVersionNumber <= revisionVersion && applicationVersion.buildVersionNumber <= buildVersion;
        }
        return flag;
    }

    public static string GetLocalDefinedApplicationVersionString()
    {
        // The file is read once and cached; an empty result is read again on the next call.
        if (string.IsNullOrEmpty(buildVersion)) buildVersion = Utils.ReadFile("C:/Users/Administrator/ProjectMercury_build_version.txt");
        return buildVersion;
    }
    #endregion
}
