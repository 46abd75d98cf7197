/*
 * Developer panel that exposes debug, weather, spawning and path-finding controls and forwards
 * each change to the game's controllers. InitializeDevelopmentActionDisplay finds every control by
 * child name, creates the working lists and attaches the listeners, so it has to run before Start
 * fills the toggles and dropdowns from the current game state. While AchievementManager reports
 * achievements as valid, the actions that would spoil them do not run straight away. Instead they
 * record the control in currentSelectable and open a question dialog whose answer comes back to
 * InvalidateAchievements, which applies or reverts the action and keeps the toggle in step. Update
 * refreshes the path statistics text every frame and blocks player keyboard input while the livery
 * field has focus.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;
using UnityEngine.Rendering;

/// <summary>
/// Instance is assigned only inside InitializeDevelopmentActionDisplay, not in Awake, so anything
/// reading it before that call gets null.
/// </summary>
public class DevelopmentActionDisplayUI : MonoBehaviour
{
    /// <summary>
    /// Reused by Update each frame: it is cleared and refilled rather than rebuilt.
    /// </summary>
    private StringBuilder sb = new StringBuilder();

    //singleton
    public static DevelopmentActionDisplayUI Instance;
    /// <summary>
    /// The control that opened the most recent confirmation dialog. InvalidateAchievements compares
    /// against it to decide what the dialog's answer applies to. It is not cleared after use, so
    /// the next prompt simply overwrites it.
    /// </summary>
    Selectable currentSelectable;
    /// <summary>
    /// Keeps OpenActionDisplay from attaching the sandbox listener more than once.
    /// </summary>
    bool hasBeenOpened = false;

    /// <summary>
    /// Children of "Columns" in sibling order. Index 0 holds the state, traffic-control, node and
    /// weather groups, index 1 the spawn groups and index 2 the path statistics, so reordering the
    /// children breaks the lookups below.
    /// </summary>
    private List<Transform> columns;

    private Transform airportStateGroup;
    private Toggle debugToggle, sandboxToggle, simulateConstructionToggle, simulateMaterialToggle;
    private Text achievementsText;

    private Transform airTrafficControlGroup;
    private Toggle ignoreAllocationTimerToggle, aircraftTimeoutToggle;
    private Button clearAircraftPathsButton;
    private Toggle debugPreferredEntryToggle;

    private Transform nodeGroup;
    private Button unoccupyAllPersonNodesButton, unoccupyAllRoadNodesButton, unoccupyAllConveyorBeltNodesButton;

    private Transform weatherGroup;
    private Toggle simulateWeatherToggle;
    private Button regenerateWeatherButton, triggerLightningStikeButton;
    private Dropdown weatherStateDropdown;
    private Toggle windToggle, fogToggle, rainToggle, hailToggle, sleetToggle, snowToggle;
    private Slider precipitationIntensitySlider;

    private Transform spawnAircraftsGroup;
    private Dropdown aircraftTypeDropdown;
    private InputField airlineLiveryInputField;
    private Button spawnAircraftButton;

    private Transform spawnVehiclesGroup;
    private Dropdown vehicleTypeDropdown, vehicleSubTypeDropdown;
    private InputField vehicleVariationIndexInputField;
    private Toggle spawnAtDepotToggle;
    private Button spawnVehicleButton;

    private Transform spawnStaffGroup;
    private Dropdown staffTypeDropdown;
    private Toggle spawnInStaffRoomToggle;
    private Button spawnStaffButton;

    private Transform pathStatsGroup;
    private Text pathStatsText;
    /// <summary>
    /// Unlike the private controls, these are not found by name in
    /// InitializeDevelopmentActionDisplay. They must already be assigned on the component, or the
    /// AddListener calls at the end of that method throw NullReferenceException.
    /// </summary>
    public Toggle pathFindingAstarToggle, pathFindingThreadToggle;
    public Slider pathFindingAstarDistance;
    public Button pathFindingResetButton;

    private PathRequestManagerPerson pfp;

    /// <summary>
    /// Start reads the controls and tempEnumStrings filled here, so this method has to be called
    /// before the component's first frame.
    /// </summary>
    public void InitializeDevelopmentActionDisplay()
    {
        Instance = this;

        //create column variables
        Transform columnParent = transform.Find("Columns").transform;
        columns = new List<Transform>();
        // Created here rather than at its declaration; LoadDefaultDropdownValues clears and reuses
        // it for every dropdown.
        tempEnumStrings = new List<string>();

        //populate columns
        for (int i = 0; i < columnParent.childCount; i++)
            columns.Add(columnParent.GetChild(i));

        // Find matches the exact child name. A renamed group yields null, and the Find calls on it
        // further down then throw.
        airportStateGroup = columns[0].Find("AirportStateGroup");

        airTrafficControlGroup = columns[0].Find("AirTrafficControlGroup").transform;

        nodeGroup = columns[0].Find("NodeGroup").transform;

        weatherGroup = columns[0].Find("WeatherGroup");

        spawnAircraftsGroup = columns[1].Find("SpawnAircraftGroup");

        spawnVehiclesGroup = columns[1].Find("SpawnVehicleGroup");

        spawnStaffGroup = columns[1].Find("SpawnStaffGroup");

        pathStatsGroup = columns[2].Find("PathStatsGroup");

        //assign variables
        debugToggle = airportStateGroup.Find("DebugToggle").GetComponent<Toggle>() as Toggle;
        sandboxToggle = airportStateGroup.Find("SandboxToggle").GetComponent<Toggle>() as Toggle;
        simulateConstructionToggle = airportStateGroup.Find("SimulateConstructionToggle").GetComponent<Toggle>() as Toggle;
        simulateMaterialToggle = airportStateGroup.Find("SimulateMaterialToggle").GetComponent<Toggle>() as Toggle;
        achievementsText = airportStateGroup.Find("AchievementsValidText").GetComponent<Text>() as Text;

        ignoreAllocationTimerToggle = airTrafficControlGroup.Find("IgnoreAllocationTimerToggle").GetComponent<Toggle>() as Toggle;
        aircraftTimeoutToggle = airTrafficControlGroup.Find("AircraftTimeoutToggle").GetComponent<Toggle>() as Toggle;
        clearAircraftPathsButton = airTrafficControlGroup.Find("ClearAircraftPathsButton").GetComponent<Button>() as Button;
        debugPreferredEntryToggle = airTrafficControlGroup.Find("DebugPreferredEntryToggle").GetComponent<Toggle>() as Toggle;

        unoccupyAllPersonNodesButton = nodeGroup.Find("UnoccupyAllPersonNodesButton").GetComponent<Button>() as Button;
        unoccupyAllRoadNodesButton = nodeGroup.Find("UnoccupyAllRoadNodesButton").GetComponent<Button>() as Button;
        unoccupyAllConveyorBeltNodesButton = nodeGroup.Find("UnoccupyAllConveyorBeltNodesButton").GetComponent<Button>() as Button;

        simulateWeatherToggle = weatherGroup.Find("SimulateWeatherToggle").GetComponent<Toggle>() as Toggle;
        regenerateWeatherButton = weatherGroup.Find("RegenerateWeatherButton").GetComponent<Button>() as Button;
        weatherStateDropdown = weatherGroup.Find("WeatherStateDropdown").GetComponent<Dropdown>() as Dropdown;
        simulateWeatherToggle = weatherGroup.Find("SimulateWeatherToggle").GetComponent<Toggle>() as Toggle;
        rainToggle = weatherGroup.Find("RainToggle").GetComponent<Toggle>() as Toggle;
        hailToggle = weatherGroup.Find("HailToggle").GetComponent<Toggle>() as Toggle;
        sleetToggle = weatherGroup.Find("SleetToggle").GetComponent<Toggle>() as Toggle;
        snowToggle = weatherGroup.Find("SnowToggle").GetComponent<Toggle>() as Toggle;
        fogToggle = weatherGroup.Find("FogToggle").GetComponent<Toggle>() as Toggle;
        windToggle = weatherGroup.Find("WindToggle").GetComponent<Toggle>() as Toggle;
        triggerLightningStikeButton = weatherGroup.Find("TriggerLightningStikeButton").GetComponent<Button>() as Button;
        // The true argument makes GetComponentInChildren search inactive children as well, so the
        // slider is found even when it is nested or hidden.
        precipitationIntensitySlider = weatherGroup.Find("PrecipitationIntensitySlider").GetComponentInChildren<Slider>(true) as Slider;

        aircraftTypeDropdown = spawnAircraftsGroup.Find("AircraftTypeDropdown").GetComponent<Dropdown>() as Dropdown;
        airlineLiveryInputField = spawnAircraftsGroup.Find("AirlineLiveryInputField").GetComponent<InputField>() as InputField;
        spawnAircraftButton = spawnAircraftsGroup.Find("SpawnAircraftButton").GetComponent<Button>() as Button;

        vehicleTypeDropdown = spawnVehiclesGroup.Find("VehicleTypeDropdown").GetComponent<Dropdown>() as Dropdown;
        vehicleSubTypeDropdown = spawnVehiclesGroup.Find("VehicleSubTypeDropdown").GetComponent<Dropdown>() as Dropdown;
        vehicleVariationIndexInputField = spawnVehiclesGroup.Find("VehicleVariationIndexInputField").GetComponent<InputField>() as InputField;
        spawnAtDepotToggle = spawnVehiclesGroup.Find("SpawnAtDepotToggle").GetComponent<Toggle>() as Toggle;
        spawnVehicleButton = spawnVehiclesGroup.Find("SpawnVehicleButton").GetComponent<Button>() as Button;

        staffTypeDropdown = spawnStaffGroup.Find("StaffTypeDropdown").GetComponent<Dropdown>() as Dropdown;
        spawnInStaffRoomToggle = spawnStaffGroup.Find("SpawnInStaffRoomToggle").GetComponent<Toggle>() as Toggle;
        spawnStaffButton = spawnStaffGroup.Find("SpawnStaffButton").GetComponent<Button>() as Button;

        pathStatsText = pathStatsGroup.Find("PathStatsText").GetComponent<Text>() as Text;

        //add listeners
        string invalidationPrompt = LocalizationManager.GetLocalizedValue("DevelopmentActionDisplayUI.cs.key.0");

        // The pattern used by the achievement-sensitive controls: while achievements are valid,
        // the change is deferred to a dialog answered through InvalidateAchievements; once they
        // are invalid, it applies directly. The debug toggle asks only when it is switched on, and
        // switching it off never prompts.
        debugToggle.onValueChanged.AddListener(delegate (bool value) {
            if (value == true && AchievementManager.Instance.IsValid == true)
            {
                //invalidate achievements
                currentSelectable = debugToggle;
                DialogPanel.Instance.ShowQuestionPanel(InvalidateAchievements, invalidationPrompt, forceHide: true);
            }
            else
            {
                GameController.debugModels = value;
            }
        });

        // The opposite direction from the debug toggle: turning construction simulation off is
        // what prompts, and turning it on is always applied directly.
        simulateConstructionToggle.onValueChanged.AddListener( delegate (bool value) {
            if (value == false && AchievementManager.Instance.IsValid == true)
            {
                //invalidate achievements
                currentSelectable = simulateConstructionToggle;
                DialogPanel.Instance.ShowQuestionPanel(InvalidateAchievements, invalidationPrompt, forceHide: true);
            }
            else
            {
                ConstructionController.Instance.simulateConstruction = value;
            }

        });

        simulateMaterialToggle.onValueChanged.AddListener( delegate (bool value) {
            if (value == false && AchievementManager.Instance.IsValid == true)
            {
                //invalidate achievements
                currentSelectable = simulateMaterialToggle;
                DialogPanel.Instance.ShowQuestionPanel(InvalidateAchievements, invalidationPrompt, forceHide: true);
            }
            else
            {
                ConstructionController.Instance.simulateConstructionMaterialUsage = value;
            }
        });

        // Buttons prompt on every click while achievements are valid. After invalidation they run
        // immediately.
        unoccupyAllPersonNodesButton.onClick.AddListener(delegate {
            if (AchievementManager.Instance.IsValid == true)
            {
                //invalidate achievements
                currentSelectable = unoccupyAllPersonNodesButton;
                DialogPanel.Instance.ShowQuestionPanel(InvalidateAchievements, invalidationPrompt, forceHide: true);
            }
            else
            {
                GridManager.UnoccupyAllPersonNodes();
            }   
        });

        unoccupyAllRoadNodesButton.onClick.AddListener(delegate {
            if (AchievementManager.Instance.IsValid == true)
            {
                //invalidate achievements
                currentSelectable = unoccupyAllRoadNodesButton;
                DialogPanel.Instance.ShowQuestionPanel(InvalidateAchievements, invalidationPrompt, forceHide: true);
            }
            else
            {
                TrafficController.Instance.UnoccupyAllRoadNodes();
            }
        });

        unoccupyAllConveyorBeltNodesButton.onClick.AddListener(delegate {
        });

        ignoreAllocationTimerToggle.onValueChanged.AddListener(delegate (bool value) {
        });

        aircraftTimeoutToggle.onValueChanged.AddListener(delegate (bool value) {
            AirTrafficController.enableAircraftTimeout = value;
        });

        debugPreferredEntryToggle.onValueChanged.AddListener(delegate (bool value) {
            AirTrafficController.debugPreferredEntry = value;
        });

        clearAircraftPathsButton.onClick.AddListener(delegate {
            TaxiwayController.Instance.ReleaseAllNodes();
        });

        // The toggle's checked state is written to DisableWeatherEffects one to one, and
        // LoadDefaultValues reads the same flag back into it.
        simulateWeatherToggle.onValueChanged.AddListener(delegate (bool value) {
            GameSettingManager.DisableWeatherEffects = value;
        });

        regenerateWeatherButton.onClick.AddListener(delegate {
            WeatherController.Instance.RegenerateWeather();
        });

        weatherStateDropdown.onValueChanged.AddListener(delegate (int selectedIndex) {
            // The dropdown index is turned back into a WeatherState through the Enum.GetValues
            // array, the same array LoadDefaultDropdownValues used to list the options. For
            // example, index 0 is the member with the lowest underlying value.
            DevelopmentActionController.Instance.SetWeatherCondition((Enums.WeatherState)Enum.GetValues(typeof(Enums.WeatherState)).GetValue(selectedIndex));
        });

        fogToggle.onValueChanged.AddListener(delegate (bool value) {
            // Each precipitation toggle ignores its bool and calls TogglePrecipitation with its
            // type and the slider's current value.
            WeatherController.Instance.TogglePrecipitation(Enums.PrecipitationType.Fog, precipitationIntensitySlider.value);
        });

        rainToggle.onValueChanged.AddListener(delegate (bool value) {
            WeatherController.Instance.TogglePrecipitation(Enums.PrecipitationType.Rain, precipitationIntensitySlider.value);
        });

        hailToggle.onValueChanged.AddListener(delegate (bool value) {
            WeatherController.Instance.TogglePrecipitation(Enums.PrecipitationType.Hail, precipitationIntensitySlider.value);
        });

        sleetToggle.onValueChanged.AddListener(delegate (bool value) {
            WeatherController.Instance.TogglePrecipitation(Enums.PrecipitationType.Sleet, precipitationIntensitySlider.value);
        });

        snowToggle.onValueChanged.AddListener(delegate (bool value) {
            WeatherController.Instance.TogglePrecipitation(Enums.PrecipitationType.Snow, precipitationIntensitySlider.value);
        });

        windToggle.onValueChanged.AddListener(delegate (bool value) {
            WeatherController.Instance.ToggleWind(value);
        });

        triggerLightningStikeButton.onClick.AddListener(delegate {
            WeatherController.Instance.TriggerLightningStrike();
        });

        // Later slider moves are sent separately through SetPrecipitationAmount.
        precipitationIntensitySlider.onValueChanged.AddListener(delegate (float value) {
            WeatherController.Instance.SetPrecipitationAmount(value);
        });

        // Spawn buttons follow the same deferral. On confirmation, InvalidateAchievements both
        // invalidates and performs the spawn.
        spawnAircraftButton.onClick.AddListener(delegate {
            if (AchievementManager.Instance.IsValid == true)
            {
                currentSelectable = spawnAircraftButton;
                DialogPanel.Instance.ShowQuestionPanel(InvalidateAchievements, invalidationPrompt, forceHide: true);
            }
            else
            {
                SpawnAircraft();
            }
        });

        spawnVehicleButton.onClick.AddListener(delegate {
            if (AchievementManager.Instance.IsValid == true)
            {
                currentSelectable = spawnVehicleButton;
                DialogPanel.Instance.ShowQuestionPanel(InvalidateAchievements, invalidationPrompt, forceHide: true);
            }
            else
            {
                SpawnVehicle();
            }
        });

        spawnStaffButton.onClick.AddListener(delegate {
            if (AchievementManager.Instance.IsValid == true)
            {
                currentSelectable = spawnStaffButton;
                DialogPanel.Instance.ShowQuestionPanel(InvalidateAchievements, invalidationPrompt, forceHide: true);
            }
            else
            {
                SpawnStaff();
            }
        });

        pathFindingAstarToggle.onValueChanged.AddListener(delegate (bool value)
        {
        });

         pathFindingThreadToggle.onValueChanged.AddListener(delegate (bool value)
        {
        });

        pathFindingAstarDistance.onValueChanged.AddListener(delegate (float value)
        {
        });

        pathFindingResetButton.onClick.AddListener(delegate
        {
            // Clears the statisticsSame figures that Update shows in pathStatsText.
            PathRequestManagerPerson.Instance.statisticsSame.ResetStatistics();
        });
    }

    /*
     * DISPLAY FUNCTIONS
     */ 

    public void OpenActionDisplay()
    {
        // The listener is attached only after isOn has been set from the saved sandbox state, so
        // that first assignment cannot open the invalidation dialog. hasBeenOpened prevents a
        // second copy of the listener on later opens.
        if (hasBeenOpened == false)
        {
            sandboxToggle.isOn = GameDataController.Sandbox.SandboxEnabled;
            sandboxToggle.onValueChanged.AddListener(delegate (bool value) {
            if (value == true && AchievementManager.Instance.IsValid == true)
                {
                    //invalidate achievements
                    currentSelectable = sandboxToggle;
                    DialogPanel.Instance.ShowQuestionPanel(InvalidateAchievements, LocalizationManager.GetLocalizedValue("DevelopmentActionDisplayUI.cs.key.0"), forceHide: true);
                }
                else
                {
                    GameController.Instance.EnableSandbox(value);
                }
            });
        
        }
        hasBeenOpened = true;

        // Refreshed on every open. For example, after invalidation the label reads "Achievements
        // valid" followed by "False" on the next line.
        achievementsText.text = "Achievements valid \n" + AchievementManager.Instance.IsValid.ToString();
    }

    /// <summary>
    /// The callback handed to every ShowQuestionPanel call in this class. status is the bool the
    /// dialog passes back, and each branch treats true as confirmation. currentSelectable selects
    /// which action the answer belongs to.
    /// </summary>
    void InvalidateAchievements(bool status)
    {
        // debug toggle
        if (currentSelectable == debugToggle)
        {
            // debugModels follows the answer either way. Only a confirmation invalidates
            // achievements.
            GameController.debugModels = status;
            if (status == true)
                AchievementManager.Instance.SetAchievementsInvalid();
        }
        // sandbox toggle
        else if (currentSelectable == sandboxToggle)
        {
            // The answer goes straight to EnableSandbox.
            GameController.Instance.EnableSandbox(status);
        }
        // simulate construction toggle
        else if (currentSelectable == simulateConstructionToggle)
        {
            if (status == true)
                AchievementManager.Instance.SetAchievementsInvalid();

            // The toggle prompted on being switched off, so the answer is inverted. Confirming
            // (true) invalidates and stores false, keeping simulation off. Declining (false)
            // stores true and turns simulation back on.
            status = !status;
            ConstructionController.Instance.simulateConstruction = status;
        }
        // simulate construction Material toggle
        else if (currentSelectable == simulateMaterialToggle)
        {
            if (status == true)
                AchievementManager.Instance.SetAchievementsInvalid();

            status = !status;
            ConstructionController.Instance.simulateConstructionMaterialUsage = status;
        }
        // unoccupy all Person button
        else if (currentSelectable == unoccupyAllPersonNodesButton)
        {
            // Buttons do nothing when the dialog is declined.
            if (status == true)
            {
                GridManager.UnoccupyAllPersonNodes();
                AchievementManager.Instance.SetAchievementsInvalid();
            }
        }
        // unoccupy all Road button
        else if (currentSelectable == unoccupyAllRoadNodesButton)
        {
            if (status == true)
            {
                TrafficController.Instance.UnoccupyAllRoadNodes();
                AchievementManager.Instance.SetAchievementsInvalid();
            }
        }
        // aircraft timeout toggle
        else if (currentSelectable == aircraftTimeoutToggle)
        {
            AirTrafficController.enableAircraftTimeout = status;
            AchievementManager.Instance.SetAchievementsInvalid();
        }
        // spawn aircraft toggle
        else if (currentSelectable == spawnAircraftButton)
        {
            if (status == true)
            {
                AchievementManager.Instance.SetAchievementsInvalid();
                SpawnAircraft();
            }
        }

        // spawn vehicle toggle
        else if (currentSelectable == spawnVehicleButton)
        {
            if (status == true)
            {
                AchievementManager.Instance.SetAchievementsInvalid();
                SpawnVehicle();
            }
        }
        // spawn staff toggle
        else if (currentSelectable == spawnStaffButton)
        {
            if (status == true)
            {
                AchievementManager.Instance.SetAchievementsInvalid();
                SpawnStaff();
            }
        }

        // Brings the toggle in line with the outcome. Assigning isOn fires onValueChanged again.
        // For the four toggles that open the dialog, a decline restores the direction that does
        // not prompt, so the re-entered listener takes its direct branch instead of reopening the
        // dialog. On a confirm, isOn already matches and nothing is fired.
        if (currentSelectable is Toggle && status != (currentSelectable as Toggle).isOn)
        {
            (currentSelectable as Toggle).isOn = status;
        }
        // Reflects any invalidation made above.
        achievementsText.text = "Achievements valid \n" + AchievementManager.Instance.IsValid.ToString();
    }

    /// <summary>
    /// Depends on InitializeDevelopmentActionDisplay having filled the controls and
    /// tempEnumStrings.
    /// </summary>
    private void Start()
    {
        LoadDefaultValues();
        LoadDefaultDropdownValues();
    }

    private void Update()
    {
        if (gameObject.activeInHierarchy)
        {
            sb.Clear();

            // "f" prints the average in fixed-point notation and "P0" prints the ratio as a whole
            // percentage; for example, 0.87 appears as about 87%.
            sb.AppendLine("Av. A* calc: " + PathRequestManagerPerson.Instance.statisticsSame.averageCalcTime.ToString("f") + " ms");
            sb.AppendLine("A* queue: " + PathRequestManagerPerson.Instance.currentPathQueue);
            sb.AppendLine("Cached ratio: " + PathRequestManagerPerson.Instance.statisticsSame.cachedPercentage.ToString("P0"));

            pathStatsText.text = sb.ToString();
        }

        // Written every frame, so player keyboard input stays disabled exactly while the livery
        // field has focus and comes back once focus leaves.
        if (airlineLiveryInputField != null)
        {
            PlayerInputController.allowPlayerKeyboardInput = !airlineLiveryInputField.isFocused;
        }
    }

    private void LoadDefaultValues()
    {
        // Mirrors the current global flags into the toggles. Whenever a value differs from the
        // toggle's current state, the listeners added in InitializeDevelopmentActionDisplay run
        // with it.
        debugToggle.isOn = GameController.debugModels;
        sandboxToggle.isOn = GameDataController.Sandbox.SandboxEnabled;
        simulateConstructionToggle.isOn = ConstructionController.Instance.simulateConstruction;
        simulateMaterialToggle.isOn = ConstructionController.Instance.simulateConstructionMaterialUsage;
        simulateWeatherToggle.isOn = GameSettingManager.DisableWeatherEffects;
    }

    private List<string> tempEnumStrings;
    /// <summary>
    /// Each dropdown's option order is the same array order that the listeners and spawn methods
    /// later index with dropdown.value, so option index and enum value stay paired.
    /// </summary>
    private void LoadDefaultDropdownValues()
    {
        //weather
        weatherStateDropdown.ClearOptions();
        tempEnumStrings.Clear();
        List<Enums.WeatherState> weatherCondition = Enum.GetValues(typeof(Enums.WeatherState)).Cast<Enums.WeatherState>().ToList();
        for (int i = 0; i < weatherCondition.Count; i++)
            tempEnumStrings.Add(weatherCondition[i].ToString());
        weatherStateDropdown.AddOptions(tempEnumStrings);

        // aircraft
        aircraftTypeDropdown.ClearOptions();
        tempEnumStrings.Clear();
        // SpawnAircraft calls GetAircraftArray again and indexes it with the dropdown value, so
        // the two calls must return names in the same order.
        string[] aircraftTypes = CustomEnums.GetAircraftArray();
        for (int i = 0; i < aircraftTypes.Length; i++)
            tempEnumStrings.Add(aircraftTypes[i].ToString());
        aircraftTypeDropdown.AddOptions(tempEnumStrings);

        // vehicles
        vehicleTypeDropdown.ClearOptions();
        tempEnumStrings.Clear();
        List<Enums.VehicleType> vehicleTypes = Enum.GetValues(typeof(Enums.VehicleType)).Cast<Enums.VehicleType>().ToList();
        for (int i = 0; i < vehicleTypes.Count; i++)
            tempEnumStrings.Add(vehicleTypes[i].ToString());
        vehicleTypeDropdown.AddOptions(tempEnumStrings);

        vehicleSubTypeDropdown.ClearOptions();
        tempEnumStrings.Clear();
        List<Enums.VehicleSubType> vehicleSubTypes = Enum.GetValues(typeof(Enums.VehicleSubType)).Cast<Enums.VehicleSubType>().ToList();
        for (int i = 0; i < vehicleSubTypes.Count; i++)
            tempEnumStrings.Add(vehicleSubTypes[i].ToString());
        vehicleSubTypeDropdown.AddOptions(tempEnumStrings);

        // staff
        staffTypeDropdown.ClearOptions();
        tempEnumStrings.Clear();
        List<Enums.EmployeeType> staffTypes = Enum.GetValues(typeof(Enums.EmployeeType)).Cast<Enums.EmployeeType>().ToList();
        for (int i = 0; i < staffTypes.Count; i++)
            tempEnumStrings.Add(staffTypes[i].ToString());
        staffTypeDropdown.AddOptions(tempEnumStrings);
    }

    private void SpawnAircraftDialog()
    {
        // SpawnAircraft is passed as the dialog callback; its bool parameter gives it the shape
        // the dialog expects.
        DialogPanel.Instance.ShowQuestionPanel(SpawnAircraft, "Are you sure you want to sapwn a test aircraft? This could potentially break save.", forceHide: true);
    }

    private void SpawnAircraft(bool spawn = true)
    {
        // The dropdown index selects the name at the same position in the aircraft array listed by
        // LoadDefaultDropdownValues.
        string aircraftType = CustomEnums.GetAircraftArray()[aircraftTypeDropdown.value];
        string airlineLiveryString = airlineLiveryInputField.text;

        DevelopmentActionController.Instance.SpawnAircraft(aircraftType.ToString(), airlineLiveryString);
    }

    private void SpawnVehicle()
    {
        // An empty field is defaulted to "0" and written back, so the field also shows the value
        // used.
        if (string.IsNullOrEmpty(vehicleVariationIndexInputField.text))
                vehicleVariationIndexInputField.text = "0";

        Enums.VehicleType vehicleType = (Enums.VehicleType)Enum.GetValues(typeof(Enums.VehicleType)).GetValue(vehicleTypeDropdown.value);
        Enums.VehicleSubType vehicleSubType = (Enums.VehicleSubType)Enum.GetValues(typeof(Enums.VehicleSubType)).GetValue(vehicleSubTypeDropdown.value);
        // Int32.Parse throws FormatException for non-numeric text and OverflowException for values
        // outside the int range.
        int vehicleVariationIndex = Int32.Parse(vehicleVariationIndexInputField.text);
        bool spawnAtDepot = spawnAtDepotToggle.isOn;

        DevelopmentActionController.Instance.SpawnVehicle(vehicleType, vehicleSubType, vehicleVariationIndex, spawnAtDepot);
    }

    private void SpawnStaff()
    {
        // Same index-to-enum mapping as the dropdown listing, through the EmployeeType values
        // array.
        Enums.EmployeeType staffType = (Enums.EmployeeType)Enum.GetValues(typeof(Enums.EmployeeType)).GetValue(staffTypeDropdown.value);
        bool spawnInStaffRoom = spawnInStaffRoomToggle.isOn;

        DevelopmentActionController.Instance.SpawnStaff(staffType, spawnInStaffRoom);
    }

    public bool AnyWeatherToggleEnabled()
    {
        // Reads each component's enabled flag, which tells whether the Toggle component is active,
        // not whether it is checked.
        return windToggle.enabled || fogToggle.enabled || rainToggle.enabled || hailToggle.enabled || sleetToggle.enabled || snowToggle.enabled;
    }
}
