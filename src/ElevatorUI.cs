/*
 * Shows one elevator's five floor rows in the object panel. Initialize must run before LoadPanel,
 * because it binds the rows and builds the remove, add and entrance colour blocks that every row
 * receives.
 */
using UnityEngine;
using UnityEngine.UI;

public class ElevatorUI : MonoBehaviour, IObjectPanel<Elevator>{
	private Elevator elevator;
	private ElevatorRowContainerUI[] elevatorRows;

	public Enums.Colors removeColor;
	public Enums.Colors addColor;
	public Enums.Colors entranceColor;

	private ColorBlock remove;
	private ColorBlock add;
	private ColorBlock entrance;

	public void Initialize() {
		Transform dataDisplay = transform.Find("DataDisplay");
		elevatorRows = new ElevatorRowContainerUI[5];
		for (int i = 0; i < 5; i++) {
			// Row index i maps to the child name Floor followed by i minus 2, so index 0 finds
			// Floor-2 and index 4 finds Floor2.
			elevatorRows[i] = dataDisplay.Find("FloorRowsContainer/Floor" + (i - 2)).GetComponent<ElevatorRowContainerUI>();
			elevatorRows[i].Initialize();
		}

		remove = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockBasedOnEnum(removeColor, true);
		add = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockBasedOnEnum(addColor, true);
		entrance = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockBasedOnEnum(entranceColor, true);
	}

	public void LoadPanel(Elevator elevator) {
		this.elevator = elevator;
		LoadButtonsAndMessages();

		Utils.AttemptEnableDisableGameObject(gameObject, true);
	}

	public void LoadButtonsAndMessages() {
		LoadElevatorStatesButtons();
	}

	public void LoadElevatorStatesButtons() {
		for (int i = 0; i < elevatorRows.Length; i++) {
			// The elevator translates each row index into the floor number shown in that row.
			int floor = elevator.GetFloorByIndex(i);
			elevatorRows[i].SetRowValues(elevator, floor, remove, add, entrance);
		}
	}

	public void HidePanel() { }

	public bool ObjectExistsInWorld() {
		return this.elevator != null && Singleton<BuildingController>.Instance.DoesObjectExistByReferenceID(elevator.ReferenceID, false, false);
	}

	public void UpdatePanel() { }
}
