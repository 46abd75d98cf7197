/*
 * Serializable data for fuel trucks: the hauled fuel type, a flow rate chosen by variation index,
 * and per-variant name, footprint, capacity and top speed. The controller calls Initialize to set
 * defaults, and SetVehicleVariationIndexValues fills the variant values.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class FuelTruckModel : ServiceVehicleModel
{
    /// <summary>
    /// Variation 0 flows 125 and every other index flows 250, whatever the subtype.
    /// </summary>
    public int FuelFlowRate
    {
        get
        {
            return variationIndex == 0 ? 125 : 250;
        }
    }
    public Enums.FuelType hauledFuelType;

    /// <summary>
    /// Base initialization runs first; these defaults then override it, and the controller's
    /// SetVehicleVariation may change the type and fuel later.
    /// </summary>
    public void Initialize()
    {
        base.Initialize();
        vehicleType = Enums.VehicleType.FuelTruckAvgas100LL;
        allowedDeliveryContainers = new List<Enums.DeliveryContainerType> { Enums.DeliveryContainerType.LiquidStorageTank };
        hauledFuelType = Enums.FuelType.Avgas100LL;
    }

    public override void SetVehicleVariationIndexValues()
    {
        switch(vehicleSubType)
        {
            case Enums.VehicleSubType.Unspecified:
                // Names are randomised only for new vehicles, so a loaded vehicle keeps its name;
                // a random suffix from RandomRangeI(0, 999) is appended.
                if (!spawnFromSerializer)
                {
                    vehicleName = LocalizationManager.GetLocalizedValue("FuelTruckModel.cs.key.0") + Utils.RandomRangeI(0, 999);
                }
                nodesToOccupy = 3;
                maxQuantityLoadedGoods = 20000;
                switch (variationIndex)
                {
                    case 0:     //UNSPECIFIED 1
                        {
                            vehicleModelName = LocalizationManager.GetLocalizedValue("FuelTruckModel.cs.key.1");
                            topSpeed = 5f;
                            break;
                        }
                    case 1:     //UNSPECIFIED 2
                        {
                            vehicleModelName = LocalizationManager.GetLocalizedValue("FuelTruckModel.cs.key.2");
                            topSpeed = 10f;
                            break;
                        }
                }
                break;
            case Enums.VehicleSubType.Trailer:
                if (!spawnFromSerializer)
                {
                    vehicleName = LocalizationManager.GetLocalizedValue("FuelTruckModel.cs.key.3") + Utils.RandomRangeI(0, 999);
                }
                nodesToOccupy = 2;
                // Trailers hold twice a plain truck's 20000 but occupy 2 nodes instead of 3.
                maxQuantityLoadedGoods = 40000;
                switch (variationIndex)
                {
                    case 0:     //TRAILER 1
                        {
                            vehicleModelName = LocalizationManager.GetLocalizedValue("FuelTruckModel.cs.key.4");
                            topSpeed = 5f;
                            break;
                        }
                    case 1:     //TRAILER 2
                        {
                            vehicleModelName = LocalizationManager.GetLocalizedValue("FuelTruckModel.cs.key.5");
                            topSpeed = 10f;
                            break;
                        }
                }
                break;
        }   
    }
}
