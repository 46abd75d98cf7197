/*
 * Copies a placed room's state into plain fields so it can be saved. SetPlaceableRoomForSerializer
 * first fills the shared object fields through the base class. It then reads job-task state,
 * access rules, linked reference IDs and the room's rectangle from the live PlaceableRoom. The
 * regeneration time goes through Utils.GetStringFromDateTime because it is kept as a string. The
 * three properties only wrap the job-task fields.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class PlaceableRoomSerializable : PlaceableObjectSerializable, IJobTaskItemSerializer
{
	public Enums.RoomType roomType;

	public string businessReferenceID = "";

	public bool allowAllBusinessesOfType;

	public List<string> attachedCountersReferenceIDs;

	public string connectedCargoBayReferenceID;

	public Vector2 roomStartPos;

	public Vector2 roomEndPos;

	public Vector2 roomSize;

	public Enums.PersonType allowedPerson;

	public Enums.Gender allowedGender;

	public Enums.PersonWealthClass allowedWealthClass;

	public List<Enums.EmployeeType> allowedEmployeeTypes;

	public bool hasCreatedJobTasks;

	public string timeToRegenerateJobTasksString;

	public int nbrOfStationedEmployees;

	public bool HasCreatedJobTasks
	{
		get { return hasCreatedJobTasks; }
		set { hasCreatedJobTasks = value; }
	}

	public int NbrOfStationedEmployees
	{
		get { return nbrOfStationedEmployees; }
		set { nbrOfStationedEmployees = value; }
	}

	public string TimeToRegenerateJobTasksString
	{
		get { return timeToRegenerateJobTasksString; }
		set { timeToRegenerateJobTasksString = value; }
	}

	public void SetPlaceableRoomForSerializer(PlaceableRoom plr)
	{
		// The base fields are filled first. The room-specific assignments below only add to them.
		SetObjectForSerializer(plr);

		hasCreatedJobTasks = plr.HasCreatedJobTasks;
		timeToRegenerateJobTasksString = Utils.GetStringFromDateTime(plr.TimeToRegenerateJobTasks);
		nbrOfStationedEmployees = plr.NbrOfStationedEmployees;

		roomType = plr.roomType;
		businessReferenceID = plr.businessReferenceID;
		allowAllBusinessesOfType = plr.allowAllBusinessesOfType;
		// This assigns the desk ID list by reference, so the serializer and the room share one
		// list. allowedEmployeeTypes below is instead copied into a new list by ToList.
		attachedCountersReferenceIDs = plr.attachedDesksReferenceIDs;
		allowedPerson = plr.allowedPerson;
		allowedGender = plr.allowedGender;
		allowedWealthClass = plr.allowedWealthClass;
		allowedEmployeeTypes = plr.allowedEmployeeTypes.ToList();
		roomStartPos = plr.roomStartPos;
		roomEndPos = plr.roomEndPos;
		roomSize = plr.roomSize;
	}
}
