/*
 * Drives the two overlay sprites of a placeable object: a main overlay used for placement feedback
 * and terminal coverage, and an optional construction overlay used for construction,
 * deconstruction and planning markers. Awake finds both renderers by child name, gives them their
 * starting materials and records the main overlay's initial color, which later calls put back when
 * an overlay is switched off. The other methods recolor, swap sprites or materials, change sorting
 * layers, or enable and disable the renderers. Awake must run before any other call, because every
 * method reads the renderers it caches.
 */
using UnityEngine;

/// <summary>
/// Handles showing sprites overlays that shows if something is placeable or not. Is used to show, UI to the player.
/// </summary>
public class OverlayHandler : MonoBehaviour {
    /// <summary>
    /// Found once in Awake; later read for its sprite-toggle flag, its per-floor visibility and
    /// whether it is a structure.
    /// </summary>
    private PlaceableObject parentObject;

    [Space]
    [Header("--- Overlay Handler ---")]
    private SpriteRenderer mainOverlaySprite;

    private SpriteRenderer constructionOverlaySprite;

    /// <summary>
    /// The main overlay's color as authored, captured before any recoloring so
    /// ToggleTerminalOverlay and SetPlanningOverlay can restore it.
    /// </summary>
    private Color originalOverlayColor;

    /// <summary>
    /// Uses activeInHierarchy, so this is false when the overlay object is active but one of its
    /// ancestors is not.
    /// </summary>
    public bool IsDisplayed => mainOverlaySprite.gameObject.activeInHierarchy;

    private void Awake() {
        // Searches this object and its parents; when no parent is found the error is only logged
        // and Awake carries on.
        parentObject = transform.GetComponentInParent<PlaceableObject>();
        if (parentObject == null) {
            Debug.LogError("Cannot find parent placeable object for overlay handler");
        }
        // The main overlay must be a direct child named OverlaySprite; sorting order 10 draws it
        // above lower-ordered sprites on the same sorting layer.
        mainOverlaySprite = transform.Find("OverlaySprite").GetComponent<SpriteRenderer>();
        mainOverlaySprite.sortingOrder = 10;
        mainOverlaySprite.material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.nonLitMateral;
        originalOverlayColor = mainOverlaySprite.color;
        // The construction overlay is optional and is cached only when the
        // ConstructionOverlay/ConstructionOverlaySprites path exists, in which case the first
        // child's renderer is used.
        Transform constructionOverlay = base.transform.Find("ConstructionOverlay");
        if (constructionOverlay != null) {
            Transform constructionOverlaySprites = constructionOverlay.Find("ConstructionOverlaySprites");
            if (constructionOverlaySprites != null) {
                constructionOverlaySprite = constructionOverlaySprites.GetChild(0).GetComponent<SpriteRenderer>();
                constructionOverlaySprite.material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.generalDiffuseMaterial;
            }
        }
        // Any OverlayEffect child is destroyed on wake, so it never shows alongside these
        // overlays.
        if (base.transform.Find("OverlayEffect") != null) {
            UnityEngine.Object.Destroy(base.transform.Find("OverlayEffect").gameObject);
        }
    }

    /// <summary>
    /// Always activates the main overlay before recoloring it; the material changes only when
    /// overrideMaterial is true, and then the given material is assigned as is, even when it is
    /// null.
    /// </summary>
    public void SetPlacementOverlayColor(Color color, bool overrideMaterial = false, Material material = null) {
        TogglePlacementOverlay(status: true);
        mainOverlaySprite.color = color;
        if (overrideMaterial) {
            mainOverlaySprite.material = material;
        }
    }

    /// <summary>
    /// Construct, and any operation not listed, gives white; Deconstruct gives the light red from
    /// the color table. The result is the same whichever way shouldToggleSprite is set.
    /// </summary>
    public void SetConstructionOverlayByConstructionOperation(Enums.ConstructionOperation constructionOperation) {
        ToggleConstructionOverlay(status: true);
        Color color = Color.white;
        if (parentObject.shouldToggleSprite) {
            switch (constructionOperation) {
                case Enums.ConstructionOperation.Construct:
                    color = Color.white;
                    break;
                case Enums.ConstructionOperation.Deconstruct:
                    color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
                    break;
            }
        }
        else {
            switch (constructionOperation) {
                case Enums.ConstructionOperation.Construct:
                    color = Color.white;
                    break;
                case Enums.ConstructionOperation.Deconstruct:
                    color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
                    break;
            }
        }
        // Resets the sprite to the standard construction sprite, which also undoes the planning
        // sprite set by SetPlanningOverlay.
        if (constructionOverlaySprite != null) {
            constructionOverlaySprite.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.constructionOverlaySprite;
            constructionOverlaySprite.color = color;
        }
    }

