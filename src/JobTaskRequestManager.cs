/*
 * Turns service requests from flights and airport objects into job tasks on the JobTaskController
 * singleton. For each request it chooses the vehicle or employee type, the task type, the start
 * time, the reference IDs and the start position. Flight requests need a flight with a stand (or a
 * hangar, for hangar pushback) and return quietly otherwise. Several requests take
 * isPerformingSafteyCheck, which skips creation when JobTaskController already reports a matching
 * task. Most vehicle tasks start now at the stand's serviceVehicleEntryPosition, while remote
 * boarding, cargo loading, boarding and check-in work out their own times and positions. The class
 * keeps no state of its own and only writes completion flags on the flight models.
 */
using static Enums;
using System;
using System.Collections.Generic;
using UnityEngine;

public static class JobTaskRequestManager
{
	/// <summary>
	/// Sends one fuel truck that matches the fuel type to the stand entry point, with a fixed
	/// one-hour span as the second argument where most other requests pass the turnaround time.
	/// There is no duplicate check, so each call adds another task.
	/// </summary>
	public static void RequestRefueling(FlightModel cfm, Enums.FuelType fuelType)
	{
		if (!FlightAndStandExists(cfm))
		{
			return;
		}
		// The Avgas truck is the default, so any fuel type other than Avgas100LL and JetA1 also
		// gets the Avgas truck.
		VehicleType requestedVehicle = VehicleType.FuelTruckAvgas100LL;
		if (fuelType != FuelType.Avgas100LL)
		{
			if (fuelType == FuelType.JetA1)
				requestedVehicle = VehicleType.FuelTruckJetA1;
		}
		else
			requestedVehicle = VehicleType.FuelTruckAvgas100LL;
		JobTaskController.Instance.CreateGenericFlightJobTask(TimeController.Instance.GetCurrentContinuousTimeAsTimeSpan(), new TimeSpan(1, 0, 0), cfm.referenceID, TravelDirection.Unspecified, requestedVehicle, VehicleJobTaskType.RefuelAircraft, new string[] { cfm.Stand.ReferenceID }, true, cfm.Stand.serviceVehicleEntryPosition.position, cfm.Stand.serviceVehicleEntryPosition.eulerAngles, true, false, TrailerType.Unspecified, 0);
	}

	public static void RequestCatering(FlightModel cfm)
	{
		if (!FlightAndStandExists(cfm))
		{
			return;
		}

		// Large aircraft get two catering trucks and others one, and onlyUseOneCateringTruck caps
		// this at one. The loop index goes in as the last argument, so two trucks get 0 and 1.
		int nbrOfTrucks = cfm.Aircraft.am.weightClass == ThreeStepScale.Large ? 2 : 1;
		if (cfm.Aircraft.onlyUseOneCateringTruck)
			nbrOfTrucks = 1;

		for (int i = 0; i < nbrOfTrucks; i++)
		{
			JobTaskController.Instance.CreateGenericFlightJobTask(TimeController.Instance.GetCurrentContinuousTimeAsTimeSpan(), new TimeSpan(1, 0, 0), cfm.referenceID, TravelDirection.Unspecified, VehicleType.CateringTruck, VehicleJobTaskType.CaterAircraft, new string[] { cfm.Stand.ReferenceID }, true, cfm.Stand.serviceVehicleEntryPosition.position, cfm.Stand.serviceVehicleEntryPosition.eulerAngles, true, false, TrailerType.Unspecified, 0, i);
		}
	}

	public static void RequestAircraftCabinCleaning(FlightModel cfm)
	{
		if (!FlightAndStandExists(cfm))
		{
			return;
		}
		JobTaskController.Instance.CreateGenericFlightJobTask(TimeController.Instance.GetCurrentContinuousTimeAsTimeSpan(), new TimeSpan(1, 0, 0), cfm.referenceID, TravelDirection.Unspecified, VehicleType.AircraftCabinCleaningTruck, VehicleJobTaskType.CleanAircraftCabin, new string[] { cfm.Stand.ReferenceID }, true, cfm.Stand.serviceVehicleEntryPosition.position, cfm.Stand.serviceVehicleEntryPosition.eulerAngles, true, false, TrailerType.Unspecified, 0);
	}

