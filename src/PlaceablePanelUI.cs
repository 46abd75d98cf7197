/*
 * Runs the build menu: one viewport per placeable category, plus a search viewport.
 * TogglePlaceablePanel picks a category, or closes the menu when the same category is picked
 * again. ShowHidePanel applies the effects of opening or closing: the other HUD panels, the
 * context legend, the mouse light and keyboard input. SearchButtons moves matching build and
 * template buttons into a result group, returning earlier results to their own parents first.
 * While the menu is open, player keyboard input is blocked on any frame where the search field has
 * focus.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlaceablePanelUI : Singleton<PlaceablePanelUI>, IPanel, IPointerExitHandler, IEventSystemHandler, IPointerEnterHandler
{
	/// <summary>
	/// Kept up to date by the pointer enter and exit handlers below.
	/// </summary>
	public bool isMouseOverPanel;

	/// <summary>
	/// Mirrors IsDisplayed through ShowHidePanel; Update reads it.
	/// </summary>
	public bool isPanelOpen;

	public bool IsDisplayed { get; private set; }

	private Enums.PlaceablePanelType currentPlaceablePanelType;

	/// <summary>
	/// Category viewports only; the search viewport is not in this list.
	/// </summary>
	public List<Transform> availablePanels;

	public List<BuildButtonAssigner> availableButtons;

	public Transform templateButtonContainer;

	private Transform terminalObjectsPanel;

	private Transform zonesAndRoomsPanel;

	private Transform aircraftInfrastructurePanel;

	private Transform infrastructureAndTransportationPanel;

	private Transform conveyorBeltSystemPanel;

	private Transform staffPanel;

	private Transform desksPanel;

	private Transform securityPanel;

	private Transform bathroomPanel;

	private Transform shopRoomPanel;

	private Transform foodRoomPanel;

	private Transform airlineLoungePanel;

	private Transform seatingPanel;

	private Transform decorationPanel;

	private Transform templatesPanel;

	/// <summary>
	/// The category viewport to restore when the search is cleared. It is null after opening until
	/// a category is chosen.
	/// </summary>
	private Transform currentObjectPanelReference;

	private Transform searchPanel;

	private Transform searchResultGroup;

	public InputField searchField;

	/// <summary>
	/// Build buttons currently moved into the result group; each is put back under its
	/// originalTransform before the next search.
	/// </summary>
	private List<BuildButtonAssigner> searchResultButtons;

	private PanelAnimationHandler panelAnimationHandler;

	Transform IPanel.transform
	{
		get
		{
			return base.transform;
		}
	}
	private void Awake()
	{
		base.Awake();
	}

	public void InitializePanel()
	{
		terminalObjectsPanel = base.transform.Find("TerminalObjectViewport");
		zonesAndRoomsPanel = base.transform.Find("ZoneAndRoomViewport");
		aircraftInfrastructurePanel = base.transform.Find("AircraftViewport");
		infrastructureAndTransportationPanel = base.transform.Find("TransitViewport");
		conveyorBeltSystemPanel = base.transform.Find("ConveyorBeltSystemViewport");
		staffPanel = base.transform.Find("StaffViewport");
		desksPanel = base.transform.Find("DeskViewport");
		securityPanel = base.transform.Find("SecurityViewport");
		bathroomPanel = base.transform.Find("BathroomViewport");
		shopRoomPanel = base.transform.Find("ShopRoomViewport");
		foodRoomPanel = base.transform.Find("FoodRoomViewport");
		airlineLoungePanel = base.transform.Find("AirlineLoungeViewport");
		seatingPanel = base.transform.Find("SeatingViewport");
		decorationPanel = base.transform.Find("DecorationViewport");
		templatesPanel = base.transform.Find("TemplateViewport");
		availablePanels = new List<Transform>
		{
			terminalObjectsPanel,
			zonesAndRoomsPanel,
			aircraftInfrastructurePanel,
			infrastructureAndTransportationPanel,
			conveyorBeltSystemPanel,
			staffPanel,
			desksPanel,
			securityPanel,
			bathroomPanel,
			shopRoomPanel,
			foodRoomPanel,
			airlineLoungePanel,
			seatingPanel,
			decorationPanel,
			templatesPanel
		};

		availableButtons = new List<BuildButtonAssigner>();
		searchPanel = base.transform.Find("SearchViewport");
		searchField = base.transform.Find("SearchField").GetComponent<InputField>();
		searchResultGroup = searchPanel.Find("SearchPanel").Find("SearchResultGroup");
		searchResultButtons = new List<BuildButtonAssigner>();
		panelAnimationHandler = base.transform.GetComponent<PanelAnimationHandler>();
		// Collects every build button under the panel, inactive ones included, while each is still
		// under its own viewport; then initializes each.
		availableButtons = base.transform.GetComponentsInChildren<BuildButtonAssigner>(true).ToList();
		for (int i = 0; i < availableButtons.Count(); i++)
		{
			availableButtons[i].InitializeButton();
		}
		currentPlaceablePanelType = Enums.PlaceablePanelType.None;
		Singleton<TemplateController>.Instance.templateButtonContainer = templateButtonContainer;
        // Deactivates the panel after setup, so Update and the pointer handlers do not run until
        // the object is active again.
        gameObject.SetActive(false);
	}

	/// <summary>
	/// Acts only on a change of state, so repeated calls with the same status do nothing.
	/// </summary>
	public void ShowHidePanel(bool status)
	{
		if (status && !IsDisplayed)
		{
			IsDisplayed = true;
			Singleton<MainInteractionPanelUI>.Instance.HideAllInteractionPanels();
			panelAnimationHandler.EnableDisableAnimation(true);
			// Cleared so a search cleared before any category is chosen reopens no viewport.
			currentObjectPanelReference = null;
			isPanelOpen = true;
			Singleton<MainInteractionPanelUI>.Instance.EnableContextPanel(Enums.ContextType.Construction);
		}
		else if (!status && IsDisplayed)
		{
			IsDisplayed = false;
			// Restores keyboard input that Update may have blocked while the search field had
			// focus.
			PlayerInputController.allowPlayerKeyboardInput = true;
			Singleton<MouseLightHandler>.Instance.DisableLight();
			panelAnimationHandler.EnableDisableAnimation(false);
			currentPlaceablePanelType = Enums.PlaceablePanelType.None;
			isPanelOpen = false;
			Singleton<InteractionPanelUI>.Instance.ResetAllBuildButtons();
			// IsDisplayed is already false here, so DisableContextPanel passes its check and hides
			// the legend.
			Singleton<MainInteractionPanelUI>.Instance.DisableContextPanel();
		}
	}

	/// <summary>
	/// Example: picking Staff while closed opens the menu with only the staff viewport. Picking
	/// Staff again closes it and resets the type to None. Picking Desks while Staff is open leaves
	/// the menu open, because ShowHidePanel does nothing, and switches the viewport. A type with no
	/// case leaves the viewports as they were.
	/// </summary>
	public void TogglePlaceablePanel(Enums.PlaceablePanelType panelType)
	{
		Singleton<UIController>.Instance.HideAllPanels();
		Singleton<ObjectDescriptionPanelUI>.Instance.HidePanel();
		if (panelType == currentPlaceablePanelType)
		{
			ShowHidePanel(status: false);
			return;
		}
		currentPlaceablePanelType = panelType;
		ShowHidePanel(status: true);
		Singleton<MouseLightHandler>.Instance.EnableLight();
		switch (panelType)
		{
			case Enums.PlaceablePanelType.TerminalObjects:
				DisableAllPanelsExceptInputPanel(terminalObjectsPanel);
				currentObjectPanelReference = terminalObjectsPanel;
				break;
			case Enums.PlaceablePanelType.ZonesAndRooms:
				DisableAllPanelsExceptInputPanel(zonesAndRoomsPanel);
				currentObjectPanelReference = zonesAndRoomsPanel;
				break;
			case Enums.PlaceablePanelType.AircraftInfrastructure:
				DisableAllPanelsExceptInputPanel(aircraftInfrastructurePanel);
				currentObjectPanelReference = aircraftInfrastructurePanel;
				break;
			case Enums.PlaceablePanelType.InfrastructureAndTransportation:
				DisableAllPanelsExceptInputPanel(infrastructureAndTransportationPanel);
				currentObjectPanelReference = infrastructureAndTransportationPanel;
				break;
			case Enums.PlaceablePanelType.ConveyorBeltSystem:
				DisableAllPanelsExceptInputPanel(conveyorBeltSystemPanel);
				currentObjectPanelReference = conveyorBeltSystemPanel;
				break;
			case Enums.PlaceablePanelType.Staff:
				DisableAllPanelsExceptInputPanel(staffPanel);
				currentObjectPanelReference = staffPanel;
				break;
			case Enums.PlaceablePanelType.Desks:
				DisableAllPanelsExceptInputPanel(desksPanel);
				currentObjectPanelReference = desksPanel;
				break;
			case Enums.PlaceablePanelType.Security:
				DisableAllPanelsExceptInputPanel(securityPanel);
				currentObjectPanelReference = securityPanel;
				break;
			case Enums.PlaceablePanelType.Bathroom:
				DisableAllPanelsExceptInputPanel(bathroomPanel);
				currentObjectPanelReference = bathroomPanel;
				break;
			case Enums.PlaceablePanelType.ShopRoom:
				DisableAllPanelsExceptInputPanel(shopRoomPanel);
				currentObjectPanelReference = shopRoomPanel;
				break;
			case Enums.PlaceablePanelType.FoodRoom:
				DisableAllPanelsExceptInputPanel(foodRoomPanel);
				currentObjectPanelReference = foodRoomPanel;
				break;
			case Enums.PlaceablePanelType.AirlineLounge:
				DisableAllPanelsExceptInputPanel(airlineLoungePanel);
				currentObjectPanelReference = airlineLoungePanel;
				break;
			case Enums.PlaceablePanelType.Seating:
				DisableAllPanelsExceptInputPanel(seatingPanel);
				currentObjectPanelReference = seatingPanel;
				break;
			case Enums.PlaceablePanelType.Decoration:
				DisableAllPanelsExceptInputPanel(decorationPanel);
				currentObjectPanelReference = decorationPanel;
				break;
			case Enums.PlaceablePanelType.Templates:
				DisableAllPanelsExceptInputPanel(templatesPanel);
				currentObjectPanelReference = templatesPanel;
				break;
		}
		// Resets the field to the localized placeholder, which SearchButtons treats like an empty
		// query.
		searchField.text = LocalizationManager.GetLocalizedValue("generic.key.search");
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		isMouseOverPanel = false;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		isMouseOverPanel = true;
	}

	private void Update()
	{
		// Runs every frame while the menu is open, so input follows the focus of the field.
		if (isPanelOpen && searchField != null)
		{
			PlayerInputController.allowPlayerKeyboardInput = !searchField.isFocused;
		}
	}

	public void UpdatePanel()
	{
	}

	public void EnableDisableSearchFieldInput(bool activate)
	{
		if (activate)
		{
			searchField.interactable = true;
			return;
		}
	}

	/// <summary>
	/// The query is lowercased. An empty query, or one equal to the placeholder, restores every
	/// button and reopens the current category viewport. Otherwise earlier results are restored
	/// first, so a button is never left in the result group from an older query. Example: "Ba"
	/// becomes "ba", and a tag starting with "ba" matches.
	/// </summary>
	public void SearchButtons()
	{
		string text = searchField.text.ToLower();
		if (text.Equals(LocalizationManager.GetLocalizedValue("generic.key.search").ToLower()) || text.Equals(""))
		{
			for (int i = 0; i < searchResultButtons.Count; i++)
			{
				searchResultButtons[i].transform.SetParent(searchResultButtons[i].GetComponent<BuildButtonAssigner>().originalTransform);
			}

			for (int i = 0; i < Singleton<TemplateController>.Instance.templateButtons.Count; i++)
			{
				Singleton<TemplateController>.Instance.templateButtons[i].SetOriginalParent();
			}

			searchResultButtons.Clear();
			searchPanel.gameObject.SetActive(false);
			if (currentObjectPanelReference != null)
			{
				currentObjectPanelReference.gameObject.SetActive(true);
			}
			return;
		}
		if (!searchPanel.gameObject.activeInHierarchy)
		{
			DisableAllPanelsExceptInputPanel(null);
			searchPanel.gameObject.SetActive(true);
		}
		for (int i = 0; i < searchResultButtons.Count; i++)
		{
			searchResultButtons[i].transform.SetParent(searchResultButtons[i].originalTransform);
		}

		for (int i = 0; i < Singleton<TemplateController>.Instance.templateButtons.Count; i++)
		{
			Singleton<TemplateController>.Instance.templateButtons[i].SetOriginalParent();
		}

		searchResultButtons.Clear();
		for (int i = 0; i < availableButtons.Count; i++)
		{
			BuildButtonAssigner buildButtonAssigner = availableButtons[i];
			if (buildButtonAssigner.searchTags.Count <= 0)
			{
				continue;
			}
			for (int j = 0; j < buildButtonAssigner.searchTags.Count; j++)
			{
				// The break stops after the first matching tag, so each button is added once.
				if (buildButtonAssigner.searchTags[j].StartsWith(text))
				{
					buildButtonAssigner.transform.SetParent(searchResultGroup);
					searchResultButtons.Add(buildButtonAssigner);
					break;
				}
			}
		}

		// Template buttons match on a tag or the template name, with both sides lowercased. They
		// are restored with SetOriginalParent rather than tracked in searchResultButtons. The name
		// is checked inside the tag loop, so a template with no tags is never matched.
		for (int i = 0; i < Singleton<TemplateController>.Instance.templateButtons.Count; i++)
		{
			TemplateButtonAssigner templateButtonAssigner = Singleton<TemplateController>.Instance.templateButtons[i];
			if (Singleton<TemplateController>.Instance.templates.TryGetValue(templateButtonAssigner.templateName, out var template))
			{
				for (int j = 0; j < template.tags.Length; j++)
				{
					string temp = template.name;
					if (template.tags[j].ToLower().StartsWith(text) || temp.ToLower().StartsWith(text))
					{
						templateButtonAssigner.transform.SetParent(searchResultGroup);
						break;
					}
				}
			}

		}
	}

	/// <summary>
	/// Passing null hides every category viewport; the search viewport is not affected.
	/// </summary>
	private void DisableAllPanelsExceptInputPanel(Transform panel)
	{
		for (int i = 0; i < availablePanels.Count; i++)
		{
			availablePanels[i].gameObject.SetActive(panel == availablePanels[i]);
		}
	}
}
