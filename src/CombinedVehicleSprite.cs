/*
 * Wraps the VehicleMaterialSetting found once on the sprite root and forwards color, sprite,
 * combined-material and flip calls to it. Every method dereferences that component, so the root
 * must carry one.
 */
using UnityEngine;

public class CombinedVehicleSprite {
    private readonly VehicleMaterialSetting vehicleMaterialSetting;

    public CombinedVehicleSprite(Transform spriteRoot) {
        vehicleMaterialSetting = spriteRoot.GetComponent<VehicleMaterialSetting>();
    }

    public void SetComibinedSprite(MaterialOffsetData offsetData, Texture2D texture, bool isInside) {
        vehicleMaterialSetting.SetMaterial(offsetData, texture, isInside);
    }

    public void SetColor(Color color) {
        vehicleMaterialSetting.Color = color;
    }

    public void SetSprite(Sprite sprite) {
        vehicleMaterialSetting.Sprite = sprite;
    }

    public void FlipX(bool value) {
        vehicleMaterialSetting.SpriteRenderer.flipX = value;
    }

    public void FlipY(bool value) {
        vehicleMaterialSetting.SpriteRenderer.flipY = value;
    }
}