	/// <summary>
	/// Stair trucks are held for the whole turnaround time rather than one hour, starting from now.
	/// </summary>
	public static void RequestStairAccess(CommercialFlightModel cfm, bool isPerformingSafteyCheck)
	{
		if (!FlightAndStandExists(cfm))
		{
			return;
		}
		// With the safety check, an existing stair task on this stand for this flight stops the
		// request; otherwise the completion flag is reset so the service counts as pending again.
		// Without the check neither happens.
		if (isPerformingSafteyCheck)
		{
			if (JobTaskController.Instance.CheckIfJobTaskExists(cfm.Stand.ReferenceID, cfm.referenceID, VehicleJobTaskType.AircraftStairAccess))
				return;
			cfm.stairAccessServiceCompleted = false;
		}

		// The count follows the same rule as catering, but the cap to one truck comes from
		// onlyUseOneJetway.
		int nbrOfTrucks = cfm.Aircraft.am.weightClass == ThreeStepScale.Large ? 2 : 1;
		if (cfm.Aircraft.onlyUseOneJetway)
			nbrOfTrucks = 1;

		// A coin flip picks which tag index the first truck gets, and the flag flips after each
		// truck. With two trucks a true start gives indices 1 then 0, and a false start gives 0
		// then 1. With one truck the index is always 0.
		bool assignToRight = Utils.ChanceOccured(0.5f);

		for (int i = 0; i < nbrOfTrucks; i++)
		{
			int vehicleTagIndex = nbrOfTrucks > 1 && assignToRight ? 1 : 0;
			JobTaskController.Instance.CreateGenericFlightJobTask(TimeController.Instance.GetCurrentContinuousTimeAsTimeSpan(), cfm.TurnaroundTime, cfm.referenceID, TravelDirection.Unspecified, VehicleType.StairTruck, VehicleJobTaskType.AircraftStairAccess, new string[] { cfm.Stand.ReferenceID }, true, cfm.Stand.serviceVehicleEntryPosition.position, cfm.Stand.serviceVehicleEntryPosition.eulerAngles, true, false, TrailerType.Unspecified, 0, vehicleTagIndex);
			assignToRight = !assignToRight;
		}
	}

	/// <summary>
	/// The task names the transit structure first and the stand second, and its direction is
	/// Arrival.
	/// </summary>
	public static void RequestRampAgentTransferToRemoteStand(CommercialFlightModel cfm, TransitStructureController transitStructure, bool isPerformingSafteyCheck)
	{
		if (!FlightAndStandExists(cfm) || transitStructure == null)
		{
			return;
		}
		if (isPerformingSafteyCheck)
		{
			if (JobTaskController.Instance.CheckIfJobTaskExists(new List<string>() { transitStructure.ReferenceID, cfm.Stand.ReferenceID }, cfm.referenceID, VehicleJobTaskType.RampAgentToStandTransfer))
				return;
		}
		JobTaskController.Instance.CreateGenericFlightJobTask(TimeController.Instance.GetCurrentContinuousTimeAsTimeSpan(), cfm.TurnaroundTime, cfm.referenceID, TravelDirection.Arrival, VehicleType.ServiceCar, VehicleJobTaskType.RampAgentToStandTransfer, new string[] { transitStructure.ReferenceID, cfm.Stand.ReferenceID }, true, cfm.Stand.serviceVehicleEntryPosition.position, cfm.Stand.serviceVehicleEntryPosition.eulerAngles, true, false, TrailerType.Unspecified, 0);
	}

