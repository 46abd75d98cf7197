/*
 * Stores an application version as a text major label plus minor, revision and build integers.
 * [System.Serializable] lets Unity serialize it, and the constructor copies each argument
 * unchanged.
 */
using UnityEngine;

[System.Serializable]
public class ApplicationVersion
{
    public string majorVersionType;
    public int minorVersionNumber;
    public int revisionVersionNumber;
    public int buildVersionNumber;
    public ApplicationVersion(string majorVersionType, int minorVersionNumber, int revisionVersionNumber, int buildVersionNumber)
    {

        this.majorVersionType = majorVersionType;
        this.minorVersionNumber = minorVersionNumber;
        this.revisionVersionNumber = revisionVersionNumber;
        this.buildVersionNumber = buildVersionNumber;
    }
}
