/*
 * Drives the panel opened on a placed object. It shows the object's name, condition and
 * cleanliness, and offers buttons to recolor, relocate, request maintenance or cleaning, toggle
 * activation and rename. InitializePanel must run first, since it publishes Instance, finds each
 * child control by name and wires the buttons through ButtonPackage. ShowPanel then binds one
 * PlaceableObject, fills the sliders and name field and enables buttons according to the object's
 * flags; the actions read that bound object. While the panel is displayed, Update blocks player
 * keyboard input as long as the name field has focus, and HidePanel gives it back.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RightClickPlaceableObjectPanelUI : GenericObjectPanelUI
{
    /// <summary>
    /// Assigned in InitializePanel, not in Awake, so it stays null until that call.
    /// </summary>
    public static RightClickPlaceableObjectPanelUI Instance;

    PlaceableObject loadedPlaceableObject;

    /// <summary>
    /// These are kept in fields so ShowPanel can set their interactability per object. The rename
    /// button is not stored, so nothing here ever disables it.
    /// </summary>
    ButtonPackage openColorPickerPanelButton;
    ButtonPackage requestMaintenanceButton;
    ButtonPackage requestCleaningButton;
    ButtonPackage initiateRelocationButton;
    ButtonPackage activateDeactivateButton;

    Slider conditionSlider;
    Image conditionSliderIcon;

    Slider cleanlinessSlider;
    Image cleanlinessSliderIcon;

    TMP_InputField objectNameInputField;

    PanelAnimationHandler panelAnimationHandler;
    public void InitializePanel()
    {
        Instance = this;

        DataPlaceholderColors dataPlaceholderColors = SingletonNonDestroy<DataPlaceholderColors>.Instance;

        // Color Picker Panel
        openColorPickerPanelButton = new ButtonPackage(base.transform.Find("OpenColorPickerPanelButton"),
                                                        dataPlaceholderColors.magenta, () => OpenColorPickerPanel());

        // Initiate Relocation
        initiateRelocationButton = new ButtonPackage(base.transform.Find("InitiateRelocationButton"),
                                                        dataPlaceholderColors.lightGreen, () => InitiateRelocation());

        // Request Maintenance
        requestMaintenanceButton = new ButtonPackage(base.transform.Find("RequestMaintenanceButton"),
                                                        dataPlaceholderColors.lightRed, () => RequestMaintenance());

        // Request Cleaning
        requestCleaningButton = new ButtonPackage(base.transform.Find("RequestCleaningButton"),
                                                        dataPlaceholderColors.orange, () => RequestCleaning());

        // Activate and Deactivate
        activateDeactivateButton = new ButtonPackage(base.transform.Find("ActivateDeactivateButton"),
                                                        dataPlaceholderColors.lightRed, () => ActivateDeactivate());

        // Rename
        new ButtonPackage(base.transform.Find("RenameButton"),
                                                        dataPlaceholderColors.lightBlue, () =>
                                                        {
                                                            // Clicking rename only reveals the name field; the
                                                            // name itself is written by SetObjectName on each
                                                            // change of the field.
                                                            EnableDisableObjectNameInputField(true);
                                                        });

        // Condition Slider
        conditionSlider = transform.Find("ConditionSlider").GetComponent<Slider>();
        conditionSliderIcon = conditionSlider.transform.Find("Icon").GetComponent<Image>();

        // Cleanliness Slider
        cleanlinessSlider = transform.Find("CleanlinessSlider").GetComponent<Slider>();
        cleanlinessSliderIcon = cleanlinessSlider.transform.Find("Icon").GetComponent<Image>();

        panelAnimationHandler = transform.GetComponent<PanelAnimationHandler>();

        objectNameInputField = transform.Find("ObjectNameInputField").GetComponent<TMP_InputField>();
        // Each edit of the field goes straight into ObjectName of the loaded object, so there is
        // no separate confirm step.
        objectNameInputField.onValueChanged.AddListener(SetObjectName);
    }

    #region Panel
    public void ShowPanel(PlaceableObject placeableObject)
    {
        // Must be set before the name field's text is assigned, since SetObjectName, the field's
        // listener, writes into whichever object is loaded.
        loadedPlaceableObject = placeableObject;

        positionUpdated = placeableObject;
        highlighter = placeableObject;
        offsetX = 0;
        offsetY = 0;

        SetConditionSlider();
        SetCleanlinessSlider();
        objectNameInputField.text = loadedPlaceableObject.ObjectName;
        openColorPickerPanelButton.Interactable = loadedPlaceableObject.IsColorable;
        // Maintenance needs both a breakable object and a PlaceableItem, matching
        // RequestMaintenance, which acts only on items.
        requestMaintenanceButton.Interactable = loadedPlaceableObject.canBreak && loadedPlaceableObject is PlaceableItem;
        requestCleaningButton.Interactable = loadedPlaceableObject.canBeDirty;
        activateDeactivateButton.Interactable = !loadedPlaceableObject.isAlwaysActivated;

        // Toggle Cleanliness slider
        ToggleSlider(cleanlinessSlider, cleanlinessSliderIcon, loadedPlaceableObject.canBeDirty);

        // Toggle Condition slider
        ToggleSlider(conditionSlider, conditionSliderIcon, loadedPlaceableObject.canBreak);

        //Toggle Relocation
        if (!loadedPlaceableObject.CanBeRelocated(out string message) 
            && string.IsNullOrEmpty(message))
        {
            // The button is disabled only when relocation is refused with no message. If
            // CanBeRelocated refuses but gives a message, the button stays enabled, so clicking it
            // lets InitiateRelocation show that message.
            initiateRelocationButton.Interactable = false;
        }
        else
        {
            initiateRelocationButton.Interactable = true;
        }

        base.ShowPanel(true);

        // The animation is enabled after the base show; HidePanel later sets the handler's canvas
        // group transparency to 0.
        panelAnimationHandler.EnableDisableAnimation(true);
    }

    public override void HidePanel()
    {
        // Closes the name field and restores keyboard input, which Update may have blocked while
        // the field was focused.
        EnableDisableObjectNameInputField(false);
        PlayerInputController.allowPlayerKeyboardInput = true;
        panelAnimationHandler.SetCanvasGroupTransparency(0);

        base.HidePanel();
    }

    public override void UpdatePanel()
    {
        if (loadedPlaceableObject == null)
        {
            HidePanel();
        }

        SetConditionSlider();
        SetCleanlinessSlider();

        base.UpdatePanel();
    }
    #endregion

    private void Update()
    {
        if (isDisplayed)
        {
            // Evaluated every frame, so keyboard input returns as soon as the field loses focus,
            // even while it is still open.
            PlayerInputController.allowPlayerKeyboardInput = !objectNameInputField.isFocused;

            // GetKey is true on every frame Return is held, so the name field is hidden from the
            // first frame the key is down.
            if (Input.GetKey(KeyCode.Return))
            {
                EnableDisableObjectNameInputField(false);
            }
        }
    }

    void ToggleSlider(Slider slider, Image image, bool value)
    {
        // The icon Image is toggled separately from the slider's GameObject.
        Utils.AttemptEnableDisableGameObject(slider.gameObject, value);
        image.enabled = value;
    }

    #region OPTIONS
    void OpenColorPickerPanel()
    {
        if (loadedPlaceableObject != null)
        {
            // The color picker is opened for the loaded object before this panel hides itself.
            Singleton<UIController>.Instance.ToggleColorPickerPanelInWorld(loadedPlaceableObject, true);
            HidePanel();
        }
    }

    void InitiateRelocation()
    {
        if (loadedPlaceableObject != null)
        {
            string relocationFailiureMessage;
            // A refused relocation stops here; its message, if any, is shown through
            // GameMessagePanelUI.
            if (!loadedPlaceableObject.CanBeRelocated(out relocationFailiureMessage))
            {
                if (!string.IsNullOrEmpty(relocationFailiureMessage))
                {
                    GameMessagePanelUI.Instance.ShowTextMiddle(relocationFailiureMessage, Color.white, true, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, 2);
                }
           
                return; // do not relocate if not able to relocate!
            }

            // Other panels and the selection highlight are cleared first. BuildingController is
            // then switched into relocation with this object as relocatedObject, and a light green
            // connection line is started at the object's position.
            Singleton<UIController>.Instance.HideAllPanels();

            SelectionHighlightController.Instance.HideSelectionHighlight();
            Singleton<BuildingController>.Instance.RelocationActive = true;
            Singleton<BuildingController>.Instance.relocatedObject = loadedPlaceableObject;
            Singleton<ConnectionLineController>.Instance.EnableConnectionLine(loadedPlaceableObject.Position);
            Singleton<ConnectionLineController>.Instance.SetColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);

            if (loadedPlaceableObject is PlaceableItem placeableItem)
            {
                // The item's size, quality and variation are copied into VariationsHandler, and
                // the same values go to SpawnItem, so the spawned item matches the one being
                // moved. The existing item is marked NonDragable.
                VariationsHandler.CurrentVariationSizeType = placeableItem.objectSize;
                VariationsHandler.CurrentVariationQualityType = placeableItem.objectQuality;
                VariationsHandler.currentVariationIndex = placeableItem.variationIndex;
                placeableItem.placementType = Enums.PlacementType.NonDragable;

                Singleton<BuildingController>.Instance.SpawnItem(placeableItem.itemType, placeableItem.objectSize, placeableItem.objectQuality, placeableItem.variationIndex);

            }
            else if (loadedPlaceableObject is PlaceableStructure placeableStructure)
            {
                // Structures get the same kind of spawn call with their own type, size, quality
                // and variation; no VariationsHandler state is set for them.
                Singleton<BuildingController>.Instance.SpawnStructure(placeableStructure.structureType, placeableStructure.objectSize, placeableStructure.objectQuality, placeableStructure.variationIndex);
            }

            HidePanel();
        }
    }

    void RequestMaintenance()
    {
        // Only PlaceableItem objects can request maintenance, and the zone type comes from the
        // item. The notification text joins a localized prefix, the object's name and a localized
        // suffix.
        if (loadedPlaceableObject is PlaceableItem placeableItem)
        {
            JobTaskRequestManager.RequestObjectMaintenance(loadedPlaceableObject.ReferenceID, loadedPlaceableObject.GetEmployeeAccessPoint(), placeableItem.currentGenericZoneType);

            Singleton<NotificationController>.Instance.SpawnNotification(Enums.NotificationType.ObjectRepaired
                                                                     , loadedPlaceableObject.FloorPosition
                                                                     , false
                                                                     , loadedPlaceableObject.ReferenceBytes
                                                                     , LocalizationManager.GetLocalizedValue("RightClickPlaceableObjectPanelUI.cs.key.18") + loadedPlaceableObject.ObjectName + LocalizationManager.GetLocalizedValue("RightClickPlaceableObjectPanelUI.cs.key.19"));
        }
    }

    void RequestCleaning()
    {
        if (loadedPlaceableObject != null)
        {
            // The notification is built as in RequestMaintenance, with its own prefix key and the
            // shared suffix key.
            JobTaskRequestManager.RequestObjectCleaning(loadedPlaceableObject.ReferenceID, loadedPlaceableObject.GetEmployeeAccessPoint(), (loadedPlaceableObject as PlaceableItem).currentGenericZoneType);

            Singleton<NotificationController>.Instance.SpawnNotification(Enums.NotificationType.ObjectCleaned
                                                                     , loadedPlaceableObject.FloorPosition
                                                                     , false
                                                                     , loadedPlaceableObject.ReferenceBytes
                                                                     , LocalizationManager.GetLocalizedValue("RightClickPlaceableObjectPanelUI.cs.key.21") + loadedPlaceableObject.ObjectName + LocalizationManager.GetLocalizedValue("RightClickPlaceableObjectPanelUI.cs.key.19"));
        }
    }

    void ActivateDeactivate()
    {
        if (loadedPlaceableObject != null)
        {
            // Passes the opposite of the current state, so each click flips it.
            loadedPlaceableObject.ToggleActivation(!loadedPlaceableObject.isActivated);
        }
    }

    void EnableDisableObjectNameInputField(bool status)
    {
        // Without a loaded object the field keeps its current visibility.
        if(loadedPlaceableObject != null)
        {
            objectNameInputField.gameObject.SetActive(status);
        }
    }

    void SetObjectName(string text)
    {
        if (loadedPlaceableObject != null)
        {
            loadedPlaceableObject.ObjectName = text;
        }
    }
    #endregion

    #region Sliders
    void SetConditionSlider()
    {
        if (loadedPlaceableObject != null)
        {
            // At 0.5 or above the color is green, from 0.25 up to 0.5 it is orange, and below 0.25
            // it is red; for example, 0.6 is green, 0.3 orange and 0.1 red. The branches cover
            // every value, with NaN falling to red, so the starting gray is always replaced.
            float conditionValue = loadedPlaceableObject.Condition;

            Color color = SingletonNonDestroy<DataPlaceholderColors>.Instance.superLightGray;
            if (conditionValue >= .5f)
            {
                color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
            }
            else if (conditionValue < .5f && conditionValue >= .25f)
            {
                color = SingletonNonDestroy<DataPlaceholderColors>.Instance.orange;
            }
            else
            {
                color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
            }

            conditionSliderIcon.color = color;
            // The same color tints the icon and the slider's fill image.
            conditionSlider.fillRect.GetComponent<Image>().color = color;
            conditionSlider.value = conditionValue;
        }
    }

    void SetCleanlinessSlider()
    {
        if (loadedPlaceableObject != null)
        {
            // Same thresholds and colors as SetConditionSlider, applied to Cleanliness.
            float cleanlinessValue = loadedPlaceableObject.Cleanliness;

            Color color = SingletonNonDestroy<DataPlaceholderColors>.Instance.superLightGray;
            if (cleanlinessValue >= .5f)
            {
                color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
            }
            else if (cleanlinessValue < .5f && cleanlinessValue >= .25f)
            {
                color = SingletonNonDestroy<DataPlaceholderColors>.Instance.orange;
            }
            else
            {
                color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
            }

            cleanlinessSliderIcon.color = color;
            cleanlinessSlider.fillRect.GetComponent<Image>().color = color;
            cleanlinessSlider.value = cleanlinessValue;
        }
    }
    #endregion

    /// <summary>
    /// Wraps a Button, the Image on its "Icon" child and the button's normal color, so one
    /// Interactable assignment updates both the state and the look.
    /// </summary>
    private struct ButtonPackage
    {
        public Button button;
        public Image subImage;
        public Color originalColor;

        /// <summary>
        /// Write-only. Enabling restores the original button color and full icon opacity; disabling
        /// shows the button gray at half opacity and sets the icon to half opacity.
        /// </summary>
        public bool Interactable
        {
            set
            {
                button.interactable = value;
                if (value)
                {
                    button.image.color = originalColor;
                    subImage.color = Utils.Opacity(subImage.color, 1);
                }
                else
                {
                    button.image.color = Utils.Opacity(SingletonNonDestroy<DataPlaceholderColors>.Instance.gray, .5f);
                    subImage.color = Utils.Opacity(subImage.color, .5f);
                }
            }
        }

        public ButtonPackage(Transform root, Color imageColor, Action onClick)
        {
            // root must hold a Button with an "Icon" child carrying an Image. Each constructor
            // call adds one more click listener that invokes onClick.
            button = root.GetComponent<Button>();
            subImage = button.transform.Find("Icon").GetComponent<Image>();
            originalColor = imageColor;

            button.image.color = originalColor;
            button.onClick.AddListener(() => onClick());
        }

    }

}