    public void TogglePlacementOverlay(bool status, bool hideChild = false) {
        if (mainOverlaySprite != null) {
            Utils.AttemptEnableDisableGameObject(mainOverlaySprite.gameObject, status);
        }
        // Children are hidden and the material switched to the sprite outline only when hiding
        // with hideChild set. Within this class, only SetPlacementOverlayColor with
        // overrideMaterial swaps the material back.
        if (!status & hideChild) {
            for (int i = 0; i < mainOverlaySprite.transform.childCount; i++) {
                Utils.AttemptEnableDisableGameObject(mainOverlaySprite.transform.GetChild(i).gameObject, false);
            }
            mainOverlaySprite.material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.spriteOutline;
        }
    }

    public void ToggleTerminalOverlay(bool status, bool isCoveredByTerminal) {
        if (mainOverlaySprite != null) {
            if (status) {
                // Example: a parent covered by a terminal turns green at 0.25 opacity, otherwise
                // red at 0.25, and both draw on the SpriteOverlay layer.
                mainOverlaySprite.color = (isCoveredByTerminal ? Color.green.Opacity(0.25f) : Color.red.Opacity(0.25f));
                mainOverlaySprite.sortingLayerName = "SpriteOverlay";
            }
            else {
                mainOverlaySprite.color = originalOverlayColor;
                // Turning off restores the captured color and picks the layer by the parent's
                // kind: structures return to StructureOverlay and everything else to
                // SpriteOverlay.
                mainOverlaySprite.sortingLayerName = ((parentObject is PlaceableStructure) ? "StructureOverlay" : "SpriteOverlay");
            }
        }
        // The overlay is shown only when status is true and the parent says it belongs on the
        // current floor; in every other case it is hidden without touching its children.
        TogglePlacementOverlay(status && parentObject.ShouldShowOnFloor(FloorManager.currentFloor));
    }

    public void ToggleConstructionOverlay(bool status) {
        if (constructionOverlaySprite != null) {
            constructionOverlaySprite.enabled = status;
        }
    }

    /// <summary>
    /// isInside is inverted before it goes to the lit/non-lit material lookup.
    /// </summary>
    public void UpdateOverlaySpriteMaterial(bool isInside) {
        if (constructionOverlaySprite != null) {
            constructionOverlaySprite.material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetLitNonLitMateral(!isInside);
        }
    }

    /// <summary>
    /// Moves both overlays onto the StructureOverlay sorting layer; the main overlay is changed
    /// without a null check.
    /// </summary>
    public void SetOverlayLayerToStructureOutside() {
        if (constructionOverlaySprite != null) {
            constructionOverlaySprite.sortingLayerName = "StructureOverlay";
        }
        mainOverlaySprite.sortingLayerName = "StructureOverlay";
    }

    public void SetConstructionOverlayColor(Enums.Colors color) {
        // Maps the color enum through the shared color table and applies it to the construction
        // overlay only.
        constructionOverlaySprite.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBasedOnEnum(color);
    }

    /// <summary>
    /// Overlays, for planning
    /// </summary>
    public void SetPlanningOverlay(bool status) {
        if (constructionOverlaySprite == null) {
            return;
        }
        // Turning planning on enables the construction overlay and shows the planning sprite in
        // white. Turning it off swaps back the construction sprite and the main overlay's original
        // color, but leaves the renderer's enabled state unchanged.
        if (status) {
            ToggleConstructionOverlay(status);
            constructionOverlaySprite.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.planningOverlaySprite;
            constructionOverlaySprite.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.white;
        }
        else {
            constructionOverlaySprite.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.constructionOverlaySprite;
            constructionOverlaySprite.color = originalOverlayColor;
        }
    }
}
