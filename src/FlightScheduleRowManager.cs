/*
 * Keeps one pooled UI row per available stand and answers position, reference and recolouring
 * queries against the rows currently shown. The constructor destroys any row objects already under
 * the list transform before creating the pool. GenerateStandRows fills pooled rows from the
 * controller's stand list and records them in displayedStandRows, which every other method walks.
 * RegenerateStandRows returns all rows to the pool before generating again, so rows never pile up.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class FlightScheduleRowManager
{
    public PoolHandler<FlightScheduleRowContainerUI> pool;

    /// <summary>
    /// Rows currently shown, in stand order; filled only by GenerateStandRows and emptied only by
    /// ReturnRowsToPool.
    /// </summary>
    private readonly List<FlightScheduleRowContainerUI> displayedStandRows = new List<FlightScheduleRowContainerUI>();

    public FlightScheduleRowManager(GameObject flightScheduleRowContainerPrefab, Transform flightScheduleRowList)
    {
        for (var i = 0; i < flightScheduleRowList.childCount; i++)
        {
            // Only children carrying a row component are removed. Unity defers Destroy to the end
            // of the frame, so childCount stays fixed during this loop.
            if (flightScheduleRowList.GetChild(i).GetComponent<FlightScheduleRowContainerUI>() != null)
                UnityEngine.Object.Destroy(flightScheduleRowList.GetChild(i).gameObject);
        }

        pool = new PoolHandler<FlightScheduleRowContainerUI>(flightScheduleRowContainerPrefab, flightScheduleRowList);
    }

    public void GenerateStandRows() {
        var stands = AirTrafficController.Instance.GetAllAvailableStandsInOrder();
        for(var i = 0; i < stands.Count; i++) {
            var stand = stands[i] as StandModel;

            // When the pool yields nothing, that stand simply gets no row, while i still advances.
            if (pool.TryGetPoolObject(true, out FlightScheduleRowContainerUI flightScheduleRow)) {
                // The last argument alternates by stand index: stands 0 and 2 get true, stand 1
                // false.
                flightScheduleRow.SetContainerValues(stand, DataPlaceholderColors.Instance.GetStandColor(stand.objectSize), FlightPlannerPanelUI.flightSlotContainerHeight, i % 2 == 0);
                // Each new row goes to the top, so stands A, B, C display as C, B, A.
                flightScheduleRow.transform.SetAsFirstSibling();
                displayedStandRows.Add(flightScheduleRow);
            }
        }
    }

    public void RefreshAutoPlannerToggle(bool value) {
        for (int i = 0; i < displayedStandRows.Count; i++)
            displayedStandRows[i].ToggleAutoPlannerInteractable(value);
    }

    public FlightScheduleRowContainerUI GetNearestSnappingRow(Vector3 flightSlotContainerPosition) {
        if (displayedStandRows.Count > 0)
            return Utils.GetNearestFromList(displayedStandRows, flightSlotContainerPosition);

        return null;
    }

    public FlightScheduleRowContainerUI GetRowTransformByStandReferenceID(string assignedStandReferenceID) {
        for (var i = 0; i < displayedStandRows.Count; i++) {
            if (displayedStandRows[i].assignedStand.ReferenceID.Equals(assignedStandReferenceID))
                return displayedStandRows[i];
        }
        return null;
    }

    public FlightScheduleRowContainerUI GetRowBasedOnPosition(Vector2 position) {
        for (var i = 0; i < displayedStandRows.Count; i++) {
            // A row matches when y lies strictly within 30 units of its own; a row at y=100
            // accepts 70 < y < 130. The first match in list order wins.
            if (position.y < displayedStandRows[i].Position.y + 30 && position.y > displayedStandRows[i].Position.y - 30)
                return displayedStandRows[i];
        }
        return null;
    }

    public int GetNbrOfDisplayedRows() {
        return displayedStandRows.Count;
    }

    /// <summary>
    /// Checks run in order and the first failure darkens the row: international mismatch (ignored
    /// for emergencies or when the setting is off), airline restriction, another auto-planned stand
    /// while the auto planner is on, helicopter mismatch, then size. Rows that pass get their
    /// colour reset.
    /// </summary>
    public void HideUnAllocatableRows(Enums.ThreeStepScale flightWeight, string airlineReference, bool isInternationalFlight, bool isEmergency, string currentStand, bool isHelicopter) {
        void Darken(FlightScheduleRowContainerUI container)
        {
            container.DarkenColor();
        }

        for (var i = 0; i < displayedStandRows.Count; i++)
        {
            var container = displayedStandRows[i];

            // Rows without a stand keep whatever colour they had.
            if (container.assignedStand is not { } stand)
                continue;

            if (!isEmergency && GameSettingManager.RealisticInternationalStands && stand.onlyAcceptInternational != isInternationalFlight)
                Darken(container);
            else if (!string.IsNullOrEmpty(stand.acceptOnlyAirline) && stand.acceptOnlyAirline != airlineReference)
                Darken(container);
            else if (!stand.ReferenceID.Equals(currentStand) && stand.autoPlan && AirportController.Instance.AirportData.enableAutoPlanner)
                Darken(container);
            else if (stand.acceptHelicopter != isHelicopter)
                Darken(container);
            else
            {
                // Equal sizes pass; a medium flight on a large stand passes only with
                // acceptMediumOnLarge; every other size pairing darkens.
                if (stand.objectSize != flightWeight)
                {
                    if (stand.objectSize == Enums.ThreeStepScale.Large && flightWeight == Enums.ThreeStepScale.Medium)
                    {
                        if (!stand.acceptMediumOnLarge)
                        {
                            Darken(container);

                            // Skips the ResetColor below so the darkening stays.
                            continue;
                        }
                    }
                    else
                    {
                        Darken(container);

                        continue;
                    }
                }

                container.ResetColor();
            }
        }
    }

    /// <summary>
    /// The opened row is left untouched; passing null closes settings on every row.
    /// </summary>
    public void HideSettings(FlightScheduleRowContainerUI opened) {
        for (var i = 0; i < displayedStandRows.Count; i++) {
            if (displayedStandRows[i] != opened)
            {
                displayedStandRows[i].ShowHideSettings(false);
            }
        }
    }

    public void ReturnRowsToPool() {

        var nbrOfObjectsToReturnToPool = displayedStandRows.Count;
        var poolIndex = 0;

        // The count is fixed before the loop and the rows are returned front to back, then the
        // list is cleared.
        for (var i = nbrOfObjectsToReturnToPool; i > 0; i--) {
            pool.ReturnPoolObject(displayedStandRows[poolIndex]);
            poolIndex++;
        }
        displayedStandRows.Clear();
    }

    public void ResetAllRowColors() {
        for (int i = 0; i < displayedStandRows.Count; i++) {
            displayedStandRows[i].ResetColor();
        }
    }
    
    public void RegenerateStandRows()
    {
        // Returning first keeps old rows from staying in displayedStandRows alongside the new
        // ones.
        ReturnRowsToPool();
        GenerateStandRows();
    }
}
