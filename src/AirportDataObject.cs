/*
 * Serializable record of one airport: name, ID, coordinates, country and region, codes, and
 * passenger and cargo sizes and counts.
 */
using static Enums;

[System.Serializable]
public struct AirportDataObject
{
    public string name;
    public int id;
    /// <summary>
    /// Doubles, so the coordinates keep more precision than Unity's float vectors.
    /// </summary>
    public double latitude, longitude;
    public string country, region;
    public string iata;
    public string icao;
    public GenericSize paxSize, cargoSize;
    public int paxCount, cargoCount;
}