	public static void RequestRampAgentTransferFromRemoteStand(CommercialFlightModel cfm, TransitStructureController transitStructure)
	{
		if (!FlightAndStandExists(cfm) || transitStructure == null)
		{
			return;
		}
		// Unlike the transfer to the stand, this one always checks for an existing task with the
		// same two references, with no flag to turn the check off.
		if (!JobTaskController.Instance.CheckIfJobTaskExists(new List<string>()
		{
			transitStructure.ReferenceID,
			cfm.Stand.ReferenceID
		}, cfm.referenceID, VehicleJobTaskType.RampAgentFromStandTransfer))
		{
			// The start point comes from the transit structure rather than the stand, and its z
			// component is overwritten with the structure's floor number. The rotation is zero.
			Vector3 entryExitPoint = transitStructure.GetEntryExitPoint(VehicleType.ServiceCar, TravelDirection.Arrival, -1);
			entryExitPoint.z = (float)transitStructure.Floor;
			JobTaskController.Instance.CreateGenericFlightJobTask(TimeController.Instance.GetCurrentContinuousTimeAsTimeSpan(), cfm.TurnaroundTime, cfm.referenceID, TravelDirection.Departure, VehicleType.ServiceCar, VehicleJobTaskType.RampAgentFromStandTransfer, new string[]
			{
				transitStructure.ReferenceID,
				cfm.Stand.ReferenceID
			}, true, entryExitPoint, Vector3.zero, true, false, TrailerType.Unspecified, 0);
		}
	}

	/// <summary>
	/// Shuttle buses are sent from the stand toward the transit structure, in that reference order,
	/// which is the reverse of the ramp agent transfer.
	/// </summary>
	public static void RequestRemoteDeboarding(CommercialFlightModel cfm, TransitStructureController transitStructure, bool isPerformingSafteyCheck)
	{
		if (!FlightAndStandExists(cfm) || transitStructure == null)
		{
			return;
		}
		if (isPerformingSafteyCheck)
		{
			if (JobTaskController.Instance.CheckIfJobTaskExists(cfm.Stand.ReferenceID, cfm.referenceID, VehicleJobTaskType.RemoteDeboardAircraft))
				return;
		}

		if (cfm.remoteDeboardingCompleted && !cfm.deboardingCompleted)  // Reset status flag if the whole deboarding process was not completed in spite of remote deboarding. 
			cfm.remoteDeboardingCompleted = false;

		// Large aircraft get two buses unless onlyUseOneJetway is set. Each bus gets its loop
		// index as the last argument.
		int nbrOfBuses = cfm.Aircraft.am.weightClass == ThreeStepScale.Large ? 2 : 1;
		if (cfm.Aircraft.onlyUseOneJetway)
			nbrOfBuses = 1;

		for (int i = 0; i < nbrOfBuses; i++)
		{
			JobTaskController.Instance.CreateGenericFlightJobTask(TimeController.Instance.GetCurrentContinuousTimeAsTimeSpan(), cfm.TurnaroundTime, cfm.referenceID, TravelDirection.Arrival, VehicleType.AirsideShuttleBus, VehicleJobTaskType.RemoteDeboardAircraft, new string[] { cfm.Stand.ReferenceID, transitStructure.ReferenceID }, true, cfm.Stand.serviceVehicleEntryPosition.position, cfm.Stand.serviceVehicleEntryPosition.eulerAngles, true, false, TrailerType.Unspecified, 0, i);
		}
	}

