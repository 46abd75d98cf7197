/*
 * Shows a cargo bay's panel: an activation toggle, a staffing selector, the baggage handling
 * status and stand capacity, its terminal, a list of upcoming flights handled by the bay, and
 * coloured lines to every object connected to it. LoadPanel stores the bay, subscribes this panel
 * as an activate and deactivate observer, and builds the messages and lines. The observer
 * callbacks rebuild the messages when the bay's state changes, and HidePanel unsubscribes and
 * destroys the flight list. UpdatePanel regenerates that list, and connect or disconnect actions
 * reload messages and lines through ReloadObjectPanelPrefabChildren.
 */
using System.Linq;
using TMPro;
using UnityEngine;

public class CargoBayUI : MonoBehaviour, IObjectPanel<CargoBayController>, IObserverOnActivate, IObserverOnDeactivate
{
    /// <summary>
    /// Set by LoadPanel and read by nearly every other method, so those methods need a panel that
    /// has been loaded first.
    /// </summary>
    private CargoBayController baggageBay;

    private Transform scheduleList;
    public GameObject cargoBayContainerPrefab;

    public void Initialize()
    {
        scheduleList = transform.Find("ContainerList").Find("List").transform;
        Utils.AttemptEnableDisableGameObject(gameObject, true);
    }

    public void NotifyOnActivate()
    {
        LoadButtonsAndMessages();
    }
    public void NotifyOnDeactivate()
    {
        LoadButtonsAndMessages();
    }

    public void LoadPanel(CargoBayController baggageBay)
    {
        this.baggageBay = baggageBay;
        ObjectPanelUI.Instance.Width = 0;
        // These subscriptions are paired with the unsubscribes in HidePanel.
        baggageBay.SubscribeToActivate(this);
        baggageBay.SubscribeToDeactivate(this);
        LoadButtonsAndMessages();
        LoadConnectionLines();
        Utils.AttemptEnableDisableGameObject(gameObject, true);
    }

