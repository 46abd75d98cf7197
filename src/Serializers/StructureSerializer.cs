/*
 * Saves the placeable structures and taxiway nodes of the current scene to one StructureData.json
 * file, and rebuilds them from that file on load. Saving walks the building controller's object
 * array and sorts each non-fixed structure by runtime type into a typed list of serializable
 * trackers on a StructureWrapper. It then adds the earth patch positions and the taxiway node
 * list, converts the wrapper to JSON, parses it back as a check, and writes the file. Loading
 * reads the wrapper and rebuilds each category in a fixed order through tile managers, prefab
 * instantiation or the taxiway controller. That order matters, because the road and terrain-object
 * steps skip positions that earlier steps have already filled.
 */
using System.IO;
using System.Collections.Generic;
using Nodes;
using UnityEngine;
using System;
namespace Serializers
{
    /// <summary>
    /// Stateless helper with no fields: every call works only on its arguments and the scene
    /// singletons (BuildingController, EnvironmentController, TaxiwayController, FolderController,
    /// TiledObjectsManager, GridManager).
    /// </summary>
    public static class StructureSerializer
    {
        #region '<----------  Serializing Structures and Taxiway Nodes  ---------->'
        /// <summary>
        /// Builds and writes the save file and returns true only if every step succeeds. On the
        /// first exception it logs the error, copies the exception's stack trace into
        /// latestException and returns false, and no file is written. Because the file is written
        /// only at the very end, a failed save leaves any existing StructureData.json in savePath
        /// untouched. debugPrints only controls the final count log.
        /// </summary>
        public static bool TrySerializeStructures(bool debugPrints, string savePath, out string latestException)
        {
            // The wrapper collects one list per structure category plus the earth patch and
            // taxiway node data, and it is what JsonUtility turns into the file contents.
            StructureWrapper save = new StructureWrapper();
            // Starts empty so every return path has a value for the out parameter. It stays empty
            // on the validation failure below, because only the exception branches and the file
            // write set it.
            latestException = "";
            // Serializes each structure
            for (int i = 0; i < BuildingController.Instance.allObjectsArray.Length; i++)
            {
                // The type test is false for entries that are not PlaceableStructure, including
                // null array slots, so those are passed over silently.
                if (BuildingController.Instance.allObjectsArray.array[i] is PlaceableStructure placeableStructure)
                {
                    if(placeableStructure == null)
                    {
                        Debug.LogError("[Saving] ERROR: A structure was trying to get serialized as null!");
                        continue; // Skip serialization of this one
                    }
                    // Fixed objects get no entry in any wrapper list, so the load pass never
                    // instantiates them from this file.
                    if (placeableStructure.isFixedObject) continue; // Skips all fixed objects since they're just visual and terrain anyway!

                    try
                    {
                        // The earth patch positions are read inside the per-structure loop. They
                        // are therefore recorded only when at least one non-fixed structure is
                        // found. Failing to collect them aborts the whole save, just like failing
                        // to serialize a structure.
                        save.earthPatches = EnvironmentController.Instance.GetAllEarthPatchPositions();
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("[Saving] ERROR: EarthPatches couldn't be initialized! Stack: " + ex.StackTrace);
                        latestException = ex.StackTrace;
                        return false; // Quit serialization
                    }
                    // In this if/else chain the first matching type test wins. An object that
                    // would match several of the tested types is stored only in the earliest
                    // matching list, and anything that matches none falls through to the generic
                    // structures list at the end.
                    if (placeableStructure is EnvironmentTerrainObject)
                    {
                        try
                        {
                            EnvironmentTerrainObjectSerializable environmentTracker = new EnvironmentTerrainObjectSerializable();
                            // The tracker is filled from the live terrain object and then
                            // appended. On load, terrain objects are rebuilt last, and only onto
                            // empty grid cells.
                            environmentTracker.SetObjectForSerializer(placeableStructure as EnvironmentTerrainObject);
                            save.environmentTerrainObjects.Add(environmentTracker);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[Saving] ERROR: Environment couldn't be serialized! Stack: " + ex.StackTrace);
                            latestException = ex.StackTrace;
                            return false; // Quit serialization
                        }
                    }
                    else if (placeableStructure is PlaceableRoad)
                    {
                        try
                        {
                            PlaceableRoadSerializable roadTracker = new PlaceableRoadSerializable();
                            roadTracker.SetObjectForSerializer(placeableStructure as PlaceableRoad);
                            save.roads.Add(roadTracker);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[Saving] ERROR: PlaceableRoad couldn't be serialized! Stack: " + ex.StackTrace);
                            latestException = ex.StackTrace;
                            return false; // Quit serialization
                        }
                    }
                    else if (placeableStructure is RunwayModel)
                    {
                        try
                        {
                            RunwayModelSerializeable runwayTracker = new RunwayModelSerializeable();
                            runwayTracker.SetObjectForSerializer(placeableStructure as RunwayModel);
                            save.runways.Add(runwayTracker);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[Saving] ERROR: Runway couldn't be serialized! Stack: " + ex.StackTrace);
                            latestException = ex.StackTrace;
                            return false; // Quit serialization
                        }
                    }
                    else if (placeableStructure is StandModel)
                    {
                        try
                        {
                            StandModelSerializable standTracker = new StandModelSerializable();
                            standTracker.SetObjectForSerializer(placeableStructure as StandModel);
                            save.stands.Add(standTracker);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[Saving] ERROR: Stand couldn't be serialized! Stack: " + ex.StackTrace);
                            latestException = ex.StackTrace;
                            return false; // Quit serialization
                        }
                    }
                    else if (placeableStructure is HangarController)
                    {
                        try
                        {
                            HangarControllerSerializable hangarTracker = new HangarControllerSerializable();
                            hangarTracker.SetObjectForSerializer(placeableStructure as HangarController);
                            save.hangars.Add(hangarTracker);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[Saving] ERROR: Hangar couldn't be serialized! Stack: " + ex.StackTrace);
                            latestException = ex.StackTrace;
                            return false; // Quit serialization
                        }
                    }
                    else if (placeableStructure is DeicingPadController)
                    {
                        try
                        {
                            DeicingStandModelSerializable deicingStandTracker = new DeicingStandModelSerializable();
                            deicingStandTracker.SetObjectForSerializer(placeableStructure as DeicingPadController);
                            save.deicingStands.Add(deicingStandTracker);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[Saving] ERROR: Deicingpad couldn't be serialized! Stack: " + ex.StackTrace);
                            latestException = ex.StackTrace;
                            return false; // Quit serialization
                        }
                    }
                    else if (placeableStructure is RunwayEntrance)
                    {
                        try
                        {
                            RunwayEntranceSerializable runwayEntranceTracker = new RunwayEntranceSerializable();
                            runwayEntranceTracker.SetObjectForSerializer(placeableStructure as RunwayEntrance);
                            save.runwayEntrances.Add(runwayEntranceTracker);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[Saving] ERROR: Runway entrance couldn't be serialized! Stack: " + ex.StackTrace);
                            latestException = ex.StackTrace;
                            return false; // Quit serialization
                        }
                    }
                    else if (placeableStructure is TransitStructureController)
                    {
                        try
                        {
                            TransitStructureControllerSerializable transitStructureTracker = new TransitStructureControllerSerializable();
                            transitStructureTracker.SetObjectForSerializer(placeableStructure as TransitStructureController);
                            save.personTransitStructures.Add(transitStructureTracker);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[Saving] ERROR: TransitStructure couldn't be serialized! Stack: " + ex.StackTrace);
                            latestException = ex.StackTrace;
                            return false; // Quit serialization
                        }
                    }
                    else if (placeableStructure is VehicleDepotController)
                    {
                        try
                        {
                            VehicleDepotSerializable vehicleDepotTracker = new VehicleDepotSerializable();
                            vehicleDepotTracker.SetObjectForSerializer(placeableStructure as VehicleDepotController);
                            save.vehicleDepotStructures.Add(vehicleDepotTracker);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[Saving] ERROR: VehicleDepot couldn't be serialized! Stack: " + ex.StackTrace);
                            latestException = ex.StackTrace;
                            return false; // Quit serialization
                        }
                    }
                    else if (placeableStructure is CateringDepotController)
                    {
                        try
                        {
                            CateringDepotSerializable cateringDepotTracker = new CateringDepotSerializable();
                            cateringDepotTracker.SetObjectForSerializer(placeableStructure as CateringDepotController);
                            save.cateringDepotStructures.Add(cateringDepotTracker);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[Saving] ERROR: CateringDepot couldn't be serialized! Stack: " + ex.StackTrace);
                            latestException = ex.StackTrace;
                            return false; // Quit serialization
                        }
                    }
                    else if (placeableStructure is ParkingLotController)
                    {
                        try
                        {
                            ParkingLotSerializable parkingLotTracker = new ParkingLotSerializable();
                            parkingLotTracker.SetObjectForSerializer(placeableStructure as ParkingLotController);
                            save.parkingLotStructures.Add(parkingLotTracker);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[Saving] ERROR: ParkingLot couldn't be serialized! Stack: " + ex.StackTrace);
                            latestException = ex.StackTrace;
                            return false; // Quit serialization
                        }
                    }
                    else if (placeableStructure is FuelDepotController)
                    {
                        try
                        {
                            FuelDepotSerializable fuelDepotTracker = new FuelDepotSerializable();
                            fuelDepotTracker.SetObjectForSerializer(placeableStructure as FuelDepotController);
                            save.fuelDepotStructures.Add(fuelDepotTracker);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[Saving] ERROR: FuelDepot couldn't be serialized! Stack: " + ex.StackTrace);
                            latestException = ex.StackTrace;
                            return false; // Quit serialization
                        }
                    }
                    else if (placeableStructure is AttachableFuelTankController)
                    {
                        try
                        {
                            AttachableFuelTankSerializable attachableFuelTankTracker = new AttachableFuelTankSerializable();
                            attachableFuelTankTracker.SetObjectForSerializer(placeableStructure as AttachableFuelTankController);
                            save.attachableFuelTankStructures.Add(attachableFuelTankTracker);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[Saving] ERROR: FuelTank couldn't be serialized! Stack: " + ex.StackTrace);
                            latestException = ex.StackTrace;
                            return false; // Quit serialization
                        }
                    }
                    else if (placeableStructure is DeicingFluidDepotController)
                    {
                        try
                        {
                            DeicingFluidDepotSerializable deicingFluidDepotTracker = new DeicingFluidDepotSerializable();
                            deicingFluidDepotTracker.SetObjectForSerializer(placeableStructure as DeicingFluidDepotController);
                            save.deicingFluidDepotStructures.Add(deicingFluidDepotTracker);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[Saving] ERROR: DeicingFluidDepot couldn't be serialized! Stack: " + ex.StackTrace);
                            latestException = ex.StackTrace;
                            return false; // Quit serialization
                        }
                    }
                    else if (placeableStructure is WasteDepotController)
                    {
                        try
                        {
                            WasteDepotSerializable wasteDepotTracker = new WasteDepotSerializable();
                            wasteDepotTracker.SetObjectForSerializer(placeableStructure as WasteDepotController);
                            save.wasteDepotStructures.Add(wasteDepotTracker);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[Saving] ERROR: WasteDepot couldn't be serialized! Stack: " + ex.StackTrace);
                            latestException = ex.StackTrace;
                            return false; // Quit serialization
                        }
                    }
                    else if (placeableStructure is AirportPoliceStationController)
                    {
                        try
                        {
                            AirportPoliceStationSerializable airportPoliceStationTracker = new AirportPoliceStationSerializable();
                            airportPoliceStationTracker.SetObjectForSerializer(placeableStructure as AirportPoliceStationController);
                            save.airportPoliceStations.Add(airportPoliceStationTracker);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[Saving] ERROR: AirportPoliceStationController couldn't be serialized! Stack: " + ex.StackTrace);
                            latestException = ex.StackTrace;
                            return false; // Quit serialization
                        }
                    }
                    else if (placeableStructure is EmergencyResponseStationController)
                    {
                        try
                        {
                            EmergencyResponseStationSerializable emergencyResponseStationTracker = new EmergencyResponseStationSerializable();
                            emergencyResponseStationTracker.SetObjectForSerializer(placeableStructure as EmergencyResponseStationController);
                            save.emergencyResponseStations.Add(emergencyResponseStationTracker);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[Saving] ERROR: AirportPoliceStationController couldn't be serialized! Stack: " + ex.StackTrace);
                            latestException = ex.StackTrace;
                            return false; // Quit serialization
                        }
                    }
                    else if (placeableStructure is BirdStrikePreventionController)
                    {
                        try
                        {
                            BirdPreventionSystemSerializable birdPreventionSystemTracker = new BirdPreventionSystemSerializable();
                            birdPreventionSystemTracker.SetObjectForSerializer(placeableStructure as BirdStrikePreventionController);
                            save.bspsSerializables.Add(birdPreventionSystemTracker);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[Saving] ERROR: BirdStrikePreventionController couldn't be serialized! Stack: " + ex.StackTrace);
                            latestException = ex.StackTrace;
                            return false; // Quit serialization
                        }
                    }
                    else if (placeableStructure is WorldEntranceTunnel)
                    {
                        try
                        {
                            WorldEntranceTunnelSerializable worldEntranceTunnelSerializable = new WorldEntranceTunnelSerializable();
                            worldEntranceTunnelSerializable.SetObjectForSerializer(placeableStructure as WorldEntranceTunnel);
                            save.worldEntranceTunnelSerializables.Add(worldEntranceTunnelSerializable);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[Saving] ERROR: BirdStrikePreventionController couldn't be serialized! Stack: " + ex.StackTrace);
                            latestException = ex.StackTrace;
                            return false; // Quit serialization
                        }
                    }
                    else
                    {
                        try
                        {
                            PlaceableStructureSerializable structureTracker = new PlaceableStructureSerializable();
                            structureTracker.SetObjectForSerializer(placeableStructure);
                            save.structures.Add(structureTracker);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[Saving] ERROR: Structure couldn't be serialized! Stack: " + ex.StackTrace);
                            latestException = ex.StackTrace;
                            return false; // Quit serialization
                        }
                    }
                }
            }
            // Taxiway nodes come from the controller, not from the structure array, so they are
            // saved even when no structures exist.
            try
            {
                save.taxiwayNodes = TaxiwayController.Instance.GetSerializableTaxiwayNodeList();
            } catch (Exception e)
            {
                Debug.LogError("TaxiwayNodes List couldn't be intialized: " + e.StackTrace);
                latestException = e.StackTrace;
                return false; // Quit serialization
            }
            // Serializes each taxiway node
            for (int i = 0; i < save.taxiwayNodes.Count; i++)
            {
                try
                {
                    save.taxiwayNodes[i].SetForSerializer();
                }
                catch (Exception ex)
                {
                    Debug.LogError("[Saving] ERROR: TaxiwayNode couldn't be serialized! Stack: " + ex.StackTrace);
                    latestException = ex.StackTrace;
                    return false; // Quit serialization
                }
            }
            // Serializes the object list
            string jsonStructureData;
            try
            {
                // JsonUtility writes only the fields Unity can serialize, so any tracker data it
                // cannot handle is silently left out of the string instead of throwing.
                jsonStructureData = JsonUtility.ToJson(save);
            }
            catch (Exception ex)
            {
                Debug.LogError("[Saving] ERROR: StructureWrapper object couldn't be serialized! Stack: " + ex.StackTrace);
                latestException = ex.StackTrace;
                return false;
            }

            // Validates that the json was serialized correctly
            if(Utils.CreateFromJSON<StructureWrapper>(jsonStructureData) == null)
            {
                Debug.LogError("[Saving] ERROR: .json StructureData not validated!");
                return false; // Quit serialization
            }
            // Tries to write the files.
            if (!Utils.TryWriteFile(jsonStructureData, Path.Combine(savePath, "StructureData.json"), out latestException))
            {
                Debug.LogError("[Saving] ERROR: Error when writing save file to: " + savePath + "/StructureData.json");
                return false; // Quit serialization
            }
            // TotalObjectsCount comes from the wrapper and is used only for this log.
            if (debugPrints) Debug.Log("[Saving]: " + save.TotalObjectsCount + " structures were serialized!");
            return true;
        }
        #endregion
        #region '<----------  Deserializing Structures and Taxiway Nodes  ---------->'
        /// <summary>
        /// Rebuilds the saved airport from StructureData.json in savePath, category by category, in
        /// a fixed order. There is no try/catch, so a missing file, a bad parse or a failing prefab
        /// lookup throws to the caller partway through, with earlier categories already placed.
        /// When debugPrints is true, each category's elapsed time is logged and the stopwatch is
        /// restarted.
        /// </summary>
        public static void DeserializeStructures(bool debugPrints, string savePath)
        {
            // The stopwatch is always created but only started when debugPrints is true, so its
            // readings are only meaningful in that mode.
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            if (debugPrints)
            {
                sw.Start();
            }

            // Nothing checks structureWrapper for null. If the helper returns null, the first
            // member access below throws.
            StructureWrapper structureWrapper = StructureWrapper.CreateFromJSON(Utils.ReadFile(savePath + "/StructureData.json"));
            if (debugPrints)
            {
                UnityEngine.Debug.Log("Read Json File: " + sw.ElapsedMilliseconds + "ms");
                sw.Restart();
            }
            // Earth patches are restored first, before any structure is placed.
            EnvironmentController.Instance.RegenerateSerializedEarthPatchPositions(structureWrapper.earthPatches);
            if (debugPrints)
            {
                // ElapsedMilliseconds is a long, so the per-object figure uses integer division,
                // and Mathf.Max keeps the divisor at least 1 to avoid dividing by zero. Example:
                // 250 ms for 1000 patches logs 0 ms per object; 0 patches divides by 1.
                UnityEngine.Debug.Log("Earth Patches: " + sw.ElapsedMilliseconds + "ms.  Per Obj: " + sw.ElapsedMilliseconds / Mathf.Max(structureWrapper.earthPatches.Count, 1) + "ms");
                sw.Restart();
            }
            // Terminal foundations are not instantiated as GameObjects. Each saved foundation
            // expands into floor tiles handed to the tile manager.
            Transform folder = FolderController.Instance.GetFolder(Enums.StructureType.TerminalFoundation);
            int count = structureWrapper.terminalFoundations.Count;
            for (int i = 0; i < count; i++)
            {
                // e.tc. first get the rotation and all positions..
                PlaceableTerminalSerializable serialized = structureWrapper.terminalFoundations[i];
                // The grid positions are computed from the saved position with its floor put in
                // via SetZ, using a size of 4. The loop below pairs position j with indexes[j].
                Vector3[] fullGridPositions = TiledObjectsManager.GetFullGridPositions(Utils.SetZ(serialized.position, serialized.floor), 4);
                // The array has the same length as the saved floorIndexes, but only entries 0 to
                // 15 are filled below. floorIndexes must therefore hold at least 16 values, or
                // these reads throw an IndexOutOfRangeException.
                byte[] indexes = new byte[serialized.floorIndexes.Length];
                // Setting correct rotational indexes..
                indexes[0] = (byte)serialized.floorIndexes[12];
                indexes[1] = (byte)serialized.floorIndexes[8];
                indexes[2] = (byte)serialized.floorIndexes[4];
                indexes[3] = (byte)serialized.floorIndexes[0];

                indexes[4] = (byte)serialized.floorIndexes[13];
                indexes[5] = (byte)serialized.floorIndexes[9];
                indexes[6] = (byte)serialized.floorIndexes[5];
                indexes[7] = (byte)serialized.floorIndexes[1];

                indexes[8] = (byte)serialized.floorIndexes[14];
                indexes[9] = (byte)serialized.floorIndexes[10];
                indexes[10] = (byte)serialized.floorIndexes[6];
                indexes[11] = (byte)serialized.floorIndexes[2];

                indexes[12] = (byte)serialized.floorIndexes[15];
                indexes[13] = (byte)serialized.floorIndexes[11];
                indexes[14] = (byte)serialized.floorIndexes[7];
                indexes[15] = (byte)serialized.floorIndexes[3];
                // One TerminalFloor is added per grid position, each carrying the rotated index
                // for that slot. A grid longer than indexes would throw here.
                for (int j = 0; j < fullGridPositions.Length; j++)
                {
                    TiledObjectsManager.Instance.AddTileable(new TerminalFloor(fullGridPositions[j], false, indexes[j]));
                }
            }
            if (debugPrints)
            {
                UnityEngine.Debug.Log("Terminal foundation: " + sw.ElapsedMilliseconds + "ms.  Per Obj: " + sw.ElapsedMilliseconds / Mathf.Max(count, 1) + "ms");
                sw.Restart();
            }

            // Roads are placed before most other categories, and each is skipped if a
            // PlaceableRoad is already registered at its position.
            folder = FolderController.Instance.GetFolder(Enums.StructureType.Road);
            count = structureWrapper.roads.Count;
            for (int i = 0; i < count; i++)
            {
                PlaceableRoadSerializable serialized = structureWrapper.roads[i];
                // This duplicate guard means that if two saved roads share a position and floor,
                // only the first is instantiated.
                if (GridManager.GetListOfAllObjectsFromVector<PlaceableRoad>(Utils.SetZ(serialized.position, serialized.floor)).Count <= 0)
                {
                    // Roads pick their prefab from both structureType and roadType. Every other
                    // category passes its whole serialized record to GetStructureGameObject.
                    GameObject gameObject = GameObject.Instantiate(BuildingController.Instance.GetStructureGameObject(serialized.structureType, serialized.roadType), serialized.position, serialized.rotation, folder);
                    PlaceableRoad placeableRoad = gameObject.GetComponent<PlaceableRoad>();
                    placeableRoad.SetObjectFromSerializer(serialized);
                    // All specific categories call ChangeToPlaced(false). Only the generic
                    // structures further down pass true.
                    placeableRoad.ChangeToPlaced(false);
                    // The road is instantiated with the saved rotation, but after it is restored
                    // and placed its transform rotation is set to identity, so the road object
                    // always ends up unrotated whatever was saved.
                    gameObject.transform.rotation = Quaternion.Euler(Vector3.zero);
                }
            }
            if (debugPrints)
            {
                UnityEngine.Debug.Log("Roads: " + sw.ElapsedMilliseconds + "ms.  Per Obj: " + sw.ElapsedMilliseconds / Mathf.Max(count, 1) + "ms");
                sw.Restart();
            }
            
            // From here the folder variable is only reassigned where shown, so runway entrances
            // reuse this runway folder.
            folder = FolderController.Instance.GetFolder(Enums.StructureType.Runway);
            for (int i = 0; i < structureWrapper.runways.Count; i++)
            {
                RunwayModelSerializeable serialized = structureWrapper.runways[i];
                // The length is truncated to int before the comparison. Example: 450.7 becomes
                // 450, so a small runway is upgraded to medium size, asphalt foundation and medium
                // quality; 399.9 becomes 399 and is left unchanged.
                if((int)serialized.length >= 400 && serialized.objectSize == Enums.ThreeStepScale.Small)
                {
                    serialized.objectSize = Enums.ThreeStepScale.Medium;
                    serialized.runwayFoundation = Enums.FoundationType.Asphalt;
                    serialized.objectQuality = Enums.QualityType.Medium;
                }
                // The upgrade above runs before the prefab lookup, so an upgraded runway is
                // instantiated from the prefab for its new size and foundation.
                GameObject gameObject = GameObject.Instantiate(BuildingController.Instance.GetStructureGameObject(serialized), serialized.position, serialized.rotation, folder);
                RunwayModel runwayModel = gameObject.GetComponent<RunwayModel>();
                runwayModel.SetObjectFromSerializer(serialized);
                runwayModel.ChangeToPlaced(false);
            }
            if (debugPrints)
            {
                UnityEngine.Debug.Log("Runways: " + sw.ElapsedMilliseconds + "ms.  Per Obj: " + sw.ElapsedMilliseconds / Mathf.Max(count, 1) + "ms");
                sw.Restart();
            }

            // Entrances are created after all runways, and under the runway folder, since folder
            // has not been changed.
            count = structureWrapper.runwayEntrances.Count;
            for (int i = 0; i < count; i++)
            {
                RunwayEntranceSerializable serialized = structureWrapper.runwayEntrances[i];
                GameObject gameObject = GameObject.Instantiate(BuildingController.Instance.GetStructureGameObject(serialized), serialized.position, serialized.rotation, folder);
                RunwayEntrance runwayModel = gameObject.GetComponent<RunwayEntrance>();
                runwayModel.SetObjectFromSerializer(serialized);
                runwayModel.ChangeToPlaced(false);
            }
            if (debugPrints)
            {
                UnityEngine.Debug.Log("Runway Entrances: " + sw.ElapsedMilliseconds + "ms.  Per Obj: " + sw.ElapsedMilliseconds / Mathf.Max(count, 1) + "ms");
                sw.Restart();
            }

            // This taxiway folder is not used by the node loop. It is the parent for the de-icing
            // stands and fluid depots created after it.
            folder = FolderController.Instance.GetFolder(Enums.StructureType.Taxiway);
            count = structureWrapper.taxiwayNodes.Count;
            for (int i = 0; i < count; i++)
            {
                Nodes.TaxiwayNode taxiwayNode = structureWrapper.taxiwayNodes[i];
                // InitiateLists runs before the node's position and references are set, and it
                // runs on every loaded node.
                taxiwayNode.InitiateLists();
                // The saved world position is snapped by the helper with a step of 0.5 before the
                // node is registered.
                taxiwayNode.worldPosition = Utils.RoundVectorByValue(taxiwayNode.worldPosition, 0.5f); // Just to be sure these are in the correct place..

                // The occupant references stored in the save are passed back in to restore the
                // node's links.
                taxiwayNode.SetForDeserializer(structureWrapper.taxiwayNodes[i].occupeeRefsToSerialize);
                // The node becomes known to the taxiway controller only here, so anything that
                // looks up taxiway nodes must run after this loop.
                TaxiwayController.Instance.AddToTaxiwayList(taxiwayNode);

            }
            if (debugPrints)
            {
                UnityEngine.Debug.Log("Taxiway Nodes: " + sw.ElapsedMilliseconds + "ms.  Per Obj: " + sw.ElapsedMilliseconds / Mathf.Max(count, 1) + "ms");
                sw.Restart();
            }

            // De-icing stands are parented under the taxiway folder.
            count = structureWrapper.deicingStands.Count;
            for (int i = 0; i < count; i++)
            {
                DeicingStandModelSerializable serialized = structureWrapper.deicingStands[i];
                GameObject gameObject = GameObject.Instantiate(BuildingController.Instance.GetStructureGameObject(serialized), serialized.position, serialized.rotation, folder);
                DeicingPadController deicingStand = gameObject.GetComponent<DeicingPadController>();
                deicingStand.SetObjectFromSerializer(serialized);
                deicingStand.ChangeToPlaced(false);
            }
            if (debugPrints)
            {
                UnityEngine.Debug.Log("De-icing Stands: " + sw.ElapsedMilliseconds + "ms.  Per Obj: " + sw.ElapsedMilliseconds / Mathf.Max(count, 1) + "ms");
                sw.Restart();
            }


            // De-icing fluid depots are also parented under the taxiway folder.
            count = structureWrapper.deicingFluidDepotStructures.Count;
            for (int i = 0; i < count; i++)
            {
                DeicingFluidDepotSerializable serialized = structureWrapper.deicingFluidDepotStructures[i];
                GameObject gameObject = GameObject.Instantiate(BuildingController.Instance.GetStructureGameObject(serialized), serialized.position, serialized.rotation, folder);
                DeicingFluidDepotController controller = gameObject.GetComponent<DeicingFluidDepotController>();
                controller.SetObjectFromSerializer(serialized);
                controller.ChangeToPlaced(false);
            }
            if (debugPrints)
            {
                UnityEngine.Debug.Log("De-icing Fluid Depots: " + sw.ElapsedMilliseconds + "ms.  Per Obj: " + sw.ElapsedMilliseconds / Mathf.Max(count, 1) + "ms");
                sw.Restart();
            }


            // GetFolder with no argument gives the parent for every category from here on, except
            // the terrain objects at the end.
            folder = FolderController.Instance.GetFolder();
            count = structureWrapper.personTransitStructures.Count;
            // Transit structures and the depot, police, emergency, parking and fuel categories
            // after them all follow the same steps: instantiate from the prefab at the saved
            // position and rotation, restore state from the record, and mark as placed.
            for (int i = 0; i < count; i++)
            {
                TransitStructureControllerSerializable serialized = structureWrapper.personTransitStructures[i];
                GameObject gameObject = GameObject.Instantiate(BuildingController.Instance.GetStructureGameObject(serialized), serialized.position, serialized.rotation, folder);
                TransitStructureController controller = gameObject.GetComponent<TransitStructureController>();
                controller.SetObjectFromSerializer(serialized);
                controller.ChangeToPlaced(false);
            }

            if (debugPrints)
            {
                UnityEngine.Debug.Log("Transit Structures: " + sw.ElapsedMilliseconds + "ms.  Per Obj: " + sw.ElapsedMilliseconds / Mathf.Max(count, 1) + "ms");
                sw.Restart();
            }


            count = structureWrapper.vehicleDepotStructures.Count;
            for (int i = 0; i < count; i++)
            {
                VehicleDepotSerializable serialized = structureWrapper.vehicleDepotStructures[i];
                GameObject gameObject = GameObject.Instantiate(BuildingController.Instance.GetStructureGameObject(serialized), serialized.position, serialized.rotation, folder);
                VehicleDepotController controller = gameObject.GetComponent<VehicleDepotController>();
                controller.SetObjectFromSerializer(serialized);
                controller.ChangeToPlaced(false);
            }

            if (debugPrints)
            {
                UnityEngine.Debug.Log("Vehicle Depots: " + sw.ElapsedMilliseconds + "ms.  Per Obj: " + sw.ElapsedMilliseconds / Mathf.Max(count, 1) + "ms");
                sw.Restart();
            }


            count = structureWrapper.cateringDepotStructures.Count;
            for (int i = 0; i < count; i++)
            {
                CateringDepotSerializable serialized = structureWrapper.cateringDepotStructures[i];
                GameObject gameObject = GameObject.Instantiate(BuildingController.Instance.GetStructureGameObject(serialized), serialized.position, serialized.rotation, folder);
                CateringDepotController controller = gameObject.GetComponent<CateringDepotController>();
                controller.SetObjectFromSerializer(serialized);
                controller.ChangeToPlaced(false);
            }
            if (debugPrints)
            {
                UnityEngine.Debug.Log("Catering Depots: " + sw.ElapsedMilliseconds + "ms.  Per Obj: " + sw.ElapsedMilliseconds / Mathf.Max(count, 1) + "ms");
                sw.Restart();
            }


            count = structureWrapper.wasteDepotStructures.Count;
            for (int i = 0; i < count; i++)
            {
                WasteDepotSerializable serialized = structureWrapper.wasteDepotStructures[i];
                GameObject gameObject = GameObject.Instantiate(BuildingController.Instance.GetStructureGameObject(serialized), serialized.position, serialized.rotation, folder);
                WasteDepotController controller = gameObject.GetComponent<WasteDepotController>();
                controller.SetObjectFromSerializer(serialized);
                controller.ChangeToPlaced(false);
            }
            if (debugPrints)
            {
                UnityEngine.Debug.Log("Waste Depots: " + sw.ElapsedMilliseconds + "ms.  Per Obj: " + sw.ElapsedMilliseconds / Mathf.Max(count, 1) + "ms");
                sw.Restart();
            }


            // Airport police stations are restored after the waste depots.
            count = structureWrapper.airportPoliceStations.Count;
            for (int i = 0; i < count; i++)
            {
                AirportPoliceStationSerializable serialized = structureWrapper.airportPoliceStations[i];
                GameObject gameObject = GameObject.Instantiate(BuildingController.Instance.GetStructureGameObject(serialized), serialized.position, serialized.rotation, folder);
                AirportPoliceStationController controller = gameObject.GetComponent<AirportPoliceStationController>();
                controller.SetObjectFromSerializer(serialized);
                controller.ChangeToPlaced(false);
            }
            if (debugPrints)
            {
                UnityEngine.Debug.Log("Airport Police Stations: " + sw.ElapsedMilliseconds + "ms.  Per Obj: " + sw.ElapsedMilliseconds / Mathf.Max(count, 1) + "ms");
                sw.Restart();
            }


            // Emergency response stations are restored after the police stations.
            count = structureWrapper.emergencyResponseStations.Count;
            for (int i = 0; i < count; i++)
            {
                EmergencyResponseStationSerializable serialized = structureWrapper.emergencyResponseStations[i];
                GameObject gameObject = GameObject.Instantiate(BuildingController.Instance.GetStructureGameObject(serialized), serialized.position, serialized.rotation, folder);
                EmergencyResponseStationController controller = gameObject.GetComponent<EmergencyResponseStationController>();
                controller.SetObjectFromSerializer(serialized);
                controller.ChangeToPlaced(false);
            }
            if (debugPrints)
            {
                UnityEngine.Debug.Log("Emergency Response Stations: " + sw.ElapsedMilliseconds + "ms.  Per Obj: " + sw.ElapsedMilliseconds / Mathf.Max(count, 1) + "ms");
                sw.Restart();
            }


            // Parking lots are restored after the emergency response stations.
            count = structureWrapper.parkingLotStructures.Count;
            for (int i = 0; i < count; i++)
            {
                ParkingLotSerializable serialized = structureWrapper.parkingLotStructures[i];
                GameObject gameObject = GameObject.Instantiate(BuildingController.Instance.GetStructureGameObject(serialized), serialized.position, serialized.rotation, folder);
                ParkingLotController controller = gameObject.GetComponent<ParkingLotController>();
                controller.SetObjectFromSerializer(serialized);
                controller.ChangeToPlaced(false);
            }
            if (debugPrints)
            {
                UnityEngine.Debug.Log("Parking Lots: " + sw.ElapsedMilliseconds + "ms.  Per Obj: " + sw.ElapsedMilliseconds / Mathf.Max(count, 1) + "ms");
                sw.Restart();
            }


            // Fuel depots are restored before the attachable fuel tanks.
            count = structureWrapper.fuelDepotStructures.Count;
            for (int i = 0; i < count; i++)
            {
                FuelDepotSerializable serialized = structureWrapper.fuelDepotStructures[i];
                GameObject gameObject = GameObject.Instantiate(BuildingController.Instance.GetStructureGameObject(serialized), serialized.position, serialized.rotation, folder);
                FuelDepotController controller = gameObject.GetComponent<FuelDepotController>();
                controller.SetObjectFromSerializer(serialized);
                controller.ChangeToPlaced(false);
            }
            if (debugPrints)
            {
                UnityEngine.Debug.Log("Fuel Depots: " + sw.ElapsedMilliseconds + "ms.  Per Obj: " + sw.ElapsedMilliseconds / Mathf.Max(count, 1) + "ms");
                sw.Restart();
            }

            // This loop and the bird prevention and tunnel loops read Count directly instead of
            // using the shared count variable.
            for (int i = 0; i < structureWrapper.attachableFuelTankStructures.Count; i++)
            {
                AttachableFuelTankSerializable serialized = structureWrapper.attachableFuelTankStructures[i];
                GameObject gameObject = GameObject.Instantiate(BuildingController.Instance.GetStructureGameObject(serialized), serialized.position, serialized.rotation, folder);
                AttachableFuelTankController controller = gameObject.GetComponent<AttachableFuelTankController>();
                controller.SetObjectFromSerializer(serialized);
                controller.ChangeToPlaced(false);
            }
            if (debugPrints)
            {
                UnityEngine.Debug.Log("Attachable Fuel Tanks: " + sw.ElapsedMilliseconds + "ms.  Per Obj: " + sw.ElapsedMilliseconds / Mathf.Max(structureWrapper.attachableFuelTankStructures.Count, 1) + "ms");
                sw.Restart();
            }


            // The bird prevention and tunnel loops have no timing log of their own, and the
            // stopwatch is not restarted between them. Their time is therefore included in the
            // "Other Structures" figure.
            for (int i = 0; i < structureWrapper.bspsSerializables.Count; i++)
            {
                BirdPreventionSystemSerializable serialized = structureWrapper.bspsSerializables[i];
                GameObject gameObject = GameObject.Instantiate(BuildingController.Instance.GetStructureGameObject(serialized), serialized.position, serialized.rotation, folder);
                BirdStrikePreventionController controller = gameObject.GetComponent<BirdStrikePreventionController>();
                controller.SetObjectFromSerializer(serialized);
                controller.ChangeToPlaced(false);
            }


            // Tunnels are restored from their own list, with the same prefab, restore and place
            // steps as the other categories.
            for (int i = 0; i < structureWrapper.worldEntranceTunnelSerializables.Count; i++)
            {
                WorldEntranceTunnelSerializable serialized = structureWrapper.worldEntranceTunnelSerializables[i];
                GameObject gameObject = GameObject.Instantiate(BuildingController.Instance.GetStructureGameObject(serialized), serialized.position, serialized.rotation, folder);
                WorldEntranceTunnel controller = gameObject.GetComponent<WorldEntranceTunnel>();
                controller.SetObjectFromSerializer(serialized);
                controller.ChangeToPlaced(false);
                // This check is about the whole list, not the current tunnel: whenever the save
                // holds exactly one tunnel, that tunnel's travel direction is overwritten to
                // Unspecified after its state is restored.
                if(structureWrapper.worldEntranceTunnelSerializables.Count == 1)
                {
                    // Fallback if there's an airport built on the map that only has one of these, for whatever reason..
                    controller.SetTravelDirection(Enums.TravelDirection.Unspecified);
                }
            }


            // The generic list mixes tile types and ordinary prefabs, so each entry is dispatched
            // by structureType. Tiles go to the tile manager, floor types are dropped, and the
            // rest are instantiated.
            for (int i = 0; i < structureWrapper.structures.Count; i++)
            {
                PlaceableStructureSerializable serialized = structureWrapper.structures[i];
                // Sidewalks become tiles at the saved position with the floor set via SetZ, and no
                // GameObject is instantiated for them here.
                if (serialized.structureType == Enums.StructureType.SideWalk)
                {
                    TiledObjectsManager.Instance.AddTileable(new SidewalkTile(Utils.SetZ(serialized.position, serialized.floor), false));
                } else if (serialized.structureType == Enums.StructureType.Tarmac)
                {
                    // For tarmac and taxiway tiles, the saved objectQuality enum is cast to a byte
                    // and passed as the tile's value.
                    TiledObjectsManager.Instance.AddTileable(new DecorationTile(Utils.SetZ(serialized.position, serialized.floor), false, (byte)serialized.objectQuality));
                } else if (serialized.structureType == Enums.StructureType.Taxiway)
                {
                    TiledObjectsManager.Instance.AddTileable(new TaxiwayTile(Utils.SetZ(serialized.position, serialized.floor), false, (byte)serialized.objectQuality));
                } else if(serialized.structureType == Enums.StructureType.TerminalWall)
                {
                    // Wall tiles also get SetW with 1 on top of the floor from SetZ.
                    TiledObjectsManager.Instance.AddTileable(new WallTile(Utils.SetW(Utils.SetZ(serialized.position, serialized.floor), 1), false));
                } else if(serialized.structureType == Enums.StructureType.Fence)
                {
                    // Fence tiles are added the same way as sidewalks. The four floor types
                    // checked next are dropped entirely.
                    TiledObjectsManager.Instance.AddTileable(new FenceTile(Utils.SetZ(serialized.position, serialized.floor), false));
                }else if(serialized.structureType == Enums.StructureType.HardFloor || serialized.structureType == Enums.StructureType.SoftFloor || serialized.structureType == Enums.StructureType.TiledFloor || serialized.structureType == Enums.StructureType.WoodFloor)
                {
                    // skip
                }
                else if (serialized.position.x < 0 || serialized.position.y < 0) {
                    // Also skips below world..
                } else
                {
                    // Only entries that are not tiles or floors and have non-negative x and y
                    // reach this point; anything with a negative x or y is discarded without a
                    // log.
                    GameObject gameObject = GameObject.Instantiate(BuildingController.Instance.GetStructureGameObject(serialized), serialized.position, serialized.rotation, folder);
                    PlaceableStructure placeableStructure = gameObject.GetComponent<PlaceableStructure>();
                    placeableStructure.SetObjectFromSerializer(serialized);
                    // Unlike every other category in this method, generic structures pass true to
                    // ChangeToPlaced.
                    placeableStructure.ChangeToPlaced(true);
                }
                
                
                
            }
            if (debugPrints)
            {
                // This figure also includes the bird prevention and tunnel loops, because the
                // stopwatch was last restarted after the fuel tanks.
                UnityEngine.Debug.Log("Other Structures: " + sw.ElapsedMilliseconds + "ms.  Per Obj: " + sw.ElapsedMilliseconds / Mathf.Max(structureWrapper.structures.Count, 1) + "ms");
                sw.Restart();
            }
            // Stands are placed after the generic structures, roads, runways and taxiway nodes.
            count = structureWrapper.stands.Count;
            for (int i = 0; i < count; i++)
            {
                StandModelSerializable serialized = structureWrapper.stands[i];
                GameObject gameObject = GameObject.Instantiate(BuildingController.Instance.GetStructureGameObject(serialized), serialized.position, serialized.rotation, folder);
                StandModel standModel = gameObject.GetComponent<StandModel>();
                standModel.SetObjectFromSerializer(serialized);
                standModel.ChangeToPlaced(false);
            }
            if (debugPrints)
            {
                UnityEngine.Debug.Log("Stands: " + sw.ElapsedMilliseconds + "ms.  Per Obj: " + sw.ElapsedMilliseconds / Mathf.Max(count, 1) + "ms");
                sw.Restart();
            }
            
            // Hangars are restored the same way as stands, immediately after them.
            count = structureWrapper.hangars.Count;
            for (int i = 0; i < count; i++)
            {
                HangarControllerSerializable serialized = structureWrapper.hangars[i];
                GameObject gameObject = GameObject.Instantiate(BuildingController.Instance.GetStructureGameObject(serialized), serialized.position, serialized.rotation, folder);
                HangarController standModel = gameObject.GetComponent<HangarController>();
                standModel.SetObjectFromSerializer(serialized);
                standModel.ChangeToPlaced(false);
            }
            if (debugPrints)
            {
                UnityEngine.Debug.Log("Hangars: " + sw.ElapsedMilliseconds + "ms.  Per Obj: " + sw.ElapsedMilliseconds / Mathf.Max(count, 1) + "ms");
                sw.Restart();
            }

            // Terrain objects are restored last under the vegetation folder, so the occupancy
            // check below sees everything placed earlier.
            folder = FolderController.Instance.GetFolder(Enums.StructureType.Vegetation);
            for (int i = 0; i < structureWrapper.environmentTerrainObjects.Count; i++)
            {
                EnvironmentTerrainObjectSerializable serialized = structureWrapper.environmentTerrainObjects[i];
                // A terrain object whose position has no grid reference is dropped without a log.
                if(GridManager.TryGetGridReferenceFromPosition(serialized.position, out GridReference grid, true))
                {
                    // InstantiateList is called on the cell before its information length is read
                    // below.
                    grid.InstantiateList();
                    // Only cells with zero entries receive the terrain object, so a tree or rock
                    // is skipped wherever any earlier structure occupies its cell.
                    if(grid.information.Length <= 0)
                    {
                        GameObject gameObject = GameObject.Instantiate(BuildingController.Instance.GetStructureGameObject(serialized), serialized.position, serialized.rotation, folder);
                        EnvironmentTerrainObject environmentTerrainObject = gameObject.GetComponent<EnvironmentTerrainObject>();
                        environmentTerrainObject.SetObjectFromSerializer(serialized);
                        environmentTerrainObject.ChangeToPlaced(false);
                    }
                } 
                
            }
            if (debugPrints)
            {
                UnityEngine.Debug.Log("Environment Terrain Objects: " + sw.ElapsedMilliseconds + "ms.  Per Obj: " + sw.ElapsedMilliseconds / Mathf.Max(structureWrapper.environmentTerrainObjects.Count, 1) + "ms");
                sw.Restart();
            }
            // TotalObjectsCount counts what the file held, not what was placed; skipped duplicate
            // roads, dropped floors and occupied terrain cells are still included.
            if (debugPrints) Debug.Log(structureWrapper.TotalObjectsCount + " Structures were deseraliazed");
        }
        #endregion
    }
}
