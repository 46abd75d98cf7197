/*
 * Vehicle job task: sets its type to Vehicle and records vehicle kind, trailer needs and a parking
 * space.
 */
using System;

[Serializable]
public class JobTaskModelVehicle : JobTaskModel
{
    public Enums.VehicleType vehicleType;
    public Enums.VehicleJobTaskType vehicleJobTaskType;
    public bool isTrailerRequired;
    public Enums.TrailerType trailerType;
    public int nbrOfTrailers;
    /// <summary>
    /// Starts at -1 before any space index is set.
    /// </summary>
    public int assignedParkingSpaceIndex = -1;

    public JobTaskModelVehicle()
    {
        this.jobTaskType = Enums.JobTaskType.Vehicle;
    }
}
