/// <summary>
/// Controls the managementPanel UI prefab
/// </summary>
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Enums;

public class ManagementPanelController : MonoBehaviour, IObserverMinutesTimeInstant
{
    /// <summary>
    /// Singleton
    /// </summary>
    public static ManagementPanelController Instance;

    /// <summary>
    /// Whether or not the management panel UI is being displayed
    /// </summary>
    public bool isDisplayed = false;

    /// <summary>
    /// Whether or not the default panel had been opened once, meaning all components in the panel have been assigned.
    /// </summary>
    public bool initialLoadPerformed = false;

    /// <summary>
    /// The type of management panel tab that is being displayed
    /// </summary>
    public static ManagementPanelType currentManagementPanelTypeDisplayed;

    /// <summary>
    /// The type of management panel that is being displayed
    /// </summary>
    public static ManagementSpecificPanelType specificPanelTypeDisplayed;

    /// <summary>
    /// The current anchor of the management panel.
    /// </summary>
    private static TextAnchor currentAnchor;

    /// <summary>
    /// Reference to the object that holds all the buttons for current second tabs.
    /// </summary>
    private Transform secondTabsPanel;

    /// <summary>
    /// Reference to the object that holds all the panels that are interaction bars
    /// </summary>
    private Transform interactionBarPanel;

    /// <summary>
    /// Legacy mouse scroll wheel scrollbar
    /// </summary>
    private Scrollbar scrollbar;

    /// <summary>
    /// All management panel UI in the management panel
    /// </summary>
    private List<ManagementPanelUI> allManagementPanels;

    /// <summary>
    /// All the second tabs buttons under the current tab buttons that are clicked
    /// </summary>
    private List<SecondTabButtonContainerUI> secondTabsButtons;

    [Header("Second Tab Buttons")]
    /// <summary>
    /// Email panel second tab buttons list
    /// </summary>
    public List<SecondTabButtonData> emailSecondTabButtonData;

    /// <summary>
    /// Operations panel second tab buttons list
    /// </summary>
    public List<SecondTabButtonData> operationsSecondTabButtonData;

    /// <summary>
    /// Economy panel second tab buttons
    /// </summary>
    public List<SecondTabButtonData> economySecondTabButtonData;

    /// <summary>
    /// Staff panel second tab buttons list
    /// </summary>
    public List<SecondTabButtonData> staffSecondTabButtonData;

    /// <summary>
    /// Vehicles panel second tab buttons list
    /// </summary>
    public List<SecondTabButtonData> vehiclesSecondTabButtonData;

    /// <summary>
    /// Data panel second tab buttons list
    /// </summary>
    public List<SecondTabButtonData> dataSecondTabButtonData;

    /// <summary>
    /// Tutorial panel second tab buttons list
    /// </summary>
    public List<SecondTabButtonData> tutorialSecondTabButtonData;

    /// <summary>
    /// Rect transform arrow component
    /// </summary>
    private RectTransform secondTabsArrow;

    /// <summary>
    /// Email button text
    /// </summary>
    private TextMeshProUGUI emailButtonText;

    /// <summary>
    /// Main panel header text
    /// </summary>
    private TextMeshProUGUI mainPanelHeaderText;

    /// <summary>
    /// All the transforms of the panels that contains the interaction bar panels
    /// </summary>
    public Transform interactionBarTransforms;

    /// <summary>
    /// The reference to the email interaction bar
    /// </summary>
    private Transform emailInteractionBar;

    /// <summary>
    /// The reference to the operations interaction bar
    /// </summary>
    private Transform operationsInteractionBar;

    /// <summary>
    /// The reference to the economy interaction bar
    /// </summary>
    private Transform economyInteractionBar;

    /// <summary>
    /// The reference to the staff interaction bar
    /// </summary>
    private Transform staffInteractionBar;

    /// <summary>
    /// The reference to the vehicle interaction bar
    /// </summary>
    private Transform vehiclesInteractionBar;

    /// <summary>
    /// The reference to the tutorial interaction bar
    /// </summary>
    private Transform tutorialInteractionBar;

    /// <summary>
    /// Hide all panels 
    /// </summary>
    private System.Action hideAll;

    /// <summary>
    /// Update panels
    /// </summary>
    private System.Action updatePanels;

    /// <summary>
    /// Display specific panel
    /// </summary>
    private System.Action<ManagementSpecificPanelType> displaySpecificPanel;

    /// <summary>
    /// Call back function used in ui animation
    /// </summary>
    private System.Func<ManagementPanelType, RectTransform> getButtonTransform;

    /// <summary>
    /// Update button color
    /// </summary>
    private System.Action<ManagementPanelType> updateButtonColor;

    /// <summary>
    /// Sets the CEO details.
    /// </summary>
    private System.Action<PlayerSessionProfileData> setCEODetails;

    /// <summary>
    /// The animation handler.
    /// </summary>
    private PanelAnimationHandler panelAnimationHandler;

    /// <summary>
    /// The clicked button to reset.
    /// </summary>
    private Button clickedButtonToReset;

    /// <summary>
    /// The currently displayed panel to temporarily disable when launching a new window.
    /// </summary>
    private Transform currentlyDisplayedPanelToTemporarilyDisable;

    /// <summary>
    /// Gets or sets the value of the scrollbar.
    /// </summary>
    public float ScrollBarValue
    {
        // Valid only after InitializeManagementPanel has assigned scrollbar; before that, both
        // accessors dereference null.
        get { return scrollbar.value; }
        set { scrollbar.value = value; }
    }

    /// <summary>
    /// Enable and disable the panel prefabs then invoke any single functions inside the prefab.
    /// </summary>
    public void Awake()
    {
        // This runs before InitializeManagementPanel, so the panels start in the state this
        // utility leaves them in before any tab is chosen.
        Transform mainPanel = transform.Find("MainPanels");
        //hide all panels first
        Utils.AttemptEnableDisableAllChildrenInTransform(mainPanel.transform);
    }

