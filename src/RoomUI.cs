/*
 * Drives the side panel for one placed room or for a selection of several rooms. Initialize binds
 * the text fields once; LoadPanel then records the room behind getRoom, subscribes to its activate
 * and deactivate notifications and rebuilds the shared ObjectPanelUI buttons. Those notifications,
 * and the open, close and delete buttons, all lead back to LoadButtonsAndMessages and UpdatePanel,
 * which read the room again through getRoom. When SelectionController reports several selected
 * rooms, actions apply to every selected room and the text fields fall back to gray "N/A".
 * Initialize must run before LoadPanel.
 */
using System;
using TMPro;
using UnityEngine;

public class RoomUI : MonoBehaviour, IObjectPanel<PlaceableRoom>, IObserverOnActivate, IObserverOnDeactivate {
    /// <summary>
    /// Set by LoadPanel to a closure over the loaded room. Every later read of the current room,
    /// including the delete confirmation callback, goes through it.
    /// </summary>
    public Func<PlaceableRoom> getRoom;

    //Bindings
    private TextMeshProUGUI statusText;
    private TextMeshProUGUI sizeText;
    protected TextMeshProUGUI requirementsText;
    protected Transform dataDisplay;

    //Virtual Methods
    public virtual void Initialize() {
        // Every other binding in this class and its subclasses is found beneath DataDisplay, so
        // this lookup has to come first.
        dataDisplay = transform.Find("DataDisplay");
        statusText = dataDisplay.Find("StatusRow/StatusValueText").GetComponent<TextMeshProUGUI>();
        sizeText = dataDisplay.Find("SizeRow/SizeValueText").GetComponent<TextMeshProUGUI>();
        requirementsText = dataDisplay.Find("Requirements/RequirementsValueText").GetComponent<TextMeshProUGUI>();
    }

    public void NotifyOnActivate() {
        // Both notifications rebuild the buttons because the toggle button's color, label and
        // action depend on room.isActivated.
        LoadButtonsAndMessages(getRoom());
    }

    public void NotifyOnDeactivate() {
        LoadButtonsAndMessages(getRoom());
    }

    public virtual void LoadPanel(PlaceableRoom room) {
        getRoom = () => room;
        // HidePanel removes both of these subscriptions again.
        room.SubscribeToActivate(this);
        room.SubscribeToDeactivate(this);

        // Restores the white that UpdateMultipleUI replaces with light gray. UpdatePanel sets the
        // status color in every branch but never resets these two.
        requirementsText.color = Color.white;
        sizeText.color = Color.white;

        //Update buttons
        LoadButtonsAndMessages(room);
        SetRoomRequirementsText(room);

        Utils.AttemptEnableDisableGameObject(gameObject, true);

        // With several rooms selected, the single-room text just written is replaced by the
        // multi-selection placeholders.
        if (SelectionController.Instance.TryGetMultipleSelectedOfType<PlaceableRoom>(out PlaceableRoom[] rooms)) {
            UpdateMultipleUI();
        }
    }

    public virtual void LoadButtonsAndMessages(PlaceableRoom room) {
        //Destroy all
        if (room.roomType != Enums.RoomType.BaggageClaimArea) {
            // Baggage claim areas skip this clearing, so their buttons are spawned after whatever
            // children and default buttons are already on the panel.
            ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();
            ObjectPanelUI.Instance.defaultButtonsPanel.Reset();
        }

        //Spawn buttons
        ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGray, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIDemolition, "RoomUI.cs.key.5", () => { DeleteRoom(room); }, "", "");

