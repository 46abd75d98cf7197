/*
 * Displays the trailer through a CombinedVehicleSprite built on the MainSprite child of
 * spriteTransform. Initialize has to run before Launch, SetColor or SetMaterial, because each of
 * those uses the sprite it creates. Launch and SetMaterial both reapply the same offset and
 * boundary, the shared serviceTexture3 and the isInside flag.
 */
using UnityEngine;

public class FuelTankTrailer : TrailerController, ICombineMaterialSprite
{
    public CombinedVehicleSprite CombinedVehicleSprite { get; set; }

    private MaterialOffsetData MaterialOffsetData
    {
        get => new MaterialOffsetData()
        {
            offset = new Vector2(0.003f, -0.1746f),
            boundary = new Vector4(0, 1, 0, 0.142f)
        };
    }

    public override void Initialize()
    {
        base.Initialize();
        CombinedVehicleSprite = new CombinedVehicleSprite(spriteTransform.transform.Find("MainSprite"));
    }

    public override void Launch()
    {
        base.Launch();
        CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, SingletonNonDestroy<DataPlaceholderVehicles>.Instance.serviceTexture3, isInside);
    }

    public override void SetColor(Color color)
    {
        CombinedVehicleSprite.SetColor(color);
    }

    protected override void SetMaterial(Material material)
    {
        CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, SingletonNonDestroy<DataPlaceholderVehicles>.Instance.serviceTexture3, isInside);
        base.SetMaterial(material);
    }
}
