/*
 * Wraps a required SpriteRenderer placed on the VehicleBelow sorting layer and applies a vehicle
 * combiner material to it. The material is the non-lit one inside; outside it is the diffuse or
 * plain one, chosen by the exterior edge-smoothing setting.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class VehicleMaterialSetting : MonoBehaviour
{
    public SpriteRenderer SpriteRenderer { get; private set; }
    /// <summary>
    /// Write-only properties that pass straight to SpriteRenderer, which is assigned in Awake.
    /// </summary>
    public Material Material { set => SpriteRenderer.material = value; }

    public Sprite Sprite { set => SpriteRenderer.sprite = value; }

    public Color Color { set => SpriteRenderer.color = value; }

    private void Awake()
    {
        SpriteRenderer = GetComponent<SpriteRenderer>();
        SpriteRenderer.sortingLayerID = SortingLayer.NameToID("VehicleBelow");
    }

    public void SetMaterial(MaterialOffsetData data, Texture2D texture, bool inside)
    {
        // Assign material.
        if (inside)
        {
            Material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.vehicleCombinerNonLit;
        }
        else
        {
            if (GameSettingManager.ExteriorEdgeSmooth)
            {
                Material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.vehicleCombinerDiffuse;
            }
            else
            {
                Material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.vehicleCombiner;
            }
        }

        // The texture, offset and boundary go into a per-renderer property block, so the shared
        // combiner material asset itself is left unchanged.
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        block.SetTexture("_DetailTex", texture);
        block.SetVector("_Offset", data.offset);
        block.SetVector("_Boundry", data.boundary);
        SpriteRenderer.SetPropertyBlock(block);

        // Force refresh of sprite.
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }
}
