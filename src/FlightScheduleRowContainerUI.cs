/*
 * Drives one pooled planner row that stands for a single stand. It shows the stand's name, its
 * airline restriction logo and status icons, and hosts a settings pane whose switches and airline
 * dropdown write directly into the bound StandModel. Initialize caches children by path, wires the
 * listeners once and leaves the row inactive. Launch and Reset then show or hide the row for the
 * pool. SetContainerValues binds a stand and refreshes every visual from it, so it has to follow
 * Initialize. While the planner panel is shown, Update closes the pane on right-click and blocks
 * player controls while the name field has focus.
 */
using Michsky.UI.ModernUIPack;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FlightScheduleRowContainerUI : MonoBehaviour, IPoolableObject, IPosition
{
  private Image headerBackgroundImage;
  private Image rowBackgroundImage;
  private Image airlineLogo;
  private GameObject autoPlannerIcon;
  private GameObject internationalFlightsIcon;
  private GameObject remoteIcon;
  private InputField standNameText;
  private Transform standNameDisplay;
  private RectTransform rectTrans;
  private LayoutElement layout;
  private Color originalColor;
  /// <summary>
  /// Set in the inspector rather than found by path. It is shown when the stand refuses night
  /// flights. Initialize only logs an error when it is unset and then carries on.
  /// </summary>
  public Transform restrictedTransform;
  private Transform mediumFlightTransform;
  private Transform internationalFlightsTransform;
  private Transform settings;
  private SwitchManager nightFlightToggle;
  private SwitchManager mediumFlightToggle;
  private SwitchManager autoPlannerToggle;
  private SwitchManager internationalFlightsToggle;
  private TMP_Dropdown airlineDropdown;
  /// <summary>
  /// This is the stand bound by the last SetContainerValues call. The switch callbacks write into
  /// it directly, and their null checks cover switches that fire before any stand is bound.
  /// </summary>
  public StandModel assignedStand;
  /// <summary>
  /// Tracks whether the settings pane is open, so Update knows to close it on a right click.
  /// </summary>
  private bool showSettings;

  public Enums.ObjectPoolType ObjectPoolType => Enums.ObjectPoolType.UI;

  public Vector3 Position
  {
    get => this.transform.position;
    set => this.transform.position = value;
  }

  public void Initialize()
  {
    if ((UnityEngine.Object) this.restrictedTransform == (UnityEngine.Object) null)
      Debug.LogError((object) "Check connections in FlightScheduleRowContainerUI");
    this.standNameDisplay = this.transform.Find("StandNameDisplay");
    this.headerBackgroundImage = this.standNameDisplay.Find("ContainerBackgroundImage").GetComponent<Image>();
    this.rowBackgroundImage = this.GetComponent<Image>();
    this.standNameText = this.standNameDisplay.Find("StandNameText").GetComponent<InputField>();
    ((UnityEvent<string>) this.standNameText.onEndEdit).AddListener((UnityAction<string>) (value => this.ValidateName(value, this.assignedStand)));
    this.layout = this.GetComponent<LayoutElement>();
    this.rectTrans = this.GetComponent<RectTransform>();
    this.settings = this.standNameDisplay.Find("StandSettings");
    // The close button inside the pane and the settings button on the header both call
    // ToggleSettings, so either one flips the pane.
    this.settings.Find("CloseButtonContainer/CloseButton").GetComponent<SimpleButton>().OnClick = new Action(this.ToggleSettings);
    this.standNameDisplay.Find("SettingsButton").GetComponent<Button>().onClick.AddListener(new UnityAction(this.ToggleSettings));
    this.nightFlightToggle = this.settings.Find("NightToggle/StandardSwitch").GetComponent<SwitchManager>();
    this.nightFlightToggle.toggleEvent = new Action<bool>(this.SetNightSliderToggle);
    // The medium and international toggle rows are cached as whole transforms so that SetToggles
    // can hide the entire row, label included, and not just the switch.
    this.mediumFlightTransform = this.settings.Find("MediumFlightToggle");
    this.mediumFlightToggle = this.mediumFlightTransform.Find("StandardSwitch").GetComponent<SwitchManager>();
    this.mediumFlightToggle.toggleEvent = new Action<bool>(this.SetMediumSliderToggle);
    this.autoPlannerToggle = this.settings.Find("AutoPlanner/StandardSwitch").GetComponent<SwitchManager>();
    this.autoPlannerToggle.toggleEvent = new Action<bool>(this.SetAutoPlannerToggle);
    this.internationalFlightsTransform = this.settings.Find("InternationalFlightsToggle");
    this.internationalFlightsToggle = this.settings.Find("InternationalFlightsToggle/StandardSwitch").GetComponent<SwitchManager>();
    this.internationalFlightsToggle.toggleEvent = new Action<bool>(this.SetInternationalFlightsToggle);
    this.autoPlannerIcon = this.standNameDisplay.Find("IconLayout/AutoPlannerIcon").gameObject;
    this.internationalFlightsIcon = this.standNameDisplay.Find("IconLayout/InternationalIcon").gameObject;
    this.remoteIcon = this.standNameDisplay.Find("IconLayout/RemoteIcon").gameObject;
    // The auto-planner icon starts hidden. ToggleAutoPlannerIcon shows it once a bound stand
    // qualifies.
    Utils.AttemptEnableDisableGameObject(this.autoPlannerIcon, false);
    this.airlineDropdown = this.settings.Find("Airlines/AirlineDropdown").GetComponent<TMP_Dropdown>();
    this.airlineLogo = this.transform.Find("AirlineLogo").GetComponent<Image>();
    // Pooled rows start inactive and stay hidden until Launch.
    Utils.AttemptEnableDisableGameObject(this.gameObject, false);
  }

  public void Update()
  {
    // Input is ignored while the planner panel is hidden, even if this row is still active.
    if (!FlightPlannerPanelUI.Instance.isDisplayed)
      return;
    if (this.showSettings && Input.GetMouseButtonDown(1))
      this.ShowHideSettings(false);
    // Player controls are turned off on every frame the name field is focused. ValidateName turns
    // them back on when editing ends.
    if (!this.standNameText.isFocused)
      return;
    PlayerInputController.SetPlayerControlAllowed(false);
  }

  public void Launch()
  {
    Utils.AttemptEnableDisableGameObject(this.gameObject, true);
    // Scale is restored to one on every launch, so a reused row never keeps a scale from earlier
    // use.
    this.transform.localScale = Vector3.one;
  }

  public void Reset() => Utils.AttemptEnableDisableGameObject(this.gameObject, false);

  public void SetContainerValues(
    StandModel stand,
    Color backgroundColor,
    float preferredHeight,
    bool rowEven)
  {
    this.assignedStand = stand;
    // Closing the pane first means a reused row never opens with a pane left over from the stand
    // it showed before.
    this.ShowHideSettings(false);
    this.SetAirlineBackground(this.assignedStand);
    this.SetDropdown(this.assignedStand);
    this.standNameText.text = this.assignedStand.ObjectName;
    this.headerBackgroundImage.color = backgroundColor;
    this.layout.preferredHeight = preferredHeight;
    // A pivot x of 0 makes the row's position refer to its left edge.
    this.rectTrans.pivot = new Vector2(0.0f, 0.5f);
    // The restriction marker is shown exactly when the stand does not accept night flights.
    // SetNightSliderToggle keeps it in step afterwards.
    Utils.AttemptEnableDisableGameObject(this.restrictedTransform.gameObject, !this.assignedStand.acceptNightFlights);
    this.SetToggles(this.assignedStand);
    this.ToggleAutoPlannerIcon();
    this.ToggleInternationalFlightsIcon();
    this.ToggleRemoteIcon();
    // Even and odd rows alternate between white and light panel colors. The chosen color is kept
    // in originalColor so ResetColor can undo DarkenColor.
    this.originalColor = rowEven ? SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelWhite : SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelLightColor;
    this.rowBackgroundImage.color = this.originalColor;
  }

  private void ToggleSettings()
  {
    // The row manager is told about this row first. The row then flips its own pane, rereads the
    // switch values from the stand and moves the header to last sibling, which makes it draw above
    // the other children.
    FlightScheduleDisplayController.Instance.flightScheduleRowMgr.HideSettings(this);
    this.ShowHideSettings(!this.showSettings);
    this.SetToggles(this.assignedStand);
    this.SetNameDisplayAsLastSibling();
  }

  public void SetAirlineBackground(StandModel stand)
  {
    // A null or empty acceptOnlyAirline means no restriction. The logo is then made fully
    // transparent rather than disabled.
    if (string.IsNullOrEmpty(stand.acceptOnlyAirline))
    {
      this.airlineLogo.color = Color.clear;
    }
    else
    {
      this.airlineLogo.color = Color.white;
      AirlineModel model;
      // If the referenced airline cannot be found, the logo is hidden the same way as when there
      // is no restriction.
      if (SingletonNonDestroy<BusinessController>.Instance.TryGetBusinessModelByReferenceID<AirlineModel>(stand.acceptOnlyAirline, out model))
        this.airlineLogo.sprite = model.BusinessLogo;
      else
        this.airlineLogo.color = Color.clear;
      this.airlineLogo.preserveAspect = true;
    }
  }

  private void SetToggles(StandModel stand)
  {
    this.nightFlightToggle.Toggle = stand.acceptNightFlights;
    // The night switch still shows the stand's value but can only be changed once the NightFlights
    // project is complete.
    this.nightFlightToggle.Interactable = Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.NightFlights);
    // The medium-on-large row appears only for Large stands.
    Utils.AttemptEnableDisableGameObject(this.mediumFlightTransform.gameObject, stand.objectSize == Enums.ThreeStepScale.Large);
    this.mediumFlightToggle.Interactable = true;
    this.mediumFlightToggle.Toggle = stand.acceptMediumOnLarge;
    this.ToggleAutoPlannerInteractable(Singleton<AirportController>.Instance.AirportData.enableAutoPlanner);
    this.autoPlannerToggle.Toggle = stand.autoPlan;
    bool realisticInternationalStands = GameSettingManager.RealisticInternationalStands;
    // The international row is shown and interactable only while the RealisticInternationalStands
    // setting is on. Unlike the other switches, its value is set through ToggleNoInvoke.
    Utils.AttemptEnableDisableGameObject(this.internationalFlightsTransform.gameObject, realisticInternationalStands);
    this.internationalFlightsToggle.Interactable = realisticInternationalStands;
    this.internationalFlightsToggle.ToggleNoInvoke = stand.onlyAcceptInternational;
  }

  /// <summary>
  /// This method is public, so an airport-wide change to the auto-planner setting can update the
  /// switch and the icon together.
  /// </summary>
  public void ToggleAutoPlannerInteractable(bool value)
  {
    this.autoPlannerToggle.Interactable = value;
    this.ToggleAutoPlannerIcon();
  }

  private void ToggleAutoPlannerIcon()
  {
    if (!((UnityEngine.Object) this.assignedStand != (UnityEngine.Object) null))
      return;
    // The icon needs both flags to be true. For example, autoPlan true with the airport planner
    // disabled leaves it hidden.
    Utils.AttemptEnableDisableGameObject(this.autoPlannerIcon, this.assignedStand.autoPlan && Singleton<AirportController>.Instance.AirportData.enableAutoPlanner);
  }

  private void SetNightSliderToggle(bool value)
  {
    // The restriction marker updates even when no stand is bound. The stand itself is written only
    // when one is present.
    this.UpdateRestriction(!value);
    if (!((UnityEngine.Object) this.assignedStand != (UnityEngine.Object) null))
      return;
    this.assignedStand.acceptNightFlights = value;
  }

  private void SetMediumSliderToggle(bool value)
  {
    if (!((UnityEngine.Object) this.assignedStand != (UnityEngine.Object) null))
      return;
    this.assignedStand.acceptMediumOnLarge = value;
  }

  private void SetAutoPlannerToggle(bool value)
  {
    if ((UnityEngine.Object) this.assignedStand != (UnityEngine.Object) null)
      this.assignedStand.autoPlan = value;
    this.ToggleAutoPlannerIcon();
  }

  private void SetInternationalFlightsToggle(bool value)
  {
    // This goes through the stand's ToggleAirTrafficType rather than setting the field directly.
    // The icon then reads onlyAcceptInternational back from the stand.
    if ((UnityEngine.Object) this.assignedStand != (UnityEngine.Object) null)
      this.assignedStand.ToggleAirTrafficType(value, false);
    this.ToggleInternationalFlightsIcon();
  }

  private void ToggleInternationalFlightsIcon()
  {
    if (!((UnityEngine.Object) this.assignedStand != (UnityEngine.Object) null))
      return;
    Utils.AttemptEnableDisableGameObject(this.internationalFlightsIcon, this.assignedStand.onlyAcceptInternational);
  }

  private void ToggleRemoteIcon()
  {
    if (!((UnityEngine.Object) this.assignedStand != (UnityEngine.Object) null))
      return;
    Utils.AttemptEnableDisableGameObject(this.remoteIcon, this.assignedStand.isRemote);
  }

  private void SetDropdown(StandModel stand)
  {
    // The row is reused, so old options and listeners are cleared first. Otherwise the previous
    // stand's lambda would keep writing to that stand.
    this.airlineDropdown.ClearOptions();
    this.airlineDropdown.onValueChanged.RemoveAllListeners();
    // Index 0 is always the localized placeholder, and SetAirlineStand treats 0 as clearing the
    // restriction.
    List<string> options = new List<string>()
    {
      LocalizationManager.GetLocalizedValue("StandUI.cs.key.4")
    };
    // The whole dropdown is hidden when stand.AcceptGA is true.
    Utils.AttemptEnableDisableGameObject(this.airlineDropdown.gameObject, !stand.AcceptGA);
    List<AirlineModel> byTypes = SingletonNonDestroy<BusinessController>.Instance.GetArrayOfActiveBusinessesByType<AirlineModel>();
    // Options are added as reference IDs first. The loop below looks each one up and swaps in the
    // business name and logo.
    for (int index = 0; index < byTypes.Count; ++index)
      options.Add(byTypes[index].referenceID);
    this.airlineDropdown.AddOptions(options);
    ((UnityEvent<int>) this.airlineDropdown.onValueChanged).AddListener((UnityAction<int>) (value => this.SetAirlineStand(value, stand)));
    bool airlineMatched = false;
    // The loop starts at 1 to skip the placeholder. If there are no active airlines it never runs,
    // and the caption is not set here.
    for (int optionIndex = 1; optionIndex < this.airlineDropdown.options.Count; ++optionIndex)
    {
      int currentOptionIndex = optionIndex;
      TMP_Dropdown.OptionData option = this.airlineDropdown.options[currentOptionIndex];
      AirlineModel businessModelByReferenceId = SingletonNonDestroy<BusinessController>.Instance.GetBusinessModelByReferenceID<AirlineModel>(option.text);
      // The option text already holds the business name before value is set below, and the name is
      // what SetAirlineStand resolves from when the change listener runs.
      option.text = businessModelByReferenceId.businessName;
      option.image = businessModelByReferenceId.BusinessLogo;
      this.airlineDropdown.itemImage.preserveAspect = true;
      this.airlineDropdown.captionImage.preserveAspect = true;
      if (!string.IsNullOrEmpty(stand.acceptOnlyAirline) && stand.acceptOnlyAirline.Equals(businessModelByReferenceId.referenceID))
      {
        this.airlineDropdown.value = currentOptionIndex;
        this.airlineDropdown.captionText.text = option.text;
        this.airlineDropdown.captionImage.sprite = option.image;
        airlineMatched = true;
      }
      // When the last option is reached without a match, the placeholder is selected. This
      // happens, for example, when the stand is restricted to an airline that is no longer active.
      if (optionIndex == this.airlineDropdown.options.Count - 1 && !airlineMatched)
      {
        this.airlineDropdown.value = 0;
        this.airlineDropdown.captionText.text = options[0];
      }
    }
  }

  private void SetAirlineStand(int dropdownValue, StandModel stand)
  {
    // Value 0 clears the restriction to an empty string. Any other value is resolved from its
    // displayed business name. If that lookup fails, the stand keeps its old restriction.
    if (dropdownValue == 0)
    {
      stand.acceptOnlyAirline = "";
    }
    else
    {
      string businessReference;
      if (SingletonNonDestroy<BusinessController>.Instance.TryGetBusinessReferenceFromName<AirlineModel>(this.airlineDropdown.options[dropdownValue].text, out businessReference))
        stand.acceptOnlyAirline = businessReference;
    }
    this.SetAirlineBackground(stand);
  }

  private void UpdateRestriction(bool value)
  {
    Utils.AttemptEnableDisableGameObject(this.restrictedTransform.gameObject, value);
  }

  public void DarkenColor()
  {
    this.rowBackgroundImage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGray;
  }

  public void ResetColor() => this.rowBackgroundImage.color = this.originalColor;

  public void ShowHideSettings(bool status)
  {
    this.showSettings = status;
    Utils.AttemptEnableDisableGameObject(this.settings.gameObject, status);
    // The planner's time marker for the selected weekday is hidden while the pane is open and
    // shown again when it closes.
    FlightPlannerPanelUI.Instance.ToggleTimeMarker(!status, FlightPlannerPanelUI.Instance.selectedWeekdayIndex);
    if (status)
      return;
    // On close, the dropdown blocker is removed and any open "Dropdown List" child that
    // TMP_Dropdown created is destroyed. This keeps an expanded list from staying on screen after
    // the pane hides.
    FlightPlannerPanelUI.Instance.DestroyDropdownBlocker();
    Transform child = this.settings.Find("Airlines/AirlineDropdown/Dropdown List");
    if (!((UnityEngine.Object) child != (UnityEngine.Object) null))
      return;
    UnityEngine.Object.Destroy((UnityEngine.Object) child.gameObject);
  }

  public void SetNameDisplayAsLastSibling() => this.standNameDisplay.SetAsLastSibling();

  private void ValidateName(string name, StandModel stand)
  {
    // An empty name is rejected and the field is refilled with the stand's current name. Player
    // controls are restored in either case.
    if (!string.IsNullOrEmpty(name))
      stand.ObjectName = name;
    this.standNameText.text = stand.ObjectName;
    PlayerInputController.SetPlayerControlAllowed(true);
  }

  /// <summary>
  /// This divides the row width across the 1440 minutes of a day and multiplies by min. For
  /// example, a width of 2880 gives 2 units per minute, so min 15 gives 30.
  /// </summary>
  public float GetSnappingXAxis(int min = 1) => this.rectTrans.sizeDelta.x / 24f / 60f * (float) min;
}
