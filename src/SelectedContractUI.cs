/*
 * Shows one business contract sheet and reuses the same sheet for a staff union wage offer. Awake
 * caches child elements by their fixed names and wires the buttons. SetContractPanelValues moves
 * the panel under a parent, fills the body text through SetPanelValues and picks the button
 * layout: sign/reject for an unaccepted contract, negotiate/cancel for an accepted one. The stored
 * businessReferenceID links the shown business to the accept, reject and cancel actions.
 * ShowUnionPanel swaps the text area for the union sub-panel, and WaitForUnionAnswer and
 * RotateArrow share the awaitingResponse flag while an offer is pending. Closing goes through
 * ToggleSelectedContract, which can hold the panel open to ask about a strike.
 */
using System;
using System.Collections;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every child reference is found by a fixed hierarchy name in Awake. Renaming a child makes
/// Transform.Find return null, and the GetComponent call on that null then throws.
/// </summary>
public class SelectedContractUI : Singleton<SelectedContractUI>
{
	/// <summary>
	/// The sub-panels must be cached before ToggleSelectedContract(false) runs, because that method
	/// uses negotiationPanel and unionPanel. The original parent is recorded only after that, as
	/// the last step.
	/// </summary>
	void Awake()
    {
        base.Awake();
        headerText = transform.Find("HeaderText").GetComponent<TextMeshProUGUI>();
        businessLogo = transform.Find("BusinessLogo").GetComponent<Image>();
        textArea = transform.Find("TextArea");
        textAreaText = textArea.Find("TextAreaText").GetComponent<TextMeshProUGUI>();
        cancelationText = textArea.Find("CancelationText").GetComponent<TextMeshProUGUI>();
        signedDateText = textArea.Find("DateSignedText").GetComponent<TextMeshProUGUI>();
        // The close button goes through ToggleSelectedContract so the negotiation panel is hidden
        // and the union strike prompt still applies.
        transform.Find("CloseButton").GetComponent<SimpleButton>().OnClick = () => ToggleSelectedContract(false);
        signArea = transform.Find("SignArea").transform;
        CEOsignature = signArea.Find("CEOSignature");
        CEOSignatureName = signArea.Find("CEOSignatureName").GetComponent<TextMeshProUGUI>();
        businessSignature = signArea.Find("BusinessSignature");
        businessSignatureName = signArea.Find("BusinessSignatureName").GetComponent<TextMeshProUGUI>();

        // The sign area buttons are optional. Without an AcceptButton child, acceptBtn,
        // acceptText, loadingIcon, rejectBtn and cancelBtn stay null, and the null checks in
        // SetContractPanelValues depend on that.
        if (signArea.Find("AcceptButton") != null)
        {
            acceptBtn = signArea.Find("AcceptButton").GetComponent<Button>();
            acceptBtn.colors = DataPlaceholderColors.Instance.GetColorBlockBasedOnEnum(Enums.Colors.lightGreen, true);
            acceptText = acceptBtn.GetComponentInChildren<TextMeshProUGUI>();

            loadingIcon = acceptBtn.transform.Find("LoadingIcon").GetComponent<Image>();
            Utils.AttemptEnableDisableGameObject(loadingIcon.gameObject, false);

            rejectBtn = signArea.Find("RejectButton").GetComponent<Button>();
            rejectBtn.colors = DataPlaceholderColors.Instance.GetColorBlockBasedOnEnum(Enums.Colors.lightRed, true);

            cancelBtn = signArea.Find("CancelButton").GetComponent<Button>();
            cancelBtn.colors = DataPlaceholderColors.Instance.GetColorBlockBasedOnEnum(Enums.Colors.gray, true);

            acceptBtn.onClick.AddListener(() => AcceptContract());
            // The lambda reads the businessReferenceID field when it is clicked, not when it is
            // added. A reject therefore always targets the business shown most recently.
            rejectBtn.onClick.AddListener(() => RejectContract(businessReferenceID));
            cancelBtn.onClick.AddListener(() => CancelContract());
        }

        // Passing true includes inactive children, so each sub-panel is found even while it starts
        // hidden.
        negotiationPanel = base.GetComponentInChildren<NegotiationUI>(true);
        negotiationPanel.Initialize();
        unionPanel = base.GetComponentInChildren<UnionPanelUI>(true);
        unionPanel.Initialize();

        ToggleSelectedContract(false);
        // This is the fallback parent for SetContractPanelValues when no parent is given.
        // ShowUnionPanel always returns the panel here.
        defaultParentTransform = transform.parent;
    }

