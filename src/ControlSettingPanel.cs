/*
 * Drives a settings panel for camera options and keyboard bindings. InitializePanel looks up the
 * toggles, sliders and each binding's label and button once, and wires them to GameSettingManager;
 * ShowHidePanel calls it on first show and then reloads the current values into every control.
 * Clicking a binding button starts a capture state, and Update polls it each frame. The capture
 * ends when a key is pressed, when Escape or the right mouse button cancels it, or when a key that
 * is already taken is refused. AssignKey stores the key and ends the capture; isAssigningKey and
 * keyIdentifyer hold this state, and player keyboard input is switched off while it runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ControlSettingPanel : MonoBehaviour, IPanel
{
    /// <summary>
    /// Guards InitializePanel so the lookups and listener registrations run once; running them
    /// again would add a second copy of every button and toggle listener.
    /// </summary>
    bool initialized;

    /// <summary>
    /// Bound to GameSettingManager.EdgeScroll and MiddleMousePanning through their listeners, and
    /// set from those values each time the panel is shown.
    /// </summary>
    UnityEngine.UI.Toggle edgeScrollToggle;
    UnityEngine.UI.Toggle middleMouseToggle;
    /// <summary>
    /// Wrap the two speed sliders; ShowHidePanel writes the stored speeds into their Value on every
    /// show.
    /// </summary>
    SliderWithText panSpeedSlider;
    SliderWithText zoomSpeedSlider;

    /// <summary>
    /// True while a binding button waits for the next key. Update only scans the keyboard while it
    /// is set, and InitiateAssigningKey refuses to start a second capture until it is cleared.
    /// </summary>
    bool isAssigningKey;
    /// <summary>
    /// Id of the binding being captured, one of the strings given to SetAssignButton and matched in
    /// AssignKey; it is empty when no capture is running.
    /// </summary>
    string keyIdentifyer;

    /// <summary>
    /// Each label shows one action's current key and sits at the row's Key child. Each one pairs
    /// with a Button field below and with a GameSettingManager property in SetAllKeybindTexts and
    /// AssignKey.
    /// </summary>
    TextMeshProUGUI cameraLeftKeyText;
    TextMeshProUGUI cameraRightKeyText;
    TextMeshProUGUI cameraUpKeyText;
    TextMeshProUGUI cameraDownKeyText;
    TextMeshProUGUI rotateKeyText;
    TextMeshProUGUI rotateLeftKeyText;
    TextMeshProUGUI rotateRightKeyText;
    TextMeshProUGUI zoomInKeyText;
    TextMeshProUGUI zoomOutKeyText;
    TextMeshProUGUI pauseKeyText;
    TextMeshProUGUI normalTimeKeyText;
    TextMeshProUGUI doubleTimeKeyText;
    TextMeshProUGUI tripleTimeKeyText;
    TextMeshProUGUI halfTimeKeyText;
    TextMeshProUGUI toggleRoomsKeyText;
    TextMeshProUGUI toggleZonesKeyText;
    TextMeshProUGUI toggleQueuesKeyText;
    TextMeshProUGUI toggleTaxiwaysKeyText;
    TextMeshProUGUI toggleBaggageKeyText;
    TextMeshProUGUI toggleFlightPlannerKeyText;
    TextMeshProUGUI toggleFlightProcessKeyText;
    TextMeshProUGUI toggleManagementPanelKeyText;
    TextMeshProUGUI toggleFrontTutorialPanelKeyText;
    TextMeshProUGUI toggleBullozerKeyText;
    TextMeshProUGUI floorUpKeyText;
    TextMeshProUGUI floorDownKeyText;
    TextMeshProUGUI planningModeKeyText;

    /// <summary>
    /// Opens a confirmation dialog that resets all bindings, while each of the other buttons starts
    /// or clears the capture for one action.
    /// </summary>
    Button revertToDefault;
    Button cameraLeftButton;
    Button cameraRightButton;
    Button cameraUpButton;
    Button cameraDownButton;
    Button rotateButton;
    Button rotateLeftButton;
    Button rotateRightButton;
    Button zoomInButton;
    Button zoomOutButton;
    Button pauseButton;
    Button normalTimeButton;
    Button doubleTimeButton;
    Button tripleTimeButton;
    Button halfTimeButton;
    Button toggleRoomsButton;
    Button toggleZonesButton;
    Button toggleQueuesButton;
    Button toggleTaxiwaysButton;
    Button toggleBaggageButton;
    Button toggleFlightPlannerButton;
    Button toggleFlightProcessButton;
    Button toggleManagementPanelButton;
    Button toggleFrontTutorialPanelButton;
    Button toggleBullozerButton;
    Button togglePlanningModeButton;
    Button floorUpButton;
    Button floorDownButton;

    /// <summary>
    /// Set by ShowHidePanel, which uses it to ignore a show request while shown and a hide request
    /// while hidden.
    /// </summary>
    public bool IsDisplayed { get; set; }

    public void InitializePanel()
    {
        if (initialized)
        {
            return;
        }

        // All controls are found by fixed child paths. If a child is renamed in the hierarchy,
        // Find returns null and the GetComponent call after it throws.
        Transform panel = transform.Find("Panel");

        // Toggles write straight to GameSettingManager as they change. When ShowHidePanel later
        // sets isOn to a different value, this listener fires and writes back the value just read.
        edgeScrollToggle = panel.Find("EdgeScrollToggle").GetComponent<UnityEngine.UI.Toggle>();
        edgeScrollToggle.onValueChanged.AddListener((bool value) =>
        {
            GameSettingManager.EdgeScroll = value;
        });

        middleMouseToggle = panel.Find("MiddleMouseToggle").GetComponent<UnityEngine.UI.Toggle>();
        middleMouseToggle.onValueChanged.AddListener((bool value) =>
        {
            GameSettingManager.MiddleMousePanning = value;
        });

        // SliderWithText is given the GameSettingManager setter to call for this slider; the other
        // arguments are passed through as written.
        zoomSpeedSlider = new SliderWithText(
            panel.Find("ZoomSpeedSlider").GetComponent<UnityEngine.UI.Slider>(),
            "",
            "%",
            new Action<float>[] { GameSettingManager.SetZoomSpeed },
            100f,
            0.1f);

        panSpeedSlider = new SliderWithText(
            panel.Find("PanSpeedSlider").GetComponent<UnityEngine.UI.Slider>(),
            "",
            "%",
            new Action<float>[] { GameSettingManager.SetPanSpeed },
            100f,
            0.1f);

        // Binding rows live under the scroll view's content, and each row holds a Key text and a
        // Button child.
        Transform keybindingsPanel = panel.Find("Keybindings/Viewport/Content");
        keyIdentifyer = "";

        // Most row names match the field names. The flight planner, flight process, management and
        // front tutorial rows are named TogglePlanner, ToggleProcess, ToggleManagement and
        // ToggleFrontTutorial, and planning mode is TogglePlanningMode.
        cameraLeftKeyText = keybindingsPanel.Find("CameraLeft/Key").GetComponent<TextMeshProUGUI>();
        cameraRightKeyText = keybindingsPanel.Find("CameraRight/Key").GetComponent<TextMeshProUGUI>();
        cameraUpKeyText = keybindingsPanel.Find("CameraUp/Key").GetComponent<TextMeshProUGUI>();
        cameraDownKeyText = keybindingsPanel.Find("CameraDown/Key").GetComponent<TextMeshProUGUI>();
        rotateKeyText = keybindingsPanel.Find("Rotate/Key").GetComponent<TextMeshProUGUI>();
        rotateLeftKeyText = keybindingsPanel.Find("RotateLeft/Key").GetComponent<TextMeshProUGUI>();
        rotateRightKeyText = keybindingsPanel.Find("RotateRight/Key").GetComponent<TextMeshProUGUI>();
        zoomInKeyText = keybindingsPanel.Find("ZoomIn/Key").GetComponent<TextMeshProUGUI>();
        zoomOutKeyText = keybindingsPanel.Find("ZoomOut/Key").GetComponent<TextMeshProUGUI>();
        pauseKeyText = keybindingsPanel.Find("Pause/Key").GetComponent<TextMeshProUGUI>();
        normalTimeKeyText = keybindingsPanel.Find("NormalTime/Key").GetComponent<TextMeshProUGUI>();
        doubleTimeKeyText = keybindingsPanel.Find("DoubleTime/Key").GetComponent<TextMeshProUGUI>();
        tripleTimeKeyText = keybindingsPanel.Find("TripleTime/Key").GetComponent<TextMeshProUGUI>();
        halfTimeKeyText = keybindingsPanel.Find("HalfTime/Key").GetComponent<TextMeshProUGUI>();
        toggleRoomsKeyText = keybindingsPanel.Find("ToggleRooms/Key").GetComponent<TextMeshProUGUI>();
        toggleZonesKeyText = keybindingsPanel.Find("ToggleZones/Key").GetComponent<TextMeshProUGUI>();
        toggleQueuesKeyText = keybindingsPanel.Find("ToggleQueues/Key").GetComponent<TextMeshProUGUI>();
        toggleTaxiwaysKeyText = keybindingsPanel.Find("ToggleTaxiways/Key").GetComponent<TextMeshProUGUI>();
        toggleBaggageKeyText = keybindingsPanel.Find("ToggleBaggage/Key").GetComponent<TextMeshProUGUI>();
        toggleFlightPlannerKeyText = keybindingsPanel.Find("TogglePlanner/Key").GetComponent<TextMeshProUGUI>();
        toggleFlightProcessKeyText = keybindingsPanel.Find("ToggleProcess/Key").GetComponent<TextMeshProUGUI>();
        toggleManagementPanelKeyText = keybindingsPanel.Find("ToggleManagement/Key").GetComponent<TextMeshProUGUI>();
        toggleFrontTutorialPanelKeyText = keybindingsPanel.Find("ToggleFrontTutorial/Key").GetComponent<TextMeshProUGUI>();
        toggleBullozerKeyText = keybindingsPanel.Find("ToggleBulldozer/Key").GetComponent<TextMeshProUGUI>();
        floorUpKeyText = keybindingsPanel.Find("FloorUp/Key").GetComponent<TextMeshProUGUI>();
        floorDownKeyText = keybindingsPanel.Find("FloorDown/Key").GetComponent<TextMeshProUGUI>();
        planningModeKeyText = keybindingsPanel.Find("TogglePlanningMode/Key").GetComponent<TextMeshProUGUI>();

        cameraLeftButton = keybindingsPanel.Find("CameraLeft/Button").GetComponent<Button>();
        cameraRightButton = keybindingsPanel.Find("CameraRight/Button").GetComponent<Button>();
        cameraUpButton = keybindingsPanel.Find("CameraUp/Button").GetComponent<Button>();
        cameraDownButton = keybindingsPanel.Find("CameraDown/Button").GetComponent<Button>();
        rotateButton = keybindingsPanel.Find("Rotate/Button").GetComponent<Button>();
        rotateLeftButton = keybindingsPanel.Find("RotateLeft/Button").GetComponent<Button>();
        rotateRightButton = keybindingsPanel.Find("RotateRight/Button").GetComponent<Button>();
        zoomInButton = keybindingsPanel.Find("ZoomIn/Button").GetComponent<Button>();
        zoomOutButton = keybindingsPanel.Find("ZoomOut/Button").GetComponent<Button>();
        pauseButton = keybindingsPanel.Find("Pause/Button").GetComponent<Button>();
        normalTimeButton = keybindingsPanel.Find("NormalTime/Button").GetComponent<Button>();
        doubleTimeButton = keybindingsPanel.Find("DoubleTime/Button").GetComponent<Button>();
        tripleTimeButton = keybindingsPanel.Find("TripleTime/Button").GetComponent<Button>();
        halfTimeButton = keybindingsPanel.Find("HalfTime/Button").GetComponent<Button>();
        toggleRoomsButton = keybindingsPanel.Find("ToggleRooms/Button").GetComponent<Button>();
        toggleZonesButton = keybindingsPanel.Find("ToggleZones/Button").GetComponent<Button>();
        toggleQueuesButton = keybindingsPanel.Find("ToggleQueues/Button").GetComponent<Button>();
        toggleTaxiwaysButton = keybindingsPanel.Find("ToggleTaxiways/Button").GetComponent<Button>();
        toggleBaggageButton = keybindingsPanel.Find("ToggleBaggage/Button").GetComponent<Button>();
        toggleFlightPlannerButton = keybindingsPanel.Find("TogglePlanner/Button").GetComponent<Button>();
        toggleFlightProcessButton = keybindingsPanel.Find("ToggleProcess/Button").GetComponent<Button>();
        toggleManagementPanelButton = keybindingsPanel.Find("ToggleManagement/Button").GetComponent<Button>();
        toggleFrontTutorialPanelButton = keybindingsPanel.Find("ToggleFrontTutorial/Button").GetComponent<Button>();
        toggleBullozerButton = keybindingsPanel.Find("ToggleBulldozer/Button").GetComponent<Button>();
        togglePlanningModeButton = keybindingsPanel.Find("TogglePlanningMode/Button").GetComponent<Button>();
        floorUpButton = keybindingsPanel.Find("FloorUp/Button").GetComponent<Button>();
        floorDownButton = keybindingsPanel.Find("FloorDown/Button").GetComponent<Button>();

        // Fills every label from the stored bindings before any button can start a capture.
        SetAllKeybindTexts();

        // Each id string here must equal a case label in AssignKey. An id without a matching case
        // would end a capture without storing anything. Planning mode uses the id planningMode.
        SetAssignButton(cameraLeftButton, "cameraLeft", cameraLeftKeyText);
        SetAssignButton(cameraRightButton, "cameraRight", cameraRightKeyText);
        SetAssignButton(cameraUpButton, "cameraUp", cameraUpKeyText);
        SetAssignButton(cameraDownButton, "cameraDown", cameraDownKeyText);
        SetAssignButton(rotateButton, "rotate", rotateKeyText);
        SetAssignButton(rotateLeftButton, "rotateLeft", rotateLeftKeyText);
        SetAssignButton(rotateRightButton, "rotateRight", rotateRightKeyText);
        SetAssignButton(zoomInButton, "zoomIn", zoomInKeyText);
        SetAssignButton(zoomOutButton, "zoomOut", zoomOutKeyText);
        SetAssignButton(pauseButton, "pause", pauseKeyText);
        SetAssignButton(normalTimeButton, "normalTime", normalTimeKeyText);
        SetAssignButton(doubleTimeButton, "doubleTime", doubleTimeKeyText);
        SetAssignButton(tripleTimeButton, "tripleTime", tripleTimeKeyText);
        SetAssignButton(halfTimeButton, "halfTime", halfTimeKeyText);
        SetAssignButton(toggleRoomsButton, "toggleRooms", toggleRoomsKeyText);
        SetAssignButton(toggleZonesButton, "toggleZones", toggleZonesKeyText);
        SetAssignButton(toggleQueuesButton, "toggleQueues", toggleQueuesKeyText);
        SetAssignButton(toggleTaxiwaysButton, "toggleTaxiways", toggleTaxiwaysKeyText);
        SetAssignButton(toggleBaggageButton, "toggleBaggage", toggleBaggageKeyText);
        SetAssignButton(toggleFlightPlannerButton, "toggleFlightPlanner", toggleFlightPlannerKeyText);
        SetAssignButton(toggleFlightProcessButton, "toggleFlightProcess", toggleFlightProcessKeyText);
        SetAssignButton(toggleManagementPanelButton, "toggleManagementPanel", toggleManagementPanelKeyText);
        SetAssignButton(toggleFrontTutorialPanelButton, "toggleFrontTutorialPanel", toggleFrontTutorialPanelKeyText);
        SetAssignButton(toggleBullozerButton, "toggleBulldozer", toggleBullozerKeyText);
        SetAssignButton(floorUpButton, "floorUp", floorUpKeyText);
        SetAssignButton(floorDownButton, "floorDown", floorDownKeyText);
        SetAssignButton(togglePlanningModeButton, "planningMode", planningModeKeyText);

        // RevertToDefault is handed to the dialog as its callback, and the three flags are passed
        // as written.
        revertToDefault = panel.Find("DefaultButton").GetComponent<Button>();
        revertToDefault.onClick.AddListener(() =>
        {
            DialogPanel.Instance.ShowQuestionPanel(
                RevertToDefault,
                LocalizationManager.GetLocalizedValue("input.key.revert-to-default-message"),
                true,
                false,
                false);
        });

        // The save button is given GameSettingManager.SaveGameSettings and HidePanel as its
        // actions.
        new GenericButton(
            transform.Find("SaveButton").GetComponent<Button>(),
            new Action[] { GameSettingManager.SaveGameSettings, HidePanel });

        // Set last, so if a lookup throws, the flag stays false and the next call runs the whole
        // setup again.
        initialized = true;
    }

    /// <summary>
    /// Showing initializes the panel on first use and reloads every control from
    /// GameSettingManager; hiding saves the settings. A request that matches the current state
    /// skips both branches and only runs the final activation step.
    /// </summary>
    public void ShowHidePanel(bool value)
    {
        if (value && !IsDisplayed)
        {
            InitializePanel();
            // Rebuilt on every show so the labels match the bindings GameSettingManager holds at
            // that moment.
            SetAllKeybindTexts();

            // IsDisplayed is set before the controls are filled, so a listener that fires during
            // filling already sees the panel as shown.
            IsDisplayed = true;

            edgeScrollToggle.isOn = GameSettingManager.EdgeScroll;
            middleMouseToggle.isOn = GameSettingManager.MiddleMousePanning;
            panSpeedSlider.Value = GameSettingManager.PanSpeed;
            zoomSpeedSlider.Value = GameSettingManager.ZoomSpeed;
        }
        else if (!value && IsDisplayed)
        {
            IsDisplayed = false;
            // Closing by any route saves, so toggle and slider changes persist even when the save
            // button is not used.
            GameSettingManager.SaveGameSettings();
        }

        // When the parent has a PanelAnimationHandler, activation is left to it; otherwise the
        // GameObject is switched on or off to match IsDisplayed.
        if (transform.parent.GetComponent<PanelAnimationHandler>() == null)
        {
            Utils.AttemptEnableDisableGameObject(gameObject, IsDisplayed);
        }
    }

    /// <summary>
    /// Closes the panel after a save. The null checks let it run when either MainMenuUI or
    /// GameSettingsPanelUI has no instance.
    /// </summary>
    void HidePanel()
    {
        if (MainMenuUI.Instance != null)
        {
            MainMenuUI.Instance.HideAllSubPanels();
        }

        ShowHidePanel(false);

        if (Singleton<GameSettingsPanelUI>.Instance != null)
        {
            Singleton<GameSettingsPanelUI>.Instance.HideAllSettingsPanels(true);
        }
    }

    /// <summary>
    /// Unity calls this every frame while the object is active, but it only scans keys while a
    /// capture runs. It tests every KeyCode value with Input.GetKey, so a key that is still held
    /// counts and mouse buttons are part of the scan.
    /// </summary>
    public void Update()
    {
        if (isAssigningKey)
        {
            foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
            {
                if (Input.GetKey(key))
                {
                    // Escape or the right mouse button cancels the capture. Rebuilding all labels
                    // replaces the waiting text on the row, and keyboard input goes back to the
                    // player controller.
                    if (key == KeyCode.Escape || key == KeyCode.Mouse1)
                    {
                        isAssigningKey = false;
                        keyIdentifyer = "";

                        PlayerInputController.allowPlayerKeyboardInput = true;
                        SetAllKeybindTexts();
                    }
                    else if (GameSettingManager.IsAssignableKey(key))
                    {
                        // Keys that IsAssignableKey rejects are skipped, and the capture keeps
                        // waiting. A key that GameSettingManager reports as already assigned is
                        // refused with a message instead of being swapped; the capture ends and
                        // the labels are restored.
                        if (GameSettingManager.IsKeyAssigned(key))
                        {
                            DialogPanel.Instance.ShowMessagePanel(
                                LocalizationManager.GetLocalizedValue("input.key.already-assigned-message"),
                                false,
                                TextAlignmentOptions.Center);

                            isAssigningKey = false;
                            keyIdentifyer = "";

                            PlayerInputController.allowPlayerKeyboardInput = true;
                            SetAllKeybindTexts();
                        }
                        else
                        {
                            // Passes the id stored by InitiateAssigningKey. AssignKey clears that
                            // id and the flag, so polling stops from the next frame.
                            AssignKey(keyIdentifyer, key);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Left empty, because the controls are refreshed when ShowHidePanel shows the panel.
    /// </summary>
    public void UpdatePanel()
    {
    }

    /// <summary>
    /// Copies each binding from GameSettingManager into its label. It runs on setup, on every show,
    /// after a cancelled or refused capture, and after a revert.
    /// </summary>
    public void SetAllKeybindTexts()
    {
        SetSpecificKeybindText(cameraLeftKeyText, GameSettingManager.CameraLeft);
        SetSpecificKeybindText(cameraRightKeyText, GameSettingManager.CameraRight);
        SetSpecificKeybindText(cameraUpKeyText, GameSettingManager.CameraUp);
        SetSpecificKeybindText(cameraDownKeyText, GameSettingManager.CameraDown);
        SetSpecificKeybindText(rotateKeyText, GameSettingManager.Rotate);
        SetSpecificKeybindText(rotateLeftKeyText, GameSettingManager.RotateLeft);
        SetSpecificKeybindText(rotateRightKeyText, GameSettingManager.RotateRight);
        SetSpecificKeybindText(zoomInKeyText, GameSettingManager.ZoomIn);
        SetSpecificKeybindText(zoomOutKeyText, GameSettingManager.ZoomOut);
        SetSpecificKeybindText(pauseKeyText, GameSettingManager.Pause);
        SetSpecificKeybindText(normalTimeKeyText, GameSettingManager.NormalTime);
        SetSpecificKeybindText(doubleTimeKeyText, GameSettingManager.DoubleTime);
        SetSpecificKeybindText(tripleTimeKeyText, GameSettingManager.TripleTime);
        SetSpecificKeybindText(halfTimeKeyText, GameSettingManager.HalfTime);
        SetSpecificKeybindText(toggleRoomsKeyText, GameSettingManager.ToggleRooms);
        SetSpecificKeybindText(toggleZonesKeyText, GameSettingManager.ToggleZones);
        SetSpecificKeybindText(toggleQueuesKeyText, GameSettingManager.ToggleQueues);
        SetSpecificKeybindText(toggleTaxiwaysKeyText, GameSettingManager.ToggleTaxiways);
        SetSpecificKeybindText(toggleBaggageKeyText, GameSettingManager.ToggleBaggage);
        SetSpecificKeybindText(toggleFlightPlannerKeyText, GameSettingManager.ToggleFlightPlanner);
        SetSpecificKeybindText(toggleFlightProcessKeyText, GameSettingManager.ToggleFlightProcess);
        SetSpecificKeybindText(toggleManagementPanelKeyText, GameSettingManager.ToggleManagementPanel);
        SetSpecificKeybindText(toggleFrontTutorialPanelKeyText, GameSettingManager.ToggleFrontTutorialPanel);
        SetSpecificKeybindText(toggleBullozerKeyText, GameSettingManager.ToggleBulldozer);
        SetSpecificKeybindText(floorUpKeyText, GameSettingManager.FloorUp);
        SetSpecificKeybindText(floorDownKeyText, GameSettingManager.FloorDown);
        SetSpecificKeybindText(planningModeKeyText, GameSettingManager.TogglePlanning);
    }

    public void SetSpecificKeybindText(TextMeshProUGUI uiText, KeyCode specificKey)
    {
        // KeyCode names are shown with Alpha removed and None replaced by the localized unassigned
        // text in italics. For example, Alpha5 shows as 5 and Keypad5 stays Keypad5.
        uiText.text = specificKey.ToString()
            .Replace("Alpha", "")
            .Replace("None", "<i>" + LocalizationManager.GetLocalizedValue("input.key.unassigned") + "</i>");
    }

    /// <summary>
    /// Registers a click handler that keeps this row's id and label. Holding Left Control while
    /// clicking clears the binding to KeyCode.None instead of starting a capture. Because AssignKey
    /// also resets the capture flag and restores input, this ends any capture that was running for
    /// another row.
    /// </summary>
    public void SetAssignButton(Button button, string id, TextMeshProUGUI keyText)
    {
        button.onClick.AddListener(() =>
        {
            if (Input.GetKey(KeyCode.LeftControl))
            {
                AssignKey(id, KeyCode.None);
            }
            else
            {
                InitiateAssigningKey(id, keyText);
            }
        });
    }

    /// <summary>
    /// Starts a capture only when none is running, so clicking a second row while one waits does
    /// nothing. The row's label shows an italic waiting text until Update assigns, cancels or
    /// refuses a key.
    /// </summary>
    public void InitiateAssigningKey(string keyIdentifyer, TextMeshProUGUI toAssignText)
    {
        if (!isAssigningKey)
        {
            toAssignText.text = Utils.ToItalic(LocalizationManager.GetLocalizedValue("input.key.assigning-text"));
            // Keyboard input to the player controller stays off until the capture ends; each path
            // that ends it sets this back to true.
            PlayerInputController.allowPlayerKeyboardInput = false;
            isAssigningKey = true;
            this.keyIdentifyer = keyIdentifyer;
        }
    }

    /// <summary>
    /// Stores the key in the GameSettingManager property for the id, updates only that row's label,
    /// then ends the capture. Update calls it with the pressed key, and the Control-click handler
    /// calls it with KeyCode.None to clear a binding.
    /// </summary>
    public void AssignKey(string keyIdentifyer, KeyCode key)
    {
        switch (keyIdentifyer)
        {
            case "cameraLeft":
                GameSettingManager.CameraLeft = key;
                SetSpecificKeybindText(cameraLeftKeyText, key);
                break;
            case "cameraRight":
                GameSettingManager.CameraRight = key;
                SetSpecificKeybindText(cameraRightKeyText, key);
                break;
            case "cameraUp":
                GameSettingManager.CameraUp = key;
                SetSpecificKeybindText(cameraUpKeyText, key);
                break;
            case "cameraDown":
                GameSettingManager.CameraDown = key;
                SetSpecificKeybindText(cameraDownKeyText, key);
                break;
            case "rotate":
                GameSettingManager.Rotate = key;
                SetSpecificKeybindText(rotateKeyText, key);
                break;
            case "rotateLeft":
                GameSettingManager.RotateLeft = key;
                SetSpecificKeybindText(rotateLeftKeyText, key);
                break;
            case "rotateRight":
                GameSettingManager.RotateRight = key;
                SetSpecificKeybindText(rotateRightKeyText, key);
                break;
            case "zoomIn":
                GameSettingManager.ZoomIn = key;
                SetSpecificKeybindText(zoomInKeyText, key);
                break;
            case "zoomOut":
                GameSettingManager.ZoomOut = key;
                SetSpecificKeybindText(zoomOutKeyText, key);
                break;
            case "pause":
                GameSettingManager.Pause = key;
                SetSpecificKeybindText(pauseKeyText, key);
                break;
            case "normalTime":
                GameSettingManager.NormalTime = key;
                SetSpecificKeybindText(normalTimeKeyText, key);
                break;
            case "doubleTime":
                GameSettingManager.DoubleTime = key;
                SetSpecificKeybindText(doubleTimeKeyText, key);
                break;
            case "tripleTime":
                GameSettingManager.TripleTime = key;
                SetSpecificKeybindText(tripleTimeKeyText, key);
                break;
            case "halfTime":
                GameSettingManager.HalfTime = key;
                SetSpecificKeybindText(halfTimeKeyText, key);
                break;
            case "toggleRooms":
                GameSettingManager.ToggleRooms = key;
                SetSpecificKeybindText(toggleRoomsKeyText, key);
                break;
            case "toggleZones":
                GameSettingManager.ToggleZones = key;
                SetSpecificKeybindText(toggleZonesKeyText, key);
                break;
            case "toggleQueues":
                GameSettingManager.ToggleQueues = key;
                SetSpecificKeybindText(toggleQueuesKeyText, key);
                break;
            case "toggleTaxiways":
                GameSettingManager.ToggleTaxiways = key;
                SetSpecificKeybindText(toggleTaxiwaysKeyText, key);
                break;
            case "toggleBaggage":
                GameSettingManager.ToggleBaggage = key;
                SetSpecificKeybindText(toggleBaggageKeyText, key);
                break;
            case "toggleFlightPlanner":
                GameSettingManager.ToggleFlightPlanner = key;
                SetSpecificKeybindText(toggleFlightPlannerKeyText, key);
                break;
            case "toggleFlightProcess":
                GameSettingManager.ToggleFlightProcess = key;
                SetSpecificKeybindText(toggleFlightProcessKeyText, key);
                break;
            case "toggleManagementPanel":
                GameSettingManager.ToggleManagementPanel = key;
                SetSpecificKeybindText(toggleManagementPanelKeyText, key);
                break;
            case "toggleFrontTutorialPanel":
                GameSettingManager.ToggleFrontTutorialPanel = key;
                SetSpecificKeybindText(toggleFrontTutorialPanelKeyText, key);
                break;
            case "toggleBulldozer":
                GameSettingManager.ToggleBulldozer = key;
                SetSpecificKeybindText(toggleBullozerKeyText, key);
                break;
            case "floorUp":
                GameSettingManager.FloorUp = key;
                SetSpecificKeybindText(floorUpKeyText, key);
                break;
            case "floorDown":
                GameSettingManager.FloorDown = key;
                SetSpecificKeybindText(floorDownKeyText, key);
                break;
            // The planningMode id maps to GameSettingManager.TogglePlanning and to
            // planningModeKeyText.
            case "planningMode":
                GameSettingManager.TogglePlanning = key;
                SetSpecificKeybindText(planningModeKeyText, key);
                break;
        }

        // Reached for every id, matched or not, so an unknown id still ends the capture and gives
        // keyboard input back.
        isAssigningKey = false;
        this.keyIdentifyer = "";

        PlayerInputController.allowPlayerKeyboardInput = true;
    }

    /// <summary>
    /// Used as the revert dialog's callback, and the status argument is not read. After
    /// GameSettingManager resets the bindings, every label is rebuilt from the reset values.
    /// </summary>
    void RevertToDefault(bool status)
    {
        GameSettingManager.RevertToDefaultKeybinds();
        SetAllKeybindTexts();
    }
}
