/*
 * Shows a floating description card for a build button or a template, with a name, a localized
 * description, contractor and operating costs, and a preview image. ShowPanel records the hovered
 * object, its button text and whether it has variations, moves the card over the button, drives
 * VariationsHandler and then calls SetText. SetText picks name and description by zone, room or
 * object kind and calls SetObjectImage, which clones the object's sprite hierarchy and rebuilds
 * each SpriteRenderer as a UI Image with its own Canvas sorting order. The cached fields let
 * ResetCurrentPlaceableObjectText redraw the last object, and SetText reads objectHasVariations
 * from the most recent ShowPanel call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class ObjectDescriptionPanelUI : Singleton<ObjectDescriptionPanelUI>, IPointerExitHandler
{
    /// <summary>
    /// Horizontal bounds passed with the button's x position to Utils.Clamp before the card is
    /// moved over that button.
    /// </summary>
    private readonly float minX = 640;

    private readonly float maxX = 3200;

    /// <summary>
    /// State cached by ShowPanel so that ResetCurrentPlaceableObjectText can redraw the same card
    /// later.
    /// </summary>
    private PlaceableObject currentPlaceableObject;

    private string currentButtonText;

    private string currentButtonDescriptionText;

    /// <summary>
    /// Set only by ShowPanel, yet read by every later SetText call until the next ShowPanel; it
    /// decides whether costs and the image show a variation or a generic prompt.
    /// </summary>
    private bool objectHasVariations;

    /// <summary>
    /// Empty holder cloned under objectImageTransform when an object supplies
    /// descriptionSpriteOverrider; an Image and a Canvas are added to the clone at runtime.
    /// </summary>
    public GameObject dummyNewGameObjectPrefab;
    
    // OBJECT INFO ELEMENTS
    public TextMeshProUGUI objectNameText;

    public Transform objectImageTransform;

    public Image objectSpriteImage;

    public TextMeshProUGUI objectImageInstructionText;

    public TextMeshProUGUI objectDescriptionText;

    public TextMeshProUGUI contractorCostText;

    public TextMeshProUGUI operatingCostText;

    public Transform colorPickerPanelPlacementTransform;

    public Animator animator;

    // #########

    /// <summary>
    /// THIS.ShowPanel() used for showing BUILD description
    /// </summary>
    public void ShowPanel(
        Transform buttonTransform,
        PlaceableObject currentPlaceableObject,
        bool hasVariations,
        Color iconColor)
    {
        this.currentPlaceableObject = currentPlaceableObject;

        currentButtonText = LocalizationManager.GetLocalizedValue(
            buttonTransform.GetComponentInChildren<BuildButtonTextManager>().buttonTextField);

        objectHasVariations = hasVariations;

        // With variations the description comes from the button's description key; otherwise it is
        // the object's own description, or null when no object is set. SetText later passes it to
        // LocalizationManager.
        if (objectHasVariations)
        {
            currentButtonDescriptionText = LocalizationManager.GetLocalizedValue(
                buttonTransform.GetComponentInChildren<BuildButtonTextManager>().buttonDescriptionField);
        }
        else
        {
            currentButtonDescriptionText = currentPlaceableObject != null ? currentPlaceableObject.objectDescription : null;
        }

        // A button that is not interactable skips the redraw entirely; the color picker is still
        // hidden and the popup animation still plays.
        if (buttonTransform.GetComponent<Button>().IsInteractable())
        {
            // Logotypes keep the card deactivated even though SetText below still writes to it.
            if (!(this.currentPlaceableObject is PlaceableLogotype))
            {
                Utils.AttemptEnableDisableGameObject(base.gameObject, true);
            }
            else
            {
                Utils.AttemptEnableDisableGameObject(base.gameObject, false);
            }
            
            // Stops any coroutine running on this component before the card is redrawn.
            StopAllCoroutines();

            // IF AND ONLY WHEN object from button is set;
            if (currentPlaceableObject != null)
            {
                // Objects with variations hand the button and icon color to VariationsHandler;
                // others clear and close its panel so that an earlier object's variations are not
                // left showing.
                if (currentPlaceableObject.hasVariations)
                {
                    VariationsHandler.Instance.SetVariations(currentPlaceableObject, buttonTransform, iconColor);
                }
                else
                {
                    VariationsHandler.Instance.ClearVariations();
                    VariationsHandler.Instance.TogglePanel(false);
                }
                // Set position of given button.
                transform.position = new Vector2(Utils.Clamp(buttonTransform.position.x, minX, maxX), transform.position.y);
            }

            // A fresh VariationPackage with isVariation false means the base object is described,
            // not one variation.
            SetText(currentPlaceableObject, currentButtonText, currentButtonDescriptionText, new VariationPackage(), false);
        }

        ColorPickerPanelUI.Instance.HidePanel();

        animator.Play("ObjectDescriptionPanelPopup");
    }
    
    /// <summary>
    /// THIS.ShowTemplatePanel() used for showing TEMPLATE description
    /// </summary>
    public void ShowTemplatePanel(Transform buttonTransform, string name, string description)
    {
        // Old preview children are cleared first; unlike ShowPanel, this path leaves
        // VariationsHandler alone and plays no animation.
        ResetObjectImage();

        // Set position of given button.
        transform.position = new Vector2(Utils.Clamp(buttonTransform.position.x, minX, maxX), transform.position.y);

        // Show description panel AND hide other panels.
        Utils.AttemptEnableDisableGameObject(base.gameObject, true);

        StopAllCoroutines();

        SetTemplateText(name, description);
        SetTemplateDescriptionImage(name);
    }

    /// <summary>
    /// Also closes the variations panel and the color picker so that no side panel outlives the
    /// card.
    /// </summary>
    public void HidePanel()
    {
        ResetObjectImage();

        Utils.AttemptEnableDisableGameObject(base.gameObject, false);
        VariationsHandler.Instance.TogglePanel(false);
        ColorPickerPanelUI.Instance.HidePanel();
    }

    /// <summary>
    /// Fires when the pointer leaves the card's own rect, hiding it together with its side panels.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        HidePanel();
    }

    /// <summary>
    /// Zones and rooms get fixed localized texts, a shared sprite and a type color. Every other
    /// object takes its name from the button or from itself and gets a cloned preview only for
    /// items, structures and one-way road placers. objectDescription ends up passed to
    /// LocalizationManager as a key. A null object shows N/A with a fallback text and leaves the
    /// costs and image as they were.
    /// </summary>
    public void SetText(PlaceableObject currentPlaceableObject, string objectButtonName, string objectDescription, VariationPackage variationPackage, bool isVariation)
    {
        if (currentPlaceableObject != null)
        {
            if (currentPlaceableObject is PlaceableZone)
            {
                Sprite spriteForZone = null;
                Color zoneColor = Color.white;

                // Zone types without a case keep the previous name text and the description passed
                // in; a zone that is neither generic nor specific gets a null sprite.
                if (currentPlaceableObject as GenericZone != null)
                {
                    spriteForZone = SingletonNonDestroy<DataPlaceholder>.Instance.genericZoneSprite;

                    switch ((currentPlaceableObject as GenericZone).genericZoneType)
                    {
                        case Enums.GenericZoneType.SecureZone:
                            objectNameText.text = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.0");
                            objectDescription = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.1");
                            zoneColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.secureColor;
                            break;
                    }
                }
                else if (currentPlaceableObject as SpecificZone != null)
                {
                    spriteForZone = SingletonNonDestroy<DataPlaceholder>.Instance.specificZoneSprite;

                    switch ((currentPlaceableObject as SpecificZone).specificZoneType)
                    {
                        case Enums.SpecificZoneType.PriorityZone:
                            objectNameText.text = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.2");
                            objectDescription = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.3");
                            // Specific zones reuse room colors at 0.5 opacity, so a priority zone
                            // is tinted like a half-transparent airline lounge.
                            zoneColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetRoomColorByTypeAndOpacity(Enums.RoomType.AirlineLounge, 0.5f);
                            break;
                        case Enums.SpecificZoneType.StaffZone:
                            objectNameText.text = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.4");
                            objectDescription = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.5");
                            zoneColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetRoomColorByTypeAndOpacity(Enums.RoomType.StaffRoom, 0.5f);
                            break;
                        case Enums.SpecificZoneType.InternationalZone:
                            objectNameText.text = LocalizationManager.GetLocalizedValue("placeable-panel.key.international-button");
                            objectDescription = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.6");
                            zoneColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetRoomColorByTypeAndOpacity(Enums.RoomType.InternationalRoom, 0.5f);
                            break;
                    }
                }

                // Any cloned preview from an earlier object is removed before the flat zone sprite
                // is shown.
                ResetObjectImage();
                objectSpriteImage.sprite = spriteForZone;
                objectSpriteImage.color = zoneColor;
                objectSpriteImage.gameObject.SetActive(true);
            }
            else if (currentPlaceableObject is PlaceableRoom)
            {
                PlaceableRoom castedPlaceableRoom = (currentPlaceableObject as PlaceableRoom);

                Sprite spriteForRoom = SingletonNonDestroy<DataPlaceholder>.Instance.roomSprite;
                Color roomColor = Color.white;

                // Room types with no case keep the old name text, the incoming description and a
                // white tint.
                switch (castedPlaceableRoom.roomType)
                {
                    case Enums.RoomType.Bathroom:
                        objectNameText.text = LocalizationManager.GetLocalizedValue("PlaceableRoom.cs.key.22");
                        objectDescription = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.7");
                        roomColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.bathroomColor;
                        break;
                    case Enums.RoomType.StaffRoom:
                        objectNameText.text = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.12");
                        objectDescription = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.13");
                        roomColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.staffRoomColor;
                        break;
                    case Enums.RoomType.BaggageClaimArea:
                        objectNameText.text = LocalizationManager.GetLocalizedValue("PlaceableRoom.cs.key.23");
                        objectDescription = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.15");
                        roomColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.baggageClaimAreaColor;
                        break;
                    case Enums.RoomType.FoodRoom:
                        objectNameText.text = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.8");
                        objectDescription = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.9");
                        roomColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.foodRoom;
                        break;
                    case Enums.RoomType.ShopRoom:
                        objectNameText.text = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.10");
                        objectDescription = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.11");
                        roomColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.shopRoomColor;
                        break;
                    case Enums.RoomType.AirlineLounge:
                        objectNameText.text = LocalizationManager.GetLocalizedValue("placeable-panel.key.airlinelounge-button");
                        objectDescription = LocalizationManager.GetLocalizedValue("generic.key.airline-lounge-desc");
                        roomColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.airlineLoungeColor;
                        break;
                }

                ResetObjectImage();
                objectSpriteImage.sprite = spriteForRoom;
                objectSpriteImage.color = roomColor;
                objectSpriteImage.gameObject.SetActive(true);
            }
            else
            {
                // Objects with Variations DO NOT use their typed name from their game object components, instead they use button's name text.
                if (!isVariation || currentPlaceableObject.DisplayRawVariationsText)
                {
                    // Button text is used unless a variation is shown for an object that itself
                    // has no variations and does not ask for raw text; in that case its own
                    // ObjectName and description are used.
                    objectNameText.text = objectButtonName;
                }
                else
                {
                    if (!currentPlaceableObject.hasVariations)
                    {
                        objectNameText.text = currentPlaceableObject.ObjectName;
                        objectDescription = currentPlaceableObject.objectDescription;
                    }
                    else
                    {
                        objectNameText.text = objectButtonName;
                    }
                }

                //Object Image should be displayed ONLY if the object has NO variation or is a Variation.
                if (currentPlaceableObject is PlaceableItem ||
                                currentPlaceableObject is PlaceableStructure ||
                                currentPlaceableObject is OneWayRoadPlacer)
                {
                    // The flat sprite is hidden because these kinds show a cloned hierarchy under
                    // objectImageTransform instead.
                    objectSpriteImage.gameObject.SetActive(false);

                    // The preview is built when the button has no variations or when a specific
                    // variation is shown; a variations button with no variation picked clears it.
                    // The & on two bools gives the same result as &&.
                    if (!objectHasVariations || (objectHasVariations & isVariation))
                    {
                        SetObjectImage(currentPlaceableObject, variationPackage, isVariation);
                    }
                    else
                    {
                        ResetObjectImage();
                    }
                }
            }

            objectDescriptionText.text = LocalizationManager.GetLocalizedValue(objectDescription);

            //Cost Setup
            if (currentPlaceableObject.ObjectCost > 0)
            {
                // For a variations button with no variation picked, the cost line is a generic
                // localized text with no number; otherwise the label is followed by the cost
                // formatted with "C0", the .NET currency specifier for no decimals. A cost of zero
                // or less blanks the line.
                if (objectHasVariations)
                {
                    if (isVariation)
                    {
                        contractorCostText.text = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.21") + " " + Utils.GetCurrencyFormat(
                            currentPlaceableObject.ObjectCost, "C0");
                    }
                    else
                    {
                        contractorCostText.text = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.23");
                    }
                }
                else
                {
                    contractorCostText.text = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.21") + " " + Utils.GetCurrencyFormat(
                        currentPlaceableObject.ObjectCost, "C0");
                }
            }
            else
            {
                contractorCostText.text = "";
            }

            if (currentPlaceableObject.OperationsCost > 0)
            {
                if (objectHasVariations)
                {
                    if (isVariation)
                    {
                        operatingCostText.text = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.27") + " " + Utils.GetCurrencyFormat(
                            currentPlaceableObject.OperationsCost, "C2");
                    }
                    else
                    {
                        operatingCostText.text = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.29");
                    }
                }
                else
                {
                    operatingCostText.text = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.27") + " " + Utils.GetCurrencyFormat(
                        currentPlaceableObject.OperationsCost, "C0");
                }
            }
            else
            {
                operatingCostText.text = "";
            }
            
            // The image instruction text appears only for a variations button whose individual
            // variation is not yet shown.
            Utils.AttemptEnableDisableGameObject(objectImageInstructionText.gameObject, objectHasVariations && !isVariation);
        }
        else
        {
            // Costs and image are not touched here, so they keep whatever the last object set.
            objectNameText.text = "N/A";
            objectDescriptionText.text = LocalizationManager.GetLocalizedValue("ObjectDescriptionPanelUI.cs.key.34");
        }
    }

    /// <summary>
    /// Templates have no costs, so both cost lines are blanked.
    /// </summary>
    private void SetTemplateText(string header, string description)
    {
        objectNameText.text = header;
        objectDescriptionText.text = description;

        contractorCostText.text = "";
        operatingCostText.text = "";
    }

    /// <summary>
    /// For a variation, the object is first switched to that size, quality and index. The three
    /// reference exceptions are swallowed so that the preview is still built from whatever state
    /// the object is in.
    /// </summary>
    private void SetObjectImage(PlaceableObject currentPlaceableObject, VariationPackage variationPackage, bool isVariation)
    {
        ResetObjectImage();

        if (isVariation && currentPlaceableObject != null)
        {
            try
            {
                currentPlaceableObject.SetVariation(variationPackage.size, variationPackage.quality, variationPackage.index);
            }
            catch (UnassignedReferenceException) { }
            catch (NullReferenceException) { }
            catch (MissingReferenceException) { }
        }

        GameObject theNewTransform;

        // An override sprite replaces the object's own art: one 150 by 150 Image on a Canvas,
        // scaled only by descriptionSizeModifier and rotated by descriptionRotationOverrider.
        if (currentPlaceableObject.descriptionSpriteOverrider != null)
        {
            theNewTransform = Instantiate(dummyNewGameObjectPrefab, objectImageTransform);
            theNewTransform.transform.SetParent(objectImageTransform);

            theNewTransform.gameObject.AddComponent<Canvas>();

            Image imageOnDescriptionPanel = theNewTransform.gameObject.AddComponent<Image>();

            imageOnDescriptionPanel.sprite = currentPlaceableObject.descriptionSpriteOverrider;
            imageOnDescriptionPanel.preserveAspect = true;

            theNewTransform.GetComponent<RectTransform>().sizeDelta = Vector2.one * 150;

            objectImageTransform.localScale = Vector3.one * currentPlaceableObject.descriptionSizeModifier;
            objectImageTransform.eulerAngles = new Vector3(0, 0, currentPlaceableObject.descriptionRotationOverrider);
        }
        else
        {
            // Otherwise the child named Sprite is cloned; failing that, DataPlaceholder supplies a
            // GameObject that is parented here at local zero.
            if (currentPlaceableObject.transform.Find("Sprite") != null)
            {
                theNewTransform = Instantiate(currentPlaceableObject.transform.Find("Sprite").gameObject, objectImageTransform);
            }
            else
            {
                theNewTransform = DataPlaceholder.GetDisplayableSpriteGameObjectByPlaceableObject(currentPlaceableObject);

                if (theNewTransform != null)
                {
                    theNewTransform.transform.SetParent(objectImageTransform);

                    theNewTransform.transform.localPosition = Vector3.zero;
                }
            }

            // With nothing to show, the method logs and returns, leaving the area empty because it
            // was reset above.
            if (theNewTransform == null)
            {
                print("WARNING: The description panel was not able to generate a product sprite for " + currentPlaceableObject.name + "!");
                return;
            }

            // Larger grids shrink the preview: the ratio is 140 minus the mean of width and
            // height, times descriptionSizeModifier, divided by the larger side. A 2 by 2 object
            // with modifier 1 gives (140 - 2) / 2 = 69; a 4 by 4 object gives (140 - 4) / 4 = 34.
            float sizeProportion = Math.Max(currentPlaceableObject.objectGridSize.x, currentPlaceableObject.objectGridSize.y);
            float scalingRatio = (140 - (currentPlaceableObject.objectGridSize.x + currentPlaceableObject.objectGridSize.y) / 2)
                * currentPlaceableObject.descriptionSizeModifier / sizeProportion;

            objectImageTransform.localScale = new Vector3(scalingRatio, scalingRatio, 1);
            objectImageTransform.eulerAngles = new Vector3(0, 0, currentPlaceableObject.descriptionRotationOverrider);

            // Get all sprite renderers from a given TRANSFORM (object)
            SpriteRenderer[] allSpritesOfPlaceableObject = theNewTransform.GetComponentsInChildren<SpriteRenderer>(true);

            if (currentPlaceableObject.descriptionSpriteOverrider == null)
            {
                // Do operations for sprite render 
                for (int i = 0; i < allSpritesOfPlaceableObject.Length; i++)
                {
                    // The array also holds renderers on inactive objects, since it was gathered
                    // with includeInactive true.
                    SpriteRenderer currentSpriteRenderer = allSpritesOfPlaceableObject[i];

                    SpriteRenderer castedSpriteRenderer = currentSpriteRenderer.GetComponent<SpriteRenderer>();

                    // Sprite renderers with a toggler are hidden
                    SpriteRendererToggler terminalSpriteHandler = castedSpriteRenderer.transform.GetComponent<SpriteRendererToggler>();
                    // Renderers with a SpriteRendererToggler are switched off in the preview
                    // rather than converted.
                    if (terminalSpriteHandler != null)
                    {
                        castedSpriteRenderer.gameObject.SetActive(false);
                    }
                    else if (castedSpriteRenderer != null && castedSpriteRenderer.sprite != null)
                    {
                        // From the sprite renderer - add an image component then fetch the sprite
                        Image newImageComponent = currentSpriteRenderer.gameObject.AddComponent<Image>();
                        // Adding Canvas to the image so its sorting order can be set
                        Canvas newCanvasComponent = currentSpriteRenderer.gameObject.AddComponent<Canvas>();
                        
                        // Each sprite is copied into a UI Image so it renders on the canvas; tiled
                        // draw mode is mirrored so that tiled art keeps tiling.
                        if (currentSpriteRenderer.drawMode == SpriteDrawMode.Tiled)
                        {
                            newImageComponent.type = Image.Type.Tiled;
                        }
                        newImageComponent.sprite = castedSpriteRenderer.sprite;
                        newImageComponent.color = castedSpriteRenderer.color;

                        // overrideSorting lets each Canvas take its own sortingOrder to keep the
                        // renderers' layering; shadow renderers instead get a disabled Canvas with
                        // order 1.
                        newCanvasComponent.overrideSorting = true;

                        // Exception for Shadow Handler
                        if (currentSpriteRenderer.GetComponent<ShadowHandler>() != null)
                        {
                            // Disable the canvas
                            newCanvasComponent.enabled = false;
                            // Set sorting order
                            newCanvasComponent.sortingOrder = 1;
                        }
                        else
                        {
                            // With more than one sprite, calculate sorting order dynamically
                            if (allSpritesOfPlaceableObject.Length == 1)
                            {
                                newCanvasComponent.sortingOrder = 5;
                            }
                            else
                            {
                                // A single sprite gets a fixed order of 5. With several, the order
                                // is 2 plus the sorting layer index plus the renderer's order
                                // minus its z, rounded, plus 1. For layer index 3, order 4 and z
                                // of -1: 2 + 3 + 4 + 1 = 10, plus 1 gives 11.
                                newCanvasComponent.sortingOrder = Mathf.RoundToInt(2 + Utils.GetSortingLayerIndex(castedSpriteRenderer.sortingLayerName)
                                    + castedSpriteRenderer.sortingOrder + currentSpriteRenderer.transform.position.z * -1) + 1;
                            }
                        }

                        if (currentSpriteRenderer.flipX == true)
                        {
                            // Image has no flip setting, so flipX and flipY are reproduced by
                            // negating the matching local scale axis.
                            newImageComponent.transform.localScale = new Vector3(-newImageComponent.transform.localScale.x,
                                newImageComponent.transform.localScale.y,
                                newImageComponent.transform.localScale.z);
                        }

                        if (currentSpriteRenderer.flipY == true)
                        {
                            newImageComponent.transform.localScale = new Vector3(newImageComponent.transform.localScale.x,
                                -newImageComponent.transform.localScale.y,
                                newImageComponent.transform.localScale.z);
                        }

                        // The original renderer is disabled so that only the UI copy draws;
                        // renderers with no sprite are left untouched.
                        castedSpriteRenderer.enabled = false;
                    }
                }
            }
        }
    }

    public void SetTemplateDescriptionImage(string templateName)
    {
        // The sprite comes from TemplateController by template name; when none is found, only the
        // cloned preview children are cleared.
        Sprite templateSprite = TemplateController.Instance.GetTemplateDescriptionImage(templateName);

        if (templateSprite != null)
        {
            objectSpriteImage.color = Color.white;
            objectSpriteImage.sprite = templateSprite;
            objectSpriteImage.gameObject.SetActive(true);
            objectImageInstructionText.gameObject.SetActive(false);
        }
        else
        {
            ResetObjectImage();
        }
    }

    private void ResetObjectImage()
    {
        // GetComponentsInChildren includes objectImageTransform itself at index 0, so starting at
        // 1 keeps the holder and destroys every descendant.
        Transform[] children = objectImageTransform.GetComponentsInChildren<Transform>(true);
        for (int i = 1; i < children.Length; i++)
        {
            Destroy(children[i].gameObject);
        }
    }

    public void ResetCurrentPlaceableObjectText()
    {
        // Redraws the object from the last ShowPanel as the base object, with a default package
        // and isVariation false.
        SetText(currentPlaceableObject, currentButtonText, currentButtonDescriptionText, new VariationPackage(), false);
    }
}
