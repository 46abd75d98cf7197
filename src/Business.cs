using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Business : System.IComparable<Business>
{
    /// <summary>
    /// Name of business.
    /// </summary>
    public string name;

    /// <summary>
    /// Description of business.
    /// </summary>
    public string description;

    [SerializeField]
    public Dictionary<string, string> customDescription;

    /// <summary>
    /// File location of logo for use with buildings.
    /// </summary>
    public string logoPath;

    /// <summary>
    /// File location of logo intended for inventory icons.
    /// </summary>
    public string invLogoPath;

    /// <summary>
    /// Type of business.
    /// </summary>
    public Enums.BusinessType businessType;

    public Enums.BusinessClass businessClass = Enums.BusinessClass.Small;

    /// <summary>
    /// Name of CEO for this business. This should not be shown to the player ever;
    /// this is slightly advanced lore stuff we don't want to confirm as canonical.
    /// </summary>
    public string CEOName;

    public Color32 backgroundColor;
    public Color32 textColor;

    /// <summary>
    /// Compares name of other franchise to this one.
    /// If other is different, returns positive integer.
    /// If other is same, returns 0;
    /// </summary>
    public int CompareTo(Business other)
    {
        if (!other.name.Equals(name))
        {
            return 1;
        }

        return 0;
    }
}
