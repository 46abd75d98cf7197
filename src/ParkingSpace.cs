using System;
using UnityEngine;

[Serializable]
public class ParkingSpace
{
    public Enums.VehicleType specificVehicleType;

    public string occupyingVehicleReferenceID = "";

    public Transform transform;

    public int index; // Index of the parking space in the list of all spaces in the parking space parent

    private VehicleController occupyingVehicle;

    public string OccupyingVehicleReferenceID => occupyingVehicleReferenceID;

    public VehicleController OccupyingVehicle
    {
        get
        {
            if (occupyingVehicle == null) occupyingVehicle = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<VehicleController>(occupyingVehicleReferenceID);
            return occupyingVehicle;
        }
    }

    public Vector3 Position { get => transform != null ? transform.position : Vector3.zero; }
    public Vector3 Rotation { get => transform != null ? transform.eulerAngles : Vector3.zero; }

    /// <summary>
    /// Returns true when the requesting vehicle may not use this space. Stale occupations are
    /// cleared as a side effect: a missing vehicle, or a parked one at least distance away in 2D.
    /// </summary>
    public bool IsOccupied(string requestingVehicleReferenceID,  Enums.VehicleType requestingVehicleType,  bool overrideSelfCheck, float distance = 5f)
    {
        // Check if the given string is empty
        if (string.IsNullOrEmpty(requestingVehicleReferenceID))
        {
            // Empty string is not a reference to any vehicle
            return true;
        }

        //Check VehicleType
        if (specificVehicleType != Enums.VehicleType.Unspecified)
        {
            //Fuel Trucks
            if(specificVehicleType == Enums.VehicleType.FuelTruck)
            {
                // A generic FuelTruck space accepts both fuel truck kinds and fluid supply trucks.
                if (requestingVehicleType != Enums.VehicleType.FuelTruckAvgas100LL && requestingVehicleType != Enums.VehicleType.FuelTruckJetA1 && requestingVehicleType != Enums.VehicleType.FluidSupplyTruck)
                {
                    return true;
                }
            }
            else
            {
                if (requestingVehicleType != specificVehicleType)                                           //Vehicle types need to match
                {
                    return true;
                }
            }
        }

        // With overrideSelfCheck the empty-ID and self shortcuts are skipped, so the stored
        // occupant is always checked against the world.
        if (!overrideSelfCheck)
        {
            // Check if the id is equal to an empty string or the string of the requesting vehicle
            if (occupyingVehicleReferenceID.Equals("") || occupyingVehicleReferenceID.Equals(requestingVehicleReferenceID))
            {
                // Empty string is not a reference to any vehicle - or self reference
                return false;
            }
        }

        if (OccupyingVehicle == null)
        {
            Unoccupy();
            return false; //reference ID is not an existing vehicle reference - parking spot is not occupied anymore
        }


        if (OccupyingVehicle.vehicleModel.isParked)
        {
            if (Utils.GetDistance2D(OccupyingVehicle.Position, Position) >= distance)
            {
                Unoccupy();
                return false;
            }
            else
            {
                return true;
            }
            
        }
        else
        {
            // A vehicle that is not yet parked keeps its reservation regardless of distance.
            return true;
        }
    }
    public void Occupy(string occupyingVehicleReferenceID)
    {
        this.occupyingVehicleReferenceID = occupyingVehicleReferenceID;
    }

    public void Unoccupy()
    {
        occupyingVehicleReferenceID = "";
        occupyingVehicle = null;
    }

    /// <summary>
    /// Rechecks the current occupant with its own ID and a type accepted by this space, only to
    /// clear stale occupations.
    /// </summary>
    public void VerifyOccupation(float distance = 5f)
    {
        Enums.VehicleType acceptedType = specificVehicleType == Enums.VehicleType.FuelTruck ? Enums.VehicleType.FuelTruckJetA1 : specificVehicleType;
        IsOccupied(occupyingVehicleReferenceID, acceptedType, true, distance);
    }
}
