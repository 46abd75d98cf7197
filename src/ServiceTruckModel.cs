/*
 * Holds the service truck's model data. Initialize fixes the type, the allowed container and a
 * two-node footprint, and, unless spawnFromSerializer is set, gives the truck a localized name
 * plus a random number. Each visual variation gets its own model name and top speed.
 */
using System.Collections.Generic;

[System.Serializable]
public class ServiceTruckModel : ServiceVehicleModel
{
    public void Initialize()
    {
        base.Initialize();

        if (!spawnFromSerializer)
            vehicleName = LocalizationManager.GetLocalizedValue("ServiceTruckModel.cs.key.0") + Utils.RandomRangeI(0f, 999f);

        vehicleType = Enums.VehicleType.ServiceTruck;
        allowedDeliveryContainers = new List<Enums.DeliveryContainerType>() { Enums.DeliveryContainerType.Unspecified };

        nodesToOccupy = 2;
    }
    /// <summary>
    /// Variations 0, 1 and 2 set top speeds of 10, 12.5 and 6. Any other index leaves the name and
    /// speed unchanged, while nodesToOccupy is set back to 2 every time.
    /// </summary>
    public override void SetVehicleVariationIndexValues()
    {
        nodesToOccupy = 2;

        switch (variationIndex)
        {
            default:
                break;
            case 0:
                vehicleModelName = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.56");
                topSpeed = 10f;
                break;
            case 1:
                vehicleModelName = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.63");
                topSpeed = 12.5f;
                break;
            case 2:
                vehicleModelName = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.70");
                topSpeed = 6f;
                break;
        }
    }
}