	/// <summary>
	/// There is no duplicate check here, and a single bus is requested whatever the aircraft size.
	/// </summary>
	public static void RequestRemoteBoarding(CommercialFlightModel cfm, TransitStructureController transitStructure)
	{
		if (!FlightAndStandExists(cfm) || transitStructure == null)
		{
			return;
		}
		// The bus starts at the transit structure's entry/exit point, with z carrying the floor
		// number.
		Vector3 entryExitPoint = transitStructure.GetEntryExitPoint(VehicleType.AirsideShuttleBus, TravelDirection.Arrival, -1);
		entryExitPoint.z = (float)transitStructure.Floor;

		// The start is set before boarding opens: 60 minutes earlier for a large flight and 30
		// otherwise, so boarding at 14:00 gives 13:00 or 13:30. The size is read from
		// cfm.weightClass here, not from the aircraft model. The last argument is -1 rather than a
		// loop index.
		JobTaskController.Instance.CreateGenericFlightJobTask(cfm.BoardingOpenTime.Subtract(new TimeSpan(0, cfm.weightClass == ThreeStepScale.Large ? 60 : 30, 0)), cfm.TurnaroundTime, cfm.referenceID, TravelDirection.Departure, VehicleType.AirsideShuttleBus, VehicleJobTaskType.RemoteBoardAircraft, new string[] { cfm.Stand.ReferenceID, transitStructure.ReferenceID }, true, entryExitPoint, Vector3.zero, true, false, TrailerType.Unspecified, 0, -1);
	}

	public static void RequestCargoTransferAssistance(CommercialFlightModel cfm)
	{
		if (!FlightAndStandExists(cfm))
		{
			return;
		}
		// The vehicle follows the task type: the large task uses a large belt loader, the normal
		// task a belt loader. Aircraft flagged doNotUseULD always get a belt loader on the normal
		// task type, even if they are large.
		VehicleJobTaskType jobTaskType = cfm.Aircraft.am.weightClass == ThreeStepScale.Large ? VehicleJobTaskType.TransferLargeAircraftCargo : VehicleJobTaskType.TransferAircraftCargo;
		VehicleType requestedVehicle = jobTaskType == VehicleJobTaskType.TransferLargeAircraftCargo ? VehicleType.LargeBeltLoaderTruck : VehicleType.BeltLoaderTruck;

		if (cfm.Aircraft.doNotUseULD)
		{
			requestedVehicle = VehicleType.BeltLoaderTruck;
			jobTaskType = VehicleJobTaskType.TransferAircraftCargo;
		}

		JobTaskController.Instance.CreateGenericFlightJobTask(TimeController.Instance.GetCurrentContinuousTimeAsTimeSpan(), cfm.TurnaroundTime, cfm.referenceID, TravelDirection.Unspecified, requestedVehicle, jobTaskType, new string[] { cfm.Stand.ReferenceID }, true, cfm.Stand.serviceVehicleEntryPosition.position, cfm.Stand.serviceVehicleEntryPosition.eulerAngles, true, false, TrailerType.Unspecified, 0);
	}

	public static void RequestCargoUnloading(CommercialFlightModel cfm, CargoBayController baggageBay)
	{
		if (!FlightAndStandExists(cfm))
		{
			return;
		}
		// The trailer count is 65% of arriving passengers, truncated, divided by 40 with rounding
		// up, and floored at 1. The call then caps it at 5. For example, 150 passengers give 97,
		// which gives 3 trailers, and 400 passengers give 260, which gives 7 and is capped to 5.
		// Zero passengers still get 1 trailer.
		int nbrOfTrailers = Utils.ClampMin(Utils.DivideRoundingUp((int)(cfm.currentTotalNbrOfArrivingPassengers * 0.65f), 40), 1);
		// Large aircraft use ULD carts unless doNotUseULD forces baggage carts, matching the belt
		// loader choice in RequestCargoTransferAssistance.
		TrailerType requestedTrailerType = cfm.Aircraft.am.weightClass == ThreeStepScale.Large ? TrailerType.ULDCart : TrailerType.BaggageCart;

		if (cfm.Aircraft.doNotUseULD)
			requestedTrailerType = TrailerType.BaggageCart;

		// The second argument reads the turnaroundTime field directly, and the references run from
		// the stand to the baggage bay.
		JobTaskController.Instance.CreateGenericFlightJobTask(TimeController.Instance.GetCurrentContinuousTimeAsTimeSpan(), cfm.turnaroundTime, cfm.referenceID, TravelDirection.Arrival, VehicleType.ServiceTruck, VehicleJobTaskType.UnloadAircraftCargo, new string[] { cfm.Stand.ReferenceID, baggageBay.ReferenceID }, true, cfm.Stand.serviceVehicleEntryPosition.position, cfm.Stand.serviceVehicleEntryPosition.eulerAngles, true, true, requestedTrailerType, Utils.ClampMax(nbrOfTrailers, 5), 0, true);
	}

