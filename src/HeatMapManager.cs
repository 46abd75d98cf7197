/*
 * Samples every person at the airport on a repeating coroutine and turns their positions into byte
 * occupancy grids: one count per cell for every floor layer, plus arriving and departing passenger
 * counts for the floor being viewed. Each pass builds fresh arrays and only then swaps them into
 * the static fields, which GetPassengerMap hands to the passenger map as its data source.
 * LateUpdate pushes the passenger, walkable and taxiway overlays to rendering each frame, and the
 * toggle methods flip their display flags. A floor change reported through ShowHide cuts short the
 * pause between passes. InitializeHeatMapManager must run first, since it sizes the grids and
 * starts the scan.
 */
using System.Collections;
using UnityEngine;
using System;

public class HeatMapManager : Singleton<HeatMapManager>, IMultipleFloorToggler, IIndexable
{
    /// <summary>
    /// Head counts for every floor layer: depth layers of sizeX by sizeY cells, indexed through
    /// Utils.To1D.
    /// </summary>
    public static byte[] allPersons = new byte[0];

    /// <summary>
    /// Arriving passengers on the viewed floor, one layer of sizeX by sizeY cells. It is empty
    /// until the first pass finishes.
    /// </summary>
    public static byte[] allArrivalPax = new byte[0];

    public static byte[] allDepartingPax = new byte[0];

    /// <summary>
    /// InitializeHeatMapManager overwrites both from originalSize.
    /// </summary>
    public int sizeX, sizeY;

    private int depth;

    public PassengerMap passengerMap;

    public WalkableMap walkableMap;

    public TaxiwayNodeMap taxiwayNodeMap;

    public static Vector3 originalSize;

    /// <summary>
    /// Base grid resolution. It becomes sizeY directly and is the starting point for sizeX.
    /// </summary>
    public int size = 1000;

    public bool displayGizmos;

    public bool displayArrivalsDepartures;

    public void InitializeHeatMapManager()
    {
        this.depth = GridManager.worldSizeZ + 1; // two basement floor and 1 non-basement floor
        // sizeX grows as the default grid covers less of the world: a defaultGrid.x to worldSizeX
        // ratio of 1 gives size, 1000, and a ratio of 0 gives 2000.
        originalSize = new Vector3(size * (1 + (1 - (GridManager.defaultGrid.x / GridManager.worldSizeX))), size, depth);
        sizeX = (int)HeatMapManager.originalSize.x;
        sizeY = (int)HeatMapManager.originalSize.y;
        // The passenger map gets its dimensions and its data callback before the coroutine starts
        // filling the arrays.
        this.passengerMap.InitializePassengerMap(this.GetPassengerMap, this.sizeX, this.sizeY);
        this.taxiwayNodeMap.Initialize();
        StartCoroutine(ScanAirport());
        // Keeps the index wrapper from FloorManager so that SwapIndex can follow it when the index
        // moves.
        this.floorManagerIndex = FloorManager.Subscribe(this, true);
    }

    /// <summary>
    /// ShowHide sets this flag and ScanAirport reads it to end its wait between passes early.
    /// </summary>
    bool floorChanged = false;

    public IndexWrapper floorManagerIndex;

    private void LateUpdate()
    {
        // Runs every frame after Update, so the overlays reflect the latest published arrays and
        // display flags.
        this.passengerMap.UpdateShaderValues();
        this.walkableMap.UpdateRender();
        this.taxiwayNodeMap.UpdateTaxiwayShader();
    }

    public bool ToggleWalkableHeatMap()
    {
        this.walkableMap.displayMap = !this.walkableMap.displayMap;
        return this.walkableMap.displayMap;
    }

    public void ToggleWalkableHeatMap(bool value)
    {
        this.walkableMap.displayMap = value;
    }

    public bool ToggleArrivalDepartureHeatMap()
    {
        this.passengerMap.displayMap = !this.passengerMap.displayMap;
        return this.passengerMap.displayMap;
    }

    public void ToggleArrivalDepartureHeatMap(bool value)
    {
        this.passengerMap.displayMap = value;
    }