    public void LoadButtonsAndMessages()
    {
        // All panel children and default buttons are destroyed first, so repeated calls replace
        // the rows instead of duplicating them.
        ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();
        ObjectPanelUI.Instance.defaultButtonsPanel.Reset();
        // The toggle button's colour and label key follow the bay's current activation.
        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton((baggageBay.isActivated) ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed,
            SingletonNonDestroy<DataPlaceholderUI>.Instance.UIToggle, (baggageBay.isActivated) ? "CargoBayUI.cs.key.2" : "CargoBayUI.cs.key.3", () => { ToggleActivateDeactivate(); });
        ObjectPanelUI.Instance.SpawnNbrOfStationedEmployeesSelector(baggageBay, LocalizationManager.GetLocalizedValue("CargoBayUI.cs.key.4"));

        // With the baggage handling system disabled, a single grey status row replaces all the
        // capacity rows.
        if (Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled)
        {
            if (baggageBay.isActivated)
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("CargoBayUI.cs.key.5"), LocalizationManager.GetLocalizedValue("CargoBayUI.cs.key.6"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);
            else
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("CargoBayUI.cs.key.5"), LocalizationManager.GetLocalizedValue("CargoBayUI.cs.key.8"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);

            int connectedSmallStandCount = baggageBay.GetConnectedStandCountBySize(Enums.ThreeStepScale.Small);
            int remainingConnectedSmallStandCount = baggageBay.GetRemainingStandCountBySize(Enums.ThreeStepScale.Small);
            int connectedMediumStandCount = baggageBay.GetConnectedStandCountBySize(Enums.ThreeStepScale.Medium);
            int remainingConnectedMediumStandCount = baggageBay.GetRemainingStandCountBySize(Enums.ThreeStepScale.Medium);
            int connectedLargeStandCount = baggageBay.GetConnectedStandCountBySize(Enums.ThreeStepScale.Large);
            int remainingConnectedLargeStandCount = baggageBay.GetRemainingStandCountBySize(Enums.ThreeStepScale.Large);

            // The score is shown as connected points over maximum points. Each size row shows
            // connected over connected plus remaining, so 2 connected and 3 remaining small stands
            // read 2/5.
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("CargoBayUI.cs.key.0"), baggageBay.GetConnectedStandScore() + "p/" + baggageBay.MaxStandScore + "p", SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("CargoBayUI.cs.key.1") + " (1p)", connectedSmallStandCount + "/" + (connectedSmallStandCount + remainingConnectedSmallStandCount), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);

            // Medium and large rows appear once their aircraft project is complete, or earlier if
            // such a stand is already connected.
            if (Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.MediumAircraft) || connectedMediumStandCount > 0)
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("CargoBayUI.cs.key.7") +" (1.5p)", connectedMediumStandCount + "/" + (remainingConnectedMediumStandCount + connectedMediumStandCount), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);

            if (Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.LargeAircraft) || connectedLargeStandCount > 0)
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("CargoBayUI.cs.key.9") + " (2p)", connectedLargeStandCount + "/" + (connectedLargeStandCount + remainingConnectedLargeStandCount), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);
        }
        else
        {
            ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("CargoBayUI.cs.key.5"), LocalizationManager.GetLocalizedValue("CargoBayUI.cs.key.10"), SingletonNonDestroy<DataPlaceholderColors>.Instance.superLightGray);
        }

        // The terminal row appears only when a terminal area exists. A terminal number of 0 takes
        // the orange message, and any other number is appended to the green one.
        if (AreaManager<TerminalArea>.AreaCount > 0)
        {
            int number = baggageBay.TerminalNumber;
            if (number == 0)
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("buildbuttons-panel.key.terminal-header"), LocalizationManager.GetLocalizedValue("StandUI.cs.key.11"), SingletonNonDestroy<DataPlaceholderColors>.Instance.orange);
            else
                ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("buildbuttons-panel.key.terminal-header"), LocalizationManager.GetLocalizedValue("StandUI.cs.key.12") + number, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);
        }
    }

    public void UpdatePanel()
    {
        GenerateCheckInScheduleContainers();
    }

    public void HidePanel()
    {
        baggageBay.UnsubscribeFromActivate(this);
        baggageBay.UnsubscribeFromDeactivate(this);
        // Clearing the containers here keeps the flight list from carrying over to the next bay.
        DestroyContainers();
    }

    public void ToggleActivateDeactivate()
    {
        // The bay is toggled first, so the rebuilt buttons and line colours reflect its new state.
        baggageBay.ToggleActivation(!(baggageBay.isActivated), false, true);
        LoadButtonsAndMessages();
        LoadConnectionLines();
    }

    public void GenerateCheckInScheduleContainers()
    {
        DestroyContainers();
        if (Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled)
        {
            // ToList copies the controller's flights, so sorting does not reorder the shared
            // collection.
            var sortedFlightList = Singleton<AirTrafficController>.Instance.flights.ToList();
            sortedFlightList.Sort(delegate (FlightModel x, FlightModel y)
            {
                // y is compared with x, so the list runs from the latest arrival to the earliest.
                return y.arrivalTimeDT.CompareTo(x.arrivalTimeDT);
            });

            int scheduledObjectCount = 0;

            for (int i = 0; i < sortedFlightList.Count; i++)
            {
                // The limit is checked before each flight, and one flight can add two containers,
                // so the list can end with up to 22 entries.
                if (scheduledObjectCount > 20)
                    break;

                // Only allocated commercial flights whose stand has a cargo bay connection are
                // considered.
                if (sortedFlightList[i] is CommercialFlightModel commercialFlight && commercialFlight.Stand != null && commercialFlight.isAllocated && !commercialFlight.Stand.connectedCargoBayReferenceID.Equals(""))
                {
                    // Flights that departed more than 4 hours ago are skipped; for example, a
                    // 10:00 departure is still listed at 13:59 but not at 14:01.
                    if (commercialFlight.departureTimeDT.AddHours(4) < Singleton<TimeController>.Instance.GetCurrentContinuousTime())
                        continue;

                    // One flight can produce two rows: one when its stand connects to this bay and
                    // another when this is also its departure cargo bay.
                    if (commercialFlight.Stand.connectedCargoBayReferenceID.Equals(baggageBay.ReferenceID))
                    {
                        GenerateContainer(commercialFlight.departureFlightNbr, LocalizationManager.GetLocalizedValue("CargoBayUI.cs.key.12") , LocalizationManager.GetLocalizedValue("CargoBayUI.cs.key.13"));
                        scheduledObjectCount++;
                    }

                    if (commercialFlight.departureCargoBayReferenceID.Equals(baggageBay.ReferenceID))
                    {
                        GenerateContainer(commercialFlight.departureFlightNbr, LocalizationManager.GetLocalizedValue("CargoBayUI.cs.key.14"), LocalizationManager.GetLocalizedValue("CargoBayUI.cs.key.13"));
                        scheduledObjectCount++;
                    }

                }
            }
        }
    }

    private void GenerateContainer(string flightNbr, string direction, string status)
    {
        GameObject newContainer = Instantiate(cargoBayContainerPrefab);
        CargoBayContainerUI containerUI = newContainer.GetComponent<CargoBayContainerUI>();
        // Initialize runs on the new container before it is parented and given its values.
        containerUI.Initialize();
        newContainer.transform.SetParent(scheduleList);
        containerUI.SetContainerValues(flightNbr, direction, status);

    }

    private void DestroyContainers()
    {
        // Unity defers Destroy to the end of the frame, so childCount stays constant through the
        // loop.
        for (int i = 0; i < scheduleList.childCount; i++)
        {
            Destroy(scheduleList.GetChild(i).gameObject);
        }
    }


    public void ConnectToCheckinDesk()
    {
        // The bay's position is the line origin, and ReloadObjectPanelPrefabChildren is passed as
        // the callback so messages and lines refresh after a desk is connected.
        ObjectPanelUI.Instance.ConnectToConnectableObject(Enums.ConnectableObjectType.CheckInDesk, baggageBay.transform.position, baggageBay as IObjectConnectable, ReloadObjectPanelPrefabChildren);
    }

    public void RemoveAllCheckinDesks()
    {
        PlaceableItem[] checkInDeskConnectedToObject = Singleton<BuildingController>.Instance.GetArrayOfSpecificItemType(Enums.ItemType.CheckInDesk);
        // Only check-in desks whose cargo bay reference equals this bay are disconnected, and each
        // removal is given the same reload callback.
        checkInDeskConnectedToObject = checkInDeskConnectedToObject.Where((d) => (d as CheckInDeskController).connectedCargoBayReferenceID == baggageBay.ReferenceID).ToArray();

        for (int i = 0; i < checkInDeskConnectedToObject.Length; i++)
        {
            ObjectPanelUI.Instance.RemoveConnectableObjectConnection((checkInDeskConnectedToObject[i] as CheckInDeskController).connectedCargoBayReferenceID, checkInDeskConnectedToObject[i] as IObjectConnectable, ReloadObjectPanelPrefabChildren);
        }
    }

    public void ReloadObjectPanelPrefabChildren()
    {
        LoadButtonsAndMessages();
        LoadConnectionLines();
    }


    private void LoadConnectionLines()
    {
        // All connection lines are cleared, not just this bay's, before redrawing.
        Singleton<ConnectionLineController>.Instance.DestroyAllConnectionLines();
        var allConnectableObjects = new System.Collections.Generic.List<PlaceableObject>();
        allConnectableObjects.AddRange(Singleton<BuildingController>.Instance.GetArrayOfSpecificItemType(Enums.ItemType.CheckInDesk));
        allConnectableObjects.AddRange(Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.AircraftStand));
        allConnectableObjects.AddRange(Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.HelicopterStand));
        allConnectableObjects.AddRange(Singleton<BuildingController>.Instance.GetArrayOfSpecificRoomType(Enums.RoomType.BaggageClaimArea));

        // drawColor is declared once outside the loop and reassigned only for objects connected to
        // this bay.
        Color drawColor = Color.white;

        for (int i = 0; i < allConnectableObjects.Count; i++)
        {
            // Only the first connection of each desk, stand or baggage claim room is compared with
            // this bay.
            var foundObj = (allConnectableObjects[i] as IObjectConnectable).GetConnectedObjects()[0].connectedObjectReferenceID;

            if (foundObj != null && foundObj.Equals(baggageBay.ReferenceID))
            {
                // Colour priority: red when the bay is inactive, grey when the baggage handling
                // system is off, then red for an inactive connected object and yellow for an
                // active desk, stand or room.
                if (baggageBay.isActivated == false)
                {
                    drawColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
                }
                else if (!Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled)
                {
                    drawColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.superLightGray;
                }
                else
                {
                    PlaceableObject foundedObject = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(allConnectableObjects[i].ReferenceID);
                    if (!foundedObject.isActivated)
                        drawColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
                    else if (foundedObject is CheckInDeskController)
                        drawColor = Color.yellow;
                    else if (foundedObject is StandModel)
                        drawColor = Color.yellow;
                    else if (foundedObject is PlaceableRoom)
                        drawColor = Color.yellow;
                }

                Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(baggageBay.transform.position, Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(allConnectableObjects[i].ReferenceID).transform.position, drawColor);
            }
        }
    }

    public bool ObjectExistsInWorld()
    {
        // Returns false when no bay has been loaded or when the building controller no longer
        // finds the bay's reference ID.
        return baggageBay != null && Singleton<BuildingController>.Instance.DoesObjectExistByReferenceID(baggageBay.ReferenceID);
    }
}
