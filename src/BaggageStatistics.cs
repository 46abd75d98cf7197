/*
 * Shows four baggage counts for the page currently selected in the statistics panel: bags being
 * carried, bags on conveyor belts, bags in baggage bays, and bags on transport. Initialize finds
 * the value text fields by child path, and UpdatePanel fills each one from the airport controller
 * singleton using CurrentPage.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BaggageStatistics : PageStatisticsPanel
{
    private TextMeshProUGUI carriedValue;
    private TextMeshProUGUI conveyorValue;
    private TextMeshProUGUI baggageBayValue;
    private TextMeshProUGUI transportValue;
    
    public override void Initialize()
    {
        // Each child path must exist under this transform, or Find returns null and GetComponent
        // throws.
        carriedValue = transform.Find("Carried/ValueText").GetComponent<TextMeshProUGUI>();
        conveyorValue = transform.Find("ConveyorBelt/ValueText").GetComponent<TextMeshProUGUI>();
        baggageBayValue = transform.Find("BaggageBay/ValueText").GetComponent<TextMeshProUGUI>();
        transportValue = transform.Find("Transported/ValueText").GetComponent<TextMeshProUGUI>();
        base.Initialize();
    }
    /// <summary>
    /// Update the display of the panel.
    /// </summary>
    public override void UpdatePanel()
    {
        base.UpdatePanel();

        // Each count is formatted with "N0", so 12500 is shown as "12,500" in an English culture.
        carriedValue.text = Singleton<AirportController>.Instance.GetCarriedBagsCount(CurrentPage).ToString("N0");
        conveyorValue.text = Singleton<AirportController>.Instance.GetBagsAtConveyorBeltCount(CurrentPage).ToString("N0");
        baggageBayValue.text = Singleton<AirportController>.Instance.GetBagsAtBaggageBayCount(CurrentPage).ToString("N0");
        transportValue.text = Singleton<AirportController>.Instance.GetBagsOnTransportCount(CurrentPage).ToString("N0");
    }
}
