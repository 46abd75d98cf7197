/*
 * Shows three aircraft counts for the page currently selected in the statistics panel: aircraft en
 * route, aircraft moving on the ground, and aircraft at a stand. Initialize looks up the value
 * text fields by child path before running the base initialization, and UpdatePanel runs the base
 * update before querying the air traffic controller singleton with CurrentPage.
 */
using TMPro;
using UnityEngine;

public class AircraftStatisticsPanel : PageStatisticsPanel
{
    private TextMeshProUGUI enroutedValue;
    private TextMeshProUGUI taxiingValue;
    private TextMeshProUGUI atStandValue;

    public override void Initialize()
    {
        // Each child path must exist under this transform, otherwise Find returns null and the
        // GetComponent call throws.
        enroutedValue = transform.Find("Enroute/ValueText").GetComponent<TextMeshProUGUI>();
        taxiingValue = transform.Find("Taxiing/ValueText").GetComponent<TextMeshProUGUI>();
        atStandValue = transform.Find("AtStand/ValueText").GetComponent<TextMeshProUGUI>();
        base.Initialize();
    }

    /// <summary>
    /// Update the display of the panel.
    /// </summary>
    public override void UpdatePanel()
    {
        base.UpdatePanel();

        // "N0" adds group separators and no decimals, so 1234 is shown as "1,234" in an English
        // culture.
        enroutedValue.text = Singleton<AirTrafficController>.Instance.GetAircraftEnroute(CurrentPage).ToString("N0");
        // The taxiing figure covers the listed ground movement actions, including trips to the
        // hangar, the deicing stand and the runway.
        taxiingValue.text = Singleton<AirTrafficController>.Instance.CountAircraftInAction(new Enums.AircraftAction[] {
            Enums.AircraftAction.TaxiingToStand,
            Enums.AircraftAction.Parking,
            Enums.AircraftAction.TaxiingToHangar,
            Enums.AircraftAction.ParkingAtHangar,
            Enums.AircraftAction.TaxiingToDeicingStand,
            Enums.AircraftAction.ApproachingDeicingStand,
            Enums.AircraftAction.TaxiingToRunway
        }, CurrentPage).ToString("N0");
        // The at-stand figure covers only the engine shutdown, engine startup and pushback
        // actions.
        atStandValue.text = Singleton<AirTrafficController>.Instance.CountAircraftInAction(new Enums.AircraftAction[] {
            Enums.AircraftAction.ShutDown,
            Enums.AircraftAction.StartUp,
            Enums.AircraftAction.PushBack
        }, CurrentPage).ToString("N0");
    }
}
