/*
 * Shows details of one selected vehicle in the object panel. LoadPanel stores the vehicle and
 * calls LoadButtonsAndMessages, which rebuilds the shared buttons and spawns rows under
 * DataDisplay. Every row is tracked in spawnedUIElements, and references are kept to the rows
 * whose values change. UpdatePanel then rewrites only those rows from the live vehicle, and
 * HidePanel destroys the rows, drops the references and stops camera following. While a service
 * vehicle is being assigned to a parking structure, connectingObject stays set so that ShowHide
 * can recolor the eligible structures.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// This Class is the main managing class for the Vehicle Object Panel. It will
/// display information about the currently selected vehicle.
/// </summary>
public class VehicleUI : MonoBehaviour, IObjectPanel<VehicleController>, IMultipleFloorToggler, IIndexable
{
    /// <summary>
    /// Every row spawned for the current vehicle, so DestroyAllUIElements can remove them before a
    /// rebuild or on hide.
    /// </summary>
    private readonly List<GameObject> spawnedUIElements = new List<GameObject>();

    private VehicleController vehicle;
    private VehicleModel vehicleModel;
    /// <summary>
    /// True between LoadPanel and HidePanel; ShowHide checks it.
    /// </summary>
    private bool IsDisplayed {get; set;}

    // References
    private Transform dataDisplay;
    private TextMeshProUGUI licensePlateContainerText;

    /// <summary>
    /// The row references from here on are kept for UpdatePanel; each is assigned only for the
    /// vehicle kinds that spawn that row.
    /// </summary>
    private TextMeshProUGUI statusText;

    // Shuttle bus
    private TextMeshProUGUI onboardPersonsText;

    // Cars
    private PercentageBar conditionPercentageBar;

    // Service vehicle
    private TextMeshProUGUI jobTaskStatusText;

    // Goods transport vehicles
    private TextMeshProUGUI goodsAmountText;
    private PercentageBar goodsAmountPercentageBar;

    // Prefabs
    public GameObject textElementPrefab;
    public GameObject percentageBarPrefab;
    public GameObject dropdownPrefab;
    public GameObject spacerPrefab;

    // Other
    private JobTaskModelVehicle currentJobTask;
    /// <summary>
    /// Set while a parking-object connection started from this panel is pending; DestroyLines,
    /// LoadPanel and HidePanel clear it.
    /// </summary>
    private bool connectingObject = false;

    /// <summary>
    /// Handle returned by FloorManager.Subscribe; SwapIndex keeps its index current.
    /// </summary>
    public IndexWrapper floorManagerIndex;

    /// <summary>
    /// Must run before LoadPanel, since the row parent and the license plate text are looked up
    /// here.
    /// </summary>
    public void Initialize()
    {
        dataDisplay = transform.Find("DataDisplay").transform;
        licensePlateContainerText = dataDisplay.Find("LicensePlateContainer").GetComponentInChildren<TextMeshProUGUI>();
        floorManagerIndex = FloorManager.Subscribe(this);
    }

    /// <summary>
    /// Loads the panel by setting the singleton vehicle. Then it loads the elements etc.
    /// </summary>
    public void LoadPanel(VehicleController vehicle)
    {
        this.vehicle = vehicle;

        // Enable the gameObject so its children are loaded up with references
        gameObject.SetActive(true);

        // Load buttons and messages
        LoadButtonsAndMessages();
        // The build and the first refresh both happen while the object is active.
        UpdatePanel();

        // Reenable all elements prematurely, so that there is no flicker in the transform positions
        gameObject.SetActive(false);
        gameObject.SetActive(true);

        // A newly loaded vehicle always starts outside connection mode.
        connectingObject = false;
        IsDisplayed = true;
    }

    /// <summary>
    /// Loads the correct <c>ObjectPanelUI</c> buttons and messages for this panel. Also assigns correct button functionality.
    /// </summary>
    public void LoadButtonsAndMessages()
    {
        // Old rows are destroyed and the shared panel is reset first, so repeated calls from
        // LoadPanel or SellVehicle don't stack content.
        DestroyAllUIElements();

        ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();
        ObjectPanelUI.Instance.defaultButtonsPanel.Reset();
        // vehicleModel is cached here and reused by UpdatePanel, so UpdatePanel relies on this
        // method having run for the current vehicle.
        vehicleModel = vehicle.vehicleModel;

        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(DataPlaceholderColors.Instance.lightBlue,
                                                              DataPlaceholderUI.Instance.UICamera,
                                                              LocalizationManager.GetLocalizedValue("VehicleUI.cs.key.0"), FollowVehicle);

        // The assign, management and sell buttons appear only for vehicles the airport owns.
        if (vehicleModel.isOwnedByAirport)
        {
            ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(DataPlaceholderColors.Instance.magenta,
                                                              DataPlaceholderUI.Instance.UIDepot,
                                                              "vehicleui.cs.key.assign-to-parking-structure", ConnectParkingObject);

            // Open management panel
            ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(vehicle is ServiceVehicleController ? DataPlaceholderColors.Instance.lightBlue : Color.white, DataPlaceholderUI.Instance.UICogs, "VehicleUI.cs.key.2", OpenVehicleManagementPanel);

            // Sell button
            ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(vehicle.vehicleModel.isOwnedByAirport ? DataPlaceholderColors.Instance.lightGreen : Color.white,
                                                                  DataPlaceholderUI.Instance.UIPrice, "VehicleUI.cs.key.4", SellVehicle);
        }

        // Texts

        // General identifier
        licensePlateContainerText.text = vehicleModel.licensePlateNbr;

        // Status text
        statusText = SpawnTextElement(LocalizationManager.GetLocalizedValue("VehicleUI.cs.key.6"), vehicle.CurrentStatus);

        // Type
        SpawnTextElement(LocalizationManager.GetLocalizedValue("VehicleUI.cs.key.7"), LocalizationManager.GetGenericKeyFromEnum(vehicleModel.vehicleType) +
                         (vehicleModel.vehicleSubType != Enums.VehicleSubType.Unspecified ? "(" + LocalizationManager.GetGenericKeyFromEnum(vehicleModel.vehicleSubType) + ")" : ""));
        
        // Vehicle Model
        SpawnTextElement(LocalizationManager.GetLocalizedValue("VehicleUI.cs.key.11"), vehicleModel.vehicleModelName);

        // Shuttle bus
        if (vehicleModel.vehicleType == Enums.VehicleType.AirsideShuttleBus || vehicleModel.vehicleType == Enums.VehicleType.ServiceCar)
        {
            // Only airside shuttle buses and service cars get the onboard count, filled into the
            // key's variable; e.g. three onboard IDs give 3.
            onboardPersonsText = SpawnTextElement(LocalizationManager.GetLocalizedValue("VehicleUI.cs.key.15"), LocalizationManager.GetLocalizedValueVariables("VehicleUI.cs.key.16", 
                                                                                                                                                      new string[] { vehicleModel.onboardPersonReferenceIDs.Count.ToString() }));
        }

        // Service vehicle
        if (vehicle is ServiceVehicleController svc)
        {
            // Shows the assigned parking object's name, or a fallback text when none is assigned.
            IVehicleAccessible parkingObject = svc.GetAssignedParkingObject();
            SpawnTextElement(LocalizationManager.GetLocalizedValue("VehicleUI.cs.key.21"), parkingObject != null ? parkingObject.ObjectName : LocalizationManager.GetLocalizedValue("ConveyorBeltModel.cs.key.12"));

            currentJobTask = svc.GetCurrentJobTask();
            if (currentJobTask != null)
            {
                // The job's business object is looked up as a flight. When it resolves, the
                // departure flight number is appended to the readable task name; otherwise the
                // task name stands alone. With no job at all, a fixed text is shown.
                FlightModel flightBusiness = Singleton<AirTrafficController>.Instance.GetFlightByReferenceID<FlightModel>(currentJobTask.businessObjectReferenceID);
                if (flightBusiness != null)
                {
                    jobTaskStatusText = SpawnTextElement(LocalizationManager.GetLocalizedValue("VehicleUI.cs.key.25"), Utils.ConvertEnumStringToReadableString(currentJobTask.vehicleJobTaskType.ToString()) + LocalizationManager.GetLocalizedValue("VehicleUI.cs.key.26") + flightBusiness.departureFlightNbr);
                }
                else
                {
                    jobTaskStatusText = SpawnTextElement(LocalizationManager.GetLocalizedValue("VehicleUI.cs.key.25"), Utils.ConvertEnumStringToReadableString(currentJobTask.vehicleJobTaskType.ToString()));
                }
            }
            else
            {
                jobTaskStatusText = SpawnTextElement(LocalizationManager.GetLocalizedValue("VehicleUI.cs.key.25"), LocalizationManager.GetLocalizedValue("VehicleUI.cs.key.29"));
            }

            // Terminal Nbr
            SpawnTextElement(LocalizationManager.GetLocalizedValue("generic.key.assigned-terminal") + ": ", svc.AssignedTerminalNbr == 0 ? LocalizationManager.GetLocalizedValue("ConveyorBeltModel.cs.key.12") : LocalizationManager.GetLocalizedValue("generic.key.terminal-header") + " " + svc.AssignedTerminalNbr);
        }


        // Goods Vehicle
        if ( vehicleModel.vehicleType == Enums.VehicleType.FuelTruck
          || vehicleModel.vehicleType == Enums.VehicleType.CargoLoader
          || vehicleModel.vehicleType == Enums.VehicleType.CargoTruck
          || vehicleModel.vehicleType == Enums.VehicleType.DryBulkTruck
          || vehicleModel.vehicleType == Enums.VehicleType.CateringTruck
          || vehicleModel.vehicleType == Enums.VehicleType.WaterTruck
          || vehicleModel.vehicleType == Enums.VehicleType.AircraftCabinCleaningTruck )
        {
            // Refueling type
            if (vehicleModel is FuelTruckModel ftm)
            {
                // Only fuel truck models get the fuel type row, placed ahead of the hauled-goods
                // rows.
                SpawnTextElement(LocalizationManager.GetLocalizedValue("VehicleUI.cs.key.30"), LocalizationManager.GetGenericKeyFromEnum(ftm.hauledFuelType));
            }

            // Hauled goods
            goodsAmountText = SpawnTextElement(vehicle.HauledGoodsTypeString, vehicle.CurrentQuantityLoadedGoods.ToString("N0") + "/" + vehicleModel.maxQuantityLoadedGoods.ToString("N0"));
            // The amounts above use the N0 format, so 1500 of 2000 reads 1,500/2,000 under an
            // English culture; the spacer separates that text row from the bar.
            SpawnSpacer();
            goodsAmountPercentageBar = SpawnPercentageBar(vehicle.HauledGoodsTypeString, vehicle.GetGoodsLoadPercentage(), vehicleModel.vehicleType != Enums.VehicleType.AircraftCabinCleaningTruck); // Don't reversescale if the type is cabin cleaning vehicle
        }

        // Forces a canvas update so the layout of the new rows is computed right away.
        Canvas.ForceUpdateCanvases();
    }

    /// <summary>
    /// Starts connecting the selected service vehicle(s) to a parking object.
    /// </summary>
    private void ConnectParkingObject()
    {
        // Check to see if there is any other selected ServiceVehicleController object in the list
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out ServiceVehicleController[] serviceVehicles))
        {
            // With several service vehicles selected, each starts its own connection, and all
            // share DestroyLines as the completion callback; otherwise only the displayed vehicle
            // does.
            for(int i = 0; i < serviceVehicles.Length; i++)
                ObjectPanelUI.Instance.ConnectFromMovingObject(Enums.ConnectableObjectType.ParkingObject, serviceVehicles[i], serviceVehicles[i], DestroyLines);
        }
        else
        {
            ObjectPanelUI.Instance.ConnectFromMovingObject(Enums.ConnectableObjectType.ParkingObject, vehicle, vehicle as IObjectConnectable, DestroyLines);
        }

        if (vehicle is ServiceVehicleController displayedServiceVehicle)
        {
            // Only a displayed service vehicle enters connection mode. Structures of its
            // connectable types are colored and recorded in the line controller so they can be
            // reset later.
            connectingObject = true;
            Singleton<ConnectionLineController>.Instance.currentlyColoredObjects.AddRange(Singleton<BuildingController>.Instance.ColorSpecificObjectType(displayedServiceVehicle, displayedServiceVehicle.ConnectableStructureTypes));
        }
    }

    private void DestroyLines()
    {
        // Completion callback for a connection: clears the flag, removes the lines and restores
        // the colored objects.
        connectingObject = false;
        Singleton<ConnectionLineController>.Instance.DestroyAllConnectionLines();
        Singleton<ConnectionLineController>.Instance.ResetAllColoredObjects();
    }

    /// <summary>
    /// Instantiates a row under DataDisplay and fills its Header and Value children. It tracks the
    /// row for destruction and returns the Value text so callers can keep it for updates.
    /// </summary>
    private TextMeshProUGUI SpawnTextElement(string header, string text)
    {
        GameObject instantiatedTextElement = Instantiate(textElementPrefab, dataDisplay);
        instantiatedTextElement.transform.Find("Header").GetComponent<TextMeshProUGUI>().text = header;
        TextMeshProUGUI textMessage = instantiatedTextElement.transform.Find("Value").GetComponent<TextMeshProUGUI>();
        textMessage.text = text;
        spawnedUIElements.Add(instantiatedTextElement);
        return textMessage;
    }

    /// <summary>
    /// Bars default to a reversed scale; the goods bar turns this off for cabin cleaning trucks.
    /// </summary>
    private PercentageBar SpawnPercentageBar(string valueText, float value, bool reverseScale = true)
    {
        GameObject instantiatedPercentageBar = Instantiate(percentageBarPrefab, dataDisplay);
        PercentageBar percentageBarPostIT = instantiatedPercentageBar.GetComponent<PercentageBar>();
        percentageBarPostIT.Initialize(); // Need init here because change happens on same Frame

        percentageBarPostIT.SetValues(Enums.SliderValueType.Percent, reverseScale, 0f, valueText, value);
        spawnedUIElements.Add(instantiatedPercentageBar);
        return percentageBarPostIT;
    }

    private void SpawnSpacer()
    {
        GameObject instantiatedSpacer = Instantiate(spacerPrefab, dataDisplay);
        // Spacers are tracked like other rows so a rebuild removes them too.
        spawnedUIElements.Add(instantiatedSpacer);
    }

    /// <summary>
    /// Updates all of the text messages by calling the vehicle reference.
    /// </summary>
    public void UpdatePanel()
    {
        // A null vehicle hides the panel instead of updating it.
        if (vehicle == null)
        {
            HidePanel();
            return;
        }

        // Update all texts
        statusText.text = LocalizationManager.GetGenericKeyFromReadableEnumString(vehicle.CurrentStatus);

        // Shuttle bus onboard persons
        if(vehicleModel.vehicleType == Enums.VehicleType.AirsideShuttleBus || vehicleModel.vehicleType == Enums.VehicleType.ServiceCar) onboardPersonsText.text = vehicleModel.onboardPersonReferenceIDs.Count.ToString();

        // General percentage bars
        if (conditionPercentageBar != null) conditionPercentageBar.UpdateValue(1f);

        // Service vehicle
        if (jobTaskStatusText != null)
        {
            // Uses the job task cached at load time; a task taken afterwards is not shown until
            // LoadButtonsAndMessages runs again.
            if (currentJobTask != null)
            {
                FlightModel flightBusiness = Singleton<AirTrafficController>.Instance.GetFlightByReferenceID<FlightModel>(currentJobTask.businessObjectReferenceID);
                if (flightBusiness != null)
                {
                    jobTaskStatusText.text = LocalizationManager.GetLocalizedValueVariables("VehicleUI.cs.key.26", new string[] { LocalizationManager.GetGenericKeyFromEnum(currentJobTask.vehicleJobTaskType), flightBusiness.departureFlightNbr });
                }
                else
                {
                    jobTaskStatusText.text = LocalizationManager.GetGenericKeyFromEnum(currentJobTask.vehicleJobTaskType);
                }
            }
            else
            {
                jobTaskStatusText.text = LocalizationManager.GetLocalizedValue("VehicleUI.cs.key.29");
            }
        }

        // Goods rows exist only for the goods vehicle types, so these checks skip other vehicles.
        if (goodsAmountText != null)
        {
            goodsAmountText.text = vehicle.CurrentQuantityLoadedGoods.ToString("N0") + "/" + vehicleModel.maxQuantityLoadedGoods.ToString("N0");
        }

        if (goodsAmountPercentageBar != null)
        {
            goodsAmountPercentageBar.UpdateValue(vehicle.GetGoodsLoadPercentage());
        }
    }

    /// <summary>
    /// Destroys all the variable amount of UI elements in the panel.
    /// </summary>
    private void DestroyAllUIElements()
    {
        // Tracked rows are destroyed and the connection line is reset. The list is then cleared so
        // it holds only the rows of the next build.
        for (int i = 0; i < spawnedUIElements.Count; i++)
        {
            Destroy(spawnedUIElements[i]);
        }

        Singleton<ConnectionLineController>.Instance.ResetConnectionLine();
        spawnedUIElements.Clear();
    }

    /// <summary>
    /// Hides the vehicle panel and resets all fields that are nullable, so that GC can destroy the object.
    /// </summary>
    public void HidePanel()
    {
        // Row references are cleared so UpdatePanel's null checks skip them until the next load.
        connectingObject = false;
        DestroyAllUIElements();
        statusText = null;

        // Reset all fields so they can be garbage collected
        onboardPersonsText = null;

        conditionPercentageBar = null;

        jobTaskStatusText = null;

        goodsAmountText = null;
        goodsAmountPercentageBar = null;
        currentJobTask = null;

        // Stops any camera follow started by FollowVehicle.
        Singleton<CameraController>.Instance.SetTargetToFollow(false, null);

        gameObject.SetActive(false);
        IsDisplayed = false;
    }

    private void SellVehicle()
    {
        // Only service vehicles are owned by the airport, and only owned vehicles show the sell
        // button, so the cast always holds here.
        Singleton<TrafficController>.Instance.SellVehicle(vehicle as ServiceVehicleController);
        // The panel is rebuilt right after the sale so the buttons and rows match the vehicle's
        // new state.
        LoadButtonsAndMessages();
        UpdatePanel();
    }

    private void FollowVehicle()
    {
        Singleton<CameraController>.Instance.SetTargetToFollow(true, vehicle);
    }

    private void OpenVehicleManagementPanel()
    {
        // The object panel is hidden before the management panel opens; the callback then opens
        // the vehicles overview tab.
        ObjectPanelUI.Instance.HidePanel();
        ManagementPanelController.Instance.ShowManagementPanel(InvokeOpenVehicleManagementPanel);
    }

    /// <summary>
    /// The result argument is not read.
    /// </summary>
    public void InvokeOpenVehicleManagementPanel(bool result)
    {
        ManagementPanelController.Instance.DisplayManagementPanel(Enums.ManagementPanelType.Vehicles, Enums.ManagementSpecificPanelType.VehiclesOverview);
    }

    public bool ObjectExistsInWorld()
    {
        // The vehicle counts as existing only while the traffic controller still resolves its
        // reference ID.
        return vehicle != null && Singleton<TrafficController>.Instance.GetVehicleByReferenceID<VehicleController>(vehicle.ReferenceID) != null;
    }

    /// <summary>
    /// The floor argument is unused. When connection mode is on and the panel is shown, the
    /// eligible structures are colored again. The casts hold because connectingObject is only set
    /// when the vehicle is a service vehicle.
    /// </summary>
    public void ShowHide(int floor)
    {
        // Check if this object panel is currently rendered
        if (connectingObject && IsDisplayed) Singleton<ConnectionLineController>.Instance.currentlyColoredObjects.AddRange(Singleton<BuildingController>.Instance.ColorSpecificObjectType(vehicle as ServiceVehicleController, (vehicle as ServiceVehicleController).ConnectableStructureTypes));
    }

    public void SwapIndex(Guid arrayHashCode, int newIndex)
    {
        // Updates the stored index only when the swap concerns the array this handle belongs to.
        if (floorManagerIndex.ArrayID == arrayHashCode)
        {
            floorManagerIndex.Index = newIndex;
        }
    }
}
