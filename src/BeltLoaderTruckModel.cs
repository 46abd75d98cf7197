/*
 * Sets up the belt loader's model. A newly created vehicle gets a localized name with a random
 * number added. Model name, top speed and occupied node count are chosen by vehicle type. The
 * model also keeps the reference IDs of bags on the belt for saving.
 */
using System.Collections.Generic;
using static Enums;

[System.Serializable]
public class BeltLoaderTruckModel : ServiceVehicleModel
{
    public override void Initialize()
    {
        base.Initialize();

        if (!spawnFromSerializer)
        {
            this.vehicleName = LocalizationManager.GetLocalizedValue(vehicleType == VehicleType.BeltLoaderTruck ? "generic.key.belt-loader-truck" : "generic.key.large-belt-loader-truck") + Utils.RandomRangeI(0, 999);
        }

        // Every type other than BeltLoaderTruck, including the large one, gets the second set of
        // values.
        if (vehicleType == VehicleType.BeltLoaderTruck)
        {
            vehicleModelName = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.89");
            this.topSpeed = 10;
            this.nodesToOccupy = 3;
        }
        else
        {
            vehicleModelName = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.0");
            this.topSpeed = 8;
            this.nodesToOccupy = 4;
        }

        this.allowedDeliveryContainers = new List<DeliveryContainerType> { DeliveryContainerType.Unspecified };
    }

    /// <summary>
    /// Rebuilt by the controller's SetVehicleForSerialization and read by ResetBaggageOnBelt after
    /// a load.
    /// </summary>
    public List<string> currentlyHandlingBaggage = new List<string>();
}
