/*
 * Shows a runway entrance's operation mode in the object panel and lets the player change it with
 * a slider. LoadPanel stores the entrance, subscribes this panel to the entrance's activate and
 * deactivate notifications, and builds the panel contents; each of those notifications rebuilds
 * the contents through LoadButtonsAndMessages. HidePanel undoes both subscriptions. A slider
 * change stores the new mode on the entrance and then refreshes the handle image, the entrance
 * arrows and the connected runway's hangar and deicing pad search.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RunwayEntranceUI : MonoBehaviour, IObjectPanel<RunwayEntrance>, IObserverOnActivate, IObserverOnDeactivate {
	[HideInInspector]
	public RunwayEntrance entrance;

	GenericSliderToggleHandler entranceOperation;

	/// <summary>
	/// True only while LoadButtonsAndMessages rebuilds the panel, so a slider callback during the
	/// rebuild applies the value but shows no mode message.
	/// </summary>
	bool isLoading = false;

	Transform upgradePanelTransform;
	
	public void Initialize(){
		Transform dataSection = transform.Find("DataDisplay");
		entranceOperation = new GenericSliderToggleHandler(dataSection.Find("EntranceOperation"), SetEntranceOperationSliderValue, false);

        upgradePanelTransform = transform.Find("UpgradePanelPlaceholder");
    }

	public void NotifyOnActivate(){
		ReloadObjectPanelPrefabChildren();
    }

	public void NotifyOnDeactivate(){
		ReloadObjectPanelPrefabChildren();
	}


	public void ReloadObjectPanelPrefabChildren(){
		LoadButtonsAndMessages();
    }

	public void LoadPanel(RunwayEntrance entrance){
		this.entrance = entrance;
		this.entrance.SubscribeToActivate(this);
		this.entrance.SubscribeToDeactivate(this);

		LoadButtonsAndMessages();

		Utils.AttemptEnableDisableGameObject(gameObject, true);
    }

	public void LoadButtonsAndMessages(){
		isLoading = true;

		UpdateEntranceOperation();

		// Clears the previous panel children and connection lines first, so repeated rebuilds from
		// notifications do not stack duplicates.
		ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();
		ConnectionLineController.Instance.DestroyAllConnectionLines();

		// With a connected runway, a line is drawn from the runway to the entrance; otherwise a
		// "not connected" message takes its place.
		if(BuildingController.Instance.TryGetObjectByReferenceID<RunwayModel>(entrance.runwayReference, out RunwayModel runwayModel)){
			ConnectionLineController.Instance.SpawnStaticConnectionLine(runwayModel.Position, entrance.Position, DataPlaceholderColors.Instance.darkBlue, .5f);
        }else{
			ObjectPanelUI.Instance.SpawnMessageDisplay(LocalizationManager.GetLocalizedValue("generic.key.runway"), LocalizationManager.GetLocalizedValue("generic.key.not-connected"), DataPlaceholderColors.Instance.lightRed);
        }

		ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(DataPlaceholderColors.Instance.airportCEOYellow, DataPlaceholderUI.Instance.UIArrow, "RunwayUI.cs.key.25", () => { DisplayUpgrades(); });

		isLoading = false;
	}

	public void UpdatePanel(){

    }

	public void HidePanel(){
		// Leaves the arrows visible while taxiway nodes are toggled on globally.
		if(!UIController.Instance.toggledTaxiwayNodes){
			entrance.HideArrows();
		}
		
		entrance.UnsubscribeFromActivate(this);
		entrance.UnsubscribeFromDeactivate(this);
    }


	public bool ObjectExistsInWorld(){
		return entrance != null && BuildingController.Instance.DoesObjectExistByReferenceID(entrance.ReferenceID);
    }

	void SetEntranceOperationSliderValue(float value){
		if(entrance != null){
			// The float is truncated to an index into the enum's value array, so 2.0 selects the
			// third value.
			int index = (int)value;
			Enums.RunwayOperationTypes entranceOperationTypes = (Enums.RunwayOperationTypes) System.Enum.GetValues(typeof(Enums.RunwayOperationTypes)).GetValue(index);
			entrance.EntranceOperationType = entranceOperationTypes;
            UpdateEntranceOperation();

            string message = "";

            switch(entrance.EntranceOperationType){
				case Enums.RunwayOperationTypes.Both:
					message = LocalizationManager.GetLocalizedValue("RunwayEntranceUI.cs.key.3");
					break;
                case Enums.RunwayOperationTypes.Arrival:
					message = LocalizationManager.GetLocalizedValue("RunwayEntranceUI.cs.key.4");
					break;
				case Enums.RunwayOperationTypes.Departure:
					message = LocalizationManager.GetLocalizedValue("RunwayEntranceUI.cs.key.5");
					break;
            }
			
			// The mode message is shown only for player changes, not while the panel is
			// rebuilding.
			if(!isLoading){
				GameMessagePanelUI.Instance.ShowTextMiddle(message, Color.white);
            }
		}
    }

	void UpdateEntranceOperation(){
		entranceOperation.Value = (int)entrance.EntranceOperationType;
		float rotationAngle = 0f;
		// Both and Arrival share a 90 degree handle rotation and Departure uses 270; any other
		// type keeps 0.
		switch(entrance.EntranceOperationType){
			case Enums.RunwayOperationTypes.Both:
			case Enums.RunwayOperationTypes.Arrival:
				rotationAngle = 90f;
				break;
			case Enums.RunwayOperationTypes.Departure:
				rotationAngle = 270f;
				break;
		}
		entranceOperation.SetHandleImage(DataPlaceholderUI.Instance.GetRunwayEntranceOperationSprite(entrance.EntranceOperationType), rotationAngle);

		entrance.DisplayArrows();

		RunwayModel runwayModel = BuildingController.Instance.GetObjectByReferenceID<RunwayModel>(entrance.runwayReference);
		// The runway may be missing, in which case the search is skipped.
		runwayModel?.FindHangarsAndDeicingPads();
	}

    void DisplayUpgrades(){
		StructureUpgradeUI.Instance.SetUpgradePanel(entrance);
        StructureUpgradeUI.Instance.TogglePanel(upgradePanelTransform);
	}
}
