/*
 * Drives the object panel for vehicle depots, parking lots and other structures that hold
 * vehicles. LoadPanel keeps the structure under two views: IVehicleAccessible for capacity and
 * spaces, and PlaceableStructure for type and activation state. It then subscribes to the
 * structure's activate/deactivate notifications, fills the list of parked vehicles and builds the
 * buttons and messages. Both notifications and the two parking-lot toggles re-run
 * LoadButtonsAndMessages, which wipes and respawns all shared ObjectPanelUI content. With several
 * structures selected, SetMultipleSelectionUI then strips the per-object messages and vehicle
 * rows. Initialize must run before LoadPanel, and HidePanel undoes the subscriptions.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// This class controls the Vehicle Depot UI.
/// </summary>
public class VehicleDepotUI : MonoBehaviour, IObjectPanel<IVehicleAccessible>, IObserverOnActivate, IObserverOnDeactivate
{
    /// <summary>
    /// Structure being shown, used for its capacity figures, parking spaces, vehicle class and
    /// reference ID.
    /// </summary>
    private IVehicleAccessible parkingObject;
    /// <summary>
    /// The same object as parkingObject, cast in LoadPanel; type, activation state, terminal number
    /// and the observer subscriptions all go through this view.
    /// </summary>
    private PlaceableStructure parkingObjectStructure;
    private TextMeshProUGUI header;
    /// <summary>
    /// Parent of the spawned vehicle rows; it is looked up in Initialize, so it stays null until
    /// that runs.
    /// </summary>
    private Transform vehicleList;
    /// <summary>
    /// Prefab for one parked-vehicle row; it must carry a VehicleContainerUI component, which
    /// GenerateVehicleContainers configures.
    /// </summary>
    public GameObject vehicleContainerPrefab;

    /// <summary>
    /// Looks up the child transforms by fixed path and clears any rows already under the list, so
    /// it has to run before LoadPanel or any call that touches vehicleList or header.
    /// </summary>
    public void Initialize()
    {
        vehicleList = transform.Find("DataDisplay/ContainerList/List");
        header = transform.Find("HeaderText").GetComponent<TextMeshProUGUI>();
        DestroyContainers();
    }

    /// <summary>
    /// Observer callback registered in LoadPanel; redrawing makes the activate button colour and
    /// the capacity message follow the new state.
    /// </summary>
    public void NotifyOnActivate()
    {
        LoadButtonsAndMessages();
    }

    public void NotifyOnDeactivate()
    {
        LoadButtonsAndMessages();
    }

    /// <summary>
    /// Called when a <c>VehicleDepotController</c> or a <c>ParkingLotController</c> is opened.
    /// <para>
    /// Sets the panel to the correct state of the <c>VehicleDepotController</c> or <c>ParkingLotController</c>.
    /// </para>
    /// </summary>
    public void LoadPanel(IVehicleAccessible parkingObject)
    {
        this.parkingObject = parkingObject;
        parkingObjectStructure = parkingObject as PlaceableStructure;
        ObjectPanelUI.Instance.Width = 0;
        // Paired with the unsubscribe calls in HidePanel.
        parkingObjectStructure.SubscribeToActivate(this);
        parkingObjectStructure.SubscribeToDeactivate(this);
        // Rows are generated before the messages because LoadButtonsAndMessages ends in
        // SetMultipleSelectionUI, which deletes those rows again when several structures are
        // selected.
        GenerateVehicleContainers();
        LoadButtonsAndMessages();
        // The header is the localized text for the structure's static name key.
        header.text = LocalizationManager.GetLocalizedValue(parkingObjectStructure.staticObjectNameKey);
        Utils.AttemptEnableDisableGameObject(gameObject, true);
    }

    /// <summary>
    /// Loads the progressive properties of a <c>VehicleDepotUI</c> or a <c>ParkingLotUI</c>.
    /// <para>
    /// Also assigns correct button functionality.
    /// </para>
    /// </summary>
    public void LoadButtonsAndMessages()
    {
        // Everything on the shared ObjectPanelUI is cleared first, so the repeated calls from
        // toggles and notifications rebuild the content rather than stacking extra buttons and
        // messages.
        ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();
        ObjectPanelUI.Instance.defaultButtonsPanel.Reset();

        // Staff/Passenger parking lot button
        if(parkingObjectStructure.structureType == Enums.StructureType.PersonCarParkingLot)
        {
            // PersonCarParkingLot structures are read as ParkingLotController here to reach the
            // staff and long-term flags.
            ParkingLotController parkingController = parkingObjectStructure as ParkingLotController;

            // Long term parking lot button
            if (!parkingController.isStaffParking)
            {
                // The long-term option is offered only for passenger lots; the label key depends
                // on the current term flag.
                ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(DataPlaceholderColors.Instance.VehiclesColor,
                                                                       DataPlaceholderUI.Instance.UICogs,
                                                                       parkingController.isLongTermParking ? "VehicleDepotUI.cs.key.350" : "VehicleDepotUI.cs.key.351",
                                                                       ToggleLongTermParkingLotStatus);
            }
            // Colour and icon come from the group opposite to the current one: a staff lot shows
            // the passenger colour and icon, and a passenger lot shows the staff ones.
            ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(parkingController.isStaffParking ? DataPlaceholderColors.Instance.PassengerColor : DataPlaceholderColors.Instance.StaffColor, parkingController.isStaffParking ? DataPlaceholderUI.Instance.UIPassenger : DataPlaceholderUI.Instance.UIStaff,
                                                                  parkingController.isStaffParking ? LocalizationManager.GetLocalizedValue("VehicleDepotUI.cs.key.1") : LocalizationManager.GetLocalizedValue("VehicleDepotUI.cs.key.2"), ToggleStaffParkingLotStatus);
        }

        // Activate / Deactivate button
        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(parkingObjectStructure.isActivated ? DataPlaceholderColors.Instance.lightGreen : DataPlaceholderColors.Instance.lightRed, DataPlaceholderUI.Instance.UIToggle,
                                                              parkingObjectStructure.isActivated ? "VehicleDepotUI.cs.key.3" : "VehicleDepotUI.cs.key.4", ToggleActivateDeactivate);

        // Parked Vehicle Capacity
        if (parkingObjectStructure.isActivated)
        {
            // Colour bands on CapacityRatio: below 0.5 is green, 0.5 up to but not including 1 is
            // orange, and 1 or more is red. For example, 0.3 gives green, 0.75 orange and 1.0 red.
            // The gray start value is always overwritten.
            Color textColor = DataPlaceholderColors.Instance.lightGray;            
            float capacity = parkingObject.CapacityRatio;
            if(capacity < 0.5f) textColor = DataPlaceholderColors.Instance.lightGreen;
            else if (capacity >= 0.5f && capacity < 1f) textColor = DataPlaceholderColors.Instance.orange;
            else textColor = DataPlaceholderColors.Instance.lightRed;

            // The message fills RemainingCapacity and MaxCapacity into the key's variables in that
            // order.
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("VehicleDepotUI.cs.key.0"), LocalizationManager.GetLocalizedValueVariables("VehicleDepotUI.cs.key.5", 
                new string[] { parkingObject.RemainingCapacity.ToString(), parkingObject.MaxCapacity.ToString() }), textColor);
        }
        else
        {
            // An inactive structure shows a red text in the capacity slot instead of numbers.
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("VehicleDepotUI.cs.key.0"), LocalizationManager.GetLocalizedValue("VehicleDepotUI.cs.key.9"), DataPlaceholderColors.Instance.lightRed);
        }

        // Parking Lot Type
        if (parkingObjectStructure.structureType == Enums.StructureType.PersonCarParkingLot)
        {
            // Shows whether the lot is staff or passenger, in the matching group colour; passenger
            // lots also get a row for long or short term.
            ParkingLotController parkingController = parkingObjectStructure as ParkingLotController;
            // Parking lot type
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("VehicleDepotUI.cs.key.6"), parkingController.isStaffParking ? LocalizationManager.GetLocalizedValue("VehicleDepotUI.cs.key.7") : LocalizationManager.GetLocalizedValue("VehicleDepotUI.cs.key.8"), parkingController.isStaffParking ? 
                                                       DataPlaceholderColors.Instance.StaffColor : DataPlaceholderColors.Instance.PassengerColor);

            // Parking Lot Term
            if(!parkingController.isStaffParking)
            {
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("VehicleDepotUI.cs.key.352"), parkingController.isLongTermParking ? LocalizationManager.GetLocalizedValue("VehicleDepotUI.cs.key.353") :
                                                                                                                                    LocalizationManager.GetLocalizedValue("VehicleDepotUI.cs.key.354"), parkingController.isLongTermParking ? 
                                                                                                                                    DataPlaceholderColors.Instance.darkGreen : DataPlaceholderColors.Instance.lightGreen);
            }
        }

        // Vehicle Depot Info
        else if (parkingObjectStructure.structureType == Enums.StructureType.VehicleDepot || parkingObjectStructure.structureType == Enums.StructureType.ServiceVehicleParkingLot)
        {
            // Depots and service-vehicle lots share one info text. Police and emergency stations
            // get their own texts under the same header, and other structure types get none.
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("VehicleDepotUI.cs.key.12"), LocalizationManager.GetLocalizedValue("VehicleDepotUI.cs.key.14"), DataPlaceholderColors.Instance.lightGray);
        }
        
        // Police station info
        else if(parkingObjectStructure.structureType == Enums.StructureType.AirportPoliceStation)
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("VehicleDepotUI.cs.key.12"), LocalizationManager.GetLocalizedValue("VehicleDepotUI.cs.key.15"), DataPlaceholderColors.Instance.lightGray);
        }
        // Emergency response info
        else if (parkingObjectStructure.structureType == Enums.StructureType.EmergencyResponseStation)
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("VehicleDepotUI.cs.key.12"), LocalizationManager.GetLocalizedValue("VehicleDepotUI.cs.key.16"), DataPlaceholderColors.Instance.lightGray);
        }

        // Terminal messages
        if (AreaManager<TerminalArea>.AreaCount > 0)
        {
            // Terminal rows appear only when at least one terminal area exists. A terminal number
            // of 0 gives an orange warning, but only for structures holding service vehicles. A
            // positive number shows in green with the number appended to the localized label, e.g.
            // 2 gives the label followed by 2. Any other case adds nothing.
            int terminalNumber = parkingObjectStructure.TerminalNumber;

            if (terminalNumber == 0 && parkingObject.ParkeableVehicleClass == Enums.VehicleClassType.ServiceVehicles)
            {
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("buildbuttons-panel.key.terminal-header"),
                                                      LocalizationManager.GetLocalizedValue("StandUI.cs.key.11"), DataPlaceholderColors.Instance.orange);
            }
            else if (terminalNumber > 0)
            {
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("buildbuttons-panel.key.terminal-header"),
                                                      LocalizationManager.GetLocalizedValue("StandUI.cs.key.12") + terminalNumber, DataPlaceholderColors.Instance.lightGreen);
            }
        }

        // Runs last so that, with several structures selected, it can strip the messages spawned
        // just above.
        SetMultipleSelectionUI();
    }

    /// <summary>
    /// Updates the panel.
    /// </summary>
    public void UpdatePanel()
    {
        // Rows are rebuilt before the messages for the same ordering reason as in LoadPanel.
        GenerateVehicleContainers();
        LoadButtonsAndMessages();
    }

    /// <summary>
    /// Hides the panel and resets the fields.
    /// </summary>
    public void HidePanel()
    {
        // Undoes the LoadPanel subscriptions and clears the rows; the shared ObjectPanelUI content
        // is not touched here.
        parkingObjectStructure.UnsubscribeFromActivate(this);
        parkingObjectStructure.UnsubscribeFromDeactivate(this);
        DestroyContainers();
    }

    /// <summary>
    /// Called to toggle the Activation status of one or multiple <c>VehicleDepotController</c>.
    /// </summary>

    public void ToggleActivateDeactivate()
    {
        // Check to see if there is any other VehicleDepotController selected object in the list
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out VehicleDepotController[] vehicleDepotControllers))
        {
            // Every selected depot gets the opposite of the displayed structure's state, not the
            // inverse of its own. With the shown depot active, all selected depots are
            // deactivated, including ones that are already off.
            bool result = !parkingObjectStructure.isActivated;
            for (int i = 0; i < vehicleDepotControllers.Length; i++)
            {
                vehicleDepotControllers[i].ToggleActivation(result, false, false);
            }
        }
        // Check to see if there is any other ParkingLotController selected object in the list
        else if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out ParkingLotController[] parkingLotControllers))
        {
            // Reached only when there is no multiple depot selection; selected parking lots then
            // follow the same shared-target rule.
            bool result = !parkingObjectStructure.isActivated;
            for (int i = 0; i < parkingLotControllers.Length; i++)
            {
                parkingLotControllers[i].ToggleActivation(result, false, false);
            }
        }
         else
        {
            // Single selection: only the displayed structure flips.
            parkingObjectStructure.ToggleActivation(!parkingObjectStructure.isActivated, false, false);
        }
    }

    /// <summary>
    /// The button for this is spawned only for passenger lots. With several lots selected, each
    /// gets the inverse of the displayed lot's flag, written directly to the field; otherwise the
    /// displayed lot's own toggle method runs. Either way the panel is redrawn so the button label
    /// and the term row change.
    /// </summary>
    private void ToggleLongTermParkingLotStatus()
    {
        // Check to see if there is any other ParkingLotController selected object in the list
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out ParkingLotController[] parkingLotControllers))
        {
            bool result = !(parkingObjectStructure as ParkingLotController).isLongTermParking;
            for (int i = 0; i < parkingLotControllers.Length; i++)
            {
                parkingLotControllers[i].isLongTermParking = result;
            }
        }
        else
        {
            (parkingObjectStructure as ParkingLotController).ToggleLongTermParkingLotStatus();
        }

        LoadButtonsAndMessages();
    }

    /// <summary>
    /// Same pattern as the long-term toggle, but selected lots are set through
    /// SetStaffParkingStatus rather than a field write. The redraw also decides whether the
    /// long-term button and term row appear at all.
    /// </summary>
    private void ToggleStaffParkingLotStatus()
    {
        // Check to see if there is any other ParkingLotController selected object in the list
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out ParkingLotController[] parkingLotControllers))
        {
            bool result = !(parkingObjectStructure as ParkingLotController).isStaffParking;
            for (int i = 0; i < parkingLotControllers.Length; i++)
            {
                parkingLotControllers[i].SetStaffParkingStatus(result);
            }
        }
        else
        {
            (parkingObjectStructure as ParkingLotController).ToggleStaffParkingLotStatus();
        }
        
        LoadButtonsAndMessages();
    }

    /// <summary>
    /// Generates the VehicleContainers for all of the vehicles parked in the <c>ParkingSpace</c> list.
    /// </summary>
    public void GenerateVehicleContainers()
    {
        // Old rows are cleared first so each call starts from an empty list.
        DestroyContainers();

        List<ParkingSpace> spaces = parkingObject.ParkingSpaces;
        for(int i = 0; i < spaces.Count; i++)
        {
            // Each parking space names its occupant by reference ID, and the traffic controller
            // resolves it; a space whose ID resolves to no vehicle is skipped.
            VehicleController vehicle = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<VehicleController>(spaces[i].OccupyingVehicleReferenceID);
            if (vehicle == null) continue; // Check if there is a vehicle parked in with this veh ID.

            // Check to see if the vehicle is parked, and if its parking object is this objects reference ID
            if(vehicle.vehicleModel.isParked && vehicle.vehicleModel.currentParkingObjectReferenceID.Equals(parkingObject.ReferenceID))
            {
                // Only vehicles that are parked, and whose current parking object matches this
                // structure's reference ID, get a row. A vehicle linked to a space but not parked,
                // or parked elsewhere, is left out.
                GameObject vehicleContainer = Instantiate(vehicleContainerPrefab, vehicleList);
                vehicleContainer.GetComponent<VehicleContainerUI>().SetContainer(vehicle.vehicleModel.vehicleType, vehicle);
                // Scale is set to one after the row is parented under the UI list.
                vehicleContainer.transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Unity's Destroy is deferred to the end of the frame, so childCount stays constant during
    /// this loop and every child is reached.
    /// </summary>
    private void DestroyContainers()
    {
        for (int i = 0; i < vehicleList.childCount; i++)
        {
            Destroy(vehicleList.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Checks to see if the object still exists in the world.
    /// </summary>
    public bool ObjectExistsInWorld()
    {
        // The null check short-circuits, so a panel that was never loaded returns false without
        // querying the building controller.
        return parkingObjectStructure != null && Singleton<BuildingController>.Instance.DoesObjectExistByReferenceID(parkingObjectStructure.ReferenceID);
    }

    /// <summary>
    /// Sets the UI in a different fashion depending on selection mode.
    /// </summary>
    public void SetMultipleSelectionUI()
    {
        // Both queries always run, and either one returning true counts as multiple selection; the
        // arrays themselves are not used here.
        bool parkingLotsSelected = Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out ParkingLotController[] parkingLotControllers);
        bool vehicleDepotsSelected = Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out VehicleDepotController[] vehicleDepotControllers);

        // Multiple selection
        if (parkingLotsSelected || vehicleDepotsSelected)
        {
            // Clears the messages and the vehicle rows, which describe only the displayed
            // structure.
            ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();
            DestroyContainers();
        }
    }
}
