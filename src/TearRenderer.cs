/*
 * Drives a sprite's tear effect through one material property block: SetTexture picks a material
 * by foundation type, assigns textures and reapplies the stored intensity, while SetTear changes
 * only the intensity.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class TearRenderer : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;
    private MaterialPropertyBlock mpb;

    /// <summary>
    /// Starts at zero; kept so SetTexture can reapply the last intensity after a material swap.
    /// </summary>
    private float currentTear = 0;

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        mpb = new MaterialPropertyBlock();
    }

    public void SetTexture(Enums.ThreeStepScale size, Enums.FoundationType foundation)
    {
        mpb.SetTexture("_MainTex", spriteRenderer.sprite.texture);
        switch (foundation)
        {
            // Grass gets the transparent material and no _Detail texture.
            case Enums.FoundationType.Grass:
                spriteRenderer.material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.tearTextureTransparent;
                break;
            default:
                spriteRenderer.material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.tearTexture;
                mpb.SetTexture("_Detail", SingletonNonDestroy<DataPlaceholder>.Instance.GetRandomTearSprite(size).texture);
                break;

        }
        // Textures set above reach the renderer only when SetTear applies the block.
        SetTear(currentTear);
    }

    public void SetTear(float value)
    {
        currentTear = value;
        mpb.SetFloat("_Intensity", currentTear);
        spriteRenderer.SetPropertyBlock(mpb);
    }
}
