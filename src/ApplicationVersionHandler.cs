/*
 * Splits the Application.version string, in the form "alpha 1.2-3", into a major word and three
 * numbers, and tests a required ApplicationVersion against them; it also reads a build version
 * string from a local file and caches it.
 */
using System;
using System.Linq;

using UnityEngine;



public class ApplicationVersionHandler : Singleton<ApplicationVersionHandler>
{
    /// <summary>
    /// Cache for GetLocalDefinedApplicationVersionString; an empty value means the file has not
    /// been read yet, so an empty file is read again on each call.
    /// </summary>
    private static string buildVersion = "";

    #region Fields

    /// <summary>
    /// The major part is the text before the first space, "alpha" in "alpha 1.2-3".
    /// </summary>
    public string ApplicationMajorVersion { get { return GetApplicationVersionString().Substring(0, GetApplicationVersionString().IndexOf(" ")); } }
    /// <summary>
    /// Splitting "alpha 1.2-3" on space and dot gives index 1 as "1".
    /// </summary>
    public int ApplicationMinorVersion {  get { return int.Parse(GetApplicationVersionString().Split(' ', '.')[1]); } }
    /// <summary>
    /// Splitting "alpha 1.2-3" on dot and dash gives index 1 as "2"; int.Parse throws if the
    /// version string does not have this shape.
    /// </summary>
    public int ApplicationRevisionVersion {  get { return int.Parse(GetApplicationVersionString().Split('.', '-')[1]); } }
    /// <summary>
    /// The text after the last dash, "3" in the example.
    /// </summary>
    public int ApplicationBuildVersion { get { return int.Parse(GetApplicationVersionString().Split('-').Last()); } }
    #endregion

    #region Methods

    public string GetApplicationVersionString()
    {
        return Application.version;
    }

    public string GetShortApplicationVersionString()
    {
        // Gives "1.2-3" for "alpha 1.2-3", dropping the major word.
        return ApplicationMinorVersion + "." + ApplicationRevisionVersion + "-" + ApplicationBuildVersion;
    }

    public bool VersionsMatchOrAreInferior(ApplicationVersion applicationVersion)
    {
        string majorVersion = ApplicationMajorVersion;
        int minorVersion = ApplicationMinorVersion;
        int revisionVersion = ApplicationRevisionVersion;
        int buildVersion = ApplicationBuildVersion;
        bool flag = true;
        // The required major type only gates the number check: "full" rejects any pre-release
        // build, "beta" rejects pre-alpha and alpha, "alpha" rejects pre-alpha, and any other type
        // passes.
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
            // The parts are compared in order, so 2.0-0 counts as at least 1.5-9.
            flag = applicationVersion.minorVersionNumber != minorVersion ? applicationVersion.minorVersionNumber < minorVersion
                : applicationVersion.revisionVersionNumber != revisionVersion ? applicationVersion.revisionVersionNumber < revisionVersion
                : applicationVersion.buildVersionNumber <= buildVersion;
        }
        return flag;
    }

    public static string GetLocalDefinedApplicationVersionString()
    {
        // ReadFile is called at most once, as long as it returns a non-empty string.
        if (string.IsNullOrEmpty(buildVersion)) buildVersion = Utils.ReadFile("C:/Users/Administrator/ProjectMercury_build_version.txt");
        return buildVersion;
    }
    #endregion
}
