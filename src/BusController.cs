using UnityEngine;

/// <summary>
/// Bus controller: builds a BusModel, draws its chassis through a combined sprite and runs the
/// shared activity cycle.
/// </summary>
public class BusController : TransportationVehicleController, ICombineMaterialSprite
{
    #region Variables--():
    
    // ------------- GETTERS: -------------
    public BusModel BusModel
    {   get { return GetModel<BusModel>(); }
    }

    /// <summary>
    /// Variation 1 shifts the texture left and every other variation shifts it right; the boundary
    /// spans the whole texture in both cases.
    /// </summary>
    protected override MaterialOffsetData MaterialOffsetData // preset for the bus type
    {   get{ if (vehicleModel.variationIndex == 1)
                return new MaterialOffsetData {offset = new Vector2(-0.202f, -0.002f),
                                               boundary = new Vector4(0f, 1, 0, 1)};
            else
                return new MaterialOffsetData {offset = new Vector2(0.206f, -0.002f),
                                               boundary = new Vector4(0f, 1, 0, 1)};
        }
    }

    // sprite part------------
    public CombinedVehicleSprite CombinedVehicleSprite
    {   get; set; }

    #endregion

    public override void Initialize()
    {
        
        // set the model if it hasn't been set at constract (in case of testing etc)
        if (vehicleModel == null){ vehicleModel = new BusModel(); }
        // The model is filled in before base.Initialize so the base sees the bus type, speed and
        // capacity.
        BusModel.Initialize();
        base.Initialize();

        // set combined vehicle for the reuseable texture
        CombinedVehicleSprite = new CombinedVehicleSprite(spriteTransform.Find("MainSprite"));
    }

    public override void Launch()
    {
        // Base launch runs first; the sprite calls after it rely on the model values and isInside
        // as they stand once base launch has finished.
        base.Launch();

        // set sprite and model specific stuff
        CombinedVehicleSprite.SetSprite(SingletonNonDestroy<DataPlaceholderVehicles>.Instance.GetVehicleSpriteByVariationIndex(vehicleModel.vehicleType, vehicleModel.vehicleSubType, Enums.VehicleSpriteType.Chassie, vehicleModel.variationIndex));
        CombinedVehicleSprite.SetColor(vehicleModel.vehicleColor);
        // Uses the same offset, texture and isInside as SetMaterial, so a material swap redraws
        // the bus the same way.
        CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, SingletonNonDestroy<DataPlaceholderVehicles>.Instance.roadTexture2, isInside); // parse texture near chassie, offset (and boundary - not required yet respectivly)

        // set contractor settings
        if (vehicleModel.vehicleType == Enums.VehicleType.ContractorShuttle)
        {
            // Contractor shuttles overwrite the name, company and origin that BusModel.Initialize
            // picked at random.
            InitiateContractorSupplyShuttle(BusModel);
        }

        // start lifeCycle of bus model
        StartCoroutine(ActivityDispatcher());
    }
    
    /// <summary>
    /// Falls back to a fixed company name when no contractor is set, so company is never left unset
    /// here.
    /// </summary>
    private void InitiateContractorSupplyShuttle(BusModel busModel)
    {
        busModel.vehicleName = LocalizationManager.GetLocalizedValue("generic.key.contractor-shuttle");

        if (SingletonNonDestroy<BusinessController>.Instance.CurrentContractor != null){
            busModel.company = SingletonNonDestroy<BusinessController>.Instance.CurrentContractor.businessName;
        }
        else{
            busModel.company = "Generic Shuttle Inc.";
        }

        // The shuttle always departs from the player's own airport city.
        busModel.departureLocation = GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport.city.cityName;
        SetColor();
    }

    public override void FlipSprites(bool value)
    {
        // check if vehicle is able to spriteflip
        if (!canFlipSprites){ return; }
        
        // depening on movedirection, flipx or y
        if (flipX)
        {
            CombinedVehicleSprite.FlipX(value);
        }
        else
        {
            CombinedVehicleSprite.FlipY(value);
        }
        
        // Doors are flipped along whichever axis the sprite used.
        doorManager.FlipAllDoors(value);
    }

    protected override void SetMaterial(Material material)
    {   CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, SingletonNonDestroy<DataPlaceholderVehicles>.Instance.roadTexture2, isInside);
        
        // The combined sprite is rebuilt before base.SetMaterial runs.
        base.SetMaterial(material);
    }
}
