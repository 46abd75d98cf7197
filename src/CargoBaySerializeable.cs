/*
 * Copies a cargo bay controller's runtime state into plain serializable fields.
 * SetObjectForSerializer first lets the base class copy the shared placeable-item data. It then
 * copies the job-task flags, the loading and unloading progress with their flight and vehicle
 * reference IDs, and the departure cargo reference IDs. Last, it records one occupier reference ID
 * per parking space. The regeneration time is stored as text, because the fields hold only
 * strings, bools, ints and string lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CargoBaySerializeable : PlaceableItemSerializable, IJobTaskItemSerializer
{
	public List<string> designatedFlightReferenceIDs;

	public string currentLoadingFlightReferenceID;

	public bool loadingInProgress;

	public string currentUnloadingFlightReferenceID;

	public bool unloadingInProgress;

	public List<string> containedDepartureCargoReferenceIDs;

	public string currentLoadingVehicleReferenceID;

	public string currentUnloadingVehicleReferenceID;

	public bool hasCreatedJobTasks;

	public string timeToRegenerateJobTasksString;

	public int nbrOfStationedEmployees;

	/// <summary>
	/// Starts empty and is filled in parking-space order, so entry i belongs to the controller's
	/// parkingSpaces[i].
	/// </summary>
	public List<string> parkingSpaceOccupierReferenceIDs = new List<string>();

	public bool HasCreatedJobTasks { get => hasCreatedJobTasks; set => hasCreatedJobTasks = value; }

	public int NbrOfStationedEmployees { get => nbrOfStationedEmployees; set => nbrOfStationedEmployees = value; }

	public string TimeToRegenerateJobTasksString { get => timeToRegenerateJobTasksString; set => timeToRegenerateJobTasksString = value; }

	public void SetObjectForSerializer(CargoBayController baggageBay)
	{
		base.SetObjectForSerializer(baggageBay);
		hasCreatedJobTasks = baggageBay.HasCreatedJobTasks;
		// The DateTime is turned into a string through Utils.GetStringFromDateTime;
		// timeToRegenerateJobTasksString holds that text form.
		timeToRegenerateJobTasksString = Utils.GetStringFromDateTime(baggageBay.TimeToRegenerateJobTasks);
		nbrOfStationedEmployees = baggageBay.NbrOfStationedEmployees;
		loadingInProgress = baggageBay.loadingInProgress;
		currentLoadingFlightReferenceID = baggageBay.currentLoadingFlightReferenceID;
		unloadingInProgress = baggageBay.unloadingInProgress;
		currentUnloadingFlightReferenceID = baggageBay.currentUnloadingFlightReferenceID;
		containedDepartureCargoReferenceIDs = baggageBay.containedDepartureCargoReferenceIDs;
		currentLoadingVehicleReferenceID = baggageBay.currentLoadingVehicleReferenceID;
		currentUnloadingVehicleReferenceID = baggageBay.currentUnloadingVehicleReferenceID;
		for (int i = 0; i < baggageBay.parkingSpaces.Count; i++)
		{
			parkingSpaceOccupierReferenceIDs.Add(baggageBay.parkingSpaces[i].OccupyingVehicleReferenceID);
		}
	}
}
