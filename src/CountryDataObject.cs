/// <summary>
/// Serializable record holding a country's code, name and continent as strings.
/// </summary>
[System.Serializable]
public struct CountryDataObject
{
    public string countryCode, countryName, continent;
}
