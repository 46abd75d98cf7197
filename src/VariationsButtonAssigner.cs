/*
 * Drives one pooled button in the variations panel. SetVariationsButton stores a size, quality and
 * index plus display data. The pointer handlers then use that triple to look up the matching
 * prefab through BuildingController for whatever VariationsHandler.Instance.currentVariationObject
 * currently is. Hovering fills the description panel and plays a bounce animation, and leaving
 * restores the panel text. A right click and ClickOnVariations both write the triple into
 * VariationsHandler's static selection and replace currentVariationObject with the looked-up
 * prefab; only ClickOnVariations then spawns it. Initialize, Launch and Reset are the pool
 * lifecycle and only hide or show the GameObject.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Image))]
public class VariationsButtonAssigner : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IPoolableObject
{
    /// <summary>
    /// Size, quality and index together form the lookup key passed to BuildingController; they are
    /// copied from the VariationPackage on each assignment.
    /// </summary>
    private Enums.ThreeStepScale variationSizeType;
    private Enums.QualityType variationQualityType;
    private int variationIndex;

    /// <summary>
    /// Display name passed to the description panel on hover.
    /// </summary>
    private string currentVariationName;

    public Image objectImage;
    public RectTransform rectTrans;
    public Animator animator;

    public Enums.ObjectPoolType ObjectPoolType => Enums.ObjectPoolType.UI;

    public void SetVariationsButton(VariationPackage variationPackage, string variationName, Sprite variationsSprite, Color iconColor)
    {
        variationSizeType = variationPackage.size;
        variationQualityType = variationPackage.quality;
        variationIndex = variationPackage.index;
        currentVariationName = variationName;
        // Buttons come from a pool and are reparented on reuse, so scale, sprite, colour and
        // button colours are all overwritten here rather than kept from an earlier use.
        rectTrans.transform.localScale = Vector3.one;
        objectImage.sprite = variationsSprite;
        objectImage.color = iconColor;
        Button button = GetComponent<Button>();
        button.colors = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockForBuildButton();
        button.targetGraphic.color = Color.white;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        PlaceableObject variationGO = null;
        // Picks the prefab lookup by the kind of object the panel was opened for: items are keyed
        // by item type plus the triple, roads by road type only, and other structures by structure
        // type plus the triple.
        if (VariationsHandler.Instance.currentVariationObject is PlaceableItem)
        {
            variationGO = BuildingController.Instance.GetItemGameObject((VariationsHandler.Instance.currentVariationObject as PlaceableItem).itemType, variationSizeType, variationQualityType, variationIndex).GetComponent<PlaceableObject>();
        }
        else if (VariationsHandler.Instance.currentVariationObject is PlaceableStructure)
        {
            // PlaceableRoad is tested inside the structure branch because roads are keyed by their
            // road type, so this button's size, quality and index play no part in the road lookup.
            if (VariationsHandler.Instance.currentVariationObject is PlaceableRoad)
            {
                variationGO = BuildingController.Instance.GetStructureGameObject((VariationsHandler.Instance.currentVariationObject as PlaceableStructure).structureType, (VariationsHandler.Instance.currentVariationObject as PlaceableRoad).roadType).GetComponent<PlaceableObject>();
            }
            else
            {
                variationGO = BuildingController.Instance.GetStructureGameObject((VariationsHandler.Instance.currentVariationObject as PlaceableStructure).structureType, variationSizeType, variationQualityType, variationIndex).GetComponent<PlaceableObject>();
            }
        }
        // The VariationPackage built here has no name, so the variation's name reaches the panel
        // only through currentVariationName.
        ObjectDescriptionPanelUI.Instance.SetText(variationGO, currentVariationName, variationGO.objectDescription, new VariationPackage(variationSizeType, variationQualityType, variationIndex), true);
        AudioController.Instance.PlayAudio(Enums.AudioClip.PointerEnter, true);
        animator.Play("BounceButton");
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Puts back the description of the current object in place of the hovered variation.
        ObjectDescriptionPanelUI.Instance.ResetCurrentPlaceableObjectText();

        animator.Play("BounceDown");
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The static selection is updated for any pointer button, so a left click also records
        // this variation; only a right click goes on to replace currentVariationObject and check
        // for colouring.
        VariationsHandler.CurrentVariationSizeType = variationSizeType;
        VariationsHandler.CurrentVariationQualityType = variationQualityType;
        VariationsHandler.currentVariationIndex = variationIndex;

        if (eventData.button == PointerEventData.InputButton.Right)
        {
            GameObject variationGO;
            if (VariationsHandler.Instance.currentVariationObject is PlaceableItem placeableItem)
            {
                VariationsHandler.Instance.currentVariationObject = BuildingController.Instance.GetItemGameObject(placeableItem.itemType, variationSizeType, variationQualityType, variationIndex).GetComponent<PlaceableObject>();
                // variationGO keeps the prefab GameObject itself so its PlaceableObject can be
                // checked for colourability below.
                variationGO = BuildingController.Instance.GetItemGameObject(placeableItem.itemType, variationSizeType, variationQualityType, variationIndex);
            }
            else if (VariationsHandler.Instance.currentVariationObject is PlaceableStructure placeableStructure)
            {
                if (VariationsHandler.Instance.currentVariationObject is PlaceableRoad placeableRoad)
                {
                    VariationsHandler.Instance.currentVariationObject = BuildingController.Instance.GetStructureGameObject(placeableStructure.structureType, placeableRoad.roadType).GetComponent<PlaceableObject>();
                    variationGO = BuildingController.Instance.GetStructureGameObject(placeableRoad.structureType, placeableRoad.roadType);
                }
                else
                {
                    VariationsHandler.Instance.currentVariationObject = BuildingController.Instance.GetStructureGameObject(placeableStructure.structureType, variationSizeType, variationQualityType, variationIndex).GetComponent<PlaceableObject>();
                    variationGO = BuildingController.Instance.GetStructureGameObject(placeableStructure.structureType, variationSizeType, variationQualityType, variationIndex);
                }
            }
            else
            {
                variationGO = null;
            }

            if (variationGO != null)
            {
                PlaceableObject po = variationGO.GetComponent<PlaceableObject>();
                // The colour picker opens only for colourable variations, with the newly selected
                // prefab component as its target.
                if (po.IsColorable)
                {
                    UIController.Instance.ToggleColorPickerPanelOnCanvas(po, false);
                }
            }
        }
    }

    /// <summary>
    /// Selects this variation the same way a right click does, whatever the pointer button, then
    /// spawns the selection, plays the click sound and hides the description panel.
    /// </summary>
    public void ClickOnVariations()
    {
        VariationsHandler.CurrentVariationSizeType = variationSizeType;
        VariationsHandler.CurrentVariationQualityType = variationQualityType;
        VariationsHandler.currentVariationIndex = variationIndex;

        if (VariationsHandler.Instance.currentVariationObject is PlaceableItem placeableItem)
        {
            VariationsHandler.Instance.currentVariationObject = BuildingController.Instance.GetItemGameObject(placeableItem.itemType, variationSizeType, variationQualityType, variationIndex).GetComponent<PlaceableObject>();
        }
        else if (VariationsHandler.Instance.currentVariationObject is PlaceableStructure placeableStructure)
        {
            if (VariationsHandler.Instance.currentVariationObject is PlaceableRoad placeableRoad)
            {
                VariationsHandler.Instance.currentVariationObject = BuildingController.Instance.GetStructureGameObject(placeableStructure.structureType, placeableRoad.roadType).GetComponent<PlaceableObject>();
            }
            else
            {
                VariationsHandler.Instance.currentVariationObject = BuildingController.Instance.GetStructureGameObject(placeableStructure.structureType, variationSizeType, variationQualityType, variationIndex).GetComponent<PlaceableObject>();
            }
        }

        // SpawnByType receives currentVariationObject after it has been replaced, so the chosen
        // variation is spawned; if the object was neither an item nor a structure, the previous
        // object is spawned unchanged.
        BuildingController.Instance.SpawnByType(VariationsHandler.Instance.currentVariationObject);

        AudioController.Instance.PlayAudio(Enums.AudioClip.PointerClick, false);
        ObjectDescriptionPanelUI.Instance.HidePanel();
    }

    /// <summary>
    /// Pool setup hook: a newly created button starts hidden.
    /// </summary>
    public void Initialize()
    {
        Reset();
    }

    public void Launch()
    {
        Utils.AttemptEnableDisableGameObject(gameObject, true);
    }

    public void Reset()
    {
        Utils.AttemptEnableDisableGameObject(gameObject, false);
    }
}
