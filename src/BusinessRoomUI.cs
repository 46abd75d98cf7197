/*
 * Drives the panel for business rooms in one of two modes, chosen by room type. Franchise rooms
 * get a contract button, sales figures and a list of contract offers. Airline lounges get a
 * dropdown that assigns one airline, any airline or none. LoadPanel resets shared state through
 * LoadDefaults, builds the controls for the chosen mode, then calls UpdatePanel to fill the live
 * text; UpdatePanel also rebuilds the offer list whenever contractPanelOpen is true. Dropdown
 * changes flow through SetAirlineLounge to every selected room, and the Validations struct formats
 * a stored size in the player's unit system.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BusinessRoomUI : RoomUI
{
    /// <summary>
    /// Static handle to the most recently initialized instance, assigned in Initialize.
    /// </summary>
    public static BusinessRoomUI Instance;
    private TextMeshProUGUI headerText;
    private TextMeshProUGUI openHoursText;
    private TextMeshProUGUI contractStatusText;
    private TextMeshProUGUI mainText;
    private Button contractButton;
    private Image businessLogo, stars;
    private TMP_Dropdown airlineDropdown;
    private HoveredContractUI hoveredContract;
    /// <summary>
    /// Set by ToggleContractPanel and cleared by LoadDefaults and CloseContractPanel; while true,
    /// every UpdatePanel destroys and regenerates the franchise offer containers.
    /// </summary>
    public bool contractPanelOpen;
    private Transform franchiseContractPanel;
    private Transform franchiseContractList;
    public GameObject franchiseContractContainerPrefab; 
    /// <summary>
    /// Holds the components created by AddToContractRoomList; it is cleared together with the
    /// list's child objects.
    /// </summary>
    private List<ContractRoomContainerUI> currentFranchiseContracts;

    public override void Initialize()
    {
        // Instance is assigned before base.Initialize, so it is already set while the base class
        // initializes.
        Instance = this;
        base.Initialize();
        headerText = transform.Find("HeaderText").GetComponent<TextMeshProUGUI>();
        // These labels and the dropdown are looked up under dataDisplay rather than the panel
        // root, so the child paths must match that hierarchy or GetComponent is called on a
        // missing object.
        openHoursText = dataDisplay.Find("OpenHours/OpenHoursValueText").GetComponent<TextMeshProUGUI>();
        contractStatusText = dataDisplay.Find("ContractStatusText").GetComponent<TextMeshProUGUI>();
        mainText = dataDisplay.Find("MainText").GetComponent<TextMeshProUGUI>();
        airlineDropdown = dataDisplay.Find("AirlineDropdown").GetComponent<TMP_Dropdown>();
        businessLogo = transform.Find("BusinessLogo").GetComponent<Image>();
        stars = transform.Find("Stars").GetComponent<Image>();

        franchiseContractPanel = transform.Find("FranchiseContractPanel");
        franchiseContractList = franchiseContractPanel.Find("ViewportDisplay/ContainerList/List");
        hoveredContract = franchiseContractPanel.Find("HoveredContractUI").GetComponent<HoveredContractUI>();

        currentFranchiseContracts = new List<ContractRoomContainerUI>();
    }


    public override void LoadPanel(PlaceableRoom room)
    {
        base.LoadPanel(room);
        ObjectPanelUI.Instance.Width = 0;
        // Defaults run before either branch, so a contract list or selected-contract view left
        // from a previously shown room does not stay visible.
        LoadDefaults();

        // Every room type other than AirlineLounge is handled as a franchise room.
        if (room.roomType != Enums.RoomType.AirlineLounge)
        {
            LoadPanelForFranchise(room);
        }
        else
        {
            LoadPanelForAirlineLounge(room);
        }

        UpdatePanel();
        gameObject.SetActive(true);
    }

    private void LoadDefaults()
    {
        contractPanelOpen = false;
        ClearFranchiseContractContainer();
        franchiseContractPanel.gameObject.SetActive(false);
        Singleton<SelectedContractUI>.Instance.ToggleSelectedContract(false);
    }

    private void LoadPanelForFranchise(PlaceableRoom room)
    {
        // A room counts as contracted only when its current business is a FranchiseModel. That
        // choice sets the button's colour, its label key, and whether clicking reviews the
        // existing contract or toggles the offer list.
        bool hasContract = room.CurrentBusiness is FranchiseModel;
        Action buttonCallback;
        if (hasContract)
        {
            buttonCallback = () => ReviewContract(room);
        }
        else
        {
            buttonCallback = () => ToggleContractPanel(room);
        }
        // contractButton is kept so SetMultipleSelectionUI can hide it later; it is assigned only
        // on this franchise path.
        contractButton = ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(
            hasContract ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen,
            SingletonNonDestroy<DataPlaceholderUI>.Instance.UIContract, hasContract ? "BusinessRoomUI.cs.key.7" : "BusinessRoomUI.cs.key.8", buttonCallback).GetComponent<Button>();

        headerText.text = LocalizationManager.GetLocalizedValue("generic.key.franchise-room").ToUpper();
        contractStatusText.gameObject.SetActive(true);
        airlineDropdown.gameObject.SetActive(false);
    }

    private void LoadPanelForAirlineLounge(PlaceableRoom room)
    {
        // Listeners are removed before the options are rebuilt and the value is set, and are only
        // re-added at the end, so the value changes made below do not fire SetAirlineLounge.
        airlineDropdown.ClearOptions();
        airlineDropdown.onValueChanged.RemoveAllListeners();

        // Indices 0 and 1 are fixed entries that SetSingleAirlineLounge treats as no airline and
        // any airline; active airlines follow from index 2.
        List<string> availableAirlines = new List<string>() { LocalizationManager.GetLocalizedValue("ConveyorBeltModel.cs.key.12"), LocalizationManager.GetLocalizedValue("generic.key.any-airline") };

        Utils.AttemptEnableDisableGameObject(airlineDropdown.gameObject, true);

        List<AirlineModel> models = SingletonNonDestroy<BusinessController>.Instance.GetArrayOfActiveBusinessesByType<AirlineModel>();

        // Options are first added with each airline's referenceID as text so the loop below can
        // resolve the model; the loop then replaces that text with the business name.
        for (int i = 0; i < models.Count; i++)
            availableAirlines.Add(models[i].referenceID);

        airlineDropdown.AddOptions(availableAirlines);

        bool existingOrNoneOption = false;

        // Example: with three active airlines the options run from 0 to 4 and this loop visits 2,
        // 3 and 4. If the room's specific airline matches option 3, the value becomes 3 and the
        // fallback at option 4 is skipped. With no active airlines the loop body never runs, so
        // nothing here preselects a value.
        for (int i = 2; i < airlineDropdown.options.Count; i++)
        {
            int index = i;
            TMP_Dropdown.OptionData option = airlineDropdown.options[index];
            AirlineModel model = SingletonNonDestroy<BusinessController>.Instance.GetBusinessModelByReferenceID<AirlineModel>(option.text);
            option.text = model.businessName;
            option.image = model.BusinessLogo;

            // Only a room locked to a single airline preselects that airline; rooms allowing any
            // airline fall through to the fallback.
            if (!room.allowAllBusinessesOfType && !string.IsNullOrEmpty(room.businessReferenceID) && room.businessReferenceID.Equals(model.referenceID))
            {
                airlineDropdown.value = index;
                airlineDropdown.captionText.text = option.text;
                airlineDropdown.captionImage.sprite = option.image;
                airlineDropdown.itemImage.preserveAspect = true;
                airlineDropdown.captionImage.preserveAspect = true;
                existingOrNoneOption = true;
            }

            // The fallback runs once, on the last option, when no airline matched. Rooms allowing
            // all airlines show index 1 with a green check mark, and all others show index 0 with
            // a red cross.
            if (i == airlineDropdown.options.Count - 1 && !existingOrNoneOption)
            {
                if (room.allowAllBusinessesOfType)
                {
                    option.image = SingletonNonDestroy<DataPlaceholderUI>.Instance.UICheckMark;
                    airlineDropdown.value = 1;
                    airlineDropdown.captionText.text = availableAirlines[1];
                    airlineDropdown.captionImage.sprite = option.image;
                    airlineDropdown.captionImage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;

                    // A room set to any airline but lacking a current business is assigned one
                    // immediately, through the same path the dropdown uses.
                    if (room.CurrentBusiness == null)
                        SetAirlineLounge(1);
                }
                else
                {
                    option.image = SingletonNonDestroy<DataPlaceholderUI>.Instance.UICross;
                    airlineDropdown.value = 0;
                    airlineDropdown.captionText.text = availableAirlines[0];
                    airlineDropdown.captionImage.sprite = option.image;
                    airlineDropdown.captionImage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
                }

                airlineDropdown.itemImage.preserveAspect = true;
                airlineDropdown.captionImage.preserveAspect = true;
            }
        }

        airlineDropdown.onValueChanged.AddListener(delegate { SetAirlineLounge(airlineDropdown.value); });

        headerText.text = LocalizationManager.GetLocalizedValue("generic.key.airline-lounge").ToUpper();
        mainText.text = "";
        contractStatusText.gameObject.SetActive(false);
    }

    public override void UpdatePanel()
    {
        base.UpdatePanel();
        StringBuilder businessBuilder = new StringBuilder();
        PlaceableRoom room = getRoom();

        if (room.CurrentBusiness is BusinessModel businessModel)
        {
            // Open hours come from the controller's shared franchise open and close times rather
            // than from the business itself, so every contracted room shows the same range.
            openHoursText.text = Utils.GetTimeBasedOnUnitSystem(SingletonNonDestroy<BusinessController>.Instance.CurrentFranchiseOpenHourDateTime, GameSettingManager.AmPM) + "-" + Utils.GetTimeBasedOnUnitSystem(SingletonNonDestroy<BusinessController>.Instance.CurrentFranchiseCloseHourDateTime, GameSettingManager.AmPM);
            // The logo is hidden for rooms that accept any airline, whose business was picked at
            // random in SetSingleAirlineLounge.
            businessLogo.enabled = !room.allowAllBusinessesOfType;
            businessLogo.sprite = businessModel.BusinessLogo;
            stars.enabled = true;
            stars.sprite = SingletonNonDestroy<DataPlaceholderUI>.Instance.GetStarsByBusinessClass(businessModel.businessClass);
        }
        else
        {
            openHoursText.text = "N/A";
            stars.enabled = false;
            businessLogo.enabled = false;
            Utils.AttemptEnableDisableGameObject(contractStatusText.gameObject, false);
            mainText.text = "";
        }

        // For franchise rooms without a FranchiseModel business, AttemptCancelRoomContract is
        // called on every update, so it repeats each time the panel refreshes.
        if (room.roomType != Enums.RoomType.AirlineLounge)
        {
            if (room.CurrentBusiness is FranchiseModel franchise)
            {
                // The day counter shows 0 while the sales bonus is met and
                // daysSinceBonusCompletion otherwise. The orange warning appears only from 3 days
                // on with the bonus unmet; for example, 2 days shows no warning and 3 days does.
                if (franchise.IsSalesBonusMet())
                    businessBuilder.AppendLine(Utils.ToCategory(LocalizationManager.GetLocalizedValue("BusinessRoomUI.cs.key.20")) + "0");
                else
                    businessBuilder.AppendLine(Utils.ToCategory(LocalizationManager.GetLocalizedValue("BusinessRoomUI.cs.key.20")) + franchise.daysSinceBonusCompletion);

                if (franchise.daysSinceBonusCompletion > 2 && !franchise.IsSalesBonusMet())
                {
                    businessBuilder.AppendLine(Utils.ColoredSingleText(LocalizationManager.GetLocalizedValue("BusinessRoomUI.cs.key.warning"), SingletonNonDestroy<DataPlaceholderColors>.Instance.orange));
                }

                businessBuilder.AppendLine("");
                businessBuilder.AppendLine(Utils.ToCategory(LocalizationManager.GetLocalizedValueVariables("BusinessRoomUI.cs.key.9")));
                // Sales are shown as current of expected through the shared x-of-y template.
                businessBuilder.AppendLine(LocalizationManager.GetLocalizedValueVariables("generic.key.x-of-y", new string[] { franchise.currentSales.ToString(), franchise.expectedSales.ToString() }));
                businessBuilder.AppendLine(Utils.ToCategory(LocalizationManager.GetLocalizedValue("BusinessRoomUI.cs.key.12")) + Utils.GetCurrencyFormat(franchise.TotalRevenue, "C0"));
                Utils.AttemptEnableDisableGameObject(contractStatusText.gameObject, false);
            }
            else
            {
                SingletonNonDestroy<BusinessController>.Instance.AttemptCancelRoomContract(room.ReferenceID);
            }
        }

        mainText.text = businessBuilder.ToString();
        
        // The list is rebuilt rather than updated, so offers accepted or withdrawn since the last
        // refresh disappear.
        if (contractPanelOpen)
        {
            ClearFranchiseContractContainer();
            GenerateFranchiseContractContainers(room);
        }
    }

    private void SetAirlineLounge(int dropdownValue)
    {
        // With several rooms selected, each one receives the same dropdown choice; otherwise only
        // the panel's own room changes.
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out PlaceableRoom[] selectedRooms))
        {
            for (int i = 0; i < selectedRooms.Length; i++)
            {
                SetSingleAirlineLounge(selectedRooms[i], dropdownValue);
            }
        }
        else
        {
            SetSingleAirlineLounge(getRoom(), dropdownValue);
        }
    }
    
    private void SetSingleAirlineLounge(PlaceableRoom room, int dropdownValue)
    {
        // Index 0 clears the assignment and locks the room. Index 1 picks a random airline that is
        // not an ambulance and allows all airlines only if one was found. Any higher index is
        // resolved from the option's display name back to a reference ID, and the room is left
        // unchanged if the name does not resolve.
        if (dropdownValue == 0)
        {
            room.businessReferenceID = "";
            room.allowAllBusinessesOfType = false;
        }
        else if (dropdownValue == 1)
        {
            AirlineModel airline = SingletonNonDestroy<BusinessController>.Instance.GetRandomAirline(airline => airline.isAmbulance == false);
            room.businessReferenceID = airline != null ? airline.referenceID : "";
            room.allowAllBusinessesOfType = airline != null;
        }
        else
        {
            // The name is read from this panel's dropdown, so in a multiple selection every room
            // gets the airline at the same index.
            if (SingletonNonDestroy<BusinessController>.Instance.TryGetBusinessReferenceFromName<AirlineModel>(airlineDropdown.options[dropdownValue].text, out string referenceID))
            {
                room.businessReferenceID = referenceID;
                room.allowAllBusinessesOfType = false;
            }
        }

        // A room left without a business is deactivated, while an inactive room is asked to
        // reactivate through its desk-dependent check.
        if (room.CurrentBusiness == null && room.isActivated)
            room.ToggleActivation(false, false, false);
        else if(!room.isActivated)
            room.ToggleDeskDependentActivation(true);

        // RebrandRoom runs after every change, including one that leaves the room without a
        // business.
        room.RebrandRoom();
    }

    protected override void SetRoomRequirementsText(PlaceableRoom room)
    {
        // Lounges show the unmet-requirements text only when their requirements fail and otherwise
        // defer to the base text; franchise rooms always show one fixed text.
        if (room.roomType == Enums.RoomType.AirlineLounge)
        {
            if (!room.RoomRequirementsMet())
            {
                requirementsText.text = LocalizationManager.GetLocalizedValue("RoomUI.cs.key.1");
                return;
            }
            base.SetRoomRequirementsText(room);
        }
        else
        {
            requirementsText.text = LocalizationManager.GetLocalizedValue("RoomUI.cs.key.19");
        }
    }


    public void HidePanel()
    {
        // Dropdown options and listeners are cleared so a later franchise room does not keep
        // lounge entries or fire SetAirlineLounge.
        Singleton<SelectedContractUI>.Instance.ToggleSelectedContract(false);
        airlineDropdown.ClearOptions();
        airlineDropdown.onValueChanged.RemoveAllListeners();
        base.HidePanel();
    }

    /// <summary>
    /// Opening clears and regenerates the offer list for the given room and hides any selected
    /// contract before showing the panel.
    /// </summary>
    public void ToggleContractPanel(PlaceableRoom room)
    {
        if (contractPanelOpen)
        {
            CloseContractPanel();
        }
        else
        {
            contractPanelOpen = true;
            ClearFranchiseContractContainer();
            GenerateFranchiseContractContainers(room);
            Singleton<SelectedContractUI>.Instance.ToggleSelectedContract(false);
            franchiseContractPanel.gameObject.SetActive(true);
        }

    }

    public void CloseContractPanel()
    {
        contractPanelOpen = false;
        Singleton<SelectedContractUI>.Instance.ToggleSelectedContract(false);
        franchiseContractPanel.gameObject.SetActive(false);
    }

    public void ReviewContract(PlaceableRoom room)
    {
        // A null room hides the selected-contract view; otherwise that view is filled with the
        // room's current business.
        if (room != null)
        {
            Singleton<SelectedContractUI>.Instance.SetContractPanelValues(room.CurrentBusiness, true, null);
        }
        else
        {
            Singleton<SelectedContractUI>.Instance.ToggleSelectedContract(false);
        }
    }

    private void GenerateFranchiseContractContainers(PlaceableRoom room)
    {
        // Only unaccepted businesses that are franchises requiring this room's type are listed.
        // Restaurant franchises are listed only after the QualityKitchenRestaurants project is
        // complete.
        List<BusinessModel> availableFranchises = SingletonNonDestroy<BusinessController>.Instance.GetArrayOfUnAcceptedBusinesses();

        for (int i = 0; i < availableFranchises.Count; i++)
        {
            if (availableFranchises[i] is FranchiseModel valid && valid.businessRoomTypeRequired == room.roomType)
            {
                if (!valid.franchiseType.Equals("Restaurant") || Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.QualityKitchenRestaurants))
                    AddToContractRoomList(valid, room);
            }
        }
    }

    private void ClearFranchiseContractContainer()
    {
        // Unity defers Destroy to the end of the frame, so childCount stays constant while this
        // loop runs.
        for (int i = 0; i < franchiseContractList.childCount; i++)
        {
            Destroy(franchiseContractList.GetChild(i).gameObject);
        }

        currentFranchiseContracts.Clear();
    }

    public void AddToContractRoomList(FranchiseModel franchise, PlaceableRoom room)
    {
        GameObject newContractContainer = Instantiate(franchiseContractContainerPrefab);
        ContractRoomContainerUI contractUI = newContractContainer.GetComponent<ContractRoomContainerUI>();
        // Values are set before the container is parented under the list.
        contractUI.SetContractContainerValues(franchise, room, hoveredContract);
        newContractContainer.transform.SetParent(franchiseContractList);
        // SetParent keeps world scale by default, which can change the local scale under a scaled
        // canvas; resetting it to 1 keeps containers at their prefab size.
        newContractContainer.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

        currentFranchiseContracts.Add(contractUI);
    }

    public override void DeleteRoom(PlaceableRoom room)
    {
        // Rooms with a franchise contract cannot be deleted here; only rooms without one get the
        // confirmation dialog that leads to DeleteRoomCallback.
        if (room != null)
        {
            if (!(room.CurrentBusiness is FranchiseModel))
            {
                DialogPanel.Instance.ShowQuestionPanel(DeleteRoomCallback, LocalizationManager.GetLocalizedValue("BusinessRoomUI.cs.key.24"));
            }
            else
            {
                GameMessagePanelUI.Instance.ShowTextMiddle(LocalizationManager.GetLocalizedValue("BusinessRoomUI.cs.key.25"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
            }
        }
    }

    public override void SetMultipleSelectionUI()
    {
        base.SetMultipleSelectionUI();

        contractStatusText.text = "";
        mainText.text = "";

        // contractButton is assigned only for franchise rooms, so lounges skip this step.
        if (getRoom().roomType != Enums.RoomType.AirlineLounge)
            Utils.AttemptEnableDisableGameObject(contractButton.gameObject, false);
    }
}

/// <summary>
/// Holds a size, a counter count and per-item franchise values alongside their validity flags;
/// SizeToText is its only behaviour.
/// </summary>
public struct Validations
{
    public int size;
    public int counters;
    public int[] franchiseItems;
    public bool sizeValid;
    public bool counterValid;
    public bool[] franchiseItemsValid;

    public string SizeToText
    {
        get
        {
            // Imperial output multiplies size by Utils.squareMeterConversion and uses the
            // square-feet label. Otherwise size is shown as stored with the square-metre label;
            // both use thousands separators and no decimals.
            if (GameSettingManager.UnitSystem == Enums.UnitSystem.Imperial)
                return (size * Utils.squareMeterConversion).ToString("N0") + LocalizationManager.GetLocalizedValue(Utils.squareFeetTextKey);

            return size.ToString("N0") + LocalizationManager.GetLocalizedValue(Utils.squareMeterTextKey);
        }
    }
}
