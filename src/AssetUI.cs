/*
 * Shows a details panel for one transportable asset picked in the world. Awake registers the
 * static instance, looks up every text, image and button by fixed child path, and leaves the panel
 * inactive. LoadPanel fills the owner, flight number, logo and destination fields once, from the
 * owning passenger and the destination flight. It also draws a line to the asset's final waypoint,
 * wires the follow button and shows the panel. UpdatePanel refreshes the scan status, content,
 * container type, date and home airport code each time it runs. isLoaded lets HidePanel run the
 * base hide only after a LoadPanel call.
 */
using UnityEngine;
using TMPro;

public class AssetUI : GenericObjectPanelUI
{
	/// <summary>
	/// Assigned in Awake, so it holds whichever AssetUI woke last; other code reaches the panel
	/// through it.
	/// </summary>
	public static AssetUI Instance;

	TransportableAssetModel assetModel;

	DestinationDisplayUI destinationDisplays;
	UnityEngine.UI.Button followButton;
	TextMeshProUGUI ownerValueText;
	TextMeshProUGUI scannedValueText;
	TextMeshProUGUI typeValueText;
	TextMeshProUGUI contentValueText;

	UnityEngine.UI.Image airlineLogo;
	TextMeshProUGUI flightNbrText;
	TextMeshProUGUI dateText;
	TextMeshProUGUI departureIATACodeText;

	bool isLoaded;

	/// <summary>
	/// Every lookup below uses a fixed child name. If a child is renamed, Find returns null and the
	/// chained GetComponent throws.
	/// </summary>
	void Awake () {
		Instance = this;
		base.Awake ();
		destinationDisplays = transform.Find ("DestinationDisplay").GetComponent<DestinationDisplayUI> ();
		// The destination container is initialized before its FollowButton child is looked up.
		destinationDisplays.InitializeContainer ();
		followButton = destinationDisplays.transform.Find ("FollowButton").GetComponent<UnityEngine.UI.Button> ();

		Transform assetDataDisplay = transform.Find ("AssetDataDisplay").transform;
		Transform flightDataDisplay = transform.Find ("FlightDataDisplay").transform;

		ownerValueText = assetDataDisplay.Find ("OwnerValueText").GetComponent<TextMeshProUGUI> ();
		scannedValueText = assetDataDisplay.Find ("ScannedValueText").GetComponent<TextMeshProUGUI> ();
		typeValueText = assetDataDisplay.Find ("TypeValueText").GetComponent<TextMeshProUGUI> ();
		contentValueText = assetDataDisplay.Find ("ContentValueText").GetComponent<TextMeshProUGUI> ();

		flightNbrText = flightDataDisplay.Find ("FlightNbrText").GetComponent<TextMeshProUGUI> ();
		airlineLogo = flightDataDisplay.Find ("AirlineLogo").GetComponent<UnityEngine.UI.Image> ();
		dateText = flightDataDisplay.Find ("DateText").GetComponent<TextMeshProUGUI> ();
		departureIATACodeText = flightDataDisplay.Find ("DepartureIATACodeText").GetComponent<TextMeshProUGUI> ();
		// The panel starts hidden and becomes visible only through ShowPanel in LoadPanel.
		gameObject.SetActive (false);
	}

