/*
 * Lists airport-owned service vehicles in pages of fourteen pooled containers, each offered the
 * parking spots it may use. GenerateVehicleContainers gathers free parking object names, sorts the
 * vehicles and filters them by the categories from getFilters. It then clamps the current page and
 * fills containers from the pool; the page shifter calls it again on each page change.
 * InitializePanel must run first, since it sets the filter source, page shifter and pool.
 * HidePanel returns every container to the pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VehiclesPanelUI : ManagementPanelUI, IPageShifter
{
    public static VehiclesPanelUI Instance;

    Transform vehiclesList;

    public int CurrentPage { get; set; }
    PageShifterComponent<VehiclesPanelUI> pageShifter;

    /// <summary>
    /// Containers taken from the pool for the current page; ClearContainers gives each one back
    /// before a rebuild.
    /// </summary>
    readonly List<ServiceVehicleContainerUI> currentlyDisplayedVehicles = new List<ServiceVehicleContainerUI>();

    const int CONTAINERS_PER_PAGE = 14;

    public GameObject serviceVehicleContainerPrefab;

    PoolHandler<ServiceVehicleContainerUI> pool;
    /// <summary>
    /// Supplies the active vehicle categories; a vehicle is listed only if its category is in this
    /// list.
    /// </summary>
    public Func<List<Enums.VehicleFilter>> getFilters;

    public void InitializePanel(Func<List<Enums.VehicleFilter>> getFilters)
    {
        Instance = this;
        this.getFilters = getFilters;

        vehiclesList = transform.Find("ScrollView/VehicleList");

        Transform pageShifterTransform = transform.Find("PageShifter");
        pageShifter = new PageShifterComponent<VehiclesPanelUI>(pageShifterTransform, GenerateVehicleContainers, this);

        Utils.AttemptEnableDisableGameObject(this.gameObject, false);

        // Removes any children already under the list so that only pooled containers appear there.
        for (int i = 0; i < vehiclesList.childCount; i++)
        {
            UnityEngine.Object.Destroy(vehiclesList.GetChild(i).gameObject);
        }

        pool = new PoolHandler<ServiceVehicleContainerUI>(serviceVehicleContainerPrefab, vehiclesList,
                16, true);
    }

    public override void LoadPanel()
    {
        base.LoadPanel();

        // On the first load, the panel and its scroll view are switched on around the first build;
        // later loads only rebuild.
        if (!initialLoadPerformed)
        {
            Utils.AttemptEnableDisableGameObject(this.gameObject, true);

            GenerateVehicleContainers();

            Utils.AttemptEnableDisableGameObject(vehiclesList.parent.gameObject, true);

            initialLoadPerformed = true;
        }
        else
        {
            GenerateVehicleContainers();
        }
    }

    public override void HidePanel()
    {
        ClearContainers();
        base.HidePanel();
    }

    public void GenerateVehicleContainers()
    {
        // Does nothing while hidden, so page changes and refreshes wait until the panel is shown.
        if (!isDisplayed)
        {
            return;
        }

        ClearContainers();

        List<string> serviceVehicleParkingLotAvailableObjects = Singleton<AirportController>.Instance
            .GetAvailableParkingObjectNames(Enums.VehicleParkingObjectType.ServiceVehicleParkingLot);

        List<string> vehicleDepotAvailableObjects = Singleton<AirportController>.Instance
            .GetAvailableParkingObjectNames(Enums.VehicleParkingObjectType.VehicleDepot);

        List<string> aircraftStandAvailableObjects = Singleton<AirportController>.Instance
            .GetAvailableParkingObjectNames(Enums.VehicleParkingObjectType.AircraftStand);

        // The same stand query with the extra true flag. Below, this list goes to pushback, belt
        // loader and stair trucks instead of the plain one.
        List<string> aircraftStandAvailableObjectsFluidSupplyTruck = Singleton<AirportController>.Instance
            .GetAvailableParkingObjectNames(Enums.VehicleParkingObjectType.AircraftStand, true);

        //we order vehicles by their type and then by their license plate number
        List<VehicleController> vehicles = Singleton<TrafficController>.Instance.GetVehicleArray()
            .OrderBy(v => v.vehicleModel.vehicleType.ToString())
            .ThenBy(v => v.vehicleModel.licensePlateNbr).ToList();

        List<ServiceVehicleController> filteredVehicles = new List<ServiceVehicleController>();

        for (int i = 0; i < vehicles.Count; i++)
        {
            if (vehicles[i] is ServiceVehicleController serviceVehicle)
            {
                // Fluid supply trucks and vehicles not owned by the airport are never listed.
                if (serviceVehicle.vehicleModel.vehicleType == Enums.VehicleType.FluidSupplyTruck ||
                    !serviceVehicle.vehicleModel.isOwnedByAirport)
                {
                    continue;
                }

                // A vehicle passes when its type's category matches an active category. With no
                // active categories, the list is empty.
                for (int j = 0; j < getFilters().Count; j++)
                {
                    if (Singleton<TrafficController>.Instance.GetVehicleFilterByType(serviceVehicle.vehicleModel.vehicleType) ==
                            getFilters()[j])
                    {
                        filteredVehicles.Add(serviceVehicle);
                    }
                }
            }
        }

        // Integer division gives the last zero-based page. For example, 30 vehicles give 29 / 14 =
        // 2, so the text is "1/3"; an empty list gives 0 and "1/1".
        int lastPage = Mathf.CeilToInt(((filteredVehicles.Count - 1) / CONTAINERS_PER_PAGE));
        // Keeps the page from passing the last one when filtering shrank the list. For example,
        // page 3 with 20 vehicles (last page 1) moves back.
        CurrentPage = Utils.ClampMax(CurrentPage, lastPage);
        pageShifter.SetText($"{CurrentPage + 1}/{lastPage + 1}");

        int count = 0;
        // Starts at the first vehicle of the current page; page 1 begins at index 14.
        for (int i = CurrentPage * CONTAINERS_PER_PAGE; i < filteredVehicles.Count; i++)
        {
            if (count >= CONTAINERS_PER_PAGE)
            {
                break;
            }

            ServiceVehicleController vehicle = filteredVehicles[i];
            // Null entries are skipped and do not count toward the page.
            if (vehicle == null)
            {
                continue;
            }

            bool serviceVehicleFlag = vehicle.vehicleModel.vehicleType != Enums.VehicleType.PushbackTruck &&
                vehicle.vehicleModel.vehicleType != Enums.VehicleType.LargePushbackTruck &&
                vehicle.vehicleModel.vehicleType != Enums.VehicleType.BeltLoaderTruck &&
                vehicle.vehicleModel.vehicleType != Enums.VehicleType.LargeBeltLoaderTruck &&
                vehicle.vehicleModel.vehicleType != Enums.VehicleType.StairTruck;

            // Only containers actually obtained from the pool count toward the fourteen per page.
            if (pool.TryGetPoolObject(true, out ServiceVehicleContainerUI container))
            {
                container.transform.localScale = Vector3.one;

                container.SetContainerValues(vehicle, serviceVehicleParkingLotAvailableObjects,
                    vehicleDepotAvailableObjects,
                    serviceVehicleFlag ? aircraftStandAvailableObjects : aircraftStandAvailableObjectsFluidSupplyTruck);

                currentlyDisplayedVehicles.Add(container);

                count++;
            }
        }
    }

    /// <summary>
    /// Sends every shown container back to the pool and empties the list, so the next build starts
    /// from none.
    /// </summary>
    public void ClearContainers()
    {
        for (int i = 0; i < currentlyDisplayedVehicles.Count; i++)
        {
            pool.ReturnPoolObject(currentlyDisplayedVehicles[i]);
        }
        currentlyDisplayedVehicles.Clear();
    }
}
