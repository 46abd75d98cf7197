/*
 * Writes every flagged vehicle and every trailer that has a reference ID to a single
 * VehicleData.json in the save folder, and later rebuilds those objects in the scene from it.
 * Saving reads the live controller arrays from TrafficController, sorts each model into a per-type
 * list of a VehicleWrapper, converts the wrapper to JSON, checks that it parses back, and only
 * then writes the file. Loading spawns each list type by type, then spawns all trailers before
 * reattaching any, and launches the trailers last. Both directions use the TrafficController
 * singleton, and loading also uses the FolderController singleton.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Serializers
{
	public static class VehicleSerializer
	{
		/// <summary>
		/// Returns true only when every step succeeds: reading the arrays, preparing each vehicle
		/// and trailer, converting to JSON, the parse-back check, and the file write. The first
		/// exception stops the save at once, so a failing object means no file is written at all.
		/// On an exception, latestException holds its stack trace.
		/// </summary>
		public static bool TrySerializeVehicles(bool debugPrints, string savePath, out string latestException)
		{
			// Set first so the out parameter is assigned on every return path; it stays empty if
			// the parse-back check fails.
			latestException = "";
			VehicleController[] vehicleArray;
			TrailerController[] trailersArray;
			// Both arrays are fetched before any object is touched, so a failure here returns
			// before anything is prepared for serialization.
			try
			{
				vehicleArray = TrafficController.Instance.GetVehicleArray();
				trailersArray = TrafficController.Instance.GetTrailersArray();
			}
			catch (Exception e)
			{
				Debug.LogError("[Saving] ERROR: Vehicle arrays couldn't be initialized! Stack: " + e.StackTrace);
				latestException = e.StackTrace;
				return false;
			}

			// One list per vehicle kind plus one for trailers; the JSON layout follows these
			// lists.
			VehicleWrapper vehicleModels = new VehicleWrapper();

			for (int i = 0; i < vehicleArray.Length; i++)
			{
				VehicleController vehicleController = vehicleArray[i];
				// Null slots, controllers without a model and models whose shouldSerialize is
				// false are skipped without error.
				if (vehicleController == null || vehicleController.vehicleModel == null || !vehicleController.vehicleModel.shouldSerialize)
					continue;
				try
				{
					// The controller is prepared before its model is read, so the saved model
					// reflects this call. The first type check that matches picks the list, so if
					// a listed controller type derived from one checked earlier it would land in
					// the earlier list. A controller that matches none of the checks is still
					// prepared but is not saved.
					vehicleController.SetVehicleForSerialization();
					// add model to respective lists in wrapper;
					if (vehicleController is BusController)
					{
						vehicleModels.busses.Add(vehicleController.GetModel<BusModel>());
					}
					else if (vehicleController is DeliveryTruckController)
					{
						vehicleModels.deliveryTrucks.Add(vehicleController.GetModel<DeliveryTruckModel>());
					}
					else if (vehicleController is PersonCarController)
					{
						vehicleModels.personCars.Add(vehicleController.GetModel<PersonCarModel>());
					}
					else if (vehicleController is FuelTruckController)
					{
						vehicleModels.fuelTrucks.Add(vehicleController.GetModel<FuelTruckModel>());
					}
					else if (vehicleController is ServiceTruckController)
					{
						vehicleModels.serviceTrucks.Add(vehicleController.GetModel<ServiceTruckModel>());
					}
					else if (vehicleController is ServiceCarController)
					{
						vehicleModels.serviceCars.Add(vehicleController.GetModel<ServiceCarModel>());
					}
					else if (vehicleController is PushbackTruckController)
					{
						vehicleModels.pushbackTrucks.Add(vehicleController.GetModel<PushbackTruckModel>());
					}
					else if (vehicleController is BeltLoaderTruckController)
					{
						vehicleModels.beltLoaderTrucks.Add(vehicleController.GetModel<BeltLoaderTruckModel>());
					}
					else if (vehicleController is StairTruckController)
					{
						vehicleModels.stairTrucks.Add(vehicleController.GetModel<StairTruckModel>());
					}
					else if (vehicleController is AirsideShuttleBusController)
					{
						vehicleModels.airsideShuttleBuses.Add(vehicleController.GetModel<AirsideShuttleBusModel>());
					}
					else if (vehicleController is CateringTruckController)
					{
						vehicleModels.cateringTrucks.Add(vehicleController.GetModel<CateringTruckModel>());
					}
					else if (vehicleController is DeicingTruckController)
					{
						vehicleModels.deicingTrucks.Add(vehicleController.GetModel<DeicingTruckModel>());
					}
					else if (vehicleController is AircraftCabinCleaningTruckController)
					{
						vehicleModels.aircraftCabinCleaningTrucks.Add(vehicleController.GetModel<AircraftCabinCleaningTruckModel>());
					}
					else if (vehicleController is MiniBusController)
					{
						vehicleModels.miniBuses.Add(vehicleController.GetModel<MiniBusModel>());
					}
					else if (vehicleController is AirportPoliceCarController)
					{
						vehicleModels.airportPoliceCars.Add(vehicleController.GetModel<AirportPoliceCarModel>());
					}
					else if (vehicleController is AmbulanceController)
					{
						vehicleModels.ambulances.Add(vehicleController.GetModel<AmbulanceModel>());
					}
					else if (vehicleController is FireTruckController)
					{
						vehicleModels.fireTrucks.Add(vehicleController.GetModel<FireTruckModel>());
					}
				}
				catch (Exception e)
				{
					// Any single vehicle failing aborts the whole save; the lists filled so far
					// are discarded with the wrapper.
					Debug.LogError("[Saving] ERROR: Vehicle couldn't be serialized! Stack: " + e.StackTrace);
					latestException = e.StackTrace;
					return false;
				}
			}
			for (int i = 0; i < trailersArray.Length; i++)
			{
				TrailerController trailer = trailersArray[i];
				// Trailers whose ReferenceID is the empty string are not saved; loading applies
				// the same empty-ID rule.
				if (trailer == null || trailer.ReferenceID.Equals(""))
					continue;
				try
				{
					// Same order as for vehicles: prepare first, then add the trailer's model to
					// the wrapper.
					trailer.SetTrailerForSerialization();
					vehicleModels.trailers.Add(trailer.TrailerModel);
				}
				catch (Exception e)
				{
					Debug.LogError("[Saving] ERROR: Trailer couldn't be serialized! Stack: " + e.StackTrace);
					latestException = e.StackTrace;
					return false;
				}
			}

			string json;
			try
			{
				// Unity's JsonUtility walks the wrapper's serializable fields, so only data held
				// in those lists reaches the file.
				json = JsonUtility.ToJson(vehicleModels);
			}
			catch (Exception e)
			{
				Debug.LogError($"[Saving] ERROR: VehicleWrapper object couldn't be serialized! Stack: " + e.StackTrace);
				latestException = e.StackTrace;
				return false;
			}

			// Round-trip check: the JSON is parsed back into a VehicleWrapper, and a null result
			// counts as a failed save before anything is written to disk.
			if (Utils.CreateFromJSON<VehicleWrapper>(json) == null)
			{
				Debug.LogError("[Saving] ERROR: .json VehicleData not validated!");
				return false;
			}
			// TryWriteFile sets latestException itself, so on a write failure the caller receives
			// its message and not a stack trace.
			if (!Utils.TryWriteFile(json, Path.Combine(savePath, "VehicleData.json"), out latestException))
			{
				Debug.LogError("[Saving] ERROR: Error when writing save file to: " + savePath + "/VehicleData.json");
				return false;
			}
			// Logged only after a successful write, and only when the caller asked for debug
			// output.
			if (debugPrints) Debug.Log($"[Saving]: {vehicleModels.TotalObjectsCount} vehicles were serialized!");
			return true;
		}

		/// <summary>
		/// Rebuilds the scene's vehicles from VehicleData.json under savePath, using the same file
		/// name the save method writes. Vehicles come first, one type after another, and trailers
		/// come last. Nothing here is wrapped in try/catch, so any exception stops the load
		/// partway, leaving the objects spawned so far in the scene.
		/// </summary>
		public static void DeserializeVehicles(bool debugPrints, string savePath)
		{
			VehicleWrapper vehicleModels = VehicleWrapper.CreateFromJSON(Utils.ReadFile(savePath + "/VehicleData.json"));

			// One variable per type, each reassigned on every pass of its own loop.
			BusController busController = null;
			DeliveryTruckController deliveryTruckController = null;
			PersonCarController personCarController = null;
			FuelTruckController fuelTruckController = null;
			ServiceTruckController serviceTruckController = null;
			ServiceCarController serviceCarController = null;
			PushbackTruckController pushbackTruckController = null;
			CateringTruckController cateringTruckController = null;
			BeltLoaderTruckController beltLoaderTruckController = null;
			StairTruckController stairTruckController = null;
			AirsideShuttleBusController airsideShuttleBusController = null;
			DeicingTruckController deicingTruckController = null;
			AircraftCabinCleaningTruckController aircraftCabinCleaningTruckController = null;
			MiniBusController miniBusController = null;
			AirportPoliceCarController airportPoliceCarController = null;
			AmbulanceController ambulanceController = null;
			FireTruckController fireTruckController = null;
			TrailerController trailerController = null;

			// Every spawned vehicle and trailer is parented under this scene root.
			Transform root = FolderController.Instance.GetSceneRootTransform();

			// Each type loop follows the same steps: pick the prefab from the saved vehicleType
			// and vehicleSubType with variation 0, instantiate it under root, take the typed
			// controller, Initialize, restore the saved model, register it with TrafficController,
			// then Launch. Every vehicle is registered before it is launched.
			for (int i = 0; i < vehicleModels.personCars.Count; i++)
			{
				personCarController = UnityEngine.Object.Instantiate(TrafficController.Instance.GetVehiclePrefab(vehicleModels.personCars[i].vehicleType, vehicleModels.personCars[i].vehicleSubType, 0), root).GetComponent<PersonCarController>();
				personCarController.Initialize();
				personCarController.RestoreVehicleFromSerialization(vehicleModels.personCars[i]);
				TrafficController.Instance.AddVehicleToList(personCarController);
				personCarController.Launch();
			}

			for (int i = 0; i < vehicleModels.busses.Count; i++)
			{
				busController = UnityEngine.Object.Instantiate(TrafficController.Instance.GetVehiclePrefab(vehicleModels.busses[i].vehicleType, vehicleModels.busses[i].vehicleSubType, 0), root).GetComponent<BusController>();
				busController.Initialize();
				busController.RestoreVehicleFromSerialization(vehicleModels.busses[i]);
				TrafficController.Instance.AddVehicleToList(busController);
				busController.Launch();
			}

			for (int i = 0; i < vehicleModels.deliveryTrucks.Count; i++)
			{
				deliveryTruckController = UnityEngine.Object.Instantiate(TrafficController.Instance.GetVehiclePrefab(vehicleModels.deliveryTrucks[i].vehicleType, vehicleModels.deliveryTrucks[i].vehicleSubType, 0), root).GetComponent<DeliveryTruckController>();
				deliveryTruckController.Initialize();
				deliveryTruckController.RestoreVehicleFromSerialization(vehicleModels.deliveryTrucks[i]);
				TrafficController.Instance.AddVehicleToList(deliveryTruckController);
				deliveryTruckController.Launch();
			}

			for (int i = 0; i < vehicleModels.fuelTrucks.Count; i++)
			{
				fuelTruckController = UnityEngine.Object.Instantiate(TrafficController.Instance.GetVehiclePrefab(vehicleModels.fuelTrucks[i].vehicleType, vehicleModels.fuelTrucks[i].vehicleSubType, 0), root).GetComponent<FuelTruckController>();
				fuelTruckController.Initialize();
				fuelTruckController.RestoreVehicleFromSerialization(vehicleModels.fuelTrucks[i]);
				TrafficController.Instance.AddVehicleToList(fuelTruckController);
				fuelTruckController.Launch();
			}

			for (int i = 0; i < vehicleModels.serviceTrucks.Count; i++)
			{
				serviceTruckController = UnityEngine.Object.Instantiate(TrafficController.Instance.GetVehiclePrefab(vehicleModels.serviceTrucks[i].vehicleType, vehicleModels.serviceTrucks[i].vehicleSubType, 0), root).GetComponent<ServiceTruckController>();
				serviceTruckController.Initialize();
				serviceTruckController.RestoreVehicleFromSerialization(vehicleModels.serviceTrucks[i]);
				TrafficController.Instance.AddVehicleToList(serviceTruckController);
				serviceTruckController.Launch();
			}

			for (int i = 0; i < vehicleModels.serviceCars.Count; i++)
			{
				serviceCarController = UnityEngine.Object.Instantiate(TrafficController.Instance.GetVehiclePrefab(vehicleModels.serviceCars[i].vehicleType, vehicleModels.serviceCars[i].vehicleSubType, 0), root).GetComponent<ServiceCarController>();
				serviceCarController.Initialize();
				serviceCarController.RestoreVehicleFromSerialization(vehicleModels.serviceCars[i]);
				TrafficController.Instance.AddVehicleToList(serviceCarController);
				serviceCarController.Launch();
			}

			for (int i = 0; i < vehicleModels.pushbackTrucks.Count; i++)
			{
				pushbackTruckController = UnityEngine.Object.Instantiate(TrafficController.Instance.GetVehiclePrefab(vehicleModels.pushbackTrucks[i].vehicleType, vehicleModels.pushbackTrucks[i].vehicleSubType, 0), root).GetComponent<PushbackTruckController>();
				pushbackTruckController.Initialize();
				pushbackTruckController.RestoreVehicleFromSerialization(vehicleModels.pushbackTrucks[i]);
				TrafficController.Instance.AddVehicleToList(pushbackTruckController);
				pushbackTruckController.Launch();
			}

			for (int i = 0; i < vehicleModels.cateringTrucks.Count; i++)
			{
				cateringTruckController = UnityEngine.Object.Instantiate(TrafficController.Instance.GetVehiclePrefab(vehicleModels.cateringTrucks[i].vehicleType, vehicleModels.cateringTrucks[i].vehicleSubType, 0), root).GetComponent<CateringTruckController>();
				cateringTruckController.Initialize();
				cateringTruckController.RestoreVehicleFromSerialization(vehicleModels.cateringTrucks[i]);
				TrafficController.Instance.AddVehicleToList(cateringTruckController);
				cateringTruckController.Launch();
			}

			for (int i = 0; i < vehicleModels.beltLoaderTrucks.Count; i++)
			{
				// Belt loaders are the only vehicles that pass their saved variationIndex to the
				// prefab lookup; every other type uses variation 0.
				beltLoaderTruckController = UnityEngine.Object.Instantiate(TrafficController.Instance.GetVehiclePrefab(vehicleModels.beltLoaderTrucks[i].vehicleType, vehicleModels.beltLoaderTrucks[i].vehicleSubType, vehicleModels.beltLoaderTrucks[i].variationIndex), root).GetComponent<BeltLoaderTruckController>();
				beltLoaderTruckController.Initialize();
				beltLoaderTruckController.RestoreVehicleFromSerialization(vehicleModels.beltLoaderTrucks[i]);
				TrafficController.Instance.AddVehicleToList(beltLoaderTruckController);
				beltLoaderTruckController.Launch();
			}

			for (int i = 0; i < vehicleModels.stairTrucks.Count; i++)
			{
				stairTruckController = UnityEngine.Object.Instantiate(TrafficController.Instance.GetVehiclePrefab(vehicleModels.stairTrucks[i].vehicleType, vehicleModels.stairTrucks[i].vehicleSubType, 0), root).GetComponent<StairTruckController>();
				stairTruckController.Initialize();
				stairTruckController.RestoreVehicleFromSerialization(vehicleModels.stairTrucks[i]);
				TrafficController.Instance.AddVehicleToList(stairTruckController);
				stairTruckController.Launch();
			}

			for (int i = 0; i < vehicleModels.airsideShuttleBuses.Count; i++)
			{
				airsideShuttleBusController = UnityEngine.Object.Instantiate(TrafficController.Instance.GetVehiclePrefab(vehicleModels.airsideShuttleBuses[i].vehicleType, vehicleModels.airsideShuttleBuses[i].vehicleSubType, 0), root).GetComponent<AirsideShuttleBusController>();
				airsideShuttleBusController.Initialize();
				airsideShuttleBusController.RestoreVehicleFromSerialization(vehicleModels.airsideShuttleBuses[i]);
				TrafficController.Instance.AddVehicleToList(airsideShuttleBusController);
				airsideShuttleBusController.Launch();
			}

			for (int i = 0; i < vehicleModels.deicingTrucks.Count; i++)
			{
				deicingTruckController = UnityEngine.Object.Instantiate(TrafficController.Instance.GetVehiclePrefab(vehicleModels.deicingTrucks[i].vehicleType, vehicleModels.deicingTrucks[i].vehicleSubType, 0), root).GetComponent<DeicingTruckController>();
				deicingTruckController.Initialize();
				deicingTruckController.RestoreVehicleFromSerialization(vehicleModels.deicingTrucks[i]);
				TrafficController.Instance.AddVehicleToList(deicingTruckController);
				deicingTruckController.Launch();
			}

			for (int i = 0; i < vehicleModels.aircraftCabinCleaningTrucks.Count; i++)
			{
				aircraftCabinCleaningTruckController = UnityEngine.Object.Instantiate(TrafficController.Instance.GetVehiclePrefab(vehicleModels.aircraftCabinCleaningTrucks[i].vehicleType, vehicleModels.aircraftCabinCleaningTrucks[i].vehicleSubType, 0), root).GetComponent<AircraftCabinCleaningTruckController>();
				aircraftCabinCleaningTruckController.Initialize();
				aircraftCabinCleaningTruckController.RestoreVehicleFromSerialization(vehicleModels.aircraftCabinCleaningTrucks[i]);
				TrafficController.Instance.AddVehicleToList(aircraftCabinCleaningTruckController);
				aircraftCabinCleaningTruckController.Launch();
			}

			for (int i = 0; i < vehicleModels.miniBuses.Count; i++)
			{
				miniBusController = UnityEngine.Object.Instantiate(TrafficController.Instance.GetVehiclePrefab(vehicleModels.miniBuses[i].vehicleType, vehicleModels.miniBuses[i].vehicleSubType, 0), root).GetComponent<MiniBusController>();
				miniBusController.Initialize();
				miniBusController.RestoreVehicleFromSerialization(vehicleModels.miniBuses[i]);
				TrafficController.Instance.AddVehicleToList(miniBusController);
				miniBusController.Launch();
			}

			for (int i = 0; i < vehicleModels.airportPoliceCars.Count; i++)
			{
				airportPoliceCarController = UnityEngine.Object.Instantiate(TrafficController.Instance.GetVehiclePrefab(vehicleModels.airportPoliceCars[i].vehicleType, vehicleModels.airportPoliceCars[i].vehicleSubType, 0), root).GetComponent<AirportPoliceCarController>();
				airportPoliceCarController.Initialize();
				airportPoliceCarController.RestoreVehicleFromSerialization(vehicleModels.airportPoliceCars[i]);
				TrafficController.Instance.AddVehicleToList(airportPoliceCarController);
				airportPoliceCarController.Launch();
			}

			for (int i = 0; i < vehicleModels.ambulances.Count; i++)
			{
				ambulanceController = UnityEngine.Object.Instantiate(TrafficController.Instance.GetVehiclePrefab(vehicleModels.ambulances[i].vehicleType, vehicleModels.ambulances[i].vehicleSubType, 0), root).GetComponent<AmbulanceController>();
				ambulanceController.Initialize();
				ambulanceController.RestoreVehicleFromSerialization(vehicleModels.ambulances[i]);
				TrafficController.Instance.AddVehicleToList(ambulanceController);
				ambulanceController.Launch();
			}

			for (int i = 0; i < vehicleModels.fireTrucks.Count; i++)
			{
				fireTruckController = UnityEngine.Object.Instantiate(TrafficController.Instance.GetVehiclePrefab(vehicleModels.fireTrucks[i].vehicleType, vehicleModels.fireTrucks[i].vehicleSubType, 0), root).GetComponent<FireTruckController>();
				fireTruckController.Initialize();
				fireTruckController.RestoreVehicleFromSerialization(vehicleModels.fireTrucks[i]);
				TrafficController.Instance.AddVehicleToList(fireTruckController);
				fireTruckController.Launch();
			}

			// Collects the trailers spawned here so they can be reattached and launched in
			// separate passes.
			List<TrailerController> controllers = new List<TrailerController>();
			for (int i = 0; i < vehicleModels.trailers.Count; i++)
			{
				// Entries with an Unspecified trailer type or no reference ID are not spawned.
				if (vehicleModels.trailers[i].trailerType == Enums.TrailerType.Unspecified || vehicleModels.trailers[i].referenceID.Equals(""))
					continue;
				// Trailers restore their saved model before Initialize, which is the reverse of
				// the vehicle steps above.
				trailerController = UnityEngine.Object.Instantiate(TrafficController.Instance.GetTrailerPrefab(vehicleModels.trailers[i].trailerType), root).GetComponent<TrailerController>();
				trailerController.RestoreTrailerFromSerialization(vehicleModels.trailers[i]);
				trailerController.Initialize();
				TrafficController.Instance.AddTrailerToList(trailerController);
				controllers.Add(trailerController);
			}
			// Reattachment starts only after every trailer has been spawned and registered, and
			// after all vehicles exist. Any trailer or vehicle a trailer links to is therefore
			// already in the scene.
			for (int i = 0; i < controllers.Count; i++)
			{
				controllers[i].ReattachTrailer();
			}
			// Launch runs as a third pass, so no trailer starts before all of them have been
			// reattached.
			for (int i = 0; i < controllers.Count; i++)
			{
				controllers[i].Launch();
			}
			// TotalObjectsCount comes from the wrapper as read from the file, so it includes any
			// trailer entries that were skipped above.
			if (debugPrints) Debug.Log(vehicleModels.TotalObjectsCount + " vehicles were deseraliazed");
		}
	}
}
