/*
 * Saves and loads aircraft state as one JSON file, AircraftData.json, in the save folder. Saving
 * gathers each live aircraft's serialized model, wraps them in an array, converts that to JSON,
 * checks that the text parses back and writes it. A failure at any step logs an error and returns
 * false. Loading reads the file, instantiates a prefab for each saved entry under the scene root,
 * and has its controller restore itself from that entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Enums;
using System.IO;
using static Utils;

namespace Serializers
{
    public static class AircraftSerializer
    {
        /// <summary>
        /// latestException starts empty and is filled only by a caught exception or by
        /// TryWriteFile. A failed JSON validation returns false with it still empty.
        /// </summary>
        public static bool TrySerializeAircrafts(bool debugPrints, string savePath, out string latestException)
        {
            var aircraftModelsSerialized = new List<AircraftModelSerialized>();
            latestException = "";
            AircraftController[] aircrafts;

            try
            {
                // A failure to fetch the aircraft list aborts the save before anything is
                // serialized.
                aircrafts = Singleton<AirTrafficController>.Instance.GetAircraftList();
            }
            catch (Exception e)
            {
                Debug.LogError($"[Saving] ERROR: Aircraft array couldn't be initialized! Stack: {e.StackTrace}");
                latestException = e.StackTrace;
                return false;
            }

            for (int i = 0; i < aircrafts.Length; i++)
            {
                var aircraft = aircrafts[i];

                // Null entries and aircraft without an am model are skipped, not treated as
                // errors.
                if (aircraft != null && aircraft.am != null)
                {
                    try
                    {
                        // SetAircraftForSerializer is called before modelSerialized is read. An
                        // exception on any one aircraft aborts the whole save.
                        aircraft.SetAircraftForSerializer();
                        aircraftModelsSerialized.Add(aircraft.am.modelSerialized);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"[Saving] ERROR: Aircraft couldn't be serialized! Stack: {e.StackTrace}");
                        latestException = e.StackTrace;
                        return false;
                    }
                }
            }

            // JsonUtility cannot serialize a top-level array, so the list goes into a wrapper
            // object.
            var aircraftWrapper = new Wrapper<AircraftModelSerialized>();
            aircraftWrapper.array = aircraftModelsSerialized.ToArray();

            string serializedAircrafts;
            try
            {
                serializedAircrafts = JsonUtility.ToJson(aircraftWrapper);
            }
            catch (Exception e)
            {
                Debug.LogError($"[Saving] ERROR: AircraftWrapper object couldn't be serialized! Stack: {e.StackTrace}");
                latestException = e.StackTrace;
                return false;
            }

            // The JSON is parsed back before writing, and a null result stops the save without a
            // file being written.
            if (Utils.CreateFromJSON<AircraftModelSerialized>(serializedAircrafts) == null)
            {
                Debug.LogError($"[Saving] ERROR: .json AircraftData not validated!");
                return false;
            }

            // The file path comes from Path.Combine; only the error message joins the folder and
            // name with a slash.
            if (!TryWriteFile(serializedAircrafts, Path.Combine(savePath, "AircraftData.json"), out latestException))
            {
                Debug.LogError($"[Saving] ERROR: Error when writing save file to: {savePath + "/AircraftData.json"}");
                return false;
            }

            if (debugPrints) Debug.Log($"[Saving]: {aircraftModelsSerialized.Count} aircraft were serialized");

            return true;
        }

        public static void DeserializeAircrafts(bool debugPrints, string savePath)
        {
            // The file is read from the save folder plus "/AircraftData.json", and entries are
            // restored in file order.
            var aircraftModelsSerialized = Wrapper<AircraftModelSerialized>.CreateFromJSON(ReadFile(savePath + "/AircraftData.json"));

            Transform transform = FolderController.Instance.GetSceneRootTransform();

            for (int i = 0; i < aircraftModelsSerialized.Length; i++)
            {
                var type = aircraftModelsSerialized[i].aircraftType;
                var aircraftGameObject = Singleton<AirTrafficController>.Instance.GetAircraftGameObject(type);
                var flight = Singleton<AirTrafficController>.Instance.GetFlightByReferenceID(aircraftModelsSerialized[i].flightRefID);

                // An unknown type string is logged and skipped.
                if (!CustomEnums.TryGetAircraftType(aircraftModelsSerialized[i].aircraftType, out AircraftType aircraftType))
                {
                    Debug.LogError($"Could not get aircraft with type: {aircraftModelsSerialized[i].aircraftType}");
                    continue;
                }
                else if (flight == null || flight.flightType == FlightType.Arrival)
                {
                    // Entries whose flight cannot be found, or whose flight is an arrival, are
                    // skipped without a log.
                    continue;
                }
                else if (flight == null || aircraftGameObject == null || (flight.flightType == FlightType.GeneralAviation && aircraftType.Size != Enums.ThreeStepScale.Small))
                {
                    // The "DHC6" prefab replaces the one found for the type when no prefab exists
                    // for that type, or when a general-aviation flight holds a non-small aircraft.
                    // The entry's own data is still restored onto it.
                    aircraftGameObject = Singleton<AirTrafficController>.Instance.GetAircraftGameObject("DHC6");
                }
                // Each aircraft is created at the saved position and rotation, parented to the
                // scene root.
                var aircraftObject = GameObject.Instantiate(aircraftGameObject, aircraftModelsSerialized[i].position, aircraftModelsSerialized[i].rotation, transform);
                var aircraftController = aircraftObject.GetComponent<AircraftController>();

                aircraftController.RestoreAircraftFromSerializer(aircraftModelsSerialized[i]);
            }

            if (debugPrints) Debug.Log(aircraftModelsSerialized.Length + " Aircraft were deseraliazed");
        }
    }
}
