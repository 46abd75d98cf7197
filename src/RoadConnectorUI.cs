/*
 * Styles a road connector's own sprite and its first child's sprite once at start with the shared
 * red and the non-lit material, then removes this component.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class RoadConnectorUI : MonoBehaviour
{
    private SpriteRenderer baseSprite;
    private SpriteRenderer iconSprite;

    // --- Functions ---
    void Start()
    {
        // get components
        baseSprite = GetComponent<SpriteRenderer>();
        // The icon must be the first child; GetChild(0) throws when there are no children.
        iconSprite = transform.GetChild(0).GetComponent<SpriteRenderer>();

        // color base sprite
        Color colorBase = DataPlaceholderColors.Instance.red;
        // Both sprites use the same red; the base at 0.4 alpha is translucent while the icon stays
        // opaque.
        colorBase.a = 0.4f;
        baseSprite.color = colorBase;
        baseSprite.material = DataPlaceholderMaterials.Instance.nonLitMateral;
        baseSprite.sortingLayerID = SortingLayer.NameToID("SpriteOverlay");
        baseSprite.sortingOrder = 0;

        Color colorIcon = DataPlaceholderColors.Instance.red;
        colorIcon.a = 1f;
        iconSprite.color = colorIcon;
        iconSprite.material = DataPlaceholderMaterials.Instance.nonLitMateral;
        iconSprite.sortingLayerID = SortingLayer.NameToID("SpriteOverlay");
        // Order 1 draws the icon above the base at order 0 within the same SpriteOverlay layer.
        iconSprite.sortingOrder = 1;

        // destroy remove this script
        Destroy(this);
    }
}