        // The demolition button above is spawned for every room type, but food and shop rooms get
        // no open/close toggle.
        if (room.roomType != Enums.RoomType.FoodRoom && room.roomType != Enums.RoomType.ShopRoom) {
            Action buttonAction;
            // The closure captures room, so the button acts on the room shown when the buttons
            // were built. Example: an activated room gets a light green button whose action is
            // CloseRoom, and a deactivated one gets light red and OpenRoom.
            if (room.isActivated) {
                buttonAction = () => { CloseRoom(room); };
            }
            else {
                buttonAction = () => { OpenRoom(room); };
            }

            ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton(room.isActivated ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIToggle, room.isActivated ? "RoomUI.cs.key.6" : "RoomUI.cs.key.7", buttonAction, "", "");
        }
    }

    public virtual void UpdatePanel() {
        // While several rooms are selected, only the placeholders are written and the single-room
        // fields below are skipped.
        if (SelectionController.Instance.TryGetMultipleSelectedOfType<PlaceableRoom>(out PlaceableRoom[] rooms)) {
            UpdateMultipleUI();
            return;
        }

        PlaceableRoom room = getRoom();

        //Status
        if (room.isOperated) {
            // Status priority: an operated room shows green whatever its type. Otherwise a food or
            // shop room with a non-empty businessReferenceID shows orange during business open
            // hours and red outside them, and every other room shows red. Example: a shop with a
            // business assigned, not operated and outside open hours shows the red text.
            statusText.text = LocalizationManager.GetLocalizedValue("StandUI.cs.key.79");
            statusText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
        }
        else if ((room.roomType == Enums.RoomType.FoodRoom || room.roomType == Enums.RoomType.ShopRoom) && !room.businessReferenceID.Equals("")) {
            if(AirportController.isBusinessOpenHours) {
                statusText.text = LocalizationManager.GetLocalizedValue("RoomUI.cs.key.11");
                statusText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.orange;
            }
            else {
                statusText.text = LocalizationManager.GetLocalizedValue("RunwayUI.cs.key.29");
                statusText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
            }
        }
        else {
            statusText.text = LocalizationManager.GetLocalizedValue("RunwayUI.cs.key.29");
            statusText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
        }

        //Size
        sizeText.text = room.SizeAsText;

        SetRoomRequirementsText(room);
    }

    public virtual void UpdateMultipleUI() {
        // Clears the panel's spawned children, so no single-room buttons remain while several
        // rooms are selected.
        ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren();

        requirementsText.text = "N/A";
        requirementsText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGray;

        statusText.text = "N/A";
        statusText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGray;

        sizeText.text = "N/A";
        sizeText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGray;
    }

    public virtual void SetMultipleSelectionUI() {
        UpdateMultipleUI();
    }

    public virtual void HidePanel() {
        // Reverses the two subscriptions made in LoadPanel, so getRoom must already be set.
        getRoom().UnsubscribeFromActivate(this);
        getRoom().UnsubscribeFromDeactivate(this);
    }

    //Overridable Methods
    protected virtual void SetRoomRequirementsText(PlaceableRoom room) {
        requirementsText.text = LocalizationManager.GetLocalizedValue("RoomUI.cs.key.20");
    }

    //Methods
    public void OpenRoom(PlaceableRoom room) {
        // With several rooms selected, the room argument is ignored and the whole selection is
        // opened, after which the panel shows the multi-selection placeholders.
        if (SelectionController.Instance.TryGetMultipleSelectedOfType<PlaceableRoom>(out PlaceableRoom[] rooms)) {
            OpenMultipleRooms(rooms);

            SetMultipleSelectionUI();
            return;
        }

        // An already operated room is left as it is, but the buttons and panel are still refreshed
        // below.
        if (!room.isOperated) {
            if (room.RoomRequirementsMet()) {
                // Airline lounges go through ToggleDeskDependentActivation instead of
                // ToggleActivation. Closing uses the same split.
                if (room.roomType != Enums.RoomType.AirlineLounge) {
                    room.ToggleActivation(true, false, false);
                }
                else {
                    room.ToggleDeskDependentActivation(true);
                }
            }
            else {
                //Message error
                GameMessagePanelUI.Instance.ShowTextMiddle(LocalizationManager.GetLocalizedValue("RoomUI.cs.key.21"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, true, 1f);
            }
        }

        //Update panel
        LoadButtonsAndMessages(room);
        UpdatePanel();
    }

    public void OpenMultipleRooms(PlaceableRoom[] rooms) {
        for (int i = 0; i < rooms.Length; i++) {
            PlaceableRoom _room = rooms[i];
            // Rooms that are operated or fail their requirements are skipped with no message,
            // unlike the single-room error in OpenRoom.
            if (!_room.isOperated && _room.RoomRequirementsMet()) {
                if (_room.roomType != Enums.RoomType.AirlineLounge) {
                    _room.ToggleActivation(true, false, false);
                }
                else {
                    _room.ToggleDeskDependentActivation(true);
                }
            }
        }
    }

    public void CloseRoom(PlaceableRoom room) {
        if (SelectionController.Instance.TryGetMultipleSelectedOfType<PlaceableRoom>(out PlaceableRoom[] rooms)) {
            CloseMultipleRooms(rooms);

            SetMultipleSelectionUI();
            return;
        }

        // Closing has no requirement check and, unlike OpenRoom, also runs for operated rooms.
        if (room.roomType != Enums.RoomType.AirlineLounge) {
            room.ToggleActivation(false, false, false);
        }
        else {
            room.ToggleDeskDependentActivation(false);
        }

        //Update panel
        LoadButtonsAndMessages(room);
        UpdatePanel();
    }

    public void CloseMultipleRooms(PlaceableRoom[] rooms) {
        for (int i = 0; i < rooms.Length; i++) {
            if (rooms[i].roomType != Enums.RoomType.AirlineLounge) {
                rooms[i].ToggleActivation(false, false, false);
            }
            else {
                rooms[i].ToggleDeskDependentActivation(false);
            }
        }
    }

    public virtual void DeleteRoom(PlaceableRoom room) {
        // The room argument is not used. DeleteRoomCallback reads getRoom() and the selection only
        // when the player answers.
        DialogPanel.Instance.ShowQuestionPanel(DeleteRoomCallback, LocalizationManager.GetLocalizedValue("BusinessRoomUI.cs.key.24"), true);
    }

    protected void DeleteRoomCallback(bool result) {
        // A negative answer leaves every room unchanged and the panel open.
        if (result) {
            if (SelectionController.Instance.TryGetMultipleSelectedOfType<PlaceableRoom>(out PlaceableRoom[] rooms)) {
                DeleteMultipleRooms(rooms);
            }
            else {
                getRoom().DeleteRoom();
            }

            // After deletion the whole object panel is hidden.
            ObjectPanelUI.Instance.HidePanel();
        }
    }

    private void DeleteMultipleRooms(PlaceableRoom[] rooms) {
        for (int i = 0; i < rooms.Length; i++) {
            rooms[i].DeleteRoom();
        }
    }

    //Utility
    public bool ObjectExistsInWorld() {
        // True only when a room is loaded and BuildingController still finds an object with its
        // ReferenceID, so a deleted room reports false.
        return getRoom() != null && Singleton<BuildingController>.Instance.DoesObjectExistByReferenceID(getRoom().ReferenceID);
    }
}
