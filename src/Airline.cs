using UnityEngine;

/// <summary>
/// A business designed to handle airline tasking.
/// </summary>
[System.Serializable]
public class Airline : Business
{
    /// <summary>
    /// The three-character codename of the flight (ex: FTL, GAL etc.)
    /// </summary>
    public string flightPrefix;

    /// <summary>
    /// A list of the aircraft the airline uses.
    /// </summary>
    public string[] fleet;

    /// <summary>
    /// A list of the ratios of aircraft, corresponding to the fleet list.
    /// </summary>
    public int[] fleetCount;

    public bool isCustom;

    public bool isAmbulance;

    public string countryCode;
}