	public void LoadPanel (TransportableAssetController assetController) {
		this.assetModel = assetController.TransportableAssetModel;
		// The controller is stored in the base-class fields positionUpdated and highlighter, and
		// the offsets place the panel 250 units along X from it.
		positionUpdated = assetController;
		highlighter = assetController;
		offsetX = 250f;
		offsetY = 0f;
		updateTextFrequency = 1f;

		// The cast gives null when the owner is missing or is not a passenger, and that leads to
		// the not-found branch below.
		PassengerController passenger = AirportController.Instance.GetPersonByReferenceID<PersonController>(assetModel.owningParentReferenceID) as PassengerController;
		if (passenger != null) {
			destinationDisplays.SetValues (passenger.PassengerModel.currentPassengerTicket);
			ownerValueText.text = passenger.PersonModel.FullName;
			flightNbrText.text = passenger.PassengerModel.currentPassengerTicket.flightNbr;

			CommercialFlightModel flight = AirTrafficController.Instance.GetFlightByReferenceID<CommercialFlightModel> (assetModel.destinationObjectReferenceID);
			// If the flight or its airline is missing, the logo keeps the sprite it already had.
			if(flight != null && flight.Airline != null) {
				airlineLogo.sprite = flight.Airline.BusinessLogoInv;
			}
		} else {
			destinationDisplays.SetAsNotFound ();
			ownerValueText.text = LocalizationManager.GetLocalizedValue("AssetUI.cs.key.18");
			flightNbrText.text = LocalizationManager.GetLocalizedValue("AssetUI.cs.key.18");
		}

		if(assetController.finalWaypoint != null) {
			ConnectionLineController.Instance.SpawnMovingConnectionLineWithStaticAnchorPoint (assetController.finalWaypoint.worldPosition, assetController, SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow);
		}

		// Listeners are cleared first so that a button click does not also run delegates from
		// earlier loads; each delegate captures its own assetController.
		followButton.onClick.RemoveAllListeners ();
		followButton.onClick.AddListener (delegate {
			CameraController.Instance.SetTargetToFollow(true, assetController);
		});

		ShowPanel (true);
		isLoaded = true;
	}

	public override void HidePanel () {
		if (isLoaded) {
			base.HidePanel ();
			isLoaded = false;
		}
	}

	public override void UpdatePanel () {
		// A missing model or an empty ReferenceID both mean there is no asset to show, so the
		// panel hides itself.
		if(assetModel == null || assetModel.ReferenceID.Equals("")) {
			HidePanel ();
			return;
		}

		// Example with threatLevel 2, maxTierScanned 1 and no false positive. The first test fails
		// because 2 > 1, the second fails because the tier is not 0, and the third matches, so key
		// 1 is shown with details and "(?)". With threatLevel 3 and tier 2 every test fails and
		// the field reads "no".
		bool hasScanDetails = false;
		bool hideQuestionMark = true;
		if(assetModel.threatLevel <= assetModel.maxTierScanned && !assetModel.falsePositive) {
			scannedValueText.text = LocalizationManager.GetLocalizedValue("generic.key.yes");
			hasScanDetails = true;
		} else if (assetModel.threatLevel > 0 && assetModel.maxTierScanned == 0) {
			scannedValueText.text = LocalizationManager.GetLocalizedValue("AssetUI.cs.key.0");
		} else if((assetModel.threatLevel > 1 && assetModel.maxTierScanned == 1) || assetModel.falsePositive) {
			scannedValueText.text = LocalizationManager.GetLocalizedValue("AssetUI.cs.key.1");
			hasScanDetails = true;
			hideQuestionMark = false;
		} else {
			scannedValueText.text = LocalizationManager.GetLocalizedValue("generic.key.no");
		}
		
		// Content is revealed only in the first and third scan branches, and "(?)" is appended
		// only in the third one.
		contentValueText.text = hasScanDetails ? LocalizationManager.GetGenericKeyFromEnum<Enums.DeliveryContentType> (assetModel.contentType).ToUpper () + (!hideQuestionMark ? "(?)" : "") : LocalizationManager.GetLocalizedValue ("AssetUI.cs.key.18") ;
		typeValueText.text = LocalizationManager.GetGenericKeyFromEnum<Enums.DeliveryContainerType> (assetModel.containerType).ToUpper ();
		dateText.text = TimeController.Instance.GetCurrentWorldTime ().ToLongDateTimeString (false);
		departureIATACodeText.text = GameDataController.GetUpdatedPlayerSessionProfileData ().playerAirport.airportIATACode;
	}
}