	public static void RequestCargoLoading(CommercialFlightModel cfm)
	{
		if (!FlightAndStandExists(cfm))
		{
			return;
		}
		// Loading starts at the departure cargo bay's loading entry point, with z set to the bay
		// floor, instead of at the stand. The trailer count uses departing passengers with the
		// same formula as unloading.
		Transform t = cfm.DepartureCargoBay.vehicleEntryPointLoading;
		var spawnPos = Utils.SetZ(t.position, cfm.DepartureCargoBay.Floor);
		int nbrOfTrailers = Utils.ClampMin(Utils.DivideRoundingUp((int)(cfm.currentTotalNbrOfDepartingPassengers * 0.65f), 40), 1);
		TrailerType requestedTrailerType = cfm.Aircraft.am.weightClass == ThreeStepScale.Large ? TrailerType.ULDCart : TrailerType.BaggageCart;

		if (cfm.Aircraft.doNotUseULD)
			requestedTrailerType = TrailerType.BaggageCart;

		// The start time is the recorded arrival plus half the whole hours of turnaround, using
		// integer division; minutes of turnaround are ignored. Arrival at 10:20:05 with 3h
		// turnaround gives 11:20:05, while 1h30 gives 1/2 = 0 and so 10:20:05. Hours past 23 just
		// give a span longer than a day.
		JobTaskController.Instance.CreateGenericFlightJobTask(new TimeSpan(cfm.recordedArrivalTime.Hour + cfm.TurnaroundTime.Hours / 2, cfm.recordedArrivalTime.Minute, cfm.recordedArrivalTime.Second), cfm.TurnaroundTime, cfm.referenceID, TravelDirection.Departure, VehicleType.ServiceTruck, VehicleJobTaskType.LoadAircraftCargo, new string[] { cfm.Stand.ReferenceID, cfm.DepartureCargoBay.ReferenceID }, true, spawnPos, t.eulerAngles, true, true, requestedTrailerType, Utils.ClampMax(nbrOfTrailers, 5), 0);
	}

	/// <summary>
	/// The location is the hangar when isHangarPushback is set and the stand otherwise. Both the
	/// precondition and every reference and position below follow that choice.
	/// </summary>
	public static void RequestPushback(FlightModel fm, bool isPerformingSafteyCheck, bool isHangarPushback)
	{
		if ((!isHangarPushback && !FlightAndStandExists(fm)) || (isHangarPushback && !FlightAndHangarExists(fm)))
		{
			return;
		}

		// Weight class alone picks the task and truck, and the safety check looks for that same
		// task type, so a large pushback is only matched against large pushback tasks.
		VehicleJobTaskType jobTaskType = fm.Aircraft.am.weightClass == ThreeStepScale.Large ? VehicleJobTaskType.PushbackLargeAircraft : VehicleJobTaskType.PushbackAircraft;
		VehicleType requestedVehicle = jobTaskType == VehicleJobTaskType.PushbackLargeAircraft ? VehicleType.LargePushbackTruck : VehicleType.PushbackTruck;

		if (isPerformingSafteyCheck)
		{
			if (JobTaskController.Instance.CheckIfJobTaskExists(isHangarPushback ? fm.Hangar.ReferenceID : fm.Stand.ReferenceID, fm.referenceID, jobTaskType))
				return;
		}

		JobTaskController.Instance.CreateGenericFlightJobTask(TimeController.Instance.GetCurrentContinuousTimeAsTimeSpan(), fm.TurnaroundTime, fm.referenceID, TravelDirection.Unspecified, requestedVehicle, jobTaskType, new string[] { isHangarPushback ? fm.Hangar.ReferenceID : fm.Stand.ReferenceID }, true, isHangarPushback ? fm.Hangar.serviceVehicleEntryPosition.position : fm.Stand.serviceVehicleEntryPosition.position, isHangarPushback ? fm.Hangar.serviceVehicleEntryPosition.eulerAngles : fm.Stand.serviceVehicleEntryPosition.eulerAngles, true, false, TrailerType.Unspecified, 0);
	}