    /// <summary>
    /// Load and init needed contents of the Management panel UI
    /// </summary>
    public void InitializeManagementPanel()
    {
        // Instance is assigned here rather than in Awake, so it stays null until
        // InitializeManagementPanel has been called.
        Instance = this;

        allManagementPanels = new List<ManagementPanelUI>();
        secondTabsButtons = new List<SecondTabButtonContainerUI>();

        Transform topPanel = transform.Find("TopPanel");
        Transform mainPanelTabs = transform.Find("MainTabsPanel");
        Transform mainPanels = transform.Find("MainPanels");
        secondTabsPanel = transform.Find("SecondTabsPanel");
        // The arrow lives under SecondTabsPanel and is excluded by name when the button containers
        // are collected below.
        secondTabsArrow = secondTabsPanel.Find("Arrow").GetComponent<RectTransform>();

        interactionBarPanel = transform.Find("InteractionBarPanel");

        scrollbar = transform.Find("Scrollbar").GetComponent<Scrollbar>();

        #region Panel Variables

        #region Special (CEO & Airport Details)
        PersonPhotoUI CEOPhoto = topPanel.Find("CEOPhoto").Find("PersonPhoto").GetComponent<PersonPhotoUI>();

        //photo of the airport CEO
        CEOPhoto.InitializePersonPhoto();

        TextMeshProUGUI CEOName = topPanel.Find("CEOName").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI airportName = topPanel.Find("AirportNameText").GetComponent<TextMeshProUGUI>();

        // The lambda captures the components looked up above, so later calls never repeat the Find
        // lookups.
        setCEODetails = ((playerData) =>
        {
            // A null appearance leaves whatever sprites the photo already shows.
            if (playerData.playerAppearance != null)
            {
                CEOPhoto.SetPhotoSprites(playerData.playerAppearance);
            }

            // A localized suffix is appended directly after the full name.
            CEOName.text = playerData.PlayerFullName + LocalizationManager.GetLocalizedValue("ManagementPanelController.cs.key.47");
            airportName.text = playerData.playerAirport.airportName;
        });

        // OnClick is assigned, not added to, so this replaces any handler already set on the close
        // button.
        topPanel.Find("CloseButton").GetComponent<SimpleButton>().OnClick =

            // Hide the management panel
            () =>
            {
                this.ShowHideManagementPanel(false);
            };

        // This is the same color that ResetPreviouslyClickedButtonColor restores. Changing one
        // without the other leaves tabs with mismatched unselected colors.
        Color defaultColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.veryLightGray;

        Button CEOPhotoBtn = topPanel.Find("CEOPhoto").GetComponent<Button>();
        RectTransform CEOPanelButtonRect = CEOPhotoBtn.GetComponent<RectTransform>();
        // The CEO photo acts as the CEO tab. It is not recolored here, and updateButtonColor has
        // no CEO case either.
        CEOPhotoBtn.onClick.AddListener(() => DisplayManagementPanel(ManagementPanelType.CEO, ManagementSpecificPanelType.Unspecified, TextAnchor.UpperCenter));
        #endregion

        #region Management panel tab buttons
        Button dashboardButton = mainPanelTabs.Find("DashboardButton").GetComponent<Button>();
        RectTransform dashboardButtonRect = dashboardButton.GetComponent<RectTransform>();
        dashboardButton.targetGraphic.color = defaultColor;
        dashboardButton.onClick.AddListener(() => DisplayManagementPanel(ManagementPanelType.Dashboard, ManagementSpecificPanelType.Unspecified, TextAnchor.UpperCenter));

        Button emailButton = mainPanelTabs.Find("EmailButton").GetComponent<Button>();
        RectTransform emailButtonRect = emailButton.GetComponent<RectTransform>();
        emailButton.targetGraphic.color = defaultColor;
        emailButton.onClick.AddListener(() => DisplayManagementPanel(ManagementPanelType.Email, ManagementSpecificPanelType.InboxOverview, TextAnchor.UpperCenter));

        Button dataButton = mainPanelTabs.Find("DataButton").GetComponent<Button>();
        RectTransform dataButtonRect = dataButton.GetComponent<RectTransform>();
        dataButton.targetGraphic.color = defaultColor;
        // Data and Tutorial open with a right anchor; the other tabs center their second tabs row.
        dataButton.onClick.AddListener(() => DisplayManagementPanel(ManagementPanelType.Data, ManagementSpecificPanelType.AircraftData, TextAnchor.UpperRight));

        Button economyButton = mainPanelTabs.Find("EconomyButton").GetComponent<Button>();
        RectTransform economyButtonRect = economyButton.GetComponent<RectTransform>();
        economyButton.targetGraphic.color = defaultColor;
        economyButton.onClick.AddListener(() => DisplayManagementPanel(ManagementPanelType.Economy, ManagementSpecificPanelType.BudgetOverview, TextAnchor.UpperCenter));

        Button staffButton = mainPanelTabs.Find("StaffButton").GetComponent<Button>();
        RectTransform staffButtonRect = staffButton.GetComponent<RectTransform>();
        staffButton.targetGraphic.color = defaultColor;
        staffButton.onClick.AddListener(() => DisplayManagementPanel(ManagementPanelType.Staff, ManagementSpecificPanelType.StaffOverview, TextAnchor.UpperCenter));

        Button vehiclesButton = mainPanelTabs.Find("VehiclesButton").GetComponent<Button>();
        RectTransform vehiclesButtonRect = vehiclesButton.GetComponent<RectTransform>();
        vehiclesButton.targetGraphic.color = defaultColor;
        vehiclesButton.onClick.AddListener(() => DisplayManagementPanel(ManagementPanelType.Vehicles, ManagementSpecificPanelType.VehiclesOverview, TextAnchor.UpperCenter));

        Button operationsButton = mainPanelTabs.Find("OperationsButton").GetComponent<Button>();
        RectTransform operationsButtonRect = operationsButton.GetComponent<RectTransform>();
        operationsButton.targetGraphic.color = defaultColor;
        operationsButton.onClick.AddListener(() => DisplayManagementPanel(ManagementPanelType.Operations, ManagementSpecificPanelType.OperationsOverview, TextAnchor.UpperCenter));

        Button tutorialButton = mainPanelTabs.Find("TutorialButton").GetComponent<Button>();
        RectTransform tutorialButtonRect = tutorialButton.GetComponent<RectTransform>();
        tutorialButton.targetGraphic.color = defaultColor;
        tutorialButton.onClick.AddListener(() => DisplayManagementPanel(ManagementPanelType.Tutorial, ManagementSpecificPanelType.TutorialOverview, TextAnchor.UpperRight));
        #endregion

        #region Interactive Bars
        emailButtonText = mainPanelTabs.Find("EmailButton/Text").GetComponent<TextMeshProUGUI>();
        mainPanelHeaderText = interactionBarPanel.Find("HeaderText").GetComponent<TextMeshProUGUI>();

        interactionBarTransforms = interactionBarPanel.Find("InteractionBars");
        emailInteractionBar = interactionBarPanel.Find("InteractionBars/EmailInteractionBar");
        economyInteractionBar = interactionBarPanel.Find("InteractionBars/EconomyInteractionBar");
        staffInteractionBar = interactionBarPanel.Find("InteractionBars/StaffInteractionBar");
        vehiclesInteractionBar = interactionBarPanel.Find("InteractionBars/VehiclesInteractionBar");
        operationsInteractionBar = interactionBarPanel.Find("InteractionBars/OperationsInteractionBar");
        tutorialInteractionBar = interactionBarPanel.Find("InteractionBars/TutorialInteractionBar");

        #endregion

        // Iterates all the buttons and add them to the list for optimization
        for (int i = 0; i < secondTabsPanel.childCount; i++)
        {
            // Every child except the arrow is taken as a container, and list order follows child
            // order. GenerateSecondTabButtons maps data entries to containers by that index, so
            // sibling order in the prefab matters.
            if (!secondTabsPanel.GetChild(i).name.StartsWith("Arrow"))
            {
                secondTabsButtons.Add(secondTabsPanel.GetChild(i).GetComponent<SecondTabButtonContainerUI>());
            }
        }

        #region Management Panels
        // Each panel's managementPanelType is what SetPanelActivationStatus matches against, not
        // its position in this list.
        CEOPanelUI CEOPanel = mainPanels.Find("CEOPanel").GetComponent<CEOPanelUI>();
        allManagementPanels.Add(CEOPanel);

        DashboardPanelUI dashboardPanel = mainPanels.Find("DashboardPanel").GetComponent<DashboardPanelUI>();
        allManagementPanels.Add(dashboardPanel);

        EmailPanelUI emailPanel = mainPanels.Find("EmailPanel").GetComponent<EmailPanelUI>();
        allManagementPanels.Add(emailPanel);

        OperationsPanelUI operationsPanel = mainPanels.Find("OperationsPanel").GetComponent<OperationsPanelUI>();
        allManagementPanels.Add(operationsPanel);

        EconomyPanelUI economyPanel = mainPanels.Find("EconomyPanel").GetComponent<EconomyPanelUI>();
        allManagementPanels.Add(economyPanel);

        StaffPanelUI staffPanel = mainPanels.Find("StaffPanel").GetComponent<StaffPanelUI>();
        allManagementPanels.Add(staffPanel);

        VehicleMainPanelUI vehiclesPanel = mainPanels.Find("VehiclesPanel").GetComponent<VehicleMainPanelUI>();
        allManagementPanels.Add(vehiclesPanel);

        DataPanelUI dataPanel = mainPanels.Find("DataPanel").GetComponent<DataPanelUI>();
        allManagementPanels.Add(dataPanel);

        TutorialPanelUI tutorialPanel = mainPanels.Find("TutorialPanel").GetComponent<TutorialPanelUI>();
        allManagementPanels.Add(tutorialPanel);

        // Panels are hidden directly, without HidePanel, unlike SetPanelActivationStatus.
        this.hideAll =
            () =>
            {
                Utils.AttemptEnableDisableGameObject(CEOPanel.gameObject, false);
                Utils.AttemptEnableDisableGameObject(dashboardPanel.gameObject, false);
                Utils.AttemptEnableDisableGameObject(emailPanel.gameObject, false);
                Utils.AttemptEnableDisableGameObject(operationsPanel.gameObject, false);
                Utils.AttemptEnableDisableGameObject(economyPanel.gameObject, false);
                Utils.AttemptEnableDisableGameObject(staffPanel.gameObject, false);
                Utils.AttemptEnableDisableGameObject(vehiclesPanel.gameObject, false);
                Utils.AttemptEnableDisableGameObject(dataPanel.gameObject, false);
                Utils.AttemptEnableDisableGameObject(tutorialPanel.gameObject, false);
            };

        // Only panels whose isDisplayed flag is set are refreshed. The staff and tutorial panels
        // are not refreshed by the minute tick.
        this.updatePanels =
            () =>
            {
                if (CEOPanel.isDisplayed)
                {
                    CEOPanel.UpdatePanel();
                }
                if (dashboardPanel.isDisplayed)
                {
                    dashboardPanel.UpdatePanel();
                }
                if (emailPanel.isDisplayed)
                {
                    emailPanel.UpdatePanel();
                }
                if (operationsPanel.isDisplayed)
                {
                    operationsPanel.UpdatePanel();
                }
                if (economyPanel.isDisplayed)
                {
                    economyPanel.UpdatePanel();
                }
                if (vehiclesPanel.isDisplayed)
                {
                    vehiclesPanel.UpdatePanel();
                }
                if (dataPanel.isDisplayed)
                {
                    dataPanel.UpdatePanel();
                }
            };

        // Unspecified and any type without a case do nothing here. CEO and Dashboard rely on
        // SetPanelActivationStatus alone to load their content.
        this.displaySpecificPanel =
            ((ManagementSpecificPanelType panelType) =>
            {
                switch (panelType)
                {
                    // email
                    case Enums.ManagementSpecificPanelType.InboxOverview:
                        {
                            emailPanel.DisplayInbox();
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.SavedEmails:
                        {
                            emailPanel.DisplaySaved();
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.TrashedEmails:
                        {
                            emailPanel.DisplayTrash();
                            break;
                        }
                    // operations
                    case Enums.ManagementSpecificPanelType.OperationsOverview:
                        {
                            operationsPanel.DisplayOverviewPanel();
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.AdminProjects:
                        {
                            operationsPanel.DisplayProjectPanel();
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.EmployeeJobTasks:
                        {
                            operationsPanel.DisplayEmployeeJobTasksPanel();
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.VehicleJobTasks:
                        {
                            operationsPanel.DisplayVehiclesJobTasksPanel();
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.Construction:
                        {
                            operationsPanel.DisplayConstructionPanel();
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.Incidents:
                        {
                            operationsPanel.DisplayIncidentPanel();
                            break;
                        }
                    // economy
                    case Enums.ManagementSpecificPanelType.BudgetOverview:
                        {
                            economyPanel.DisplayBudgetOverviewPanel();
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.Fees:
                        {
                            economyPanel.DisplayFeesPanel();
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.Salaries:
                        {
                            economyPanel.DisplaySalariesPanel();
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.Loans:
                        {
                            economyPanel.DisplayLoansPanel();
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.AcceptedContracts:
                        {
                            economyPanel.DisplayContractsPanel(true);
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.OfferedContracts:
                        {
                            economyPanel.DisplayContractsPanel(false);
                            break;
                        }
                    // staff
                    case Enums.ManagementSpecificPanelType.StaffOverview:
                        {
                            staffPanel.DisplayPanel(panelType);
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.Applicants:
                        {
                            staffPanel.DisplayPanel(panelType);
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.Shifts:
                        {
                            staffPanel.DisplayPanel(panelType);
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.ExecutiveCommittee:
                        {
                            staffPanel.DisplayPanel(panelType);
                            break;
                        }
                    // vehicles
                    case Enums.ManagementSpecificPanelType.VehiclesOverview:
                        {
                            vehiclesPanel.DisplayVehicleOverviewPanel();
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.Procurement:
                        {
                            vehiclesPanel.DisplayProcurementPanel();
                            break;
                        }
                    // data
                    case Enums.ManagementSpecificPanelType.PassengerData:
                        {
                            dataPanel.DisplayData(StatisticDataType.Passenger);
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.StaffData:
                        {
                            dataPanel.DisplayData(StatisticDataType.Employee);
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.ConveyorBeltSystemData:
                        {
                            dataPanel.DisplayData(StatisticDataType.ConveyorBeltSystem);
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.VehicleData:
                        {
                            dataPanel.DisplayData(StatisticDataType.Vehicle);
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.AircraftData:
                        {
                            dataPanel.DisplayData(StatisticDataType.Aircraft);
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.EconomyData:
                        {
                            dataPanel.DisplayData(StatisticDataType.Economy);
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.IncidentData:
                        {
                            dataPanel.DisplayData(StatisticDataType.Incident);
                            break;
                        }
                    case Enums.ManagementSpecificPanelType.TutorialOverview:
                        {
                            // The tutorial panel is reloaded each time its overview is selected,
                            // before the branch panel is shown.
                            tutorialPanel.LoadPanel();
                            tutorialPanel.DisplayTutorialBranchPanel();
                            break;
                        }
                }
            });

        // Returns null for Unspecified or any unlisted type. Callers must not dereference the
        // result without checking.
        this.getButtonTransform =
            ((ManagementPanelType managementPanel) =>
            {
                switch (managementPanel)
                {
                    case ManagementPanelType.CEO:
                        return CEOPanelButtonRect;
                    case ManagementPanelType.Dashboard:
                        return dashboardButtonRect;
                    case ManagementPanelType.Email:
                        return emailButtonRect;
                    case ManagementPanelType.Operations:
                        return operationsButtonRect;
                    case ManagementPanelType.Economy:
                        return economyButtonRect;
                    case ManagementPanelType.Staff:
                        return staffButtonRect;
                    case ManagementPanelType.Vehicles:
                        return vehiclesButtonRect;
                    case ManagementPanelType.Data:
                        return dataButtonRect;
                    case ManagementPanelType.Tutorial:
                        return tutorialButtonRect;
                    default:
                        return null;
                }
            });

        // There is no CEO case, so opening the CEO panel removes the highlight from the previous
        // tab without highlighting anything, and clickedButtonToReset stays null.
        this.updateButtonColor =
            ((ManagementPanelType panelType) =>
            {
                Button clickedButton = null;
                switch (panelType)
                {
                    case Enums.ManagementPanelType.Dashboard:
                        clickedButton = dashboardButton;
                        break;
                    case Enums.ManagementPanelType.Email:
                        clickedButton = emailButton;
                        break;
                    case Enums.ManagementPanelType.Operations:
                        clickedButton = operationsButton;
                        break;
                    case Enums.ManagementPanelType.Economy:
                        clickedButton = economyButton;
                        break;
                    case Enums.ManagementPanelType.Staff:
                        clickedButton = staffButton;
                        break;
                    case Enums.ManagementPanelType.Vehicles:
                        clickedButton = vehiclesButton;
                        break;
                    case Enums.ManagementPanelType.Data:
                        clickedButton = dataButton;
                        break;
                    case Enums.ManagementPanelType.Tutorial:
                        clickedButton = tutorialButton;
                        break;
                }

                if (clickedButton != null)
                {
                    // Change button color
                    clickedButton.targetGraphic.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelWhite;

                    // Remembered so that the next SetClickedButtonColor can restore its default
                    // color.
                    clickedButtonToReset = clickedButton;
                }
            });
        #endregion
        #endregion

        // The animation handler is expected on the same GameObject; showing or hiding dereferences
        // it.
        panelAnimationHandler = GetComponent<PanelAnimationHandler>();

        // Containers are initialized once here, after the list is complete and before any tab can
        // fill them.
        for (int i = 0; i < secondTabsButtons.Count; i++)
        {
            secondTabsButtons[i].InitializeContainer();
        }

        // Starting from Unspecified makes the first real tab count as a change. Before the initial
        // load, the full display path runs regardless.
        currentManagementPanelTypeDisplayed = Enums.ManagementPanelType.Unspecified;
        specificPanelTypeDisplayed = Enums.ManagementSpecificPanelType.Unspecified;

        // From here on, NotifyMinuteHasPassedInstant is called on minute ticks; see the
        // isDisplayed guard there.
        Singleton<TimeController>.Instance.Subscribe(this);

        // Keep the object active but hide it through its canvas
        gameObject.SetActive(true);
        // The GameObject stays active and only the Canvas is switched off, because StartCoroutine
        // in DisplayBars needs an active GameObject and the panels' activeInHierarchy checks must
        // reflect the panels themselves rather than a hidden root.
        transform.GetComponent<Canvas>().enabled = false;
    }

    /// <summary>
    /// Loads the management panel.
    /// </summary>
    /// <param name="loadDefaultPanel">If set to <c>true</c> load default panel.</param>
    public void LoadPanel(bool loadDefaultPanel)
    {
        // load specific details once
        setCEODetails?.Invoke(GameDataController.GetUpdatedPlayerSessionProfileData());

        // With false, only the CEO details are refreshed and the initial load is marked done; the
        // current tab is left as it is.
        if (loadDefaultPanel)
        {
            DisplayManagementPanel(ManagementPanelType.Dashboard, ManagementSpecificPanelType.Unspecified, TextAnchor.UpperCenter);
        }

        // This is set only after DisplayManagementPanel has run. The first call therefore still
        // takes the full branch even when the requested type equals the stored current type.
        this.initialLoadPerformed = true;
    }

    /// <summary>
    /// Subscribe Management panel UI to listen to the minute pass 
    /// Update some contents of the management panel such as 
    /// - email button text,
    /// - the displayed panels
    /// </summary>
    public void NotifyMinuteHasPassedInstant()
    {
        // Minute ticks are ignored while the panel is hidden, so the email count and panel
        // contents only catch up on the first tick after reopening.
        if (this.isDisplayed)
        {
            this.UpdateSidePanelEmailButtonText();
            this.updatePanels?.Invoke();
        }
    }

    /// <summary>
    /// Toggles whether or not the management panel should be displayed or not.
    /// </summary>
    public void ShowHideManagementPanel(bool status)
    {
        // While UIController.showUI is false, both show and hide requests are dropped, and
        // isDisplayed keeps its previous value.
        if (UIController.showUI)
        {
            // Repeated show or hide requests are no-ops because of the isDisplayed check, so the
            // animation never restarts for the same state.
            if (status && !this.isDisplayed)
            {

                this.isDisplayed = true;

                // This re-enables the panel that was switched off on hide, so it is active before
                // the open animation begins.
                if (currentlyDisplayedPanelToTemporarilyDisable != null)
                {
                    Utils.AttemptEnableDisableGameObject(currentlyDisplayedPanelToTemporarilyDisable.gameObject, true);
                }

                // The handler receives CheckIfShouldEnableAdditionalPanels, which redisplays the
                // remembered tab and anchor when it is given true.
                panelAnimationHandler.EnableDisableAnimation(true, CheckIfShouldEnableAdditionalPanels, true);

                // Load the management first visit
                if (!initialLoadPerformed)
                {
                    // The first open shows the Dashboard through LoadPanel, which then marks the
                    // initial load as done.
                    LoadPanel(true);
                }
            }
            else if (!status && this.isDisplayed)
            {
                this.isDisplayed = false;

                // Disable the currently displayed panel while the management panel is hidden
                if (currentlyDisplayedPanelToTemporarilyDisable != null)
                {
                    // The active panel is switched off while hidden so that it does no work. It is
                    // remembered for re-enabling on the next show.
                    Utils.AttemptEnableDisableGameObject(currentlyDisplayedPanelToTemporarilyDisable.gameObject, false);
                }

                panelAnimationHandler.EnableDisableAnimation(false, CheckIfShouldEnableAdditionalPanels, true);
            }
        }
    }

    /// <summary>
    /// For the email when creating a new one.
    /// </summary>
    public void ShowManagementPanel(System.Action<bool> callBack)
    {
        if (UIController.showUI && !this.isDisplayed)
        {
            this.isDisplayed = true;
            // The caller's callback takes the place of CheckIfShouldEnableAdditionalPanels, so
            // this path does not redisplay the remembered tab. It also does not re-enable the
            // panel that was disabled on hide.
            panelAnimationHandler.EnableDisableAnimation(true, callBack, false);

            // Load the management first visit
            if (!initialLoadPerformed)
            {
                // When a callback is given, the default dashboard is not opened and the caller's
                // callback decides what to show. The first load then only fills the CEO details
                // and marks the panel as loaded.
                LoadPanel(callBack == null);
            }
        }
    }

    /// <summary>
    /// Only a true value redisplays anything; false is ignored.
    /// </summary>
    private void CheckIfShouldEnableAdditionalPanels(bool value)
    {
        if (value)
        {
            // The two-argument overload reuses currentAnchor, so the arrow returns to where it was
            // when the panel was last shown.
            DisplayManagementPanel(currentManagementPanelTypeDisplayed, specificPanelTypeDisplayed);
            // load every time since it is a graph
            if (currentManagementPanelTypeDisplayed == Enums.ManagementPanelType.Dashboard)
            {
                // The dashboard budget graph is reloaded on every show, not only on a tab change.
                DashboardPanelUI.Instance?.AttemptLoadBudgetGraph();
            }
        }
    }

    /// <summary>
    /// Setts and call the inputted panel to be activated and show its content.
    /// Note:   If there is a specified panel type to be displayed, the panels that
    ///         do not match the panel type will not be activated in order to reserve performance.
    /// </summary>
    /// <param name="inputPanel">The panel type that will be activated.</param>
    public void SetPanelActivationStatus(Enums.ManagementPanelType inputPanel)
    {
        for (int i = 0; i < allManagementPanels.Count; i++)
        {
            var panel = allManagementPanels[i];

            // A panel whose type matches no tab stays hidden; only the matching panel is loaded.
            if (panel.managementPanelType != inputPanel)
            {
                // Only disable an active panel
                if (panel.gameObject.activeInHierarchy)
                {
                    // Only active panels are hidden, so HidePanel never runs twice in a row for
                    // the same panel.
                    panel.HidePanel();
                }
            }
            else
            {
                // Only enable an inactive panel
                if (!panel.gameObject.activeInHierarchy)
                {
                    // LoadPanel runs only on the transition from inactive to active, not on every
                    // reselect.
                    panel.LoadPanel();
                    // Set this specific panel to the current disable panel to disable afterwards if needed.
                    currentlyDisplayedPanelToTemporarilyDisable = panel.transform;
                }
            }
        }
    }

    /// <summary>
    /// Displays the management panel based on the parameter.
    /// </summary>
    /// <param name="managementPanelType">Management panel type.</param>
    /// <param name="specificManagementPanelType">Specific management panel type.</param>
    public void DisplayManagementPanel(Enums.ManagementPanelType managementPanelType, Enums.ManagementSpecificPanelType specificManagementPanelType)
    {
        // currentAnchor is the last anchor stored by DisplayBars and defaults to the first
        // TextAnchor value before any display.
        DisplayManagementPanel(managementPanelType, specificManagementPanelType, currentAnchor);
    }

    /// <summary>
    /// Displays the management panel based on the parameter.
    /// </summary>
    /// <param name="managementPanelType">Management panel type.</param>
    /// <param name="specificManagementPanelType">Specific management panel type.</param>
    /// <param name="anchor"></param>
    public void DisplayManagementPanel(Enums.ManagementPanelType managementPanelType, Enums.ManagementSpecificPanelType specificManagementPanelType, TextAnchor anchor)
    {
        // This making sure that the panel clicked is not the same as the existing panel displayed
        if (managementPanelType != currentManagementPanelTypeDisplayed || !initialLoadPerformed)
        {
            // Activate the panel incase it is inactive.
            this.SetPanelActivationStatus(managementPanelType);

            // Show second tabs
            GenerateSecondTabButtons(managementPanelType, specificManagementPanelType, GetManagementPanelTabButtonRectTransform(managementPanelType));

            // Display the scrollbar
            switch (managementPanelType)
            {
                case Enums.ManagementPanelType.CEO:
                    mainPanelHeaderText.text = LocalizationManager.GetLocalizedValue("ManagementPanelController.cs.key.48");
                    Utils.ShowHideScrollbar(scrollbar, false);
                    break;
                // Unspecified has no case, so the scrollbar keeps its previous visibility.
                case Enums.ManagementPanelType.Dashboard:
                    Utils.ShowHideScrollbar(scrollbar, false);
                    break;
                case Enums.ManagementPanelType.Email:
                case Enums.ManagementPanelType.Data:
                case Enums.ManagementPanelType.Economy:
                case Enums.ManagementPanelType.Staff:
                case Enums.ManagementPanelType.Vehicles:
                case Enums.ManagementPanelType.Operations:
                case Enums.ManagementPanelType.Tutorial:
                    Utils.ShowHideScrollbar(scrollbar, true);
                    break;
            }

            // Change the highlighted color of the header button and prev highlighted button will change color to default
            this.SetClickedButtonColor(managementPanelType);
            // Set management panel type.
            currentManagementPanelTypeDisplayed = managementPanelType;
        }
        else
        {
            // Activate the panel incase it is inactive.
            this.SetPanelActivationStatus(managementPanelType);
        }

        // This runs in both branches, so clicking the already open tab still switches the
        // sub-panel and plays the tab sound. On a tab change the second tab buttons are generated
        // twice, here and above.
        DisplaySpecificPanel(specificManagementPanelType, managementPanelType);
        
        // Set the specific management panel that is displayed
        specificPanelTypeDisplayed = specificManagementPanelType;

        // The stored type is used rather than the argument. Both are equal in either branch, since
        // the else branch is only reached when the types match after the initial load.
        DisplayBars(currentManagementPanelTypeDisplayed, anchor);
        DisplayInteractionBar(currentManagementPanelTypeDisplayed, specificPanelTypeDisplayed);

        SetMainHeaderText(specificPanelTypeDisplayed);

        // Resetting again after the header and bars are set leaves the content at its start
        // position, even though DisplaySpecificPanel already reset it.
        ResetScrollBar();
    }

    /// <summary>
    /// checks to see if the input panel type is the same as the management panel displayed
    /// </summary>
    /// <param name="managementPanelType">Management panel type.</param>
    /// <param name="specificManagementPanelType">Specific management panel type.</param>
    public bool IsPanelTypeSelected(Enums.ManagementPanelType managementPanelType, Enums.ManagementSpecificPanelType specificManagementPanelType)
    {
        // Always false while the management panel is hidden, even if the stored types match.
        return currentManagementPanelTypeDisplayed == managementPanelType && specificPanelTypeDisplayed == specificManagementPanelType && this.isDisplayed;
    }

    /// <summary>
    /// Displays a management panel
    /// Plays the audio
    /// </summary>
    /// <param name="managementSpecificPanelType">Management specific panel type.</param>
    private void DisplaySpecificPanel(Enums.ManagementSpecificPanelType managementSpecificPanelType, Enums.ManagementPanelType managementPanelType)
    {
        // Create the possible panels under the current panel tab
        GenerateSecondTabButtons(currentManagementPanelTypeDisplayed, managementSpecificPanelType, GetManagementPanelTabButtonRectTransform(managementPanelType));

        // Null-conditional because this runs before the delegate is assigned only if
        // DisplayManagementPanel is called before initialization.
        displaySpecificPanel?.Invoke(managementSpecificPanelType);

        // Reset the scrollbar
        ResetScrollBar();

        // Play audio
        Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.SwitchTab);
    }

    /// <summary>
    /// Displays the bars to select the category of the panel
    /// </summary>
    /// <param name="currentManagementPanelTypeDisplayed">Current management panel type displayed.</param>
    private void DisplayBars(Enums.ManagementPanelType currentManagementPanelTypeDisplayed, TextAnchor anchor)
    {
        // Hide border panel
        bool isActive = (currentManagementPanelTypeDisplayed != Enums.ManagementPanelType.CEO) && (currentManagementPanelTypeDisplayed != Enums.ManagementPanelType.Dashboard) && (currentManagementPanelTypeDisplayed != Enums.ManagementPanelType.Tutorial);
        RectTransform rect = secondTabsPanel.GetComponent<RectTransform>();
        // The anchor is stored so that the two-argument overload and the reopen path can reuse it.
        currentAnchor = anchor;

        // Hide the headers in cases of CEO and other panels
        Utils.AttemptEnableDisableGameObject(secondTabsPanel.gameObject, isActive);
        Utils.AttemptEnableDisableGameObject(interactionBarPanel.gameObject, isActive);

        // Place the arrow at the pointer of where the panel is
        switch (anchor)
        {
            case TextAnchor.UpperLeft:
                rect.pivot = new Vector2(0, 1);
                // The arrow is inset 25 from the left edge with zero size, matching the left
                // pivot.
                secondTabsArrow.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 25, 0);
                break;
            case TextAnchor.UpperCenter:
                // Centering waits for the end of the frame so that rect.rect.width reflects the
                // layout after the second tab buttons were just set up; reading the width right
                // away could place the arrow using the previous tab's width.
                StartCoroutine(CenterAfterResize(rect));
                break;
            case TextAnchor.UpperRight:
                rect.pivot = new Vector2(1, 1);
                // Mirrors the left case: the pivot moves to the right edge and the arrow is inset
                // 25 from the right.
                secondTabsArrow.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Right, 25, 0);
                break;
        }
    }

    private IEnumerator CenterAfterResize(RectTransform rect)
    {
        yield return new WaitForEndOfFrame();
        rect.pivot = new Vector2(0.5f, 1f);
        // The arrow sits half the panel width in from the left edge, so a panel 300 wide puts it
        // 150 in, under the center pivot.
        secondTabsArrow.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, rect.rect.width / 2, 0);
    }

    /// <summary>
    /// Displays the interaction bar based on the management panel type.
    /// </summary>
    /// <param name="managementPanelType">Management panel type.</param>
    private void DisplayInteractionBar(Enums.ManagementPanelType managementPanelType, Enums.ManagementSpecificPanelType specificManagementPanelType)
    {
        // Hide all the interaction bars first
        HideAllInteractionBars();

        // Show the appropriate interaction bar
        switch (managementPanelType)
        {
            case ManagementPanelType.Email:
                Utils.AttemptEnableDisableGameObject(emailInteractionBar.gameObject, true);
                break;
            case ManagementPanelType.Operations:
                // Operations shows its interaction bar only for the two job task sub-panels. For
                // any other sub-panel all bars stay hidden.
                if (specificManagementPanelType == ManagementSpecificPanelType.EmployeeJobTasks ||
                    specificManagementPanelType == ManagementSpecificPanelType.VehicleJobTasks)
                {
                    Utils.AttemptEnableDisableGameObject(operationsInteractionBar.gameObject, true);
                }
                break;
            case ManagementPanelType.Economy:
                if (specificManagementPanelType == ManagementSpecificPanelType.AcceptedContracts ||
                    specificManagementPanelType == ManagementSpecificPanelType.OfferedContracts)
                {
                    Utils.AttemptEnableDisableGameObject(economyInteractionBar.gameObject, true);
                }
                break;
            case ManagementPanelType.Staff:
                if (specificManagementPanelType == ManagementSpecificPanelType.StaffOverview ||
                    specificManagementPanelType == ManagementSpecificPanelType.Applicants)
                {
                    Utils.AttemptEnableDisableGameObject(staffInteractionBar.gameObject, true);
                }
                break;
            case ManagementPanelType.Vehicles:
                Utils.AttemptEnableDisableGameObject(vehiclesInteractionBar.gameObject, true);
                break;
            case ManagementPanelType.Tutorial:
                Utils.AttemptEnableDisableGameObject(tutorialInteractionBar.gameObject, true);
                break;
        }
    }


    /// <summary>
    /// Hides all interaction bars
    /// </summary>
    private void HideAllInteractionBars()
    {
        // Every child of InteractionBars is hidden, including any bar not held in one of the
        // fields.
        for (int i = 0; i < interactionBarTransforms.childCount; i++)
        {
            Utils.AttemptEnableDisableGameObject(interactionBarTransforms.GetChild(i).gameObject, false);
        }
    }

    /// <summary>
    /// Hides all the management panels
    /// </summary>
    public void HideAllPanels()
    {
        // Properly hides all children in every transform to save performance
        this.hideAll?.Invoke();
    }

    /// <summary>
    /// Sets the color of the clicked button panel.
    /// </summary>
    /// <param name="panelType">Panel type.</param>
    private void SetClickedButtonColor(Enums.ManagementPanelType panelType)
    {
        // The previous highlight is cleared first, so at most one tab button is highlighted at a
        // time.
        ResetPreviouslyClickedButtonColor();

        this.updateButtonColor?.Invoke(panelType);
    }

    /// <summary>
    /// Method resets the prev clicked button to default color
    /// </summary>
    private void ResetPreviouslyClickedButtonColor()
    {
        if (clickedButtonToReset != null)
        {
            // Change button color to the mentioned color
            clickedButtonToReset.targetGraphic.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.veryLightGray;
        }

        // Cleared even when nothing was stored, so a CEO selection leaves no button to reset
        // later.
        clickedButtonToReset = null;
    }

    /// <summary>
    /// Generates the second tab buttons.
    /// </summary>
    /// <param name="panelType">Panel type.</param>
    /// <param name="managementSpecificPanelType">Management specific panel type.</param>
    /// <param name="mainPanelButtonTransform">Main panel tab button rect transform.</param>
    private void GenerateSecondTabButtons(Enums.ManagementPanelType panelType, Enums.ManagementSpecificPanelType managementSpecificPanelType, RectTransform mainPanelButtonTransform)
    {
        // Disables all the second tabs
        DisableAllSecondTabButtons();
        // CEO, Dashboard and Unspecified have no list, so after the reset above they show no
        // second tabs.
        List<SecondTabButtonData> buttonData = GetSecondTabButtonList(panelType);

        // Returning here also skips the repositioning below, so CEO, Dashboard and Unspecified
        // never read the tab transform, which is null for Unspecified. Otherwise the panel's x
        // becomes the tab button's x plus its width, so a button at x 200 with width 120 places
        // the panel at 320.
        if (buttonData == null)
        {
            // No second tabs data is set for this panel. don't bother navigating.
            return;
        }

        // Data entry i always goes to container i, so a disabled entry leaves a reset gap at that
        // position instead of shifting later buttons up. A data list with more entries than there
        // are containers throws an index error.
        for (int i = 0; i < buttonData.Count(); ++i)
        {
            // Disabled entries are skipped, and the entry matching the requested specific type is
            // shown as selected.
            if (buttonData[i].isDisabled == false)
            {
                // Change the buttons colors
                buttonData[i].SetColor();
                // Assign onto the second tab buttons
                secondTabsButtons[i].SetButton(buttonData[i], DisplayManagementPanel, managementSpecificPanelType == buttonData[i].specificManagmentPanelTypeToDisplay);
            }
        }

        // Place the panel in the right direction
        secondTabsPanel.position = new Vector2(mainPanelButtonTransform.position.x + mainPanelButtonTransform.sizeDelta.x, secondTabsPanel.position.y);
    }

    /// <summary>
    /// Gets a list of second tab button based on its panel type
    /// </summary>
    /// <returns>list of button data</returns>
    private List<SecondTabButtonData> GetSecondTabButtonList(Enums.ManagementPanelType panelType)
    {
        switch (panelType)
        {
            case Enums.ManagementPanelType.Email:
                return emailSecondTabButtonData;
            case Enums.ManagementPanelType.Operations:
                return operationsSecondTabButtonData;
            case Enums.ManagementPanelType.Economy:
                return economySecondTabButtonData;
            case Enums.ManagementPanelType.Staff:
                return staffSecondTabButtonData;
            case Enums.ManagementPanelType.Vehicles:
                return vehiclesSecondTabButtonData;
            case Enums.ManagementPanelType.Data:
                return dataSecondTabButtonData;
            case Enums.ManagementPanelType.Tutorial:
                return tutorialSecondTabButtonData;
            default:
                return null;

        }
    }

    /// <summary>
    /// Disables all the second  tab buttons
    /// This method is used to prevent all button from being active shown in the UI
    /// </summary>
    private void DisableAllSecondTabButtons()
    {
        for (int i = 0; i < secondTabsButtons.Count(); i++)
        {
            secondTabsButtons[i].ResetButton();
        }
    }

    /// <summary>
    /// Method sets the current opened panel as not hidden
    /// </summary>
    public void SetSpecificManagementDisplayedTypeAsUnspecified()
    {
        // Only the stored specific type changes. The next DisplayManagementPanel call overwrites
        // it.
        specificPanelTypeDisplayed = Enums.ManagementSpecificPanelType.Unspecified;
    }

    /// <summary>
    /// Method returns the UI Transform of the selected button
    /// </summary>
    public RectTransform GetManagementPanelTabButtonRectTransform(Enums.ManagementPanelType managementPanel)
    {
        return this.getButtonTransform?.Invoke(managementPanel);
    }

    /// <summary>
    /// Updates the email button text
    /// </summary>
    public void UpdateSidePanelEmailButtonText()
    {
        int nbrOfEmails = Singleton<EmailController>.Instance.GetNbrOfUnreadEmails();
        // A negative count leaves the current text unchanged.
        if (nbrOfEmails > 0)
        {
            // The unread count is passed as the single variable of the localized string.
            emailButtonText.text = LocalizationManager.GetLocalizedValueVariables("ManagementPanelController.cs.key.50", new string[] { nbrOfEmails.ToString() });
        }
        else if (nbrOfEmails == 0)
        {
            emailButtonText.text = LocalizationManager.GetLocalizedValue("ManagementPanelController.cs.key.52");
        }
    }

    /// <summary>
    /// Method assigns text to the main panel header text object
    /// </summary>
    /// <param name="text">The text.</param>
    public void SetMainHeaderText(string text)
    {
        this.mainPanelHeaderText.text = text;
    }

    /// <summary>
    /// Method assigns localized value of a specific panel type to the main panel header text object
    /// </summary>
    /// <param name="managementSpecificType">The management specific panel type.</param>
    public void SetMainHeaderText(Enums.ManagementSpecificPanelType managementSpecificType)
    {
        this.mainPanelHeaderText.text = LocalizationManager.GetGenericKeyFromEnum(managementSpecificType, true);
       
    }

    /// <summary>
    /// Method for the mother Method, DisplayMangagementPanel, to set the current Specific Mangement Panel Type to none in the event when the user switch to non second tabs requiring parent button
    /// e.g. to display CEO panel, the dispplay panel must be set to None
    /// </summary>
    public void ResetSpecificManagementPanelType()
    {
        // Same effect as SetSpecificManagementDisplayedTypeAsUnspecified. IsPanelTypeSelected then
        // fails for any specific type until a panel is displayed again.
        specificPanelTypeDisplayed = Enums.ManagementSpecificPanelType.Unspecified;
    }

    /// <summary>
    /// Reset the scroll bar values to default
    /// </summary>
    public void ResetScrollBar()
    {

        // A size of 1 makes the handle span the whole track, and a value of 0 puts it at the
        // start.
        this.scrollbar.size = 1;
        this.scrollbar.value = 0;

    }
}
