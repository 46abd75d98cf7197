/// <summary>
/// Pairs a vehicle-accessible object with one of its parking spaces; -1 means no space.
/// </summary>
public class ParkingData
{
    public IVehicleAccessible parkingObject;

    public int parkingSpaceIndex = -1;

    // Public constructor to initialize a ParkingSpace instance
    public ParkingData(IVehicleAccessible parkingObject, int parkingSpaceIndex)
    {
        this.parkingObject = parkingObject;
        this.parkingSpaceIndex = parkingSpaceIndex;
    }

}