	/// <summary>
	/// An ambulance or police car follows the same pattern: the duplicate check goes through the
	/// list overload with only the stand reference, and the task runs in the Arrival direction.
	/// </summary>
	public static void RequestSecurityAssistance(FlightModel fm, bool isPerformingSafteyCheck)
	{
		if (!FlightAndStandExists(fm))
		{
			return;
		}
		if (isPerformingSafteyCheck)
		{
			if (JobTaskController.Instance.CheckIfJobTaskExists(new List<string>() { fm.Stand.ReferenceID }, fm.referenceID, VehicleJobTaskType.HandleSecurityEmergency))
				return;
		}
		JobTaskController.Instance.CreateGenericFlightJobTask(TimeController.Instance.GetCurrentContinuousTimeAsTimeSpan(), fm.TurnaroundTime, fm.referenceID, TravelDirection.Arrival, VehicleType.AirportPoliceCar, VehicleJobTaskType.HandleSecurityEmergency, new string[] { fm.Stand.ReferenceID }, true, fm.Stand.serviceVehicleEntryPosition.position, fm.Stand.serviceVehicleEntryPosition.eulerAngles, true, false, TrailerType.Unspecified, 0);
	}

	public static void RequestMedicalAssistance(FlightModel fm, bool isPerformingSafteyCheck)
	{
		if (!FlightAndStandExists(fm))
		{
			return;
		}
		if (isPerformingSafteyCheck)
		{
			if (JobTaskController.Instance.CheckIfJobTaskExists(new List<string>() { fm.Stand.ReferenceID }, fm.referenceID, VehicleJobTaskType.HandleMedicalEmergency))
				return;
		}
		JobTaskController.Instance.CreateGenericFlightJobTask(TimeController.Instance.GetCurrentContinuousTimeAsTimeSpan(), fm.TurnaroundTime, fm.referenceID, TravelDirection.Arrival, VehicleType.Ambulance, VehicleJobTaskType.HandleMedicalEmergency, new string[] { fm.Stand.ReferenceID }, true, fm.Stand.serviceVehicleEntryPosition.position, fm.Stand.serviceVehicleEntryPosition.eulerAngles, true, false, TrailerType.Unspecified, 0);
	}

	public static void RequestExtinguishing(FlightModel fm, bool isPerformingSafteyCheck)
	{
		// A fire truck needs an assigned runway as well as a stand, so a flight without a stand
		// gets no fire truck even though non-commercial tasks only reference the runway.
		if (!FlightAndStandExists(fm) || !fm.Aircraft.RunwayIsAssigned)
		{
			return;
		}

		RunwayModel runway = fm.Runway;
		StandModel stand = fm.Stand;
		if (isPerformingSafteyCheck)
		{
			if (JobTaskController.Instance.CheckIfJobTaskExists(new List<string>()
			{
				runway.ReferenceID,
				stand.ReferenceID
			}, fm.referenceID, VehicleJobTaskType.ExtinguishFire))
				return;
		}

		// Commercial flights reference both runway and stand, and other flight types reference
		// only the runway.
		bool commercialFlight = fm.flightType == FlightType.Commercial;
		// The task starts at the runway with zero rotation, not at the stand entry point.
		JobTaskController.Instance.CreateGenericFlightJobTask(TimeController.Instance.GetCurrentContinuousTimeAsTimeSpan(), fm.TurnaroundTime, fm.referenceID, TravelDirection.Arrival, VehicleType.FireTruck, VehicleJobTaskType.ExtinguishFire, commercialFlight ? new string[] { runway.ReferenceID, stand.ReferenceID } : new string[] { runway.ReferenceID }, true, runway.FloorPosition, new Vector3(), true, false, TrailerType.Unspecified, 0);
	}

