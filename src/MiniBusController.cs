/*
 * Drives a minibus that can also appear as a taxi. Its body uses serviceTexture1 through a
 * combined sprite at one fixed offset. Initialize builds the model and the sprite, and Launch
 * shows the taxi sign and starts the dispatcher only for operated buses.
 */
using UnityEngine;



public class MiniBusController : TransportationVehicleController, ICombineMaterialSprite
{
    protected override MaterialOffsetData MaterialOffsetData
    {
        get
        {
            // A single fixed window for every variant; the boundary limits the top edge to 0.142.
            return new MaterialOffsetData()
            {
                offset = new Vector2(-0.0090f, -0.1512f),
                boundary = new Vector4(0, 1, 0, 0.142f)
            };
        }
    }

    public CombinedVehicleSprite CombinedVehicleSprite { get; set; }

    public override void Initialize()
    {
        if (vehicleModel == null)
        {
            vehicleModel = new MiniBusModel();
        }

        // The model's defaults are set before base initialization.
        GetModel<MiniBusModel>().Initialize();

        base.Initialize();




        CombinedVehicleSprite = new CombinedVehicleSprite(spriteTransform.Find("MainSprite"));
    }

    public override void Launch()
    {

        // The taxi sign is visible only for the Taxi subtype; it is set before base.Launch runs.
        var taxiSign = spriteTransform.Find("TaxiSign");
        taxiSign.gameObject.SetActive(vehicleModel.vehicleSubType == Enums.VehicleSubType.Taxi);

        base.Launch();

        CombinedVehicleSprite.SetColor(vehicleModel.vehicleColor);
        CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, SingletonNonDestroy<DataPlaceholderVehicles>.Instance.serviceTexture1, isInside);
        // Buses that are not operated get no dispatcher coroutine.
        if (IsOperated)
            StartCoroutine(ActivityDispatcher());
    }

    protected override void SetMaterial(Material material)
    {
        CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, SingletonNonDestroy<DataPlaceholderVehicles>.Instance.serviceTexture1, isInside);
        base.SetMaterial(material);
    }

    /// <summary>
    /// The combined sprite is flipped on the axis chosen by flipX, and the doors are flipped with
    /// it; nothing happens when canFlipSprites is false.
    /// </summary>
    public override void FlipSprites(bool value)
    {
        if (canFlipSprites)
        {
            if (flipX)
                CombinedVehicleSprite.FlipX(value);
            else
                CombinedVehicleSprite.FlipY(value);

            doorManager.FlipAllDoors(value);
        }
    }


}
