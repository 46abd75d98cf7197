/*
 * Extends the room panel for baggage claim rooms. It adds a status message, buttons to connect or
 * clear the baggage bay link, a connection line to the linked bay, and a list of flight rows.
 * LoadPanel and ReloadObjectPanelPrefabChildren rebuild the messages, buttons and lines.
 * UpdatePanel destroys and re-creates the flight rows on every call. When several baggage claim
 * rooms are selected, the connect and remove actions apply to each of them; otherwise they apply
 * to the current room. Their callbacks then refresh the panel. HidePanel resets connection lines
 * and destroys the rows.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;

public class BaggageClaimAreaUI : RoomUI
{
	Transform scheduleList;
	/// <summary>
	/// One copy is instantiated under scheduleList for each matching flight, and it must carry a
	/// BaggageClaimAreaContainerUI.
	/// </summary>
	public GameObject baggageAreaClaimContainerPrefab;

	public override void Initialize()
	{
		base.Initialize ();
		scheduleList = transform.Find ("ContainerList/List");
		gameObject.SetActive (true);
	}

	public override void LoadPanel (PlaceableRoom baggageClaimArea)
	{
        base.LoadPanel (baggageClaimArea);
		ObjectPanelUI.Instance.Width = 0f;
		LoadButtonsAndMessages (baggageClaimArea);
		gameObject.SetActive (true);
	}

	public override void LoadButtonsAndMessages(PlaceableRoom room) {
		// Clearing first keeps repeated calls from stacking duplicate messages and buttons.
		ObjectPanelUI.Instance.DestroyAllObjectPanelUIPrefabChildren ();
		ObjectPanelUI.Instance.defaultButtonsPanel.Reset();

		BaggageClaimRoom baggageClaimRoom = room as BaggageClaimRoom;
		// For any other room type, the panel is left cleared: no messages, no buttons, and the
		// base version is not called.
		if (baggageClaimRoom == null) {
			return;
		}

		// Status rules: a deactivated room shows red; if the baggage system is off, gray; if
		// IsConnectedToBaggageBay is false, red; if it is true, the room's connectedToBaggageBay
		// field then picks green or red.
		bool connectedToBaggageBay = baggageClaimRoom.IsConnectedToBaggageBay();

		if (room.isActivated) {
			if (AirportController.Instance.AirportData.baggageHandlingSystemEnabled) {
				if(connectedToBaggageBay) {
					if (room.connectedToBaggageBay) {
						ObjectPanelUI.Instance.SpawnMessageDisplay (LocalizationManager.GetLocalizedValue ("StandUI.cs.key.31"), LocalizationManager.GetLocalizedValue ("BaggageClaimAreaUI.cs.key.3"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);
					} else {
						ObjectPanelUI.Instance.SpawnMessageDisplay (LocalizationManager.GetLocalizedValue ("BaggageClaimAreaUI.cs.key.4"), LocalizationManager.GetLocalizedValue ("BaggageClaimAreaUI.cs.key.5"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
					}
				} else {
					ObjectPanelUI.Instance.SpawnMessageDisplay (LocalizationManager.GetLocalizedValue ("StandUI.cs.key.31"), LocalizationManager.GetLocalizedValue ("BaggageClaimAreaUI.cs.key.7"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
				}	
		} else {
				ObjectPanelUI.Instance.SpawnMessageDisplay (LocalizationManager.GetLocalizedValue ("StandUI.cs.key.31"), LocalizationManager.GetLocalizedValue ("BaggageClaimAreaUI.cs.key.9"), SingletonNonDestroy<DataPlaceholderColors>.Instance.superLightGray);
			}

		} else {
			ObjectPanelUI.Instance.SpawnMessageDisplay (LocalizationManager.GetLocalizedValue ("StandUI.cs.key.31"), LocalizationManager.GetLocalizedValue ("BaggageClaimAreaUI.cs.key.11"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
		}

		// The connect button is always spawned. Its label key depends on the connection, and its
		// second key is empty while the room is not connected.
		ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton (SingletonNonDestroy<DataPlaceholderColors>.Instance.orange, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIBag, connectedToBaggageBay ? "BaggageClaimAreaUI.cs.key.12" : "BaggageClaimAreaUI.cs.key.13", connectedToBaggageBay ? "StandUI.cs.key.63" : "", ConnectToBaggageBay);

		if (connectedToBaggageBay) {
			ObjectPanelUI.Instance.defaultButtonsPanel.SpawnButton (SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIClearBaggageBay, "StandUI.cs.key.62", "StandUI.cs.key.63", RemoveCargoBayConnection);
		}

		// The base messages and buttons are added after this room's own ones.
		base.LoadButtonsAndMessages (baggageClaimRoom);
		LoadConnectionLines (baggageClaimRoom);
	}		

	protected override void SetRoomRequirementsText(PlaceableRoom room) {
		if (!room.RoomRequirementsMet ()) {
			// When requirements are unmet, the base text is replaced by this key followed by "
			// (3)".
			requirementsText.text = LocalizationManager.GetLocalizedValue ("RoomUI.cs.key.18") + " (3)";
			return;
		}
		base.SetRoomRequirementsText (room);
	}

	public void LoadConnectionLines (BaggageClaimRoom baggageClaimRoom) {
		// Clearing every line first leaves only this room's line on screen.
		ConnectionLineController.Instance.DestroyAllConnectionLines ();
		LoadSingleConnectionLines (baggageClaimRoom);
	}

	void LoadSingleConnectionLines (BaggageClaimRoom baggageClaimRoom) {
		// No line is drawn when the bay ID is null or empty, or when the bay cannot be resolved.
		// The color is red if the room or the bay is deactivated, gray if the baggage system is
		// off, and green otherwise.
		if (baggageClaimRoom.connectedCargoBayReferenceID != null && !baggageClaimRoom.connectedCargoBayReferenceID.Equals ("")) {
			Color connectionLineColor;
			CargoBayController cargoBay = baggageClaimRoom.GetConnectedBaggageBay ();
			if (cargoBay) {
				if (!baggageClaimRoom.isActivated || !cargoBay.isActivated) {
					connectionLineColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
				} else if (!AirportController.Instance.AirportData.baggageHandlingSystemEnabled) {
					connectionLineColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.superLightGray;
				} else {
					connectionLineColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
				}
                ConnectionLineController.Instance.SpawnStaticConnectionLine(baggageClaimRoom.Position, cargoBay.Position, connectionLineColor, 0.5f, false, false);
			}
		}
	}

	public override void UpdatePanel () {
		base.UpdatePanel ();
		// The rows are rebuilt from scratch on every update.
		GenerateContainers ();
	}

	public override void HidePanel ()
	{
		base.HidePanel ();
		ConnectionLineController.Instance.ResetConnectionLine ();
		DestroyContainers ();
	}

	void DestroyContainers () {
		// Unity's Destroy is deferred to the end of the frame, so childCount and the child indexes
		// stay stable while this loop runs.
		for (int i = 0; i < scheduleList.childCount; i++) {
			Destroy (scheduleList.GetChild (i).gameObject);
		}
	}

	public void ReloadObjectPanelPrefabChildren () {
		LoadButtonsAndMessages (getRoom ());
		LoadConnectionLines (getRoom () as BaggageClaimRoom);
	}

	public void GenerateContainers () {
		DestroyContainers ();
		DynamicArray<FlightModel> flights = AirTrafficController.Instance.flights;
		// A flight gets a row only if it is a commercial flight that is not completed, is
		// allocated, and names this room as its claim area.
		string currentRoomReferenceID = getRoom().ReferenceID;
		for (int i = 0; i < flights.Length; i++) {
			CommercialFlightModel flight = flights.array [i] as CommercialFlightModel;
			CommercialFlightModel properFlight;
			if (flight != null && (properFlight = flight).isCompleted == false && properFlight.isAllocated && !properFlight.cargoClaimAreaReferenceID.Equals ("") && properFlight.cargoClaimAreaReferenceID.Equals (currentRoomReferenceID)) {
                BaggageClaimAreaContainerUI temp = Instantiate (baggageAreaClaimContainerPrefab, scheduleList).GetComponent<BaggageClaimAreaContainerUI>();
                temp.Initialize ();
                // Each row shows the departure flight number, the destination airport code, the
                // claim icon and the recorded arrival time.
                temp.SetContainerValues (properFlight.departureFlightNbr, properFlight.departureRoute.ToAirport.airportIATACode, SingletonNonDestroy<DataPlaceholderPerson>.Instance.baggageClaimIcon, properFlight.recordedArrivalTime);
			}
		}
	}

	public void ConnectToBaggageBay () {
		BaggageClaimRoom[] multipleSelectedRooms;
		if (SelectionController.Instance.TryGetMultipleSelectedOfType<BaggageClaimRoom> (out multipleSelectedRooms)) {
			ConnectMultipleToBaggageBay(multipleSelectedRooms);
		} else {
			// The single-room path hands ReloadObjectPanelPrefabChildren to ObjectPanelUI as the
			// callback, so the buttons and lines are rebuilt after connecting.
			ObjectPanelUI.Instance.ConnectToConnectableObject (Enums.ConnectableObjectType.BaggageBay, getRoom().Position, getRoom() as IObjectConnectable, ReloadObjectPanelPrefabChildren);
		}
	}
	
	void ConnectMultipleToBaggageBay (BaggageClaimRoom[] rooms) {
		for (int i = 0; i < rooms.Length; i++) {
			// The loop index is copied so that each call gets its own index value.
			int tempIndex = i;
			ObjectPanelUI.Instance.ConnectMultipleToConnectableObject (Enums.ConnectableObjectType.BaggageBay, rooms [i].transform.position, rooms [i], SetMultipleSelectionUI, tempIndex);
		}
	}

	public void RemoveCargoBayConnection () {
		BaggageClaimRoom[] multipleSelectedRooms;
		if (SelectionController.Instance.TryGetMultipleSelectedOfType<BaggageClaimRoom> (out multipleSelectedRooms)) {
			RemoveMultipleBayConnections(multipleSelectedRooms);
		} else {
			// Each room's stored bay ID is used to remove that room's connection.
			ObjectPanelUI.Instance.RemoveConnectableObjectConnection((getRoom() as BaggageClaimRoom).connectedCargoBayReferenceID, getRoom() as IObjectConnectable, ReloadObjectPanelPrefabChildren);
		}
	}

	public void RemoveMultipleBayConnections(BaggageClaimRoom[] rooms) {
		for (int i = 0; i < rooms.Length; i++) {
			// The reload callback is passed once for each room removed.
			ObjectPanelUI.Instance.RemoveConnectableObjectConnection (rooms [i].connectedCargoBayReferenceID, rooms [i], ReloadObjectPanelPrefabChildren);
		}
	}

	public override void SetMultipleSelectionUI ()
	{
		base.SetMultipleSelectionUI ();
		BaggageClaimRoom[] multipleSelectedRooms;
		if(SelectionController.Instance.TryGetMultipleSelectedOfType<BaggageClaimRoom>(out multipleSelectedRooms)) {
			// With a multiple selection, a line is drawn for every selected room instead of only
			// the panel's room.
			ConnectionLineController.Instance.DestroyAllConnectionLines ();
			for(int i = 0 ; i < multipleSelectedRooms.Length ; i++) {
				LoadSingleConnectionLines (multipleSelectedRooms [i]);
			}
		}
	}
}