	/// <summary>
	/// Returns false when the flight or stand is missing or a round is already under way. Otherwise
	/// it returns true only if at least one agent was requested. Note that the stand argument, not
	/// cfm.Stand, supplies the reference and positions.
	/// </summary>
	public static bool RequestRampAgentService(CommercialFlightModel cfm, StandModel stand, int numberOfAgents, bool isPerformingSafteyCheck)
	{
		if (!FlightAndStandExists(cfm))
		{
			return false;
		}
		if (isPerformingSafteyCheck)
		{
			if (JobTaskController.Instance.CheckIfJobTaskExists(cfm.referenceID, EmployeeJobTaskType.ServiceRound, false, false))    // Do not consider remote duties as active duty here. Just check if a round is on going.
				return false;
		}

		// Agent i starts at rampAgentIdlePositions[i], so numberOfAgents must not exceed the
		// number of idle positions on that stand. Each task spans turnaround minus 30 minutes.
		for (int i = 0; i < numberOfAgents; i++)
		{
			JobTaskController.Instance.CreateGenericFlightJobTask(TimeController.Instance.GetCurrentContinuousTime(), cfm.TurnaroundTime.Add(new TimeSpan(0, -30, 0)), cfm.referenceID, TravelDirection.Unspecified, EmployeeType.RampAgent, EmployeeJobTaskType.ServiceRound, new string[] { stand.ReferenceID }, false, stand.rampAgentIdlePositions[i].position, stand.rampAgentIdlePositions[i].eulerAngles, GenericZoneType.SecureZone);
		}
		return numberOfAgents > 0;
	}

	/// <summary>
	/// Returns false only when the flight or stand is missing or boarding is already under way, so
	/// it still returns true when no agent task was created.
	/// </summary>
	public static bool RequestBoarding(CommercialFlightModel cfm, BoardingDeskController boardingDesk, bool isPerformingSafteyCheck)
	{
		if (!FlightAndStandExists(cfm))
		{
			return false;
		}
		if (isPerformingSafteyCheck)
		{
			if (JobTaskController.Instance.CheckIfJobTaskExists(cfm.referenceID, EmployeeJobTaskType.BoardingDesk, false, false))    // Do not consider remote duties as active duty here. Just check if boarding is on going.
				return false;
		}

		// One agent task goes to each employee interaction point, up to the number of stationed
		// employees. Three points with two stationed employees give tasks for points 0 and 1.
		for (int i = 0; i < boardingDesk.GetNbrOfInteractionPointsByPersonType(PersonType.Employee); i++)
		{
			if (i >= boardingDesk.NbrOfStationedEmployees)
				break;

			Transform interactionPoint = boardingDesk.GetInteractionPointByIndexAndPersonType(i, PersonType.Employee);
			Vector3 position = interactionPoint.position;
			// The interaction point's z is replaced with the desk floor, and the task runs from
			// boarding open for the boarding duration in the secure zone.
			position.z = boardingDesk.Floor;
			JobTaskController.Instance.CreateGenericFlightJobTask(cfm.BoardingOpenTime, cfm.boardingDuration, cfm.referenceID, TravelDirection.Departure, EmployeeType.PassengerServiceAgent, EmployeeJobTaskType.BoardingDesk, new string[] { boardingDesk.ReferenceID }, false, position, interactionPoint.eulerAngles, GenericZoneType.SecureZone);
		}
		return true;
	}

