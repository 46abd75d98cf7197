/*
 * Fills a baggage tag for one transportable asset. InitializeContainer caches five text fields by
 * child name and must run first. SetContainerValues then writes the destination airport's name and
 * IATA code from the ticket's route, the owner's full name, and the asset's reference ID split
 * over two code lines.
 */
using TMPro;
using UnityEngine;

public class BaggageTicketContainerUI : MonoBehaviour
{
    TextMeshProUGUI airportNameText;
    TextMeshProUGUI fullNameText;
    TextMeshProUGUI upperCodeText;
    TextMeshProUGUI desitnationIATACode;
    TextMeshProUGUI lowerCodeText;

    public void InitializeContainer()
    {
        airportNameText = base.transform.Find("AirportNameText").GetComponent<TextMeshProUGUI>();
        fullNameText = base.transform.Find("FullNameText").GetComponent<TextMeshProUGUI>();
        upperCodeText = base.transform.Find("UpperCodeText").GetComponent<TextMeshProUGUI>();
        desitnationIATACode = base.transform.Find("DestinationIATACode").GetComponent<TextMeshProUGUI>();
        lowerCodeText = base.transform.Find("LowerCodeText").GetComponent<TextMeshProUGUI>();
    }

    public void SetContainerValues(TransportableAssetModel transportableAsset, Ticket passengerTicket)
    {
        airportNameText.text = passengerTicket.route.ToAirport.airportName;
        // The owner is looked up through the asset's owning parent reference ID, and its
        // PersonModel is used directly, so the owner must be findable by AirportController.
        fullNameText.text = Singleton<AirportController>.Instance.GetPersonByReferenceID<PersonController>(transportableAsset.owningParentReferenceID).PersonModel.FullName;
        // The upper line takes 8 characters from index 0 and the lower line takes 8 from index 8,
        // so "ABCDEFGH12345678" splits into "ABCDEFGH" and "12345678".
        upperCodeText.text = Utils.SafeSubstring(transportableAsset.ReferenceID, 0, 8);
        desitnationIATACode.text = passengerTicket.route.ToAirport.airportIATACode;
        lowerCodeText.text = Utils.SafeSubstring(transportableAsset.ReferenceID, 8, 8);
    }
}
