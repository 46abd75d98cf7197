/*
 * Extends the room panel for staff rooms with a dropdown of staff-type toggles that edits which
 * employee types a room allows. Initialize spawns one StaffTypeContainerUI per room-assignable
 * staff type and hides the dropdown canvas. Opening the dropdown syncs the toggles from the loaded
 * room, and every toggle change goes to UpdateAllowedTypes, which writes to the loaded room or to
 * every selected room. The requirements text shows a separate message while the room's
 * requirements are unmet.
 */
using UnityEngine;
using UnityEngine.UI;

public class StaffRoomUI : RoomUI {
    //Variables
    UnityEngine.UI.Button clearAll;
    UnityEngine.UI.Button selectAll;
    private UnityEngine.UI.Button dropdownButton;
    private Transform contentTransform;
    private Canvas contentCanvas;

    private StaffTypeContainerUI[] staffContainers;

    //Inspector
    public GameObject staffTypeContainerPrefab;

    //Inherited methods
    public override void Initialize() {
        // Runs the RoomUI bindings first, because dataDisplay is found there.
        base.Initialize();
        contentTransform = dataDisplay.Find("Content");
        contentCanvas = contentTransform.GetComponent<Canvas>();

        dropdownButton = dataDisplay.Find("AllowedStaffTypesDropdown").GetComponent<Button>();
        dropdownButton.onClick.AddListener(ToggleDropdown);

        //Button management
        clearAll = dataDisplay.Find("Buttons").Find("ClearAllButton").GetComponent<Button>();
        selectAll = dataDisplay.Find("Buttons").Find("SelectAllButton").GetComponent<Button>();

        clearAll.onClick.AddListener(() => ToggleAll(false));
        selectAll.onClick.AddListener(() => ToggleAll(true));

        //Spawn the containers
        var getEmployeeTypes = Singleton<AirportController>.Instance.GetRoomAssignableStaff();
        // The array is sized from the returned list, so container i always matches
        // getEmployeeTypes[i].
        staffContainers = new StaffTypeContainerUI[getEmployeeTypes.Count];
        for (int i = 0; i < staffContainers.Length; i++) {
            GameObject container = Instantiate(staffTypeContainerPrefab, contentTransform);
            staffContainers[i] = container.GetComponent<StaffTypeContainerUI>();
            staffContainers[i].InitializeContainer();
            // Each container reports its changes through UpdateAllowedTypes.
            staffContainers[i].SetContainer(LocalizationManager.GetGenericKeyFromEnum(getEmployeeTypes[i], true), UpdateAllowedTypes, getEmployeeTypes[i]);
        }

        contentCanvas.enabled = false;
    }

    public override void LoadPanel(PlaceableRoom room) {
        //Custom width
        ObjectPanelUI.Instance.Width = 0;

        // Each room starts with the dropdown closed, and ToggleDropdown syncs the toggles only
        // when it opens.
        contentCanvas.enabled = false;

        base.LoadPanel(room);
    }

    public override void UpdatePanel() {
        base.UpdatePanel();
    }

    public override void HidePanel() {
        contentCanvas.enabled = false;
        
        base.HidePanel();
    }

    private void ToggleDropdown() {
        // Toggles are refreshed from the loaded room only when opening; closing just hides the
        // canvas.
        bool activateCanvas = !contentCanvas.enabled;
        if (activateCanvas) {
            //Update the toggles
            for (int i = 0; i < staffContainers.Length; i++) {
                staffContainers[i].SetToggle(getRoom().allowedEmployeeTypes.Contains(staffContainers[i].employeeType));
            }
        }

        contentCanvas.enabled = activateCanvas;
    }

    public void UpdateAllowedTypes(Enums.EmployeeType employeeType, bool status) {
        if (SelectionController.Instance.TryGetMultipleSelectedOfType<PlaceableRoom>(out PlaceableRoom[] rooms)) {
            UpdateMultipleAllowedTypes(rooms, employeeType, status);
        }
        else {
            getRoom().AddRemoveEmployeeToAllowanceList(employeeType, status);
        }
    }

    private void UpdateMultipleAllowedTypes(PlaceableRoom[] rooms, Enums.EmployeeType employeeType, bool status) {
        for (int i = 0; i < rooms.Length; i++) {
            rooms[i].AddRemoveEmployeeToAllowanceList(employeeType, status);
        }
    }

    /// <summary>
    /// Sets every container's toggle to the value and applies it. With several rooms selected it
    /// goes to each of them; otherwise it goes to the loaded room one type at a time.
    /// </summary>
    public void ToggleAll(bool value) {
        if (SelectionController.Instance.TryGetMultipleSelectedOfType<PlaceableRoom>(out PlaceableRoom[] rooms)) {
            ToggleMultipleAll(rooms, value);
        }
        else {
            for (int i = 0; i < staffContainers.Length; i++) {
                staffContainers[i].SetToggle(value);
                UpdateAllowedTypes(staffContainers[i].employeeType, value);
            }
        }
    }

    private void ToggleMultipleAll(PlaceableRoom[] rooms, bool value) {
        for (int i = 0; i < staffContainers.Length; i++) {
            staffContainers[i].SetToggle(value);
            UpdateMultipleAllowedTypes(rooms, staffContainers[i].employeeType, value);
        }
    }

    protected override void SetRoomRequirementsText(PlaceableRoom room) {
        // A room whose RoomRequirementsMet returns false shows the unmet text; otherwise the
        // RoomUI default text is used.
        if (!room.RoomRequirementsMet()) {
            requirementsText.text = LocalizationManager.GetLocalizedValue("RoomUI.cs.key.19");
        }
        else {
            base.SetRoomRequirementsText(room);
        }
    }
}