    public bool ToggleTaxiwayOverlayMap()
    {
        this.taxiwayNodeMap.displayMap = !this.taxiwayNodeMap.displayMap;
        // Only this overload asks for a taxiway refresh; the bool overload just sets the flag.
        UpdateTaxiwayOverlay();
        return this.taxiwayNodeMap.displayMap;
    }

    public void ToggleTaxiwayOverlayMap(bool value)
    {
        this.taxiwayNodeMap.displayMap = value;
    }

    public void UpdateTaxiwayOverlay()
    {
        this.taxiwayNodeMap.TriggerTaxiwayUpdate();
    }

    public void HideAllHeatmaps()
    {
        this.walkableMap.displayMap = false;
        this.passengerMap.displayMap = false;
        this.taxiwayNodeMap.displayMap = false;

        MainInteractionPanelUI.Instance.DisableContextPanel();
    }

    public void ShowHide(int floor)
    {
        // Only the walkable and passenger overlays react to a floor change; the taxiway overlay is
        // left unchanged.
        if (this.walkableMap.displayMap || this.passengerMap.displayMap)
        {
            floorChanged = true;
            this.walkableMap.UpdateWalkables(floor);
        }
    }

    public void SwapIndex(Guid arrayHashCode, int newIndex)
    {
        if (this.floorManagerIndex.ArrayID.Equals(arrayHashCode))
        {
            this.floorManagerIndex.Index = newIndex;
        }
    }


    IEnumerator ScanAirport()
    {
        // Polls once per frame until loading has finished, so no pass runs before then.
        while (SaveLoadGameDataController.loadComplete == false)
        {
            yield return null;
        }
        while (true)
        {
            // This local hides the static allPersons grid, which is why the result is later
            // assigned through the class name.
            PersonController[] allPersons = AirportController.Instance.GetAllPersons();

            // New arrays are built on every pass, and the published ones stay unchanged until the
            // pass ends.
            byte[] allPersonsToAdd = new byte[sizeX * sizeY * depth];
            byte[] passengerArrival = new byte[sizeX * sizeY];
            byte[] passengerDepart = new byte[sizeX * sizeY];
            int checking = 0;
            for (int i = 0; i < allPersons.Length; i++)
            {
                PersonController person = allPersons[i];
                // Skipped people do not advance checking, so only counted people set the pace of
                // the yields.
                if (person == null || person is ContractorController)
                {
                    continue;
                }
                else if (person.PersonModel == null || person.PersonModel.isAtAirport == false)
                {
                    continue;
                }
                else if (person.PersonModel.isPaused)
                {
                    continue;
                }
                Vector3 floorPos = person.FloorPosition;

                // Positions outside the grid are clamped to its edge cells instead of being
                // dropped.
                int x = Mathf.Clamp(Utils.GetIndexByPos(floorPos.x, GridManager.worldSizeX, sizeX), 0, sizeX - 1);
                int y = Mathf.Clamp(Utils.GetIndexByPos(floorPos.y, GridManager.worldSizeY, sizeY), 0, sizeY - 1);

                int floorHour = Utils.GetIndexByFloor((int)floorPos.z);
                allPersonsToAdd[Utils.To1D(x, y, floorHour, this.sizeX, this.sizeY)]++;
                // Direction counts cover only people on the viewed floor, and any direction other
                // than Arrival counts as departing.
                if (FloorManager.currentFloor == person.Floor)
                {
                    PassengerModel passengerModel;
                    if ((passengerModel = person.GetModel<PassengerModel>()) != null)
                    {
                        if (passengerModel.travelDirection == Enums.TravelDirection.Arrival)
                        {
                            passengerArrival[Utils.To1D(x, y, this.sizeX)]++;
                        }
                        else
                        {
                            passengerDepart[Utils.To1D(x, y, this.sizeX)]++;
                        }

                    }
                }

                // People outside the building at z 0 are also counted on the three layers after
                // floorHour.
                if (allPersons[i].isInside == false && (int)floorPos.z == 0)
                {
                    allPersonsToAdd[Utils.To1D(x, y, floorHour + 1, this.sizeX, this.sizeY)]++;
                    allPersonsToAdd[Utils.To1D(x, y, floorHour + 2, this.sizeX, this.sizeY)]++;
                    allPersonsToAdd[Utils.To1D(x, y, floorHour + 3, this.sizeX, this.sizeY)]++;
                }
                checking++;

                // Yields after every 101 counted people, which spreads a large crowd across
                // frames. People can move between yields, so one pass may mix positions from
                // several frames.
                if (checking > 100)
                {
                    yield return null;
                    checking = 0;
                }
            }

            // All three grids are replaced by reference at once, so readers see either the
            // previous pass or this one and never a partly filled array.
            HeatMapManager.allPersons = allPersonsToAdd;
            allDepartingPax = passengerDepart;
            allArrivalPax = passengerArrival;

            this.passengerMap.TriggerMapUpdate();

            int counter = 0;
            var wait = new WaitForSecondsRealtime(0.01f);
            // Waits up to 100 steps of at least 0.01 real seconds each, about one second,
            // unaffected by time scale. A floor change ends the wait, and the next pass starts
            // right away.
            while (floorChanged == false && counter < 100)
            {
                counter++;
                yield return wait;
            }
            floorChanged = false;
        }
    }

