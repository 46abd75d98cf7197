/*
 * Runs the main in-game HUD strip. It finds its child panels and buttons and initializes them. It
 * coordinates the notification, weather and flight schedule panels so that each toggle hides the
 * other two. It builds the localized legend (a title plus icon and label rows) that the context
 * panel shows for each tool or overlay mode. Minute ticks from the TimeController refresh only the
 * panels currently displayed. InitializeInteractionPanel must run before any toggle, legend or
 * tick, because those dereference the fields it sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MainInteractionPanelUI : Singleton<MainInteractionPanelUI>, IObserverMinutesTime
{
	private NotificationsPanelUI notificationsPanel;

	/// <summary>
	/// Assigned in InitializeInteractionPanel, but the context methods below read
	/// Singleton&lt;PlaceablePanelUI&gt;.Instance rather than this field.
	/// </summary>
	public PlaceablePanelUI placeablePanel;

	private WeatherPanelUI weatherPanel;

	private FlightScheduleUI flightSchedulePanel;

	private InteractionPanelUI interactionPanel;

	private ContextPanelUI contextPanel;

	private Button gameMenuButton;

	private Button notificationsButton;

	/// <summary>
	/// Child object shown while a save is in progress; found by name in InitializeInteractionPanel,
	/// so EnableDispableSavingTextPanel needs that call first.
	/// </summary>
	Transform saveTextDisplay;

	private void Awake()
	{
		// Lets the singleton base register this instance before the children are touched.
		base.Awake();
		Utils.AttemptEnableDisableAllChildrenInTransform(transform);
	}

	/// <summary>
	/// Sub-panels are looked up with includeInactive so that panels which start hidden are still
	/// found. Every sub-panel is initialized before the time subscription, so minute ticks cannot
	/// reach a panel whose InitializePanel has not run. AddListener does not replace earlier
	/// listeners, so this method must run only once: a second call would make each click fire its
	/// action twice.
	/// </summary>
	public void InitializeInteractionPanel()
	{
		notificationsPanel = base.transform.GetComponentInChildren<NotificationsPanelUI>(includeInactive: true);
		placeablePanel = base.transform.GetComponentInChildren<PlaceablePanelUI>(includeInactive: true);
        weatherPanel = base.transform.GetComponentInChildren<WeatherPanelUI>(includeInactive: true);
		flightSchedulePanel = base.transform.GetComponentInChildren<FlightScheduleUI>(includeInactive: true);
        interactionPanel = base.transform.GetComponentInChildren<InteractionPanelUI>(includeInactive: true);
		// Transform.Find matches the exact child name; if no child has that name it returns null
		// and GetComponent throws.
		gameMenuButton = base.transform.Find("GameMenuButton").GetComponent<Button>();
		gameMenuButton.targetGraphic.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelDarkGray;
		notificationsButton = base.transform.Find("NotificationsButton").GetComponent<Button>();
		notificationsButton.targetGraphic.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelDarkGray;

		saveTextDisplay = base.transform.Find("SaveTextDisplay");

		contextPanel = base.transform.GetComponentInChildren<ContextPanelUI>(includeInactive: true);

		gameMenuButton.onClick.AddListener(delegate
		{
			Singleton<UIController>.Instance.ToggleGameMenuPanel();
		});
		notificationsButton.onClick.AddListener(delegate
		{
			ToggleNotificationsPanel();
		});
		notificationsPanel.InitializePanel();
		placeablePanel.InitializePanel();
		weatherPanel.InitializePanel();
		flightSchedulePanel.InitializePanel();
        interactionPanel.InitializePanel();
		contextPanel.InitializePanel();
		Singleton<TimeController>.Instance.Subscribe(this);
	}

	/// <summary>
	/// Weather and flight schedule are closed first, then notifications flip. Unlike the other two
	/// toggles, this one does not call UIController.HideAllPanels.
	/// </summary>
	public void ToggleNotificationsPanel()
	{
		weatherPanel.ShowHidePanel(status: false);
		flightSchedulePanel.ShowHidePanel(status: false);
		notificationsPanel.ShowHidePanel(!notificationsPanel.IsDisplayed);
	}

	/// <summary>
	/// Example: with the flight schedule open, this closes it and opens weather; calling it again
	/// closes weather.
	/// </summary>
	public void ToggleWeatherPanel()
	{
		Singleton<UIController>.Instance.HideAllPanels();
		notificationsPanel.ShowHidePanel(status: false);
		flightSchedulePanel.ShowHidePanel(status: false);
		weatherPanel.ShowHidePanel(!weatherPanel.IsDisplayed);
	}

	public void ToggleFlightSchedulePanel()
	{
		Singleton<UIController>.Instance.HideAllPanels();
		notificationsPanel.ShowHidePanel(status: false);
		weatherPanel.ShowHidePanel(status: false);
		flightSchedulePanel.ShowHidePanel(!flightSchedulePanel.IsDisplayed);
	}

	/// <summary>
	/// Called by PlaceablePanelUI when the build menu opens; the context panel and the build menu
	/// are left as they are.
	/// </summary>
	public void HideAllInteractionPanels()
	{
		notificationsPanel.ShowHidePanel(status: false);
		weatherPanel.ShowHidePanel(status: false);
		flightSchedulePanel.ShowHidePanel(status: false);
	}

	/// <summary>
	/// Returns early when the requested context is already shown, so repeated calls do not rebuild
	/// or re-localize the legend.
	/// </summary>
	public void EnableContextPanel(Enums.ContextType contextType)
	{
		if (contextPanel.currentlyDisplayedContext == contextType)
		{
			return;
		}
		// A context type with no case below (for example None) leaves the title empty and the list
		// null, and both are still passed to the context panel.
		string text = "";
		List<Tuple<SpriteIcon, string>> list = null;
		DataPlaceholderUI instance = SingletonNonDestroy<DataPlaceholderUI>.Instance;

		// Labels are localized when the legend is built, so each rebuild picks up the current
		// language.
		Tuple<SpriteIcon, string> CreateOption(SpriteIcon spriteIcon, string key)
		{
			return new Tuple<SpriteIcon, string>(spriteIcon, LocalizationManager.GetLocalizedValue(key));
		}
		// Copies the rows into a growable list so that the Zone and Terminal cases can append an
		// extra row afterwards.
		List<Tuple<SpriteIcon, string>> CreateList(Tuple<SpriteIcon, string>[] options)
		{
			List<Tuple<SpriteIcon, string>> result = new List<Tuple<SpriteIcon, string>>();
			for (int i = 0; i < options.Length; i++)
				result.Add(options[i]);
			return result;
		}

		switch (contextType)
		{
			// Construction and Planning share the same three rows; only the title key differs.
			case Enums.ContextType.Construction:
			case Enums.ContextType.Planning:

				text = LocalizationManager.GetLocalizedValue(contextType == Enums.ContextType.Construction
								? "generic.key.construction" : "MainInteractionPanel.PlanningModeText.key.planning-mode-active");

				list = CreateList(new Tuple<SpriteIcon, string>[]
				{
					CreateOption(new SpriteIcon(instance.underConstructionIcon), "MainInteractionPanelUI.cs.key.12"),
					CreateOption(new SpriteIcon(instance.plannedIcon), "MainInteractionPanelUI.cs.key.13"),
					CreateOption(new SpriteIcon(instance.CTRLIcon), "generic.key.ctrl-demolition-tip"),
				});

				break;
			case Enums.ContextType.Zone:
				text = LocalizationManager.GetLocalizedValue("MainInteractionPanelUI.cs.key.0");
				list = CreateList(new Tuple<SpriteIcon, string>[]
				{
					CreateOption(new SpriteIcon(instance.secureZoneIcon), "generic.key.secure-zone"),
					CreateOption(new SpriteIcon(instance.internationalZoneIcon), "generic.key.international-zone"),
					CreateOption(new SpriteIcon(instance.staffZoneIcon), "generic.key.staff-zone"),
				});
				// The CTRL demolition hint is added only while the build menu is open. In that
				// case Zone shows four rows; otherwise it shows three.
				if (Singleton<PlaceablePanelUI>.Instance.IsDisplayed)
				{ list.Add(CreateOption(new SpriteIcon(instance.CTRLIcon), "generic.key.ctrl-demolition-tip")); }
				break;
			case Enums.ContextType.Template:
				text = LocalizationManager.GetLocalizedValue("placeable-panel.key.templates-button");
				list = CreateList(new Tuple<SpriteIcon, string>[]
				{
					CreateOption(new SpriteIcon(instance.shiftIcon), "MainInteractionPanelUI.cs.key.1"),
					CreateOption(new SpriteIcon(instance.CTRLIcon), "generic.key.ctrl-demolition-tip"),
				});
				break;
			case Enums.ContextType.Coloring:
				text = LocalizationManager.GetLocalizedValue("MainInteractionPanelUI.cs.key.2");
				list = CreateList(new Tuple<SpriteIcon, string>[]
				{
					CreateOption(new SpriteIcon(instance.leftClickIcon), "MainInteractionPanelUI.cs.key.3"),
					CreateOption(new SpriteIcon(instance.rightClickIcon), "MainInteractionPanelUI.cs.key.4"),
				});
				break;
			case Enums.ContextType.Patrols:
				text = LocalizationManager.GetLocalizedValue("MainInteractionPanelUI.cs.key.14");
				list = CreateList(new Tuple<SpriteIcon, string>[]
				{
					CreateOption(new SpriteIcon(instance.leftClickIcon), "MainInteractionPanelUI.cs.key.15"),
					CreateOption(new SpriteIcon(instance.rightClickIcon), "MainInteractionPanelUI.cs.key.16"),
				});
				break;
			// The two round icons use light green and light red to tell the two states apart in
			// the legend.
			case Enums.ContextType.Terminal:
				text = LocalizationManager.GetLocalizedValue("buildbuttons-panel.key.terminal-header");
				list = CreateList(new Tuple<SpriteIcon, string>[]
				{
					CreateOption(new SpriteIcon(instance.terminalIcon), "MainInteractionPanelUI.cs.key.17"),
					CreateOption(new SpriteIcon(instance.defaultRoundIcon, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen), "MainInteractionPanelUI.cs.key.18"),
					CreateOption(new SpriteIcon(instance.defaultRoundIcon, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed), "MainInteractionPanelUI.cs.key.19"),
				});
				// Same rule as Zone: with the build menu open, Terminal shows four rows instead of
				// three.
				if (Singleton<PlaceablePanelUI>.Instance.IsDisplayed)
				{ list.Add(CreateOption(new SpriteIcon(instance.CTRLIcon), "generic.key.ctrl-demolition-tip")); }
				break;
			case Enums.ContextType.HeatMapPersonWalkable:
				text = LocalizationManager.GetLocalizedValue("MainInteractionPanelUI.cs.key.5");
				list = CreateList(new Tuple<SpriteIcon, string>[]
				{
					CreateOption(new SpriteIcon(instance.defaultRoundIcon, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen), "MainInteractionPanelUI.cs.key.6"),
					CreateOption(new SpriteIcon(instance.defaultRoundIcon, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed), "MainInteractionPanelUI.cs.key.7"),
				});
				break;
			case Enums.ContextType.MindControl:
				text = LocalizationManager.GetLocalizedValue("MainInteractionPanelUI.cs.key.8");
				list = CreateList(new Tuple<SpriteIcon, string>[]
				{
					CreateOption(new SpriteIcon(instance.arrowsIcon), "MainInteractionPanelUI.cs.key.9"),
					CreateOption(new SpriteIcon(instance.EIcon), "MainInteractionPanelUI.cs.key.10"),
					CreateOption(new SpriteIcon(instance.shiftIcon), "MainInteractionPanelUI.cs.key.11"),
					CreateOption(new SpriteIcon(instance.lessThanIcon), "MainInteractionPanelUI.cs.key.21"),
				});
				break;
			case Enums.ContextType.ArrivalDeparture:
				text = LocalizationManager.GetLocalizedValue("generic.key.passengers");
				list = CreateList(new Tuple<SpriteIcon, string>[]
				{
					CreateOption(new SpriteIcon(instance.defaultRoundIcon, SingletonNonDestroy<DataPlaceholderColors>.Instance.blue), "generic.key.arrivals"),
					CreateOption(new SpriteIcon(instance.defaultRoundIcon, SingletonNonDestroy<DataPlaceholderColors>.Instance.magenta), "generic.key.departures"),
				});
				break;
			// Uses light blue for arrivals, where ArrivalDeparture uses blue.
			case Enums.ContextType.RunwayMode:
				text = LocalizationManager.GetLocalizedValue("MainInteractionPanelUI.cs.key.20");
				list = CreateList(new Tuple<SpriteIcon, string>[]
				{
					CreateOption(new SpriteIcon(instance.defaultRoundIcon, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue), "generic.key.arrivals"),
					CreateOption(new SpriteIcon(instance.defaultRoundIcon, SingletonNonDestroy<DataPlaceholderColors>.Instance.magenta), "generic.key.departures"),
					CreateOption(new SpriteIcon(instance.defaultRoundIcon, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen), "generic.key.both"),
					CreateOption(new SpriteIcon(instance.defaultRoundIcon, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed), "generic.key.not-connected"),
				});
				break;

			case Enums.ContextType.TaxiwayOverlay:
				text = LocalizationManager.GetLocalizedValue("generic.key.taxiway-congestion");
				list = CreateList(new Tuple<SpriteIcon, string>[]
				{
					CreateOption(new SpriteIcon(instance.defaultRoundIcon, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen), "WeatherController.cs.key.17"),
					CreateOption(new SpriteIcon(instance.defaultRoundIcon, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed), "WeatherController.cs.key.26"),
				});
				break;
		}

		// Passing contextType lets the context panel record it, and the early return above reads
		// that value.
		contextPanel.ShowHidePanel(true, text, list, contextType);
	}

	/// <summary>
	/// The legend stays up while the build menu is displayed. PlaceablePanelUI clears IsDisplayed
	/// before calling here, so closing the build menu does close the legend. Resetting to None
	/// means the next EnableContextPanel call rebuilds it, whatever its type.
	/// </summary>
	public void DisableContextPanel()
	{
		if (!Singleton<PlaceablePanelUI>.Instance.IsDisplayed)
		{
			contextPanel.ShowHidePanel(false, "", null, Enums.ContextType.None);
		}
	}

	/// <summary>
	/// Called once per game minute through the subscription made in InitializeInteractionPanel;
	/// hidden panels are skipped.
	/// </summary>
	public void NotifyMinuteHasPassed()
	{
		if (notificationsPanel.IsDisplayed)
		{
			notificationsPanel.UpdatePanel();
		}
		if (weatherPanel.IsDisplayed)
		{
			weatherPanel.UpdatePanel();
		}
		if (flightSchedulePanel.IsDisplayed)
		{
			flightSchedulePanel.UpdatePanel();
		}

	}

	/// <summary>
	/// Forwards the flag to the Utils helper for the save text object found during initialization.
	/// </summary>
	public void EnableDispableSavingTextPanel(bool status)
	{
		Utils.AttemptEnableDisableGameObject(saveTextDisplay.gameObject, status);
	}
}
