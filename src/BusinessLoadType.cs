/*
 * Pairs a path string with a business type value.
 */
using static Enums;

public struct BusinessLoadType
{
    public string path;
    public BusinessType businessType;
}
