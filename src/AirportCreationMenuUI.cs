/*
 * Drives the new-game setup menu as a three-step wizard: CEO name, then airport location on a map,
 * then airport name, IATA code, logo and difficulty, with an optional sandbox sub-page. A single
 * Continue button calls LaunchAirportSequence, which checks the current step and moves forward
 * only when that step passes. The Back button calls GoBack, which steps backward. Each check
 * writes its accepted values into the new-session profile data held by the main menu world
 * controller, so that data fills in as the player advances. The completion flags are cleared
 * whenever their step is shown again, and the last step launches only when all three are set.
 */
using System.Collections.Generic;
using Michsky.UI.ModernUIPack;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class AirportCreationMenuUI : MonoBehaviour
{
   /// <summary>
   /// Static handle to the menu, assigned in Awake; a later instance overwrites it.
   /// </summary>
   public static AirportCreationMenuUI Instance;
   /// <summary>
   /// Tracks whether the panel is shown so ShowHidePanel only animates on an actual change.
   /// </summary>
   public bool isDisplayed;
   /// <summary>
   /// Set by the Verify* methods and cleared when the matching step is displayed;
   /// LaunchAirportSequence needs earlier flags set before it lets later steps proceed.
   /// </summary>
   public bool createCEOCompleted = false;
   public bool setAirportLocationCompleted = false;
   public bool createAirportCompleted = false;
   /// <summary>
   /// Current wizard page; both LaunchAirportSequence and GoBack switch on it to decide what
   /// Continue and Back do.
   /// </summary>
   AirportCreationPanels displayedCreationPanel;
   

   Button continueButton;
   Button goBackButton;
   TextMeshProUGUI continueButtonText;

   public GameObject createCEOPanel;
   TMP_InputField CEOFirstNameInputField;
   TMP_InputField CEOLastNameInputField;
   TextMeshProUGUI errorMsgFirstName;
   TextMeshProUGUI errorMsgLastName;

   public GameObject setAirportLocationPanel;
   public MapController mapController;

   public GameObject createAirportPanel;
   TMP_InputField airportNameInputField;
   TMP_InputField airportIATAInputField;
   TextMeshProUGUI errorMsgAirportName;
   TextMeshProUGUI errorMsgIATA;
   public GameObject additionalTextPrefab;
   Image airportLogoImage;
   Text logoIATACode;
   List<GameObject> additionalTexts; // This needs to be destroyed when changing logos
   /// <summary>
   /// Position in logos; CheckArrayBounds wraps it at both ends.
   /// </summary>
   int airportLogoIndex = 0;
   /// <summary>
   /// Replaced in Awake by AirportLogoManager.airportLogos, so any list assigned in the inspector
   /// is discarded.
   /// </summary>
   public List<LogoSettings> logos;
   TextMeshProUGUI difficultySettingText;
   TextMeshProUGUI difficultyDescriptionText;
   Slider difficultySettingSlider;
   string easyDifficultyDescriptionText;
   string moderateDifficultyDescriptionText;
   string difficultDifficultyDescriptionText;
   string extremeDifficultyDescriptionText;
   Button sandboxButton;
   SwitchManager unlimitedFundsToggle;
   SwitchManager simulateEconomyToggle;
   SwitchManager simulateConstructionToggle;
   SwitchManager projectsUnlockedToggle;
   SwitchManager allAreasUnlockedToggle;
   SwitchManager unlimitedFlightsToggle;
   SwitchManager emergenciesDisabledToggle;
   SwitchManager animalsDisabledToggle;
   Transform sandboxSettingsPanel;

   PanelAnimationHandler panelAnimationHandler;

   /// <summary>
   /// Input-field tints: originalColor for valid or untouched fields, inputFailedColor for fields
   /// that failed validation.
   /// </summary>
   public Color originalColor, inputFailedColor;

   /// <summary>
   /// Sandbox is not a separate wizard step; it overlays the airport page and always returns to it.
   /// </summary>
   private enum AirportCreationPanels : int
   {
      CEO,
      Location,
      Airport,
      Sandbox
   }

   /// <summary>
   /// Finds every child UI element by hierarchy path and wires listeners, so renaming or moving any
   /// of these objects in the scene breaks the lookups here.
   /// </summary>
   void Awake()
   {
      Instance = this;

      createCEOPanel = transform.Find("CreateCEOPanel").gameObject;
      CEOFirstNameInputField = createCEOPanel.transform.Find("CEOFirstName/InputField").GetComponent<TMP_InputField>();
      CEOLastNameInputField = createCEOPanel.transform.Find("CEOLastName/InputField").GetComponent<TMP_InputField>();
      errorMsgFirstName = createCEOPanel.transform.Find("ErrorMsgFirstName").GetComponent<TextMeshProUGUI>();
      errorMsgLastName = createCEOPanel.transform.Find("ErrorMsgLastName").GetComponent<TextMeshProUGUI>();

      setAirportLocationPanel = transform.Find("SetAirportLocationPanel").gameObject;

      // I had to do a silly trick to get the map to play nice on load. Previously it wasn't playing the animations correctly
      Utils.AttemptEnableDisableGameObject(setAirportLocationPanel, true);
      mapController = setAirportLocationPanel.GetComponentInChildren<MapController>();
      Utils.AttemptEnableDisableGameObject(setAirportLocationPanel, false);

      continueButton = transform.Find("ContinueButton").GetComponent<Button>();
      continueButtonText = continueButton.GetComponentInChildren<TextMeshProUGUI>();
      continueButtonText.text = LocalizationManager.GetLocalizedValue("generic.key.continue");

      goBackButton = transform.Find("BackButton").GetComponent<Button>();
      goBackButton.onClick.AddListener(delegate { GoBack();});

      createAirportPanel = transform.Find("CreateAirportPanel").gameObject;
      airportNameInputField = createAirportPanel.transform.Find("AirportName/InputField").GetComponent<TMP_InputField>();
      airportIATAInputField = createAirportPanel.transform.Find("AirportIATA/InputField").GetComponent<TMP_InputField>();
      errorMsgAirportName = createAirportPanel.transform.Find("AirportName/ErrorMsgAirportName").GetComponent<TextMeshProUGUI>();
      errorMsgIATA = createAirportPanel.transform.Find("AirportIATA/ErrorMsgIATA").GetComponent<TextMeshProUGUI>();

      Transform airportLogo = createAirportPanel.transform.Find("AirportLogo");
      airportLogoImage = airportLogo.Find("LogoImage").GetComponent<Image>();
      logoIATACode = airportLogo.Find("LogoImage/LogoIATACode").GetComponent<Text>();

      difficultySettingText = createAirportPanel.transform.Find("DifficultySetting/DifficultySettingText").GetComponent<TextMeshProUGUI>();
      difficultyDescriptionText = createAirportPanel.transform.Find("DifficultySetting/DifficultyDescriptionText").GetComponent<TextMeshProUGUI>();
      difficultySettingSlider = createAirportPanel.transform.Find("DifficultySetting/Slider").GetComponent<Slider>();
      // The map-size toggle writes straight into the profile data without passing through a setter
      // below.
      createAirportPanel.transform.Find("DifficultySetting/MapSizeToggle").GetComponent<Toggle>().onValueChanged.AddListener((bool value) => Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.largeWorld = value);

      sandboxButton = createAirportPanel.transform.Find("DifficultySetting/SandboxButton").GetComponent<Button>();
      // The sandbox button stays disabled until SetSandbox(true) enables it.
      sandboxButton.interactable = false;
      sandboxButton.onClick.AddListener(delegate { OpenCloseSandboxSettings(true); });
      sandboxSettingsPanel = transform.Find("SandboxSettingsPanel");

      // Each switch's toggleEvent is routed to a setter that writes the matching profile flag;
      // SetSandboxSliders pushes the profile values back into the switches.
      unlimitedFundsToggle        = sandboxSettingsPanel.Find("UnlimitedFunds").GetComponentInChildren<SwitchManager>();
      unlimitedFundsToggle.toggleEvent = SetUnlimitedFunds;
      simulateEconomyToggle       = sandboxSettingsPanel.Find("SimulateEconomy").GetComponentInChildren<SwitchManager>();
      simulateEconomyToggle.toggleEvent = SetSimulateEconomy;
      simulateConstructionToggle  = sandboxSettingsPanel.Find("SimulateConstruction").GetComponentInChildren<SwitchManager>();
      simulateConstructionToggle.toggleEvent = SetSimulateConstruction;
      projectsUnlockedToggle      = sandboxSettingsPanel.Find("ProjectsUnlocked").GetComponentInChildren<SwitchManager>();
      projectsUnlockedToggle.toggleEvent = SetProjectsUnlocked;
      allAreasUnlockedToggle      = sandboxSettingsPanel.Find("AllAreasUnlocked").GetComponentInChildren<SwitchManager>();
      allAreasUnlockedToggle.toggleEvent = SetAllAreasUnlocked;
      unlimitedFlightsToggle      = sandboxSettingsPanel.Find("UnlimitedFlights").GetComponentInChildren<SwitchManager>();
      unlimitedFlightsToggle.toggleEvent = SetUnlimitedFlights;
      emergenciesDisabledToggle   = sandboxSettingsPanel.Find("EmergenciesDisabled").GetComponentInChildren<SwitchManager>();
      emergenciesDisabledToggle.toggleEvent = SetDisableEmergencies;
      animalsDisabledToggle       = sandboxSettingsPanel.Find("AnimalsDisabled").GetComponentInChildren<SwitchManager>();
      animalsDisabledToggle.toggleEvent = SetDisableAnimals;
      Utils.AttemptEnableDisableGameObject(sandboxSettingsPanel.gameObject, false);

      panelAnimationHandler = transform.GetComponent<PanelAnimationHandler>();

      CEOFirstNameInputField.onValueChanged.AddListener((string text) => Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.TypeText));
      CEOLastNameInputField.onValueChanged.AddListener((string text) => Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.TypeText));
      airportNameInputField.onValueChanged.AddListener((string text) => Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.TypeText));
      // Besides the typing sound, the logo preview follows the IATA field live, but only when
      // logos exist and the selected logo shows an IATA code.
      airportIATAInputField.onValueChanged.AddListener(delegate {
         Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.TypeText);

         if(logos.Count > 0)
            if(logos[airportLogoIndex].shouldShowIATA)
               SetLogoIATACode(airportIATAInputField.text);
      });

      continueButton.onClick.AddListener(delegate { LaunchAirportSequence(); });
      airportLogo.Find("CycleAirportLogoRightButton").GetComponent<Button>().onClick.AddListener(delegate { CycleAirportLogo(Enums.DirectionNonCompass.Right); });
      airportLogo.Find("CycleAirportLogoLeftButton").GetComponent<Button>().onClick.AddListener(delegate { CycleAirportLogo(Enums.DirectionNonCompass.Left); });

      // Loaded logos are read here, after the listeners above, and the first logo is applied so
      // the preview is populated before the panel is first shown.
      logos = AirportLogoManager.airportLogos;
      additionalTexts = new List<GameObject>();

      SingletonNonDestroy<DataPlaceholder>.Instance.SetAirportLogo(logos[airportLogoIndex].AirportLogo);
      SetLogoSettings(airportLogoIndex);
   }

   /// <summary>
   /// Builds the difficulty texts once the scene has started, using the slider's initial value.
   /// </summary>
   void Start()
   {
      UpdateDifficultyTexts();
   }

   /// <summary>
   /// Each real show or hide also resets the wizard to the CEO step, so reopening the menu always
   /// starts at the first page.
   /// </summary>
   public void ShowHidePanel(bool status)
   {
      if(status != isDisplayed)
      {
         isDisplayed = status;
         panelAnimationHandler.EnableDisableAnimation(status, 25);
         DisplayCreateCEO();
      }
   }

   /// <summary>
   /// Tab only moves focus forward, from first name to last name and from airport name to IATA;
   /// other fields ignore it.
   /// </summary>
   void Update()
   {
      if(Input.GetKeyDown(KeyCode.Tab))
      {
         if(CEOFirstNameInputField.isFocused)
            CEOLastNameInputField.Select();
         if(airportNameInputField.isFocused)
            airportIATAInputField.Select();
      }
      // F5 reloads the logos and reapplies the current one only when a map marker exists; that
      // check also stores the location and marks the step complete, or turns Continue red if there
      // is no marker.
      if(Input.GetKeyDown(KeyCode.F5))
         if(VerifySetAirportLocationCompletion())
         {
            AirportLogoManager.ReloadAllLogos();
            SetLogoSettings(airportLogoIndex);
         }
   }

   /// <summary>
   /// Shows only the CEO panel and hides Back, since this is the first step, then clears the CEO
   /// flag so it must be verified again.
   /// </summary>
   public void DisplayCreateCEO()
   {
      displayedCreationPanel = AirportCreationPanels.CEO;

      Utils.AttemptEnableDisableGameObject(goBackButton.gameObject, false);
      Utils.AttemptEnableDisableGameObject(createCEOPanel, true);
      Utils.AttemptEnableDisableGameObject(setAirportLocationPanel, false);
      Utils.AttemptEnableDisableGameObject(createAirportPanel, false);

      createCEOCompleted = false;
      continueButtonText.text = LocalizationManager.GetLocalizedValue("generic.key.continue");

      ClearErrorMsg();
   }

   /// <summary>
   /// loadMap is true when advancing from the CEO step and false when coming back from the airport
   /// step, so going back keeps the map and any placed marker.
   /// </summary>
   public void DisplaySetLocation(bool loadMap)
   {
      displayedCreationPanel = AirportCreationPanels.Location;

      Utils.AttemptEnableDisableGameObject(goBackButton.gameObject, true);
      Utils.AttemptEnableDisableGameObject(createCEOPanel, false);
      Utils.AttemptEnableDisableGameObject(setAirportLocationPanel, true);
      Utils.AttemptEnableDisableGameObject(createAirportPanel, false);

      setAirportLocationCompleted = false;
      if(loadMap)
         mapController.LoadMap(Enums.MapDisplayType.SetAirportLocation, null, new Vector2(1f, 1f));
      continueButtonText.text = LocalizationManager.GetLocalizedValue("generic.key.continue");

      ClearErrorMsg();
   }

   /// <summary>
   /// With logoReset the preview returns to logo 0 and logo mods are fetched. Closing the sandbox
   /// passes false so the chosen logo is kept.
   /// </summary>
   public void DisplayCreateAirport(bool logoReset = true)
   {
      displayedCreationPanel = AirportCreationPanels.Airport;

      Utils.AttemptEnableDisableGameObject(goBackButton.gameObject, true);
      Utils.AttemptEnableDisableGameObject(createCEOPanel, false);
      Utils.AttemptEnableDisableGameObject(setAirportLocationPanel, false);
      Utils.AttemptEnableDisableGameObject(createAirportPanel, true);

      createAirportCompleted = false;
      if(logoReset)
      {
         airportLogoIndex = 0;
         SetLogoSettings(airportLogoIndex);
         AirportLogoManager.GetLogoMods();
      }
      // The last step labels the button as launch instead of continue.
      continueButtonText.text = LocalizationManager.GetLocalizedValue("generic.key.launch");

      ClearErrorMsg();
   }

   /// <summary>
   /// Each case runs its step's check before moving on. The Location and Airport cases also require
   /// the earlier flags, so a step reached without them cannot advance.
   /// </summary>
   public void LaunchAirportSequence()
   {
      switch(displayedCreationPanel)
      {
         case AirportCreationPanels.CEO:
         if(VerifyCreateCEOCompletion())
            DisplaySetLocation(true);
         break;

         case AirportCreationPanels.Location:
         if(VerifySetAirportLocationCompletion() && createCEOCompleted)
            DisplayCreateAirport();
         break;

         case AirportCreationPanels.Airport:
         if(VerifyCreateAirportCompletion() && createCEOCompleted && setAirportLocationCompleted)
         {
            // The screenshot texture is captured before LaunchAirport starts the new game.
            Singleton<CustomCameraScreenshot>.Instance.CaptureTexture();
            Singleton<MainMenuWorldController>.Instance.LaunchAirport(Enums.GameLoadSetting.NewGame, "");
         }
         break;

         case AirportCreationPanels.Sandbox:
         OpenCloseSandboxSettings(false);
         break;
      }
   }

   /// <summary>
   /// The CEO case has no entry because Back is hidden on that page.
   /// </summary>
   void GoBack()
   {
      switch(displayedCreationPanel)
      {
         case AirportCreationPanels.Location:
         DisplayCreateCEO();
         break;

         case AirportCreationPanels.Airport:
         DisplaySetLocation(false);
         break;

         case AirportCreationPanels.Sandbox:
         OpenCloseSandboxSettings(false);
         break;
      }
   }

   /// <summary>
   /// The label and page are first set to the sandbox state. When closing,
   /// DisplayCreateAirport(false) overrides both and brings back the airport panel with the same
   /// logo.
   /// </summary>
   public void OpenCloseSandboxSettings(bool status)
   {
      // The switches are synced from the profile on both open and close, so they always mirror the
      // stored flags.
      SetSandboxSliders();

      Utils.AttemptEnableDisableGameObject(sandboxSettingsPanel.gameObject, status);
      Utils.AttemptEnableDisableGameObject(createAirportPanel, !status);
      continueButtonText.text = LocalizationManager.GetLocalizedValue("generic.key.apply");
      displayedCreationPanel = AirportCreationPanels.Sandbox;

      if(!status)
         DisplayCreateAirport(false);
   }

   /// <summary>
   /// Clears all four error labels and tints together, so moving between steps never leaves a stale
   /// error from another page.
   /// </summary>
   void ClearErrorMsg()
   {
      errorMsgFirstName.text = "";
      errorMsgLastName.text = "";
      errorMsgAirportName.text = "";
      errorMsgIATA.text = "";

      CEOLastNameInputField.targetGraphic.color = originalColor;
      CEOFirstNameInputField.targetGraphic.color = originalColor;
      airportNameInputField.targetGraphic.color = originalColor;
      airportIATAInputField.targetGraphic.color = originalColor;
   }

   /// <summary>
   /// Puts the wizard back to its initial state: hides the panel, empties fields and profile data,
   /// sets difficulty to Easy, and clears the map. The final sandbox close leaves the airport page
   /// selected, but ShowHidePanel returns to the CEO step the next time the menu is shown.
   /// </summary>
   public void ResetLaunchSequence()
   {
      if(isDisplayed)
         ShowHidePanel(false);

      CEOLastNameInputField.targetGraphic.color = originalColor;
      CEOFirstNameInputField.targetGraphic.color = originalColor;
      airportNameInputField.targetGraphic.color = originalColor;
      airportIATAInputField.targetGraphic.color = originalColor;
      // Restores the yellow Continue colors in case a failed location check turned them red.
      continueButton.colors = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockBasedOnEnum(Enums.Colors.airportCEOYellow, true);
      continueButtonText.text = LocalizationManager.GetLocalizedValue("generic.key.continue");
      CEOFirstNameInputField.text = "";
      CEOLastNameInputField.text = "";
      airportNameInputField.text = "";
      airportIATAInputField.text = "";
      difficultySettingSlider.value = 0;

      createCEOCompleted = false;
      setAirportLocationCompleted = false;
      createAirportCompleted = false;

      mapController.ResetMap();

      SetPlayerFirstName("");
      SetPlayerLastName("");
      SetAirportLocation(Vector2.zero);
      SetPlayerAirportName("");
      SetPlayerAirportIATACode("");
      SetDifficultySetting(Enums.DifficultySetting.Easy);
      OpenCloseSandboxSettings(false);
   }

   /// <summary>
   /// The flag is set only on success; a failure leaves it as it was, and it was already cleared
   /// when this page was displayed.
   /// </summary>
   public bool VerifyCreateCEOCompletion()
   {
      if(VerifyPlayerCEONameInput())
      {
         createCEOCompleted = true;
         return true;
      }
      else
         return false;
   }

   public bool VerifySetAirportLocationCompletion()
   {
      if(VerifyAirportLocationInput())
      {
         setAirportLocationCompleted = true;
         return true;
      }
      else
         return false;
   }

   public bool VerifyCreateAirportCompletion()
   {
      if(VerifyAirportNameInput())
      {
         createAirportCompleted = true;
         return true;
      }
      else
         return false;
   }

   /// <summary>
   /// Both names are checked before returning so both errors appear at once. Only null or empty
   /// fails, so a name made only of spaces passes.
   /// </summary>
   bool VerifyPlayerCEONameInput()
   {
      bool fnValidation = true;
      if(string.IsNullOrEmpty(CEOFirstNameInputField.text))
      {
         errorMsgFirstName.text = LocalizationManager.GetLocalizedValue("AirportCreationMenuUI.cs.key.52");
         CEOFirstNameInputField.targetGraphic.color = inputFailedColor;
         fnValidation = false;
      }
      else
      {
         errorMsgFirstName.text = "";
         CEOFirstNameInputField.targetGraphic.color = originalColor;
      }

      bool lnValidation = true;
      if(string.IsNullOrEmpty(CEOLastNameInputField.text))
      {
         errorMsgLastName.text = LocalizationManager.GetLocalizedValue("AirportCreationMenuUI.cs.key.58");
         CEOLastNameInputField.targetGraphic.color = inputFailedColor;
         lnValidation = false;
      }
      else
      {
         errorMsgLastName.text = "";
         CEOLastNameInputField.targetGraphic.color = originalColor;
      }

      if(!fnValidation || !lnValidation)
         return false;

      // Names reach the profile only after both pass, and the avatar builder then stores the
      // chosen appearance.
      SetPlayerFirstName(CEOFirstNameInputField.text);
      SetPlayerLastName(CEOLastNameInputField.text);
      transform.Find("CreateCEOPanel/CEOAvatarBuilder").GetComponent<CEOAvatarBuilderUI>().SetPlayerAppearance();
      return true;
   }

   /// <summary>
   /// Fails when no marker is placed on the map and turns Continue red; on success the marker
   /// position goes to SetAirportLocation.
   /// </summary>
   bool VerifyAirportLocationInput()
   {
      if(!mapController.MapMarkerExists())
      {
         continueButton.colors = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockBasedOnEnum(Enums.Colors.red, true);
         return false;
      }
      else
      {
         SetAirportLocation(mapController.GetAirportLocationMapMarkerPosition());
         return true;
      }
   }

   /// <summary>
   /// Name and IATA are validated independently so both errors can show together. The name must
   /// exceed four characters: four fails with the too-short message, five passes. The IATA code
   /// must be exactly three characters, with no check on which characters they are.
   /// </summary>
   bool VerifyAirportNameInput()
   {
      bool nameValidation = true;
      if(string.IsNullOrEmpty(airportNameInputField.text))
      {
         errorMsgAirportName.text = LocalizationManager.GetLocalizedValue("AirportCreationMenuUI.cs.key.62");
         nameValidation = false;
      }
      else if(airportNameInputField.text.Length <= 4)
      {
         errorMsgAirportName.text = LocalizationManager.GetLocalizedValue("AirportCreationMenuUI.cs.key.65");
         nameValidation = false;
      }
      else
         errorMsgAirportName.text = "";

      airportNameInputField.targetGraphic.color = nameValidation ? originalColor : inputFailedColor;

      bool IATAValidation = true;
      if(airportIATAInputField.text.Length != 3)
      {
         errorMsgIATA.text = LocalizationManager.GetLocalizedValue("AirportCreationMenuUI.cs.key.74");
         IATAValidation = false;
      }
      else
         errorMsgIATA.text = "";

      airportIATAInputField.targetGraphic.color = IATAValidation ? originalColor : inputFailedColor;
      if(!nameValidation || !IATAValidation)
         return false;

      // The IATA code is stored as typed. Only the logo preview in SetLogoIATACode shows it in
      // upper case.
      SetPlayerAirportIATACode(airportIATAInputField.text);
      SetPlayerAirportName(airportNameInputField.text);
      return true;
   }

   /// <summary>
   /// Moves one logo right or left with wrap-around: with 3 logos, Right from index 2 goes to 0 and
   /// Left from 0 goes to 2.
   /// </summary>
   public void CycleAirportLogo(Enums.DirectionNonCompass direction)
   {
      switch(direction)
      {
         case Enums.DirectionNonCompass.Right:
         airportLogoIndex = CheckArrayBounds(++airportLogoIndex, logos.Count);
         break;

         case Enums.DirectionNonCompass.Left:
         airportLogoIndex = CheckArrayBounds(--airportLogoIndex, logos.Count);
         break;
      }

      // With no logos the index stays 0 and nothing is applied.
      if(logos.Count == 0)
         return;
      SingletonNonDestroy<DataPlaceholder>.Instance.SetAirportLogo(logos[airportLogoIndex].AirportLogo);
      SetLogoSettings(airportLogoIndex);
   }

   /// <summary>
   /// Rebuilds all four difficulty descriptions, each a localized heading plus a blank line plus a
   /// localized sentence with that level's starting money in currency format, then applies the one
   /// matching the slider.
   /// </summary>
   public void UpdateDifficultyTexts()
   {
      easyDifficultyDescriptionText        = LocalizationManager.GetLocalizedValue("AirportCreationMenuUI.cs.key.26") + "\n\n" +
                                             LocalizationManager.GetLocalizedValueVariables("AirportCreationMenuUI.cs.key.29",
                                             new string[] {
                                                Utils.GetCurrencyFormat(EconomyController.StartMoneyEasy)
                                             });
      moderateDifficultyDescriptionText    = LocalizationManager.GetLocalizedValue("AirportCreationMenuUI.cs.key.30") + "\n\n" +
                                             LocalizationManager.GetLocalizedValueVariables("AirportCreationMenuUI.cs.key.33",
                                             new string[] {
                                                Utils.GetCurrencyFormat(EconomyController.StartMoneyModerate)
                                             });
      difficultDifficultyDescriptionText   = LocalizationManager.GetLocalizedValue("AirportCreationMenuUI.cs.key.34") + "\n\n" +
                                             LocalizationManager.GetLocalizedValueVariables("AirportCreationMenuUI.cs.key.37",
                                             new string[] {
                                                Utils.GetCurrencyFormat(EconomyController.StartMoneyDifficult)
                                             });
      extremeDifficultyDescriptionText     = LocalizationManager.GetLocalizedValue("AirportCreationMenuUI.cs.key.38") + "\n\n" +
                                             LocalizationManager.GetLocalizedValueVariables("AirportCreationMenuUI.cs.key.41",
                                             new string[] {
                                                Utils.GetCurrencyFormat(EconomyController.StartMoneyExtreme)
                                             });
      // The slider value is truncated to int; 0 to 3 map to Easy, Moderate, Difficult and Extreme,
      // and any other value leaves the difficulty and texts unchanged.
      switch((int)difficultySettingSlider.value)
      {
         case 0:
         SetDifficultySetting(Enums.DifficultySetting.Easy);
            difficultySettingText.text           = LocalizationManager.GetLocalizedValueVariables("AirportCreationMenuUI.cs.key.77",
            new string[] {
               LocalizationManager.GetLocalizedValue("generic.key.easy")
            });
         difficultyDescriptionText.text       = easyDifficultyDescriptionText;
         break;

         case 1:
         SetDifficultySetting(Enums.DifficultySetting.Moderate);
         difficultySettingText.text           = LocalizationManager.GetLocalizedValueVariables("AirportCreationMenuUI.cs.key.77",
         new string[] {
            LocalizationManager.GetLocalizedValue("generic.key.moderate")
         });
         difficultyDescriptionText.text       = moderateDifficultyDescriptionText;
         break;

         case 2:
         SetDifficultySetting(Enums.DifficultySetting.Difficult);
         difficultySettingText.text           = LocalizationManager.GetLocalizedValueVariables("AirportCreationMenuUI.cs.key.77",
         new string[] {
            LocalizationManager.GetLocalizedValue("generic.key.difficult")
         });
         difficultyDescriptionText.text       = difficultDifficultyDescriptionText;
         break;

         case 3:
         SetDifficultySetting(Enums.DifficultySetting.Extreme);
         difficultySettingText.text           = LocalizationManager.GetLocalizedValueVariables("AirportCreationMenuUI.cs.key.77",
         new string[] {
            LocalizationManager.GetLocalizedValue("generic.key.extreme")
         });
         difficultyDescriptionText.text       = extremeDifficultyDescriptionText;
         break;
      }
   }

   /// <summary>
   /// Wraps an index into [0, length): length or above goes to 0, -1 or below goes to length - 1,
   /// and a length of 0 always gives 0.
   /// </summary>
   int CheckArrayBounds(int arrayIndex, int length)
   {
      if(length == 0)
         return 0;
      if(arrayIndex >= length)
         return 0;
      else if(arrayIndex <= -1)
         return length - 1;
      else
         return arrayIndex;
   }

   /// <summary>
   /// Applies logo settings to the preview: the sprite, IATA text styling, and freshly created
   /// additional texts. It also stores the logo in the profile data.
   /// </summary>
   void SetLogoSettings(int index)
   {
      if(logos.Count == 0)
         return;
      // The index is not range-checked here; callers keep it in bounds with CheckArrayBounds or by
      // resetting it to 0.
      var logo = logos[index];

      // Clear the additional text after changing logos
      for(int i = 0; i < additionalTexts.Count; i++)
         Destroy(additionalTexts[i]);
      additionalTexts.Clear();

      airportLogoImage.sprite = logo.AirportLogo;
      if(!logo.shouldShowIATA)
      {
         // A logo without the IATA code skips the font styling but still gets its additional
         // texts below.
         logoIATACode.text = "";
      }
      else
      {
         SetLogoIATACode(airportIATAInputField.text);
         logoIATACode.font = logo.textSettingsIATA.TextFont;
         logoIATACode.fontSize = logo.textSettingsIATA.fontSize;
         logoIATACode.color = logo.textSettingsIATA.color;
         // textPos holds insets as left (x), top (y), right (z) and bottom (w). For example, (10,
         // 5, 10, 20) gives offsetMin (10, 20) and offsetMax (-10, -5).
         logoIATACode.rectTransform.offsetMin = new Vector2(logo.textSettingsIATA.textPos.x, logo.textSettingsIATA.textPos.w);
         logoIATACode.rectTransform.offsetMax = new Vector2(-logo.textSettingsIATA.textPos.z, -logo.textSettingsIATA.textPos.y);
         logoIATACode.rectTransform.eulerAngles = new Vector3(0, 0, logo.textSettingsIATA.textRot);
         logoIATACode.alignment = logo.textSettingsIATA.textAlignment;
         logoIATACode.GetComponent<LetterSpacing>().spacing = logo.textSettingsIATA.letterSpacing;
      }
      SetLogoIATACodeSettings(logo);

      if(logo.additionalText == null)
         return;
      for(int i = 0; i < logo.additionalText.Length; i++)
      {
         var text = logo.additionalText[i];

         // Created under the IATA text's parent and recorded in additionalTexts so the next logo
         // change can destroy them.
         GameObject additionalTextInstance = Instantiate(additionalTextPrefab, logoIATACode.transform.parent);
         var textComponent = additionalTextInstance.GetComponent<Text>();
         additionalTexts.Add(additionalTextInstance);

         // Additional text content comes from localization by key, and each text takes its font,
         // color, insets and alignment from its own settings.
         textComponent.text = LocalizationManager.GetLocalizedValue(text.logoKey);
         textComponent.font = text.TextFont;
         textComponent.color = text.color;
         textComponent.rectTransform.offsetMin = new Vector2(text.textPos.x, text.textPos.w);
         textComponent.rectTransform.offsetMax = new Vector2(-text.textPos.z, -text.textPos.y);
         textComponent.alignment = text.textAlignment;
      }
      SetLogoIATACodeSettings(logo);
   }

   /// <summary>
   /// Preview only; upper-cases the text for display.
   /// </summary>
   void SetLogoIATACode(string text)
   {
      logoIATACode.text = text.ToUpper();
   }

   /// <summary>
   /// Restores the yellow Continue colors that VerifyAirportLocationInput replaces with red on
   /// failure.
   /// </summary>
   public void ResetSetAirportLocationContinueButtonColor()
   {
      continueButton.colors = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockBasedOnEnum(Enums.Colors.airportCEOYellow, true);
   }

   public void SetContinueButtonInteractable(bool status)
   {
      continueButton.interactable = status;
   }

   /// <summary>
   /// This setter and the ones below write into the same new-session profile object, which the
   /// wizard fills step by step.
   /// </summary>
   void SetPlayerFirstName(string input)
   {
      Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.playerFirstName = input;
   }

   void SetPlayerLastName(string input)
   {
      Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.playerLastName = input;
   }

   /// <summary>
   /// Stores the marker position with its components swapped: a marker at (3, 7) is saved as (7,
   /// 3).
   /// </summary>
   void SetAirportLocation(Vector2 coordinates)
   {
      Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.playerAirportLocation = new Vector2(coordinates.y, coordinates.x);
   }

   void SetPlayerAirportName(string input)
   {
      Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.playerAirportName = input;
   }

   void SetPlayerAirportIATACode(string input)
   {
      Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.playerAirportIATACode = input;
   }

   void SetLogoIATACodeSettings(LogoSettings input)
   {
      Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.logoSettings = input;
   }

   void SetDifficultySetting(Enums.DifficultySetting difficultySetting)
   {
      Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.playerDifficultySetting = difficultySetting;
   }

   /// <summary>
   /// Turns the whole sandbox set on or off in the profile and enables or disables the button that
   /// opens its settings.
   /// </summary>
   public void SetSandbox(bool value)
   {
      Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.sandboxSettings.EnableDisableFullSandbox(value);
      sandboxButton.interactable = value;
   }

   /// <summary>
   /// Copies each sandbox flag from the profile into its switch, so reopening the page shows what
   /// is stored.
   /// </summary>
   void SetSandboxSliders()
   {
      unlimitedFundsToggle.AnimateToggleNoInvoke        = Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.UnlimitedFunds;
      simulateEconomyToggle.AnimateToggleNoInvoke        = Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.DisableEconomySimulation;
      simulateConstructionToggle.AnimateToggleNoInvoke    = Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.DisableConstructionSimulation;
      projectsUnlockedToggle.AnimateToggleNoInvoke         = Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.ProjectsUnlocked;
      allAreasUnlockedToggle.AnimateToggleNoInvoke         = Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.AllAreasUnlocked;
      unlimitedFlightsToggle.AnimateToggleNoInvoke         = Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.UnlimitedFlights;
      emergenciesDisabledToggle.AnimateToggleNoInvoke      = Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.EmergenciesDisabled;
      animalsDisabledToggle.AnimateToggleNoInvoke          = Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.AnimalsDisabled;
   }

   void SetUnlimitedFunds(bool value)
   {
      Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.UnlimitedFunds = value;
   }

   /// <summary>
   /// The economy switch writes the DisableEconomySimulation flag, and SetSandboxSliders reads that
   /// same flag back.
   /// </summary>
   void SetSimulateEconomy(bool value)
   {
      Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.DisableEconomySimulation = value;
   }

   /// <summary>
   /// The construction switch likewise writes and reads DisableConstructionSimulation.
   /// </summary>
   void SetSimulateConstruction(bool value)
   {
      Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.DisableConstructionSimulation = value;
   }

   void SetProjectsUnlocked(bool value)
   {
      Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.ProjectsUnlocked = value;
   }

   void SetAllAreasUnlocked(bool value)
   {
      Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.AllAreasUnlocked = value;
   }

   void SetUnlimitedFlights(bool value)
   {
      Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.UnlimitedFlights = value;
   }

   void SetDisableEmergencies(bool value)
   {
      Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.EmergenciesDisabled = value;
   }

   void SetDisableAnimals(bool value)
   {
      Singleton<MainMenuWorldController>.Instance.newPlayerSessionProfileData.AnimalsDisabled = value;
   }
}
