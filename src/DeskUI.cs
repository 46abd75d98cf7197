/*
 * Object panel for a desk. LoadPanel stores the desk, subscribes to its activation events, builds
 * the staffing selector and buttons, draws connection lines and turns on the desk's static queue
 * overlay. HidePanel turns the overlay off, resets the connection line and removes the
 * subscriptions. Virtual members let a subclass add its own initialization, buttons, lines,
 * updates or group handling. With several desks selected, the toggle applies to all of them.
 */
using UnityEngine;

public class DeskUI : MonoBehaviour, IObjectPanel<DeskController>, IObserverOnActivate, IObserverOnDeactivate {
	private DeskController desk;
	/// <summary>
	/// Kept so that SetMultipleSelectionUI can hide the queue button after it is spawned.
	/// </summary>
	protected GameObject queueButton;

	public virtual void Initialize() { }

	public void NotifyOnActivate() {
		LoadButtonsAndMessages();
	}

	public void NotifyOnDeactivate() {
		LoadButtonsAndMessages();
	}

	public void LoadPanel(DeskController desk) {
		this.desk = desk;

		desk.SubscribeToActivate(this);
		desk.SubscribeToDeactivate(this);

		LoadButtonsAndMessages();

		LoadConnectionLines();

		desk.ActivateDeactivateStaticQueueOverlay(true);
	}

	/// <summary>
	/// Rebuilt from scratch each time, clearing spawned children and the button panel first, so
	/// activation notifications do not duplicate buttons.
	/// </summary>
	public virtual void LoadButtonsAndMessages() {
		ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();
		ObjectPanelUI.Instance.defaultButtonsPanel.Reset();

		ObjectPanelUI.Instance.SpawnNbrOfStationedEmployeesSelector(desk, LocalizationManager.GetLocalizedValue("generic.key.passenger-service-agent").ToLower());
		SpawnQueueButton();
		SpawnToggleButton(desk);

		// Only a multiple selection hides the queue button and clears the spawned panel children.
		if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<DeskController>(out _)) {
			SetMultipleSelectionUI();
		}
	}

	protected void SpawnQueueButton() {
		queueButton = ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.magenta, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIQueue, "DeskUI.cs.key.1", BuildQueue).gameObject;
	}

	protected void SpawnToggleButton(DeskController desk) {
		ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(desk.isActivated ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIToggle, desk.isActivated ? "DeskUI.cs.key.2" : "DeskUI.cs.key.3", ToggleActivateDeactivate, Utils.ConvertEnumStringToReadableString(desk.itemType.ToString()));
	}

	protected virtual void LoadConnectionLines() {
		// The base version only clears existing lines; overrides can add their own.
		Singleton<ConnectionLineController>.Instance.DestroyAllConnectionLines();
	}

	public virtual void UpdatePanel() { }

	public virtual void HidePanel() {
		Singleton<ConnectionLineController>.Instance.ResetConnectionLine();
		desk.ActivateDeactivateStaticQueueOverlay(false);

		// Unsubscribing here pairs with the subscriptions made in LoadPanel.
		desk.UnsubscribeFromActivate(this);
		desk.UnsubscribeFromDeactivate(this);
	}

	public void ReloadObjectPanelPrefabChildren() {
		LoadButtonsAndMessages();
		LoadConnectionLines();
	}

	protected virtual void ToggleActivateDeactivate() {
		if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<DeskController>(out DeskController[] desks)) {
			// The new state is the opposite of the stored desk's state and is applied to every
			// selected desk.
			ActivateDeactivateMultiple(desks, !desk.isActivated);
		} else {
			desk.ToggleActivation(!desk.isActivated, false, true);
		}
	}

	private void ActivateDeactivateMultiple(DeskController[] desks, bool status) {
		for (int i = 0; i < desks.Length; i++) {
			desks[i].ToggleActivation(status, false, true);
		}
	}

	public bool ObjectExistsInWorld() {
		return this.desk != null && Singleton<BuildingController>.Instance.DoesObjectExistByReferenceID(desk.ReferenceID, false, false);
	}

	private void BuildQueue() {
		// The panel is hidden before queue point placement starts.
		ObjectPanelUI.Instance.HidePanel();
		Singleton<BuildingController>.Instance.SpawnItem(Enums.ItemType.QueuePoint);
	}

	public virtual void SetMultipleSelectionUI() {
		Utils.AttemptEnableDisableGameObject(queueButton,  false);
		ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();
	}
}
