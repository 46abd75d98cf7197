/*
 * Serializable data for a service vehicle, extending VehicleModel with its current activity,
 * details of its last failed activity, an ordered action list and string references to depots,
 * structures and its job task. Initialize runs the base setup, then makes a fresh action list and
 * blanks several references.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ServiceVehicleModel : VehicleModel
{
	public Enums.ServiceVehicleActivity currentActivity;
	public Enums.ServiceVehicleActivity recentFailedActivity;
	public bool recentFailedActivityCausedByPathError;
	public Vector3 recentFailedActivityStartPos;
	public Vector3 recentFailedActivityEndPos;
	public List<Enums.ServiceVehicleAction> currentActionDescriptionList;
	/// <summary>
	/// Reads the list directly, so Initialize must have created it first.
	/// </summary>
	public int ActionDescriptionCount { get { return currentActionDescriptionList.Count; } }
	public string currentFuelDepotReferenceID = "";
	public string currentCateringDepotReferenceID = "";
	public string currentWasteDepotReferenceID = "";
	public string currentDeicingFluidDepotReferenceID = "";
	public string currentTransitStructureReferenceID = "";
	public string currentCargoBayReferenceID = "";
	public string currentJobTaskReferenceID = "";
	public int currentJobTaskObjectReferenceIDIndex;
	public int assignedTerminalNbr; // Terminal index for service vehicles
	public bool completeJobTaskThroughWorldExit;

	public int vehicleNbr;

	public override void Initialize()
	{
		base.Initialize();

		// Replaces any earlier list, dropping previous actions.
		currentActionDescriptionList = new List<Enums.ServiceVehicleAction>();
		currentJobTaskReferenceID = "";
		currentJobTaskObjectReferenceIDIndex = 0;
		currentFuelDepotReferenceID = "";
		currentCateringDepotReferenceID = "";
		currentWasteDepotReferenceID = "";
		currentTransitStructureReferenceID = "";
		currentCargoBayReferenceID = "";
		vehicleNbr = Utils.RandomRangeI(0f, 99f);
	}

	public void AddToActionList(Enums.ServiceVehicleAction action, bool allowDuplicates = false)
	{
		// By default an action already present is skipped: with [A,B], adding A leaves [A,B],
		// while allowDuplicates gives [A,B,A].
		if (allowDuplicates || currentActionDescriptionList.Contains(action) == false)
			currentActionDescriptionList.Add(action);
	}

	/// <summary>
	/// Index must be from 0 to Count, or List.Insert throws.
	/// </summary>
	public void InstertActionAt(Enums.ServiceVehicleAction action, int index)
	{
		if (currentActionDescriptionList.Contains(action) == false)
			currentActionDescriptionList.Insert(index, action);
	}

	public void ClearActionList()
	{
		currentActionDescriptionList.Clear();
	}

	public void RemoveActionDuplicates()
	{
		// Keeps each action's first occurrence in order, so [A,B,A,C] becomes [A,B,C]; holders of
		// the old list reference don't see the change.
		List<Enums.ServiceVehicleAction> newList = new List<Enums.ServiceVehicleAction>();

		for (int i = 0; i < currentActionDescriptionList.Count; i++)
		{
			Enums.ServiceVehicleAction action = currentActionDescriptionList[i];
			if (!newList.Contains(action))
				newList.Add(action);
		}

		currentActionDescriptionList = newList;
	}
}
