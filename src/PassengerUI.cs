/*
 * Drives the passenger detail panel: a passport, a departure boarding pass, an arrival ticket,
 * baggage tags and a needs display. Awake caches every text and image by its child name and then
 * deactivates the panel. LoadPanel stores the passenger, lets the base person panel load, fills
 * the fields through UpdatePanel, rebuilds the baggage tags and sets the needs. UpdatePanel can be
 * called again later to refresh the same passenger. A null passenger, or one with an empty
 * reference ID, hides the panel instead.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class PassengerUI : PersonUI
{
    /// <summary>
    /// Assigned in Awake; with more than one instance, the one that woke last is referenced.
    /// </summary>
    public static PassengerUI Instance;

	#region CACHED VARIABLES
    /// <summary>
    /// Set by LoadPanel and read by UpdatePanel and GenerateBaggageTags; UpdatePanel hides the
    /// panel while it is null.
    /// </summary>
    private PassengerController passenger;

    private TextMeshProUGUI passportLastNameText;
    private TextMeshProUGUI passportFirstMiddleNameText;
    private TextMeshProUGUI passportNbrText;
    private TextMeshProUGUI passportNationalityText;
    private TextMeshProUGUI passportAgeText;
    private TextMeshProUGUI passportGenderText;
    private TextMeshProUGUI passportWeightText;
    private TextMeshProUGUI passportHeightText;
    private TextMeshProUGUI passportLowerStripText;

    private Transform departureBoardingPass;
    private TextMeshProUGUI departureBoardingPassNameText;
    private TextMeshProUGUI departureBoardingPassFlightNbrText;
    private TextMeshProUGUI departureBoardingPassDateText;
    private TextMeshProUGUI departureBoardingPassTimeText;
    private TextMeshProUGUI departureBoardingPassSeatClassText;
    private TextMeshProUGUI departureBoardingPassSeatNbrText;
    private TextMeshProUGUI departureBoardingPassFromDestinationText;
    private TextMeshProUGUI departureBoardingPassFromDestinationIATACodeText;
    private TextMeshProUGUI departureBoardingPassToDestinationText;
    private TextMeshProUGUI departureBoardingPassToDestinationIATACodeText;
    private TextMeshProUGUI departureBoardingPassSequenceText;
    private TextMeshProUGUI departureBoardingPassBoardingTimeText;

    private TextMeshProUGUI departureTicketSeatClassText;
    private TextMeshProUGUI departureTicketSeatNbrText;
    private TextMeshProUGUI departureTicketNameText;
    private TextMeshProUGUI departureTicketFlightNbrText;
    private TextMeshProUGUI departureTicketFromDestinationText;
    private TextMeshProUGUI departureTicketToDestinationText;
    private TextMeshProUGUI departureTicketDateText;
    private TextMeshProUGUI departureTicketTimeText;
    private TextMeshProUGUI departureTicketSequenceText;

    private Image departureBoardingPassLogoBig;
    private Image departureBoardingPassLogoSmall;

    private Transform arrivalBoardingTicket;
    private TextMeshProUGUI arrivalTicketSeatClassText;
    private TextMeshProUGUI arrivalTicketSeatNbrText;
    private TextMeshProUGUI arrivalTicketNameText;
    private TextMeshProUGUI arrivalTicketFlightNbrText;
    private TextMeshProUGUI arrivalTicketFromDestinationText;
    private TextMeshProUGUI arrivalTicketToDestinationText;
    private TextMeshProUGUI arrivalTicketDateText;
    private TextMeshProUGUI arrivalTicketTimeText;
    private TextMeshProUGUI arrivalTicketSequenceText;
    private Image arrivalBoardingTicketLogoSmall;

    /// <summary>
    /// Instantiated once per checked-in bag; its root must carry a BaggageTicketContainerUI
    /// component, which GenerateBaggageTags reads right after creating it.
    /// </summary>
    public GameObject baggageTicketPrefab;
    private Transform baggageTicketTransform;

    private PersonNeedsUI passengerNeedsUI;

    #endregion

    #region FSM METHODS
    /// <summary>
    /// Looks up every child by exact name. Transform.Find returns null for a missing name, so a
    /// renamed child in the hierarchy makes the following GetComponent call throw and leaves the
    /// later references uncached.
    /// </summary>
    protected void Awake()
    {
        Instance = this;

        base.Awake();

        #region PASSPORT VARS
        Transform passportTransform = transform.Find("PassportText");
        passportLastNameText = passportTransform.Find("LastNameText").GetComponent<TextMeshProUGUI>();
        passportFirstMiddleNameText = passportTransform.Find("FirstMiddleNameText").GetComponent<TextMeshProUGUI>();
        passportNbrText = passportTransform.Find("PassportNbrText").GetComponent<TextMeshProUGUI>();
        passportNationalityText = passportTransform.Find("NationalityText").GetComponent<TextMeshProUGUI>();
        passportAgeText = passportTransform.Find("AgeText").GetComponent<TextMeshProUGUI>();
        passportGenderText = passportTransform.Find("GenderText").GetComponent<TextMeshProUGUI>();
        passportWeightText = passportTransform.Find("WeightText").GetComponent<TextMeshProUGUI>();
        passportHeightText = passportTransform.Find("HeightText").GetComponent<TextMeshProUGUI>();
        passportLowerStripText = passportTransform.Find("LowerStripText").GetComponent<TextMeshProUGUI>();
        #endregion

        #region DEPARTURE BOARDING PASS VARS
        departureBoardingPass = transform.Find("DepartureBoardingPass").transform;

        Transform depBoardingPassTextTransform = departureBoardingPass.Find("BoardingPassText");
        departureBoardingPassNameText = depBoardingPassTextTransform.Find("NameText").GetComponent<TextMeshProUGUI>();
        departureBoardingPassFlightNbrText = depBoardingPassTextTransform.Find("FlightNbrText").GetComponent<TextMeshProUGUI>();
        departureBoardingPassDateText = depBoardingPassTextTransform.Find("DateText").GetComponent<TextMeshProUGUI>();
        departureBoardingPassTimeText = depBoardingPassTextTransform.Find("TimeText").GetComponent<TextMeshProUGUI>();
        departureBoardingPassSeatClassText = depBoardingPassTextTransform.Find("SeatClassText").GetComponent<TextMeshProUGUI>();
        departureBoardingPassSeatNbrText = depBoardingPassTextTransform.Find("SeatNbrText").GetComponent<TextMeshProUGUI>();
        departureBoardingPassFromDestinationText = depBoardingPassTextTransform.Find("FromDestinationText").GetComponent<TextMeshProUGUI>();
        departureBoardingPassFromDestinationIATACodeText = depBoardingPassTextTransform.Find("FromDestinationIATACodeText").GetComponent<TextMeshProUGUI>();
        departureBoardingPassToDestinationText = depBoardingPassTextTransform.Find("ToDestinationText").GetComponent<TextMeshProUGUI>();
        departureBoardingPassToDestinationIATACodeText = depBoardingPassTextTransform.Find("ToDestinationIATACodeText").GetComponent<TextMeshProUGUI>();
        departureBoardingPassSequenceText = depBoardingPassTextTransform.Find("SequenceText").GetComponent<TextMeshProUGUI>();
        departureBoardingPassBoardingTimeText = depBoardingPassTextTransform.Find("BoardingTimeText").GetComponent<TextMeshProUGUI>();
        #endregion

        #region DEPARTURE BOARDING TICKET VARS
        // The departure ticket stub fields live under the same BoardingPassText child as the
        // boarding pass fields, so both sets share one parent lookup.
        departureTicketSeatClassText = depBoardingPassTextTransform.Find("TicketSeatClassText").GetComponent<TextMeshProUGUI>();
        departureTicketSeatNbrText = depBoardingPassTextTransform.Find("TicketSeatNbrText").GetComponent<TextMeshProUGUI>();
        departureTicketNameText = depBoardingPassTextTransform.Find("TicketNameText").GetComponent<TextMeshProUGUI>();
        departureTicketFlightNbrText = depBoardingPassTextTransform.Find("TicketFlightNbrText").GetComponent<TextMeshProUGUI>();
        departureTicketFromDestinationText = depBoardingPassTextTransform.Find("TicketFromDestinationText").GetComponent<TextMeshProUGUI>();
        departureTicketToDestinationText = depBoardingPassTextTransform.Find("TicketToDestinationText").GetComponent<TextMeshProUGUI>();
        departureTicketDateText = depBoardingPassTextTransform.Find("TicketDateText").GetComponent<TextMeshProUGUI>();
        departureTicketTimeText = depBoardingPassTextTransform.Find("TicketTimeText").GetComponent<TextMeshProUGUI>();
        departureTicketSequenceText = depBoardingPassTextTransform.Find("TicketSequenceText").GetComponent<TextMeshProUGUI>();

        departureBoardingPassLogoBig = departureBoardingPass.Find("BoardingPassLogoBig").transform.GetComponent<Image>();
        departureBoardingPassLogoSmall = departureBoardingPass.Find("BoardingPassLogoSmall").transform.GetComponent<Image>();
        #endregion

        #region ARRIVAL BOARDING TICKET VARS
        arrivalBoardingTicket = transform.Find("ArrivalBoardingTicket").transform;

        Transform arrTicketTextTransform = arrivalBoardingTicket.Find("BoardingPassText");
        arrivalTicketSeatClassText = arrTicketTextTransform.Find("TicketSeatClassText").GetComponent<TextMeshProUGUI>();
        arrivalTicketSeatNbrText = arrTicketTextTransform.Find("TicketSeatNbrText").GetComponent<TextMeshProUGUI>();
        arrivalTicketNameText = arrTicketTextTransform.Find("TicketNameText").GetComponent<TextMeshProUGUI>();
        arrivalTicketFlightNbrText = arrTicketTextTransform.Find("TicketFlightNbrText").GetComponent<TextMeshProUGUI>();
        arrivalTicketFromDestinationText = arrTicketTextTransform.Find("TicketFromDestinationText").GetComponent<TextMeshProUGUI>();
        arrivalTicketToDestinationText = arrTicketTextTransform.Find("TicketToDestinationText").GetComponent<TextMeshProUGUI>();
        arrivalTicketDateText = arrTicketTextTransform.Find("TicketDateText").GetComponent<TextMeshProUGUI>();
        arrivalTicketTimeText = arrTicketTextTransform.Find("TicketTimeText").GetComponent<TextMeshProUGUI>();
        arrivalTicketSequenceText = arrTicketTextTransform.Find("TicketSequenceText").GetComponent<TextMeshProUGUI>();

        arrivalBoardingTicketLogoSmall = arrivalBoardingTicket.Find("BoardingPassLogoSmall").transform.GetComponent<Image>();
        #endregion

        // Parent for the generated baggage tags; DestroyBaggageTags removes every child of it, so
        // any other child placed here would be destroyed too.
        baggageTicketTransform = transform.Find("BaggageTickets").GetComponent<Transform>();

        // Found under NeedsDisplay/Needs; both LoadPanel and UpdatePanel push the passenger's
        // needs into it.
        passengerNeedsUI = transform.Find("NeedsDisplay").Find("Needs").GetComponent<PersonNeedsUI>();

        #region TURN OFF AFTER INITIALIZATION
        // Deactivates the panel once its references are cached, so it stays hidden until something
        // activates it.
        gameObject.SetActive(false);
        #endregion
    }

    #endregion

    #region CLASS METHODS

    /// <summary>
    /// The passenger is stored before base.LoadPanel and UpdatePanel run, because UpdatePanel reads
    /// the field rather than a parameter.
    /// </summary>
    public void LoadPanel(PassengerController passenger)
    {
        // A null passenger or an empty reference ID counts as no passenger: the panel is hidden
        // and the previously stored passenger is left as it was.
        if (passenger == null || passenger.PersonModel.ReferenceID.Equals(""))
        {
            HidePanel();
            return;
        }
        this.passenger = passenger;

        base.LoadPanel(passenger);
        UpdatePanel();

        // Baggage tags are rebuilt only here, not in UpdatePanel, so bags checked in while the
        // panel stays open appear only after the next LoadPanel.
        GenerateBaggageTags();
        passengerNeedsUI.SetNeeds(passenger.PassengerModel.needs);
    }

	/// <summary>
	/// Can be called repeatedly for the stored passenger; each call recomputes every text and the
	/// visibility of both tickets.
	/// </summary>
	public override void UpdatePanel()
    {
        if (passenger == null || passenger.PassengerModel.ReferenceID.Equals(""))
        {
            HidePanel();
            return;
        }

        base.UpdatePanel();

        PassengerModel pm = passenger.PassengerModel;

        // Each passport line is a localized label followed by the model value, upper-cased where
        // the value is a name, country or gender.
        passportNbrText.text = LocalizationManager.GetLocalizedValue("PassengerUI.cs.key.50") + pm.passportNbr;
        passportLastNameText.text = LocalizationManager.GetLocalizedValue("PassengerUI.cs.key.51") + pm.lastName.ToUpper();
        passportFirstMiddleNameText.text = LocalizationManager.GetLocalizedValue("PassengerUI.cs.key.52") + pm.firstName.ToUpper();
        passportNationalityText.text = LocalizationManager.GetLocalizedValue("PassengerUI.cs.key.53") + pm.originCountry.ToUpper();
        passportAgeText.text = LocalizationManager.GetLocalizedValue("PassengerUI.cs.key.54") + pm.birthDate.ToShortDateString();
        passportGenderText.text = LocalizationManager.GetLocalizedValue("PassengerUI.cs.key.55") + LocalizationManager.GetGenericKeyFromEnum(pm.gender.ToString(), true).ToUpper();
        passportWeightText.text = LocalizationManager.GetLocalizedValue("PassengerUI.cs.key.56") + pm.Weight;
        passportHeightText.text = LocalizationManager.GetLocalizedValue("PassengerUI.cs.key.58") + pm.Height;

        // Builds the bottom passport strip by concatenation, then strips spaces and upper-cases
        // it. For example, country Chile (taking Chi as its first three characters), last name Ab
        // Cd, first name Ef, passport number x1 and reference ID r9 give P<CHIABCD<<EF, then
        // fifteen < characters, then X1<5CHIR9.
        StringBuilder newAssetName = new StringBuilder();
        string first3CountryLetters = Utils.SafeSubstring(pm.originCountry, 0, 3);
        newAssetName.Append("P<");
        newAssetName.Append(first3CountryLetters);
        newAssetName.Append(pm.lastName);
        newAssetName.Append("<<");
        newAssetName.Append(pm.firstName);
        newAssetName.Append("<<<<<<<<<<<<<<<");
        newAssetName.Append(pm.passportNbr);
        newAssetName.Append("<5");
        newAssetName.Append(first3CountryLetters);
        newAssetName.Append(pm.ReferenceID);

        passportLowerStripText.text = newAssetName.Replace(" ", string.Empty).ToString().ToUpper();

        // Both tickets are hidden first so a previous passenger's ticket cannot stay visible; at
        // most one of them is re-enabled below.
        Utils.AttemptEnableDisableGameObject(arrivalBoardingTicket.gameObject, false);
        Utils.AttemptEnableDisableGameObject(departureBoardingPass.gameObject, false);

        // A direction other than Departure or Arrival leaves both tickets hidden, so only the
        // passport and needs are shown.
        if (pm.travelDirection == Enums.TravelDirection.Departure)
        {
            // A departing passenger's boarding pass appears only after desk or self check-in, and
            // only when the flight can be resolved; otherwise both tickets stay hidden.
            if (pm.isCheckedIn || pm.isSelfCheckedIn)
            {
                CommercialFlightModel flight = pm.CurrentFlight;

                if (flight != null)
                {
                    Utils.AttemptEnableDisableGameObject(departureBoardingPass.gameObject, true);

                    // Last name Ab Cd and first name Ef print as AB CD/EF; unlike the passport
                    // strip, spaces are kept.
                    departureBoardingPassNameText.text = pm.lastName.ToUpper() + "/" + pm.firstName.ToUpper();
                    departureBoardingPassFlightNbrText.text = flight.departureFlightNbr;
                    // The printed date is built from the current world time's year and day with
                    // localized separators, not from the flight; the ticket stub below uses the
                    // flight's departure date.
                    departureBoardingPassDateText.text = LocalizationManager.GetLocalizedValue("PassengerUI.cs.key.68") + Singleton<TimeController>.Instance.GetCurrentWorldTime().year + LocalizationManager.GetLocalizedValue("PassengerUI.cs.key.69") + Singleton<TimeController>.Instance.GetCurrentWorldTime().day;
                    departureBoardingPassTimeText.text = Utils.GetTimeBasedOnUnitSystem(flight.departureTimeDT, GameSettingManager.AmPM, false);
                    departureBoardingPassSeatClassText.text = "A";
                    departureBoardingPassSeatNbrText.text = pm.currentPassengerTicket.seat;
                    departureBoardingPassFromDestinationText.text = pm.currentPassengerTicket.route.FromAirport.city.cityName;
                    departureBoardingPassFromDestinationIATACodeText.text = pm.currentPassengerTicket.route.FromAirport.airportIATACode;
                    departureBoardingPassToDestinationText.text = pm.currentPassengerTicket.route.ToAirport.city.cityName.ToUpper();
                    departureBoardingPassToDestinationIATACodeText.text = pm.currentPassengerTicket.route.ToAirport.airportIATACode;
                    departureBoardingPassSequenceText.text = pm.currentPassengerTicket.sequence;
                    departureBoardingPassBoardingTimeText.text = Utils.GetTimeBasedOnUnitSystem(flight.BoardingOpenTime, GameSettingManager.AmPM, false);

                    departureTicketSeatClassText.text = "A";
                    departureTicketSeatNbrText.text = pm.currentPassengerTicket.seat;
                    departureTicketNameText.text = Utils.SafeSubstring(pm.lastName.ToUpper() + "/" + pm.firstName.ToUpper(), 0, (pm.lastName.ToUpper() + "/" + pm.firstName.ToUpper()).Length);
                    departureTicketFlightNbrText.text = flight.departureFlightNbr;
                    departureTicketFromDestinationText.text = pm.currentPassengerTicket.route.FromAirport.city.cityName.ToUpper() + "/" + pm.currentPassengerTicket.route.FromAirport.airportIATACode;
                    departureTicketToDestinationText.text = pm.currentPassengerTicket.route.ToAirport.city.cityName.ToUpper() + "/" + pm.currentPassengerTicket.route.ToAirport.airportIATACode;
                    departureTicketDateText.text = flight.departureTimeDT.ToShortDateString();
                    departureTicketTimeText.text = Utils.GetTimeBasedOnUnitSystem(flight.departureTimeDT, GameSettingManager.AmPM, false);
                    departureTicketSequenceText.text = pm.currentPassengerTicket.sequence;

                    // Without an airline, the logo images keep whatever sprite they showed before.
                    if(flight.Airline != null)
                    {
                        departureBoardingPassLogoBig.sprite = flight.Airline.BusinessLogo;
                        departureBoardingPassLogoSmall.sprite = flight.Airline.BusinessLogo;
                    }
                }
                else
                {
                    Utils.AttemptEnableDisableGameObject(departureBoardingPass.gameObject, false);
                    Utils.AttemptEnableDisableGameObject(arrivalBoardingTicket.gameObject, false);
                }
            }
            else
            {
                Utils.AttemptEnableDisableGameObject(departureBoardingPass.gameObject, false);
                Utils.AttemptEnableDisableGameObject(arrivalBoardingTicket.gameObject, false);
            }
        }
        else if(pm.travelDirection == Enums.TravelDirection.Arrival)
        {
            // The arrival ticket is enabled before the flight lookup and hidden again below if no
            // flight is found.
            Utils.AttemptEnableDisableGameObject(arrivalBoardingTicket.gameObject, true);

            // CurrentFlight caches the flight after the first successful lookup, so repeated
            // refreshes do not query the air traffic controller again.
            CommercialFlightModel flight = pm.CurrentFlight;

            if (flight != null)
            {
                arrivalTicketSeatClassText.text = "A";
                arrivalTicketSeatNbrText.text = pm.currentPassengerTicket.seat;
                arrivalTicketNameText.text = Utils.SafeSubstring(pm.lastName.ToUpper() + "/" + pm.firstName.ToUpper(), 0, (pm.lastName.ToUpper() + "/" + pm.firstName.ToUpper()).Length);
                arrivalTicketFlightNbrText.text = flight.departureFlightNbr;
                // Any exception while walking the route to its airports and cities, such as a null
                // route, shows N/A in both destination fields instead of aborting the refresh.
                try
                {
                    arrivalTicketFromDestinationText.text = pm.currentPassengerTicket.route.FromAirport.city.cityName.ToUpper() + "/" + pm.currentPassengerTicket.route.FromAirport.airportIATACode;
                    arrivalTicketToDestinationText.text = pm.currentPassengerTicket.route.ToAirport.city.cityName.ToUpper() + "/" + pm.currentPassengerTicket.route.ToAirport.airportIATACode;
                }
                catch (Exception)
                {
                    arrivalTicketFromDestinationText.text = "N/A";
                    arrivalTicketToDestinationText.text = "N/A";
                }
                arrivalTicketDateText.text = flight.arrivalTimeDT.ToShortDateString();
                arrivalTicketTimeText.text = Utils.GetTimeBasedOnUnitSystem(flight.departureTimeDT, GameSettingManager.AmPM, false);
                arrivalTicketSequenceText.text = pm.currentPassengerTicket.sequence;

                if (flight.Airline != null)
                {
                    arrivalBoardingTicketLogoSmall.sprite = flight.Airline.BusinessLogo;
                }
            }
            else
            {
                Utils.AttemptEnableDisableGameObject(departureBoardingPass.gameObject, false);
                Utils.AttemptEnableDisableGameObject(arrivalBoardingTicket.gameObject, false);
            }
        }

        // Needs are set on every update, so each call to UpdatePanel brings the needs display in
        // line with the model.
        passengerNeedsUI.SetNeeds(pm.needs);
    }

    /// <summary>
    /// Old tags are destroyed, then one tag is created under BaggageTickets for each owned asset
    /// whose model is a TransportableAssetModel marked as checked in, filled with that bag and the
    /// passenger's current ticket. Null entries and other asset kinds are skipped.
    /// </summary>
    void GenerateBaggageTags()
    {
        DestroyBaggageTags();

        var assets = passenger.AssetHandler.ownedAssetsList;

        for (int i = 0; i < assets.Count; i++)
        {
            AssetController asset = assets[i];

            if (asset != null && asset.AssetModel is TransportableAssetModel && ((TransportableAssetModel)asset.AssetModel).hasBeenCheckedIn)
            {
                BaggageTicketContainerUI tmp_baggageTickContainerScript = Instantiate(baggageTicketPrefab, baggageTicketTransform).GetComponent<BaggageTicketContainerUI>();
                tmp_baggageTickContainerScript.InitializeContainer();
                // Local scale is set only after InitializeContainer, so it overrides whatever
                // scale parenting or initialization left on the tag.
                tmp_baggageTickContainerScript.transform.localScale = Vector3.one;
                tmp_baggageTickContainerScript.SetContainerValues(asset.AssetModel as TransportableAssetModel, passenger.PassengerModel.currentPassengerTicket);
            }
        }
    }

    void DestroyBaggageTags()
    {
        // Object.Destroy is deferred until the end of the frame, so childCount does not shrink
        // inside this loop and indexing by i reaches every child; the old tags remain alongside
        // the new ones until then.
        for (int i = 0; i < baggageTicketTransform.childCount; i++)
        {
            Destroy(baggageTicketTransform.GetChild(i).gameObject);
        }
    }

    #endregion
}
