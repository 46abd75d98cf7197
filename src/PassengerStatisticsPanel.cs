/*
 * Shows arrival and departure passenger counts for the page chosen by the base class.
 */
using UnityEngine;

public class PassengerStatisticsPanel : PageStatisticsPanel
{
	private TMPro.TextMeshProUGUI arrivalsValue;

	private TMPro.TextMeshProUGUI departureValue;

	public override void Initialize()
	{
		arrivalsValue = transform.Find("Arrivals/ValueText").GetComponent<TMPro.TextMeshProUGUI>();
		departureValue = transform.Find("Departures/ValueText").GetComponent<TMPro.TextMeshProUGUI>();

		// The text fields are found before the base subscribes, so an update never sees them
		// unset.
		base.Initialize();
	}

	public override void UpdatePanel()
	{
		// The base runs first, because it can advance CurrentPage before the counts are read. "N0"
		// adds group separators, for example 12345 gives "12,345" in an English culture.
		base.UpdatePanel();
		arrivalsValue.text = Singleton<AirportController>.Instance.GetNbrOfPassengersAtAirport(Enums.TravelDirection.Arrival, CurrentPage).ToString("N0");
		departureValue.text = Singleton<AirportController>.Instance.GetNbrOfPassengersAtAirport(Enums.TravelDirection.Departure, CurrentPage).ToString("N0");
	}
}