    /// <summary>
    /// A null business hides the panel and clears the stored ID. The valid flag only decides
    /// whether the sign button can be pressed; reject stays pressable either way.
    /// </summary>
    public void SetContractPanelValues(BusinessModel business, bool valid, Transform parent)
    {
        if (business == null)
        {
            ToggleSelectedContract(false);
            businessReferenceID = "";
            return;
        }

        ContractModel contract = business.contract;

        // Setting anchoredPosition to zero after reparenting puts the panel's pivot on its anchor
        // reference point inside the new parent. That centres it for centred anchors.
        transform.SetParent(parent == null ? defaultParentTransform : parent);
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        // Accept, reject and cancel all find the business again through this ID rather than
        // holding the model.
        businessReferenceID = business.referenceID;

        // These reset any state left by an earlier union view: the text area comes back, the union
        // panel and spinner are hidden, and negotiation closes.
        Utils.AttemptEnableDisableGameObject(textArea.gameObject, true);
        Utils.AttemptEnableDisableGameObject(unionPanel.gameObject, false);
        if (loadingIcon != null)
            Utils.AttemptEnableDisableGameObject(loadingIcon.gameObject, false);
        negotiationPanel.ShowHidePanel(false);

        // The panel is opened before SetPanelValues because ToggleSelectedContract clears the
        // Enter handler. SetPanelValues then sets that handler again, so swapping the two calls
        // would lose the Enter binding.
        ToggleSelectedContract(status: true);

        SetPanelValues(business);

        // There are three outcomes: no accept button means only the text is filled, an unaccepted
        // contract gets the sign layout, and an accepted one gets the negotiate/cancel layout.
        if (acceptBtn != null && !contract.isAccepted)
        {
            //Sign contract
            acceptBtn.onClick.RemoveAllListeners();
            // The listener is reset because the negotiation branch and ShowUnionPanel both replace
            // the accept action. Without the reset, their handlers would also fire on a sign
            // click.
            acceptBtn.onClick.AddListener(() => AcceptContract());

            Utils.AttemptEnableDisableGameObject(acceptBtn.gameObject, true);
            Utils.AttemptEnableDisableGameObject(rejectBtn.gameObject, true);
            Utils.AttemptEnableDisableGameObject(cancelBtn.gameObject, false);

            Utils.AttemptEnableDisableGameObject(cancelationText.gameObject, false);
            Utils.AttemptEnableDisableGameObject(CEOsignature.gameObject, false);
            Utils.AttemptEnableDisableGameObject(businessSignature.gameObject, false);

            acceptBtn.interactable = valid;
            acceptText.text = LocalizationManager.GetLocalizedValue("generic.key.sign");
            acceptBtn.colors = DataPlaceholderColors.Instance.GetColorBlockBasedOnEnum(Enums.Colors.green, true);
            rejectBtn.interactable = true;
        }
        else if (acceptBtn != null && contract.isAccepted)
        {
            //Negotiation panel
            if (contract.negotiationActive)
            {
                // For an accepted contract the accept button is reused as the negotiation trigger,
                // and it is shown only while negotiation is active.
                Utils.AttemptEnableDisableGameObject(acceptBtn.gameObject, true);
                acceptBtn.colors = DataPlaceholderColors.Instance.GetColorBlockBasedOnEnum(Enums.Colors.orange, true);
                acceptBtn.onClick.RemoveAllListeners();
                acceptBtn.onClick.AddListener(() =>
                {
                    //Awaken negotiation panel
                    negotiationPanel.ShowHidePanel(true);
                    negotiationPanel.SetValues(business);
                });
                acceptText.text = LocalizationManager.GetLocalizedValue("SelectedContractUI.cs.key.0");
                acceptBtn.interactable = true;

                // During an oil crisis a fuel supplier's button stays visible but cannot be
                // pressed, so its contract cannot be renegotiated.
                if ((Singleton<IncidentController>.Instance.IsIncidentActive(Enums.IncidentType.OilCrisis) && business is AviationFuelSupplierModel))
                {
                    acceptBtn.interactable = false;
                }
            }
            else
            {
                Utils.AttemptEnableDisableGameObject(acceptBtn.gameObject, false);
            }

            Utils.AttemptEnableDisableGameObject(rejectBtn.gameObject, false);
            Utils.AttemptEnableDisableGameObject(cancelBtn.gameObject, true);

            Utils.AttemptEnableDisableGameObject(cancelationText.gameObject, true);
            Utils.AttemptEnableDisableGameObject(CEOsignature.gameObject, true);
            Utils.AttemptEnableDisableGameObject(businessSignature.gameObject, true);
            // This overwrites the underscore placeholder that SetPanelValues wrote a few steps
            // earlier with the real signing date.
            signedDateText.text = LocalizationManager.GetLocalizedValueVariables("selectedcontractui.cs.key.contract-signed-on", contract.signDate.ToShortDateString());
        }
        // The open sound plays in every non-null case, including when there is no accept button.
        Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.OpenContract);
    }

    /// <summary>
    /// Holds the reference ID of the business on screen. It is an empty string after the panel is
    /// shown with no business.
    /// </summary>
    private string businessReferenceID = "";

    #region Set Values
    /// <summary>
    /// Builds the whole body text in one StringBuilder and then sets the signature lines. The
    /// shared introduction comes first, then a block chosen by the business subtype; a subtype
    /// matching none of the branches gets only the shared text.
    /// </summary>
    private void SetPanelValues(BusinessModel business)
    {
        StringBuilder stringBuilder = new StringBuilder();

        if (business == null)
        {
            Utils.AttemptEnableDisableGameObject(businessLogo.gameObject, false);
            headerText.text = "";
            textAreaText.text = "";
            cancelationText.text = "";
            signedDateText.text = "";
            Utils.AttemptEnableDisableGameObject(signArea.gameObject, false);
            return;
        }

        // The handler is cleared before AcceptContract is added, so reopening the panel never
        // stacks several subscriptions and Enter triggers one accept.
        Singleton<PlayerInputController>.Instance.onEnterButton = null;
        Singleton<PlayerInputController>.Instance.onEnterButton += AcceptContract;

        Utils.AttemptEnableDisableGameObject(businessLogo.gameObject, true);
        businessLogo.sprite = business.BusinessLogo;
        headerText.text = LocalizationManager.GetLocalizedValue("selectedcontractui.cs.key.header").ToUpper();

        //Common stuff for selected contract object
        stringBuilder.AppendLine("");
        stringBuilder.AppendLine(LocalizationManager.GetLocalizedValueVariables("selectedcontractui.cs.key.text.1", business.businessName, GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport.airportName));
        stringBuilder.AppendLine("");
        stringBuilder.AppendLine(Utils.SafeSubstring(business.businessDescription, 0, 675));
        stringBuilder.AppendLine("");
        stringBuilder.AppendLine(LocalizationManager.GetLocalizedValue("selectedcontractui.cs.key.text.2"));
        stringBuilder.AppendLine("");
        stringBuilder.AppendLine(LocalizationManager.GetLocalizedValue("selectedcontractui.cs.key.text.3"));
        stringBuilder.AppendLine("");

        float supplierDiscount = Singleton<ProgressionManager>.Instance.GetStaticModifier(Enums.SpecificProjectType.SupplierDiscount);
        // The modifier is a price multiplier, and the text shows its complement as a percentage.
        // For example, a modifier of 0.9 gives 1 − 0.9 = 0.1, which "P0" formats as 10% with no
        // decimals, shown after a minus sign. Only the supplier branches add this line, and only
        // when the modifier is below 1.
        string discountString = Utils.TextSprite(11, Color.black, 20) + " -" + (1 - supplierDiscount).ToString("P0");

        if (business is ContractorModel contractor)
        {
            // The difference strings are appended right after each price. Contractors use index 0,
            // for the hourly cost per contractor.
            string[] differenceValues = contractor.GetNegotiatedDifferenceValues();

            stringBuilder.AppendLine(LocalizationManager.GetLocalizedValueVariables("selectedcontractui.cs.key.contractor.text.1", Utils.ToBold(contractor.maxContractors.ToString())));
            stringBuilder.AppendLine(LocalizationManager.GetLocalizedValueVariables("selectedcontractui.cs.key.contractor.text.2", Utils.ToBold(Utils.GetCurrencyFormat(contractor.HourlyCostPerContractor, "C1"))) + differenceValues[0]);
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine(LocalizationManager.GetLocalizedValue("selectedcontractui.cs.key.contractor.text.3"));
            //Signing button at the bottom right
            signArea.gameObject.SetActive(true);
        }
        else if (business is AviationFuelSupplierModel fuelSupplier)
        {
            bool oilShockActive = Singleton<IncidentController>.Instance.IsIncidentActive(Enums.IncidentType.OilCrisis);
            string[] differenceValues = fuelSupplier.GetNegotiatedDifferenceValues();

            // Because + binds tighter than ?:, the difference suffix belongs only to the normal
            // branch. During an oil crisis the price shows in bold light red with no difference.
            // Index 0 is Avgas and index 1 is JetA1.
            stringBuilder.AppendLine("- " + LocalizationManager.GetLocalizedValueVariables("selectedcontractui.cs.key.fuel.text.1", Enums.FuelType.Avgas100LL.ToString().ToUpper(), oilShockActive ? Utils.ToBold(Utils.ColoredSingleText(Utils.GetCurrencyFormat(fuelSupplier.CostPerLiterAvgas100LL, "C2"), DataPlaceholderColors.Instance.lightRed)) : Utils.ToBold(Utils.GetCurrencyFormat(fuelSupplier.CostPerLiterAvgas100LL, "C2")) + differenceValues[0]));
            stringBuilder.AppendLine("- " + LocalizationManager.GetLocalizedValueVariables("selectedcontractui.cs.key.fuel.text.1", Enums.FuelType.JetA1.ToString().ToUpper(), oilShockActive ? Utils.ToBold(Utils.ColoredSingleText(Utils.GetCurrencyFormat(fuelSupplier.CostPerLiterJetA1, "C2"), DataPlaceholderColors.Instance.lightRed)) : Utils.GetCurrencyFormat(fuelSupplier.CostPerLiterJetA1, "C2") + differenceValues[1]));

            if (supplierDiscount < 1)
            {
                stringBuilder.AppendLine(discountString);
            }

            stringBuilder.AppendLine("");
            stringBuilder.AppendLine(LocalizationManager.GetLocalizedValueVariables("selectedcontractui.cs.key.fuel.text.2", Utils.ToBold(fuelSupplier.fuelQuantityPerDelivery.ToString())));
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine(LocalizationManager.GetLocalizedValue("selectedcontractui.cs.key.fuel.text.4"));
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine(LocalizationManager.GetLocalizedValue("selectedcontractui.cs.key.fuel.text.5"));

            // During an oil crisis a warning framed by dashed rules is added under the fuel terms.
            if (oilShockActive)
            {
                stringBuilder.AppendLine("");
                stringBuilder.AppendLine("------------------------------------------");
                stringBuilder.AppendLine(Utils.ColoredSingleText(LocalizationManager.GetLocalizedValue("SelectedContractUI.cs.key.3"), DataPlaceholderColors.Instance.lightRed));
                stringBuilder.AppendLine("------------------------------------------");
            }
        }
        else if (business is AirlineModel airline)
        {
            stringBuilder.AppendLine(LocalizationManager.GetLocalizedValueVariables("selectedcontractui.cs.key.airline.text.1", business.businessName));
            stringBuilder.AppendLine();
            stringBuilder.AppendLine(LocalizationManager.GetLocalizedValue("selectedcontractui.cs.key.airline-types"));
            stringBuilder.AppendLine();
            // Each size is listed separately, with blank lines between them. Sizes with no
            // aircraft add nothing apart from their blank separator line.
            SetAircraftBySize(Enums.ThreeStepScale.Small, stringBuilder, airline);
            stringBuilder.AppendLine();
            SetAircraftBySize(Enums.ThreeStepScale.Medium, stringBuilder, airline);
            stringBuilder.AppendLine();
            SetAircraftBySize(Enums.ThreeStepScale.Large, stringBuilder, airline);
        }
        else if (business is FranchiseModel franchise)
        {
            stringBuilder.AppendLine("• " + LocalizationManager.GetLocalizedValueVariables("requirements.key.area", franchise.ReqSqrMeterAreaText));

            if (franchise.itemRequirements != null)
            {
                foreach (ItemRequirement itemRequirement in franchise.itemRequirements)
                {
                    // The plural object name is used only when the amount is above 1. For example,
                    // an amount of 1 uses the singular name and 2 uses the plural, both in lower
                    // case.
                    stringBuilder.AppendLine("• " + LocalizationManager.GetLocalizedValueVariables("selectedcontractui.cs.key.franchise.text.1", itemRequirement.amount.ToString(), itemRequirement.amount > 1 ? LocalizationManager.GetObjectPluralNameKeyFromEnum(itemRequirement.item).ToLower() : LocalizationManager.GetObjectNameKeyFromEnum(itemRequirement.item).ToLower()));
                }
            }

            stringBuilder.AppendLine("• " + LocalizationManager.GetLocalizedValueVariables("selectedcontractui.cs.key.franchise.text.4", franchise.expectedSales.ToString(), Utils.GetCurrencyFormat(franchise.completionBonus, "C0")));
            stringBuilder.AppendLine();
            // The rent line combines the offered rent per square metre, the required area, the
            // expected hourly rent and the passenger sales share, formatted as a whole percentage.
            stringBuilder.AppendLine(LocalizationManager.GetLocalizedValueVariables("selectedcontractui.cs.key.franchise.text.3", Utils.GetCurrencyFormat(franchise.offeredRentPerSqrMeter, "C0"), franchise.ReqSqrMeterAreaText, Utils.GetCurrencyFormat(franchise.ExpectedHourlyRent, "C0"), franchise.PassengerSalesPercentage.ToString("P0")));
        }
        else if (business is CateringFoodSupplierModel cateringSupplier)
        {
            string[] differenceValues = cateringSupplier.GetNegotiatedDifferenceValues();

            stringBuilder.AppendLine(LocalizationManager.GetLocalizedValueVariables("selectedcontractui.cs.key.catering-price", Utils.ToBold(Utils.GetCurrencyFormat(cateringSupplier.CostPerFood, "C2")) + differenceValues[0]));

            if (supplierDiscount < 1)
            {
                stringBuilder.AppendLine(discountString);
            }

            stringBuilder.AppendLine("");
            stringBuilder.AppendLine(LocalizationManager.GetLocalizedValueVariables("selectedcontractui.cs.key.catering-orders", Utils.ToBold(cateringSupplier.foodQuantityPerDelivery.ToString())));
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine(LocalizationManager.GetLocalizedValueVariables("selectedcontractui.cs.key.catering-reorder", "10"));
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine(LocalizationManager.GetLocalizedValue("selectedcontractui.cs.key.catering-payment"));

        }
        else if (business is DeicingFluidSupplierModel deicingFluidSupplier)
        {
            string[] differenceValues = deicingFluidSupplier.GetNegotiatedDifferenceValues();

            stringBuilder.AppendLine(LocalizationManager.GetLocalizedValueVariables("selectedcontractui.cs.key.de-icing-fluid-price", Utils.ToBold(Utils.GetCurrencyFormat(deicingFluidSupplier.CostPerLiter, "C2")) + differenceValues[0]));

            if (supplierDiscount < 1)
            {
                stringBuilder.AppendLine(discountString);
            }
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine(LocalizationManager.GetLocalizedValueVariables("selectedcontractui.cs.key.de-icing-fluid-orders", Utils.ToBold(deicingFluidSupplier.deicingFluidQuantityPerDelivery.ToString())));
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine(LocalizationManager.GetLocalizedValueVariables("selectedcontractui.cs.key.de-icing-fluid-reorder", "10"));
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine(LocalizationManager.GetLocalizedValue("selectedcontractui.cs.key.de-icing-fluid-payment"));
        }

        // An accepted franchise gets an extra notice after its terms.
        if (business is FranchiseModel && business.contract.isAccepted)
        {
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine(LocalizationManager.GetLocalizedValue("selectedcontractui.cs.key.contract-not-completed"));
        }

        textAreaText.text = stringBuilder.ToString();
        // A blank date line is shown until a contract is signed. SetContractPanelValues and
        // AcceptContractCoroutine replace it with a real date.
        signedDateText.text = LocalizationManager.GetLocalizedValueVariables("selectedcontractui.cs.key.contract-signed-on", "__________");
        // The CEO line names the player and their airport. The other line names the business's
        // contact person.
        CEOSignatureName.text = LocalizationManager.GetLocalizedValueVariables("SelectedContractUI.cs.key.ceo-signature", GameDataController.GetUpdatedPlayerSessionProfileData().PlayerFullName, GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport.airportName);
        businessSignatureName.text = LocalizationManager.GetLocalizedValueVariables("SelectedContractUI.cs.key.key-signature", business.businessContactName);
    }

    /// <summary>
    /// Writes one size block: a bold size name with the payment per flight in brackets, then one
    /// line per aircraft. An empty fleet writes nothing. Only aircraft that OwnsDLCAircraft accepts
    /// are listed, so a fleet of two where one is rejected gives the header plus one line; if none
    /// pass, the header stands alone.
    /// </summary>
    private void SetAircraftBySize(Enums.ThreeStepScale size, StringBuilder stringBuilder, AirlineModel airlineModel)
    {
        var fleet = airlineModel.AircraftFleetBySize(size);
        if (fleet.Count > 0)
        {
            stringBuilder.Append(Utils.ToBold(LocalizationManager.GetGenericKeyFromEnum<Enums.ThreeStepScale>(size)));
            stringBuilder.AppendFormat(" ({0}", Utils.GetCurrencyFormat(airlineModel.GetPaymentPerFlight(size), "C0"));
            stringBuilder.Append(" ");
            stringBuilder.Append(LocalizationManager.GetLocalizedValue("generic.key.per-flight"));
            stringBuilder.AppendLine(")");

            for (int i = 0; i < fleet.Count; i++)
            {
                string fleetAircraft = fleet[i];
                bool hasDLCAircraft = AirTrafficController.OwnsDLCAircraft(fleetAircraft);
                if (hasDLCAircraft)
                {
                    stringBuilder.AppendLine("- " + fleetAircraft);
                }
                   
            }
        }
    }
    #endregion

    #region Contract Actions
    /// <summary>
    /// StartCoroutine runs the coroutine up to its first yield before returning. The acceptance
    /// check and the BusinessController call therefore happen before both buttons are disabled. If
    /// the check fails, the buttons stay disabled until the panel is filled again.
    /// </summary>
    private void AcceptContract()
    {
        StartCoroutine(AcceptContractCoroutine());
        acceptBtn.interactable = false;
        rejectBtn.interactable = false;
    }

    /// <summary>
    /// Mouse input is blocked for the whole sequence and released at the end of both branches.
    /// Realtime waits ignore Time.timeScale, so the 0.25 s and 0.5 s steps run even while the game
    /// is paused or sped up. About 0.75 s after acceptance, the other panels are refreshed and the
    /// sheet closes.
    /// </summary>
    IEnumerator AcceptContractCoroutine()
    {
        PlayerInputController.allowPlayerMouseInput = false;
        if (SingletonNonDestroy<BusinessController>.Instance.CanAcceptBusiness(businessReferenceID))
        {
            SingletonNonDestroy<BusinessController>.Instance.AcceptContract(businessReferenceID);
            yield return new WaitForSecondsRealtime(0.25f);
            // The signing date comes from the in-game world time, not from the system clock.
            signedDateText.text = LocalizationManager.GetLocalizedValueVariables("selectedcontractui.cs.key.contract-signed-on", Singleton<TimeController>.Instance.GetCurrentWorldTime().ToShortDateString());
            CEOsignature.gameObject.SetActive(true);
            businessSignature.gameObject.SetActive(true);

            Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.SignContract);
            yield return new WaitForSecondsRealtime(0.5f);
            UpdateOtherPanels();
            ToggleSelectedContract(false);
        }
        else
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("selectedcontractui.cs.key.contract-already-signed"), false, TextAlignmentOptions.Center);
        }
        PlayerInputController.allowPlayerMouseInput = true;
    }

    /// <summary>
    /// Refreshes only the first open panel in this order: the economy view's contract list, then
    /// the business room contract panel, which is closed, then the construction panel.
    /// </summary>
    private void UpdateOtherPanels()
    {
        if (EconomyPanelUI.Instance != null && EconomyPanelUI.Instance.isDisplayed)
        {
            ContractPanelUI.Instance.UpdatePanel();
        }
        else if (BusinessRoomUI.Instance.contractPanelOpen)
        {
            BusinessRoomUI.Instance.HidePanel();
            BusinessRoomUI.Instance.CloseContractPanel();
        }
        else if (ConstructionPanelUI.Instance != null && ConstructionPanelUI.Instance.isDisplayed)
        {
            ConstructionPanelUI.Instance.SetPanelInteractionStatus();
        }
    }

    /// <summary>
    /// The parameter receives the field's value at click time. Rejection itself is left to
    /// ContractPanelUI after this panel hides.
    /// </summary>
    private void RejectContract(string businessReferenceID)
    {
        ToggleSelectedContract(false);
        ContractPanelUI.Instance.RejectContract(businessReferenceID);
    }

    /// <summary>
    /// Nothing changes until the player confirms. The answer is passed to AttemptCancelContract.
    /// </summary>
    public void CancelContract()
    {
        DialogPanel.Instance.ShowQuestionPanel(AttemptCancelContract, LocalizationManager.GetLocalizedValue("selectedcontractui.cs.key.cancel-contract"), true, true);
    }

    /// <summary>
    /// A "no" answer does nothing. On "yes", the contract list handles cancellation when it is
    /// displayed. Otherwise the business is looked up by ID and cancelled only if CanCancelContract
    /// allows it; if the check fails, the panel is still hidden and nothing else happens. A failed
    /// lookup just hides the dialog.
    /// </summary>
    private void AttemptCancelContract(bool value)
    {
        if (value)
        {
            ToggleSelectedContract(false);

            if (ContractPanelUI.Instance != null && ContractPanelUI.Instance.isDisplayed)
            {
                ContractPanelUI.Instance.CancelContract(businessReferenceID);
            }
            else
            {
                BusinessModel business = SingletonNonDestroy<BusinessController>.Instance.GetBusinessModelByReferenceID<BusinessModel>(businessReferenceID);

                if (business == null)
                {
                    DialogPanel.Instance.HidePanel();
                    return;
                }

                if (business.CanCancelContract())
                {
                    business.CancelContract();
                    Singleton<UIController>.Instance.HideAllObjectPanels();
                    Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.CancelContract);
                    UpdateOtherPanels();
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Closing always hides the negotiation panel. While the union panel is visible and
    /// checkUnionResponse is true, the close is stopped and the panel stays open. If no offer is
    /// pending, a question asks whether to close, and a yes is handled by
    /// InvokeStaffStrikeAndClose. Opening and closing both clear the Enter handler.
    /// </summary>
    public void ToggleSelectedContract(bool status, bool checkUnionResponse = true)
    {
        if (status == false)
        {
            negotiationPanel.ShowHidePanel(false, true);
            if (unionPanel.gameObject.activeSelf && checkUnionResponse)
            {
                if (!awaitingResponse)
                    DialogPanel.Instance.ShowQuestionPanel((close) => InvokeStaffStrikeAndClose(close), LocalizationManager.GetLocalizedValue("SelectedContractUI.cs.key.4"));
                return;
            }
            unionPanel.gameObject.SetActive(false);
        }
        Utils.AttemptEnableDisableGameObject(base.gameObject, status);
        Singleton<PlayerInputController>.Instance.onEnterButton = null;
    }

    #region Union Panel
    /// <summary>
    /// Turns the sheet into the union offer view. The panel returns to its default parent, the
    /// cancel and reject buttons and both signatures are hidden, and the text area is swapped for
    /// the union sub-panel. The accept button becomes "send offer".
    /// </summary>
    public void ShowUnionPanel()
    {
        Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.OpenContract);

        transform.SetParent(defaultParentTransform);
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        Utils.AttemptEnableDisableGameObject(cancelBtn.gameObject, false);
        Utils.AttemptEnableDisableGameObject(rejectBtn.gameObject, false);
        Utils.AttemptEnableDisableGameObject(acceptBtn.gameObject, true);
        Utils.AttemptEnableDisableGameObject(businessSignature.gameObject, false);
        businessSignatureName.text = LocalizationManager.GetLocalizedValue("SelectedContractUI.cs.key.1");
        Utils.AttemptEnableDisableGameObject(CEOsignature.gameObject, false);
        headerText.text = LocalizationManager.GetLocalizedValue("SelectedContractUI.cs.key.2");

        // The panel is opened before the coroutines can be started from the button, because Unity
        // only runs coroutines on an active object.
        ToggleSelectedContract(true);

        businessLogo.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.GetRenderedAirportLogo();
        Utils.AttemptEnableDisableGameObject(textArea.gameObject, false);
        Utils.AttemptEnableDisableGameObject(unionPanel.gameObject, true);
        unionPanel.SetUnionPanelValues();

        acceptText.text = LocalizationManager.GetLocalizedValue("generic.key.send-offer");
        acceptBtn.interactable = true;
        acceptBtn.onClick.RemoveAllListeners();
        acceptBtn.onClick.AddListener(() => 
        {
            // While an offer is pending, further clicks are ignored. Both coroutines share the
            // flag, and the spinner stops once WaitForUnionAnswer clears it.
            if (awaitingResponse)
                return;
            awaitingResponse = true;
            StartCoroutine(WaitForUnionAnswer(unionPanel.Chance));
            StartCoroutine(RotateArrow());
        });
    }

    /// <summary>
    /// The outcome is rolled once at the start, and the animation only reveals it. The middle wait
    /// grows as the chance falls. For example, a chance of 0.8 waits (1 − 0.8) × 2 + 0.75 = 1.15 s,
    /// while 0.3 waits 2.15 s. A success applies the raise and ends the staff strike incident as
    /// completed; a failure starts a strike.
    /// </summary>
    IEnumerator WaitForUnionAnswer(float chance)
    {
        bool success = Utils.ChanceOccured(chance);

        Utils.AttemptEnableDisableGameObject(loadingIcon.gameObject, true);
        acceptText.text = "";

        Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.SignContract);
        yield return new WaitForSecondsRealtime(0.25f);
        Utils.AttemptEnableDisableGameObject(CEOsignature.gameObject, true);

        yield return new WaitForSecondsRealtime((1 - chance) * 2 + 0.75f);

        unionPanel.SetOfferState(success);

        yield return new WaitForSecondsRealtime(0.75f);
        if (success)
        {
            // The raise taken from the union panel is applied globally before the strike incident
            // is stopped.
            Singleton<AirportController>.Instance.SetGlobalRaise(unionPanel.SalaryIncrease);

            Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.SignContract);
            Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.IncidentStaffStrikeAvoided, false, 0.75f);

            yield return new WaitForSecondsRealtime(0.25f);
            Singleton<IncidentController>.Instance.StopIncident(Singleton<IncidentController>.Instance.GetIncident(Enums.IncidentType.StaffStrike), Enums.IncidentResolveReason.Completed, true);
            Utils.AttemptEnableDisableGameObject(businessSignature.gameObject, true);

        }
        else
        {
            InvokeStaffStrike();
        }

        // The flag is cleared before the final wait, which stops RotateArrow and lets the close
        // prompt work again.
        awaitingResponse = false;
        Utils.AttemptEnableDisableGameObject(loadingIcon.gameObject, false);
        acceptText.text = LocalizationManager.GetLocalizedValue("generic.key.send-offer");
        yield return new WaitForSecondsRealtime(1f);
        // Closing with checkUnionResponse false skips the strike question, because the offer has
        // already been answered.
        ToggleSelectedContract(false, false);
        yield return null;
    }

    /// <summary>
    /// Starts the strike incident, plays the cancel sound and refreshes the staff panel if one
    /// exists.
    /// </summary>
    private void InvokeStaffStrike()
    {
        Singleton<IncidentController>.Instance.StartIncident(Enums.IncidentType.StaffStrike);
        Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.CancelContract);
        StaffPanelUI.Instance?.RefreshEmployeePanel();
    }

    /// <summary>
    /// This is the answer to the close prompt. On yes, it starts the strike, then hides the union
    /// panel and this panel directly and clears the Enter handler. On no, the sheet stays open with
    /// no strike.
    /// </summary>
    private void InvokeStaffStrikeAndClose(bool close)
    {
        if (close)
        {
            InvokeStaffStrike();
            unionPanel.gameObject.SetActive(false);
            Utils.AttemptEnableDisableGameObject(gameObject, false);
            Singleton<PlayerInputController>.Instance.onEnterButton = null;
        }
    }

    /// <summary>
    /// Spins the loading icon once per rendered frame while an offer is pending. Each step is 1000
    /// × Time.fixedDeltaTime degrees, for example 20 degrees at a 0.02 s fixed step, so the speed
    /// follows the frame rate.
    /// </summary>
    private IEnumerator RotateArrow()
    {
        while (awaitingResponse)
        {
            loadingIcon.transform.Rotate(new Vector3(0, 0, 1000f) * Time.fixedDeltaTime);
            yield return null;
        }
    }
    #endregion

    /// <summary>
    /// Child references cached in Awake, used for the whole life of the panel.
    /// </summary>
    TextMeshProUGUI headerText;
    private Image businessLogo;
    Transform textArea;
    TextMeshProUGUI textAreaText;
    TextMeshProUGUI cancelationText;
    TextMeshProUGUI signedDateText;
    Transform signArea;
    Transform CEOsignature;
    Transform businessSignature;
    TextMeshProUGUI CEOSignatureName;
    TextMeshProUGUI businessSignatureName;
    /// <summary>
    /// The accept button, its label, and the reject and cancel buttons stay null when the sign area
    /// has no AcceptButton child.
    /// </summary>
    Button acceptBtn;
    TextMeshProUGUI acceptText;
    Button rejectBtn;
    Button cancelBtn;
    /// <summary>
    /// The parent at startup, used whenever no other parent is supplied.
    /// </summary>
    Transform defaultParentTransform;

    //-- Sub panels
    NegotiationUI negotiationPanel;
    /// <summary>
    /// Shown only in the union offer view. While it is active, closing is intercepted by
    /// ToggleSelectedContract.
    /// </summary>
    UnionPanelUI unionPanel;
    Image loadingIcon;
    /// <summary>
    /// True from a send-offer click until WaitForUnionAnswer finishes the outcome. It blocks repeat
    /// offers, suppresses the close prompt and keeps RotateArrow running.
    /// </summary>
    bool awaitingResponse;
}