	/// <summary>
	/// Check-in follows the boarding desk pattern but has no duplicate check and no result. The
	/// task starts at check-in open, lasts for the check-in duration, and uses the open zone.
	/// </summary>
	public static void RequestCheckInService(CommercialFlightModel cfm, CheckInDeskController checkInDesk)
	{
		if (!FlightAndStandExists(cfm))
		{
			return;
		}

		int nbrOfCheckInEmployees = checkInDesk.GetNbrOfInteractionPointsByPersonType(PersonType.Employee);
		for (int i = 0; i < nbrOfCheckInEmployees; i++)
		{
			if (i >= checkInDesk.NbrOfStationedEmployees)
				break;

			Transform interactionPoint = checkInDesk.GetInteractionPointByIndexAndPersonType(i, PersonType.Employee);
			Vector3 position = interactionPoint.position;
			position.z = checkInDesk.Floor;
			JobTaskController.Instance.CreateGenericFlightJobTask(cfm.CheckInOpenTime, cfm.checkInDuration, cfm.referenceID, TravelDirection.Departure, EmployeeType.PassengerServiceAgent, EmployeeJobTaskType.CheckInDesk, new string[] { checkInDesk.ReferenceID }, false, position, interactionPoint.eulerAngles, GenericZoneType.OpenZone);
		}
	}

	/// <summary>
	/// Only one maintenance task per object reference is kept, found through the existence check
	/// before creating a one-off task for a service technician.
	/// </summary>
	public static void RequestObjectMaintenance(string objectReferenceID, Vector3 objectPosition, GenericZoneType genericZoneType = GenericZoneType.GlobalZone)
	{
		if (!JobTaskController.Instance.CheckIfJobTaskExists(objectReferenceID, EmployeeJobTaskType.ObjectMaintenance, true))
		{
			JobTaskController.Instance.CreateGenericJobTask(TimeController.Instance.GetCurrentContinuousTimeAsTimeSpan(), JobTaskOccuranceType.Once, "", EmployeeType.ServiceTechnician, EmployeeJobTaskType.ObjectMaintenance, new string[] { objectReferenceID }, false, objectPosition, Vector3.zero, genericZoneType);
		}
	}

	/// <summary>
	/// Same pattern as maintenance, but it assigns a janitor to clean the object.
	/// </summary>
	public static void RequestObjectCleaning(string objectReferenceID, Vector3 objectPosition, GenericZoneType genericZoneType = GenericZoneType.GlobalZone)
	{
		if (!JobTaskController.Instance.CheckIfJobTaskExists(objectReferenceID, EmployeeJobTaskType.ObjectCleaning, true))
		{
			JobTaskController.Instance.CreateGenericJobTask(TimeController.Instance.GetCurrentContinuousTimeAsTimeSpan(), JobTaskOccuranceType.Once, "", EmployeeType.Janitor, EmployeeJobTaskType.ObjectCleaning, new string[] { objectReferenceID }, false, objectPosition, Vector3.zero, genericZoneType);
		}
	}

	public static void RequestFloorCleaning(Vector3 objectPosition, GenericZoneType genericZoneType)
	{
		// The position's string form serves as the reference ID, so any two positions whose
		// strings match count as the same floor-cleaning request.
		if (!JobTaskController.Instance.CheckIfJobTaskExists(objectPosition.ToString(), EmployeeJobTaskType.FloorCleaning, true))
		{
			JobTaskController.Instance.CreateGenericJobTask(TimeController.Instance.GetCurrentContinuousTimeAsTimeSpan(), JobTaskOccuranceType.Once, "", EmployeeType.Janitor, EmployeeJobTaskType.FloorCleaning, new string[] { objectPosition.ToString() }, false, objectPosition, Vector3.zero, genericZoneType);
		}
	}

	/// <summary>
	/// Shared precondition for flight requests: the flight is not null and has a stand.
	/// </summary>
	private static bool FlightAndStandExists(FlightModel flight)
	{
		return flight != null && flight.Stand != null;
	}

	/// <summary>
	/// Hangar counterpart of FlightAndStandExists, used only by hangar pushback.
	/// </summary>
	private static bool FlightAndHangarExists(FlightModel flight)
	{
		return flight != null && flight.Hangar != null;
	}
}
