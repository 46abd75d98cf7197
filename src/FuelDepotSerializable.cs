/*
 * Captures a fuel depot's saved state as plain serializable fields, and models one fuel tank's
 * capacity and level in liters. SetObjectForSerializer copies the controller's settings, its tank
 * lists and one occupier ID per parking space. FuelTankModel clamps every level write through its
 * property to the tank's capacity, and its load and unload methods return how much fuel actually
 * moved.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using static Enums;

[System.Serializable]
public class FuelDepotSerializable : PlaceableStructureSerializable
{
    public Enums.FuelType housedFuelType;
    public bool fuelDeliveryInProgress;
    public bool isOffloadingFuel;
    public bool isLoadingFuel;
    public bool disableReorder;
    public float refillAtPercentage = 0.1f;
    public float refillMaxPercentage = 1;
    public List<FuelTankModel> mainFuelTanks;
    public List<string> attachedFuelTanksReferenceIDs;
    public int maxAttachedFuelTanks;
    public int nbrOfMainFuelTanks;

    public List<string> parkingSpaceOccupierReferenceIDs = new List<string>();

    /// <summary>
    /// Base structure fields are copied first through the PlaceableStructure overload. The tank
    /// lists are assigned by reference, so this object shares them with the depot instead of
    /// holding its own copies.
    /// </summary>
    public void SetObjectForSerializer(FuelDepotController fuelDepot)
    {
        this.SetObjectForSerializer((PlaceableStructure)fuelDepot);

        this.housedFuelType = fuelDepot.housedFuelType;
        this.isOffloadingFuel = fuelDepot.isOffloadingFuel;
        this.isLoadingFuel = fuelDepot.isLoadingFuel;
        this.refillAtPercentage = fuelDepot.RefillAtPercentage;
        this.refillMaxPercentage = fuelDepot.RefillMaxPercentage;
        this.nbrOfMainFuelTanks = fuelDepot.nbrOfMainFuelTanks;
        this.mainFuelTanks = fuelDepot.mainFuelTanks;
        this.maxAttachedFuelTanks = fuelDepot.maxAttachedFuelTanks;
        this.attachedFuelTanksReferenceIDs = fuelDepot.attachedFuelTanksReferenceIDs;
        this.disableReorder = fuelDepot.DisableReorder;

        // Adds one entry per parking space in list order, so a restore can match IDs back to
        // spaces by index. A free space adds whatever its occupier ID holds.
        for (int i = 0; i < fuelDepot.parkingSpaces.Count; i++)
        {
            this.parkingSpaceOccupierReferenceIDs.Add(fuelDepot.parkingSpaces[i].OccupyingVehicleReferenceID);
        }
    }
}

[System.Serializable]
public class FuelTankModel
{
    public float TankCapacity {
        get => tankCapacityLiters;
        set => tankCapacityLiters = value;
    }

    public float CurrentFuelLevel {
        get => currentFuelLevelLiters;
        // Clamps to the current capacity, so capacity must be set before the level. Writing
        // directly to currentFuelLevelLiters skips this clamp.
        set => currentFuelLevelLiters = Utils.Clamp(value, 0f, tankCapacityLiters);
    }

    public Enums.FuelType fuelType;
    public float tankCapacityLiters;
    public float currentFuelLevelLiters;
    /// <summary>
    /// Shows level and capacity in whole thousands, truncated by the int cast. For imperial units,
    /// liters are first scaled by 0.26417205 (liters to US gallons). For example, 25500 L in a
    /// 40000 L tank gives "25" and "40" in metric.
    /// </summary>
    public string CurrentFuelLevelKString =>
        GameSettingManager.UnitSystem == Enums.UnitSystem.Imperial ?
            LocalizationManager.GetLocalizedValueVariables("FuelTankModel.cs.key.3", new string[] { ((int)((CurrentFuelLevel * 0.26417205f) / 1000)).ToString(), ((int)((TankCapacity * 0.26417205f) / 1000)).ToString() }):
            LocalizationManager.GetLocalizedValueVariables("FuelTankModel.cs.key.4", new string[] { ((int)(CurrentFuelLevel / 1000)).ToString(), ((int)(TankCapacity / 1000)).ToString() } );

    public FuelTankModel()
    {
        // Capacity is set before the level so that the level's clamp uses 40000 instead of zero.
        TankCapacity = 40000f;
        CurrentFuelLevel = 0;
    }

    public float GetFuelPercentage()
    {
        return Utils.Clamp(Utils.CalculatePercentage(CurrentFuelLevel, TankCapacity), 0f, 1f);
    }

    /// <summary>
    /// Returns the volume actually added. For example, with level 39000, capacity 40000 and a load
    /// of 2000: 41000 is not below 40000, so the level becomes 40000 and 1000 is returned.
    /// </summary>
    public float LoadFuel(float attemptedLoadVolume)
    {
        if (CurrentFuelLevel + attemptedLoadVolume < TankCapacity)
        {
            CurrentFuelLevel += attemptedLoadVolume;
        }
        else
        {
            attemptedLoadVolume = TankCapacity - CurrentFuelLevel;
            CurrentFuelLevel = TankCapacity;
        }

        return attemptedLoadVolume;
    }

    /// <summary>
    /// Returns the volume actually removed. For example, level 500 and a request of 800 empties the
    /// tank and returns 500. A request exactly equal to the level also takes the second branch and
    /// returns the same amount.
    /// </summary>
    public float UnloadFuel(float requestedFuelAmount)
    {
        if (CurrentFuelLevel - requestedFuelAmount > 0)
        {
            CurrentFuelLevel -= requestedFuelAmount;
        }
        else
        {
            requestedFuelAmount = CurrentFuelLevel;
            CurrentFuelLevel = 0;
        }

        return requestedFuelAmount;
    }
}
