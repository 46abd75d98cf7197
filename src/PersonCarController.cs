/*
 * Runs private cars and taxis. MaterialOffsetData maps variation indices 0 to 6 to regions of a
 * per-variation texture, and Launch and SetMaterial both reapply that mapping. Launch shows and
 * positions the taxi sign before base.Launch. The activity dispatcher is only started for operated
 * cars.
 */
using UnityEngine;

public class PersonCarController : TransportationVehicleController, ICombineMaterialSprite
{
    #region Variables--():

    // ------------- GETTERS: -------------
    public PersonCarModel PersonCarModel
    { get { return GetModel<PersonCarModel>(); }
    }
    
    /// <summary>
    /// Any index outside 0 to 6 gets a default-constructed MaterialOffsetData.
    /// </summary>
    protected override MaterialOffsetData MaterialOffsetData
    { get
        {
            switch (vehicleModel.variationIndex)
            {
                case 0: return new MaterialOffsetData {offset = new Vector2(0f, -0.168f), boundary = new Vector4(0f, 1, 0, 1)};
                case 1: return new MaterialOffsetData {offset = new Vector2(0.001f, 0.168f), boundary = new Vector4(0f, 1, 0, 1)};
                case 2: return new MaterialOffsetData {offset = new Vector2(-0.0015f, -0.168f), boundary = new Vector4(0f, 1, 0, 1)};
                case 3: return new MaterialOffsetData {offset = new Vector2(-0.0046f, 0.0137f), boundary = new Vector4(0f, 1, 0, 1) };
                case 4: return new MaterialOffsetData {offset = new Vector2(0.00336f, 0.1440f), boundary = new Vector4(0f, 1, 0.311f, 0.437f)};
                case 5: return new MaterialOffsetData {offset = new Vector2(0f, 0.1440f),        boundary = new Vector4(0f, 1, 0.599f, 0.724f)};
                case 6: return new MaterialOffsetData {offset = new Vector2(0.0060f, 0.1386f),  boundary = new Vector4(0f, 1, 0.867f, 1f)};
                default:
                    return new MaterialOffsetData();
                }
        }
    }
    
    // ------------- SPRITES: -------------
    public CombinedVehicleSprite CombinedVehicleSprite
    {   get; set; }

    #endregion

    public override void Initialize()
    {
        // set the model if it hasn't been set at constract (in case of testing etcss)
        if (vehicleModel == null){ vehicleModel = new PersonCarModel(); }
        PersonCarModel.Initialize();

        base.Initialize();

        // set combined vehicle for the reuseable texture
        CombinedVehicleSprite = new CombinedVehicleSprite(spriteTransform.Find("MainSprite"));
    }

    public override void Launch()
    {
        // setup taxisign
        if (vehicleModel.vehicleSubType == Enums.VehicleSubType.Taxi)
        {
            Transform taxiSign = spriteTransform.Find("TaxiSign");
            taxiSign.gameObject.SetActive(true); // activate taxisign
            
            // Only variations 4 and 5 move the sign, to x = -1.55 and x = -0.725; every other
            // variation keeps the prefab's position.
            if ( vehicleModel.variationIndex == 4 || vehicleModel.variationIndex == 5) // move back taxisign abit for certain types
            taxiSign.transform.localPosition = new Vector3(vehicleModel.variationIndex == 4 ? -1.55f : -0.725f, 0f, -0.002f);
        }
        
        // The taxi sign is set up before base.Launch runs.
        base.Launch();
        
        // set sprite and model specific stuff (texture)
        CombinedVehicleSprite.SetSprite(SingletonNonDestroy<DataPlaceholderVehicles>.Instance.GetVehicleSpriteByVariationIndex(vehicleModel.vehicleType, vehicleModel.vehicleSubType, Enums.VehicleSpriteType.Chassie, vehicleModel.variationIndex));
        CombinedVehicleSprite.SetColor(vehicleModel.vehicleColor);
        // The texture is chosen by variation index, like the offsets above.
        CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, SingletonNonDestroy<DataPlaceholderVehicles>.Instance.GetPersonCarTextureByVariation(vehicleModel.variationIndex), isInside); // parse texture near chassie, offset (and boundary - not required yet respectivly)

        // start lifeCycle of car model
        if (IsOperated){  StartCoroutine(ActivityDispatcher());}
    }

    protected override void SetMaterial(Material material)
    {
        // Uses the same texture and offsets as Launch so a material swap does not change the car's
        // look.
        CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, SingletonNonDestroy<DataPlaceholderVehicles>.Instance.GetPersonCarTextureByVariation(vehicleModel.variationIndex), isInside);
        
        base.SetMaterial(material);
    }
}
