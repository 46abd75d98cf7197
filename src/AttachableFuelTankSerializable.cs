/// <summary>
/// Save record for a fuel tank that copies the tank model and the parent depot ID, which
/// SetObjectFromSerializer reads back.
/// </summary>
[System.Serializable]
public class AttachableFuelTankSerializable : PlaceableStructureSerializable
{
    public FuelTankModel fuelTank;
    public string parentFuelDepotReferenceID;


    public void SetObjectForSerializer(AttachableFuelTankController attachableFuelTank)
    {
        base.SetObjectForSerializer(attachableFuelTank);

        fuelTank = attachableFuelTank.fuelTank;
        parentFuelDepotReferenceID = attachableFuelTank.parentFuelDepotReferenceID;
    }
}
