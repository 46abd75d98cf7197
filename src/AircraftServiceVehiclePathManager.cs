/*
 * Collects every AircraftServiceVehiclePathHandler among its children and is the single lookup for
 * service-vehicle paths, forwarding rebuild and update calls to each handler.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class AircraftServiceVehiclePathManager : MonoBehaviour {
	private AircraftServiceVehiclePathHandler[] serviceVehiclePathHandlers;

	public void Awake() {
		serviceVehiclePathHandlers = GetComponentsInChildren<AircraftServiceVehiclePathHandler>();
	}

	/// <summary>
	/// Re-runs each handler's Awake, which rebuilds that handler's entry and exit lists.
	/// </summary>
	public void InitializeAllPaths() {
		for (int i = 0; i < serviceVehiclePathHandlers.Length; i++) {
			serviceVehiclePathHandlers[i].Awake();
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void UpdateAllPaths() {
		for(int i = 0; i < serviceVehiclePathHandlers.Length; i++) {
			serviceVehiclePathHandlers[i].UpdatePath();
		}
	}

	public List<BezierPathHandler> GetServiceVehiclePath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int priorityOrder = 0) {
		// Variant vehicle types share paths with a base type. Both fuel trucks use FuelTruck,
		// large belt loaders and large pushback trucks use the standard ones, and police cars and
		// ambulances use AirsideShuttleBus paths.
		if(vehicleType == Enums.VehicleType.FuelTruckAvgas100LL || vehicleType == Enums.VehicleType.FuelTruckJetA1) {
			vehicleType = Enums.VehicleType.FuelTruck;
		} else if(vehicleType == Enums.VehicleType.LargeBeltLoaderTruck) {
			vehicleType = Enums.VehicleType.BeltLoaderTruck;
		} else if(vehicleType == Enums.VehicleType.LargePushbackTruck) {
			vehicleType = Enums.VehicleType.PushbackTruck;
		} else if(vehicleType == Enums.VehicleType.AirportPoliceCar || vehicleType == Enums.VehicleType.Ambulance) {
			vehicleType = Enums.VehicleType.AirsideShuttleBus;
		}

		// The first handler matching both type and priority wins. For example, LargePushbackTruck
		// with Departure and priority 0 returns the exit list of the PushbackTruck handler with
		// priority 0.
		for (int i = 0; i < serviceVehiclePathHandlers.Length; i++) {
			if(serviceVehiclePathHandlers[i].vehicleType == vehicleType && serviceVehiclePathHandlers[i].priorityOrder == priorityOrder) {
				return serviceVehiclePathHandlers[i].GetPath(travelDirection);
			}
		}

		// When nothing matches, an empty list is returned rather than null, though a matching
		// handler still returns null for an unlisted direction.
		return new List<BezierPathHandler>();
	}
}
