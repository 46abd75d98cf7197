/*
 * Sorts the BezierPathHandler components under one service-vehicle setup into entry (Arrival) and
 * exit (Departure) lists. vehicleType and priorityOrder are the keys the path manager matches on.
 * Awake builds the lists, UpdatePath refreshes every path in both, and GetPath returns the list
 * for one direction.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class AircraftServiceVehiclePathHandler : MonoBehaviour {
	public Enums.VehicleType vehicleType;
	public int priorityOrder;

	private List<BezierPathHandler> entryPaths;
	private List<BezierPathHandler> exitPaths;

	/// <summary>
	/// Public so the manager can rebuild the lists. Each call creates new lists, so lists handed
	/// out earlier by GetPath no longer reflect later changes.
	/// </summary>
	public void Awake() {
		entryPaths = new List<BezierPathHandler>();
		exitPaths = new List<BezierPathHandler>();

		BezierPathHandler[] paths = GetComponentsInChildren<BezierPathHandler>();
		for(int i = 0; i < paths.Length; i++) {
			switch (paths[i].pathType) {
				case Enums.TravelDirection.Arrival:
					entryPaths.Add(paths[i]);
					break;
				case Enums.TravelDirection.Departure:
					exitPaths.Add(paths[i]);
					break;
			}
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void UpdatePath() {
		for(int i = 0;i < entryPaths.Count;i++) {
			entryPaths[i].UpdatePath();
		}
		for(int i = 0; i < exitPaths.Count; i++) {
			exitPaths[i].UpdatePath();
		}
	}

	public List<BezierPathHandler> GetPath(Enums.TravelDirection travelDirection) {
		switch (travelDirection) {
			case Enums.TravelDirection.Arrival:
				return entryPaths;
			case Enums.TravelDirection.Departure:
				return exitPaths;
			default:
				// Returns the internal list itself, not a copy; any other direction gives null.
				return null;
		}
	}
}