    public byte[] GetPassengerMap(Enums.TravelDirection travelDirection)
    {
        // Any direction other than Arrival returns the departing grid.
        if (travelDirection == Enums.TravelDirection.Arrival)
        {
            return allArrivalPax;
        }
        else
        {
            return allDepartingPax;
        }
    }


    private void OnApplicationQuit()
    {
        this.passengerMap.ReleaseBuffer();
        this.taxiwayNodeMap.ReleaseBuffer();
    }

    public override void OnDestroy()
    {
        this.passengerMap.ReleaseBuffer();
        this.taxiwayNodeMap.ReleaseBuffer();
        base.OnDestroy();
    }

    void OnDrawGizmos()
    {
        if (displayGizmos)
        {
            // Each cube spans one grid cell in world units.
            Vector3 size = new Vector3((float)GridManager.worldSizeX / sizeX, (float)GridManager.worldSizeY / sizeY, 1);
            if (displayArrivalsDepartures)
            {
                Gizmos.color = Color.blue;
                for (int i = 0; i < allArrivalPax.Length; i++)
                {
                    // Direction grids are single layers, so i splits into a row and a column: with
                    // sizeX 1000, i = 2005 gives y 2 and x 5.
                    int y = i / sizeX;
                    int x = i % sizeX;

                    if (allArrivalPax[i] > 0)
                    {
                        Gizmos.DrawCube(new Vector3(Utils.GetPosByIndex(x, GridManager.worldSizeX, sizeX), Utils.GetPosByIndex(y, GridManager.worldSizeY, sizeY), -1), size);
                    }
                }

                Gizmos.color = Color.magenta;
                for (int i = 0; i < allDepartingPax.Length; i++)
                {
                    int y = i / sizeX;
                    int x = i % sizeX;

                    if (allDepartingPax[i] > 0)
                    {
                        Gizmos.DrawCube(new Vector3(Utils.GetPosByIndex(x, GridManager.worldSizeX, sizeX), Utils.GetPosByIndex(y, GridManager.worldSizeY, sizeY), -1), size);
                    }
                }

            }
            else
            {
                Gizmos.color = Color.green;
                for (int i = 0; i < allPersons.Length; i++)
                {
                    // Full-grid indices also carry a layer: with sizeX and sizeY of 1000, i =
                    // 2000005 gives floor 2, indexInFloor 5, y 0 and x 5. Only the layer of the
                    // viewed floor is drawn.
                    int floor = i / (sizeX * sizeY);
                    if (floor == Utils.GetIndexByFloor(FloorManager.currentFloor))
                    {
                        int indexInFloor = i - floor * sizeX * sizeY;
                        int y = indexInFloor / sizeX;
                        int x = indexInFloor % sizeX;

                        if (allPersons[i] > 0)
                        {
                            Gizmos.DrawCube(new Vector3(Utils.GetPosByIndex(x, GridManager.worldSizeX, sizeX), Utils.GetPosByIndex(y, GridManager.worldSizeY, sizeY), -1), size);
                        }
                    }
                }
            }
        }
    }
}
