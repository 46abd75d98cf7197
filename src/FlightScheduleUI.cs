using TMPro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Represents the flight schedule user interface panel.
/// </summary>
public class FlightScheduleUI : MonoBehaviour, IPanel
{
    #region MEMBERS
    // Prefab(s) need to be assigned in the inspector.
    public GameObject flightScheduleContainerPrefab;

    /// <summary>
    /// Used as a rotating pool. The next free container is always taken from the front, and used
    /// ones are moved to the back.
    /// </summary>
    private LinkedList<GameObject> containerList;
    private Transform arrivalsPanel;
    private Transform departuresPanel;
    private Transform transformPlaceholder;
    private PanelAnimationHandler panelAnimationHandler;

    Transform IPanel.transform { get => base.transform; }

    public bool IsDisplayed { get; set; }
    #endregion

    public void InitializePanel()
    {
        // Generate container objects and add them to the container list.
        containerList = new LinkedList<GameObject>();
        transformPlaceholder = transform.Find("TransformHolder");

        // Alter container count range to create.
        for (int i = 0; i < 50; i++)
        {
            containerList.AddFirst(Instantiate(flightScheduleContainerPrefab));
            // The pool is parked under a hidden holder so inactive containers stay out of the
            // board layouts.
            containerList.First().transform.SetParent(transformPlaceholder);
            containerList.First().SetActive(false);
        }

        // Get container panels.
        Color bgColor = Utils.Opacity(DataPlaceholderColors.Instance.darkBlue, 0.9f);
        arrivalsPanel = transform.Find("ArrivalsDisplay/ArrivalsList");
        arrivalsPanel.GetComponent<Image>().color = bgColor;
        departuresPanel = transform.Find("DeparturesDisplay/DeparturesList");
        departuresPanel.GetComponent<Image>().color = bgColor;
        panelAnimationHandler = transform.GetComponent<PanelAnimationHandler>();

        // Never true in practice. Find returning null would already have thrown on GetComponent
        // above, and the loop always adds exactly 50.
        if (arrivalsPanel == null || departuresPanel == null || containerList.Count < 50)
        {
            Debug.Log("WARNING: FlightScheduleUI unit test failed! Check components connections.");
        }

        // The panel starts hidden. ShowHidePanel then drives visibility through the animation
        // handler.
        Utils.AttemptEnableDisableGameObject(gameObject, false);
    }

    public void ShowHidePanel(bool status)
    {
        // IsDisplayed guards against replaying the same animation when the state is already set.
        if (status && !IsDisplayed)
        {
            IsDisplayed = true;
            panelAnimationHandler.EnableDisableAnimation(true, null, false);
        }
        else if (!status && IsDisplayed)
        {
            IsDisplayed = false;
            panelAnimationHandler.EnableDisableAnimation(false, null, false);
        }
    }

    /// <summary>
    /// Repopulates the flight scheduled board by clearing and adding containers according to the current game situation.
    /// </summary>
    public void UpdatePanel()
    {
        // Hide and return active containers to queue.
        ClearContainers();

        // Add containers for each active flight scheduled.
        List<FlightModel> arrivalFlightList = AirTrafficController.Instance.GetSortedFlightsByDirection(Enums.TravelDirection.Arrival);
        List<FlightModel> departureFlightList = AirTrafficController.Instance.GetSortedFlightsByDirection(Enums.TravelDirection.Departure);

        for (int i = 0; i < arrivalFlightList.Count; i++)
        {
            AddFlightToScheduleList(arrivalFlightList[i], Enums.TravelDirection.Arrival);
        }

        for (int i = 0; i < departureFlightList.Count; i++)
        {
            AddFlightToScheduleList(departureFlightList[i], Enums.TravelDirection.Departure);
        }
    }

    /// <summary>
    /// Gets an active container from the flight schedule display and adds the flightModel corresponding values
    /// depending on the travel direction provided.
    /// </summary>
    /// <param name="fm">FlightModel to display.</param>
    /// <param name="travelDirection">TravelDirection of flightModel.</param>
    private void AddFlightToScheduleList(FlightModel fm, Enums.TravelDirection travelDirection)
    {
        // Get the first container from the queue and place it at the last position of the queue.
        GameObject container = containerList.First();
        // The container is rotated to the back, so containers are handed out in order until the
        // pool wraps around.
        containerList.RemoveFirst();
        containerList.AddLast(container);

        container.transform.SetParent(travelDirection == Enums.TravelDirection.Arrival ? arrivalsPanel : departuresPanel);
        // Keeps the order of the sorted list returned by the controller.
        container.transform.SetAsLastSibling();

        FlightScheduleContainerUI flightContainer = container.GetComponent<FlightScheduleContainerUI>();
        // Initialize runs on every reuse, so it has to be safe to call more than once.
        flightContainer.Initialize();
        flightContainer.flightDirection = travelDirection;
        flightContainer.flightRef = fm.referenceID;

        SetContainerText(flightContainer, fm);
        container.transform.localScale = Vector3.one;
        Utils.AttemptEnableDisableGameObject(container, true);
    }

    /// <summary>
    /// Prepares the flightModel values before assigning it to its UI element.
    /// </summary>
    /// <param name="flightContainer">FlightScheduleContainerUI instance.</param>
    /// <param name="flightModel">FlightModel instance.</param>
    private void SetContainerText(FlightScheduleContainerUI flightContainer, FlightModel flightModel)
    {
        FlightStatus fs = AirTrafficController.Instance.GetFlightStatus(flightModel);
        Color statusColor = DataPlaceholderColors.Instance.GetGenericStatusColor(fs);
        // Stays "N/A" when no stand is assigned.
        string standName = "N/A";

        if (flightModel.StandIsAssigned)
        {
            // The stand name is cut to at most three characters and uppercased to fit the board
            // column.
            standName = Utils.SafeSubstring(flightModel.Stand.ObjectName, 0, 3).ToUpper();
        }

        if (flightContainer.flightDirection == Enums.TravelDirection.Arrival)
        {
            // Both directions show departureFlightNbr. Arrivals show the ToAirport of
            // departureRoute, and departures show the FromAirport of arrivalRoute.
            flightContainer.SetText(
                flightModel.departureFlightNbr,
                flightModel.departureRoute.ToAirport.airportIATACode,
                standName,
                flightModel.arrivalTimeDT,
                fs.statusMessage,
                statusColor);
        }
        else if (flightContainer.flightDirection == Enums.TravelDirection.Departure)
        {
            flightContainer.SetText(
                flightModel.departureFlightNbr,
                flightModel.arrivalRoute.FromAirport.airportIATACode,
                standName,
                flightModel.departureTimeDT,
                fs.statusMessage,
                statusColor);
        }
    }

    /// <summary>
    /// Disables and returns active container to the container queue.
    /// </summary>
    private void ClearContainers()
    {
        // Return each container to container queue.
        GameObject[] turnOnGOList = containerList.ToArray();

        // Every pooled container is reset, not only the active ones, so the pool order is left as
        // it was and no container is lost.
        for (int i = 0; i < turnOnGOList.Length; i++)
        {
            turnOnGOList[i].transform.SetParent(transformPlaceholder);
            Utils.AttemptEnableDisableGameObject(turnOnGOList[i], false);
        }
    }
}
