/*
 * Fills a destination display from a ticket, or switches it to a not-found state.
 * InitializeContainer must run first, because it finds the five text children and the not-found
 * object by name. The two setters then show one group and hide the other.
 */
using TMPro;
using UnityEngine;

public class DestinationDisplayUI : MonoBehaviour {
	private TextMeshProUGUI codeText;
	private TextMeshProUGUI destinationCityText;
	private TextMeshProUGUI destinationIATACodeText;
	private TextMeshProUGUI flightNbrText;
	private TextMeshProUGUI dateText;

	private GameObject notFoundText;

	public void InitializeContainer() {
		codeText = transform.Find("CodeText").GetComponent<TextMeshProUGUI>();
		destinationCityText = transform.Find("DestinationCityText").GetComponent<TextMeshProUGUI>();
		destinationIATACodeText = transform.Find("DestinationIATACodeText").GetComponent<TextMeshProUGUI>();
		flightNbrText = transform.Find("FlightNbrText").GetComponent<TextMeshProUGUI>();
		dateText = transform.Find("DateText").GetComponent<TextMeshProUGUI>();
		notFoundText = transform.Find("NotFoundText").gameObject;
	}

	public void SetValues(Ticket ticket) {
		codeText.text = "AB2";
		destinationCityText.text = ticket.route.ToAirport.city.cityName;
		destinationIATACodeText.text = ticket.route.ToAirport.airportIATACode;
		flightNbrText.text = ticket.flightNbr;
		// The date comes from the current world time, not from the ticket.
		dateText.text = TimeController.Instance.GetCurrentWorldTime().ToShortDateString();

		Utils.AttemptEnableDisableGameObject(codeText.gameObject, true);
		Utils.AttemptEnableDisableGameObject(destinationCityText.gameObject, true);
		Utils.AttemptEnableDisableGameObject(destinationIATACodeText.gameObject, true);
		Utils.AttemptEnableDisableGameObject(flightNbrText.gameObject, true);
		Utils.AttemptEnableDisableGameObject(dateText.gameObject, true);

		Utils.AttemptEnableDisableGameObject(notFoundText.gameObject, false);
	}

	public void SetAsNotFound() {
		// A null codeText means InitializeContainer has not run, so the whole display is hidden
		// instead of touching unset fields.
		if (codeText == null) {
			Utils.AttemptEnableDisableGameObject(this.gameObject, false);
			return;
		}

		codeText.text = "";
		destinationCityText.text = "";
		destinationIATACodeText.text = "";
		flightNbrText.text = "";
		dateText.text = "";

		Utils.AttemptEnableDisableGameObject(codeText.gameObject, false);
		Utils.AttemptEnableDisableGameObject(destinationCityText.gameObject, false);
		Utils.AttemptEnableDisableGameObject(destinationIATACodeText.gameObject, false);
		Utils.AttemptEnableDisableGameObject(flightNbrText.gameObject, false);
		Utils.AttemptEnableDisableGameObject(dateText.gameObject, false);

		Utils.AttemptEnableDisableGameObject(notFoundText.gameObject, true);
	}
}
