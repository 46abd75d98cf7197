/*
 * Sets up delivery trucks. SetVehicleVariation picks the allowed containers by subtype: hazardous
 * haulers carry trash bags only, show the variation-0 hazardous chassis and disable decoration
 * lights, and every other subtype carries delivery boxes and roll containers. Launch starts the
 * dispatcher before updating the load sprite.
 */
using UnityEngine;

public class DeliveryTruckController : TransportationVehicleController
{
    #region Variables--():
    private DeliveryTruckModel DeliveryTruckModel{
        get { return GetModel<DeliveryTruckModel>(); }}
    #endregion

    public override void Initialize()
    {
        // set the model if it hasn't been set at constract (in case of testing etc)
        if (vehicleModel == null){ vehicleModel = new DeliveryTruckModel(); }
        DeliveryTruckModel.Initialize();
        base.Initialize();
    }

    public override void Launch()
    {
        base.Launch();

        // start lifeCycle of car model & update load sprite
        StartCoroutine(ActivityDispatcher());
        UpdateGoodsLoadSprite();
    }

    /// <summary>
    /// The base call runs first, so these container lists overwrite whatever it or the model set.
    /// </summary>
    public override void SetVehicleVariation()
    {
        base.SetVehicleVariation();

        switch (vehicleModel.vehicleSubType)
        {
            case Enums.VehicleSubType.HazardousHauler:
                vehicleModel.allowedDeliveryContainers = new System.Collections.Generic.List<Enums.DeliveryContainerType>(){Enums.DeliveryContainerType.TrashBag};

                // The chassis swap is skipped when no chassis sprite renderer is present.
                if (chassieSprite != null){
                    chassieSprite.sprite = SingletonNonDestroy<DataPlaceholderVehicles>.Instance.GetVehicleSpriteByVariationIndex(Enums.VehicleType.DeliveryTruck, Enums.VehicleSubType.HazardousHauler, Enums.VehicleSpriteType.Chassie, 0);}
                
                lightManager.DisableDecorationLights(true);
                break;
            default:
                vehicleModel.allowedDeliveryContainers = new System.Collections.Generic.List<Enums.DeliveryContainerType>(){Enums.DeliveryContainerType.DeliveryBox, Enums.DeliveryContainerType.RollContainer};
                break;
        }
    }

}
