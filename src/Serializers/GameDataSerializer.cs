/*
 * Saves and restores the airport's game-wide state as GameData.json. That state covers businesses,
 * negotiation points, flights, job tasks, terminal areas and one data block from each singleton
 * controller. Saving fills one GameDataArrayWrapper in fixed stages; each stage sits in a
 * try/catch that logs, stores the stack trace in latestException and returns false. The wrapper is
 * then turned to JSON, parsed back as a check and written. Loading parses the same file and hands
 * each block back to its controller in an order that matters: construction data comes before
 * terminal areas, and airline businesses are set both before and after flights. ReadTerminalData
 * reloads only the terminal areas from that file.
 */
using UnityEngine;
using System;
using System.IO;
using TMPro;
using System.Linq;
using MEC;
using Nodes;

namespace Serializers
{
    public static class GameDataSerializer
    {
        /// <summary>
        /// Returns true only when GameData.json was written. The diagnostic block at the end runs
        /// after every successful write.
        /// </summary>
        public static bool TrySerializeGameData(bool debugPrints, string savePath, out string latestException)
        {
            // The debugPrints argument is overwritten here, so every log guarded by it below
            // prints on each save.
            debugPrints = true;

            GameDataArrayWrapper gameDataWrapper = new GameDataArrayWrapper();

            // Initialization of business array
            latestException = "";
            BusinessModel[] businessArray;
            try
            {
                businessArray = SingletonNonDestroy<BusinessController>.Instance.GetArrayOfAllBusinesses();
            }
            catch (Exception e)
            {
                Debug.LogError("[Saving] ERROR: Businesses array couldn't be initialized! Stack: " + e.StackTrace);
                latestException = e.StackTrace;
                return false;
            }

            // Businesses
            for (int i = 0; i < businessArray.Length; i++)
            {
                BusinessModel business = businessArray[i];
                try
                {
                    // A null slot continues from inside the try, so it is skipped without touching
                    // latestException.
                    if (business == null)
                        continue;

                    // SetForSerialization runs on every non-null business, including ones the
                    // filter below then leaves out.
                    business.SetForSerialization();

                    // Only airlines and businesses with an accepted contract are saved. For
                    // example, a Bank whose contract is not accepted is dropped, while an Airline
                    // is kept whatever its contract state. Because || short-circuits,
                    // business.contract is read only for non-airlines.
                    if (business.businessType == Enums.BusinessType.Airline || business.contract.isAccepted)
                    {
                        // Each branch uses an 'as' cast chosen by businessType, so the list
                        // receives null if the runtime type differs from the type field. A type
                        // outside these seven is prepared but stored nowhere.
                        if (business.businessType == Enums.BusinessType.Contractor)
                        {
                            gameDataWrapper.contractorBusinesses.Add(business as ContractorModel);
                        }
                        else if (business.businessType == Enums.BusinessType.AviationFuelSupplier)
                        {
                            gameDataWrapper.aviationFuelSupplierBusinesses.Add(business as AviationFuelSupplierModel);
                        }
                        else if (business.businessType == Enums.BusinessType.CateringFoodSupplier)
                        {
                            gameDataWrapper.cateringFoodSupplierBusinesses.Add(business as CateringFoodSupplierModel);
                        }
                        else if (business.businessType == Enums.BusinessType.DeicingFluidSupplier)
                        {
                            gameDataWrapper.deicingFluidSupplierBusinesses.Add(business as DeicingFluidSupplierModel);
                        }
                        else if (business.businessType == Enums.BusinessType.Airline)
                        {
                            gameDataWrapper.airlineBusinesses.Add(business as AirlineModel);
                        }
                        else if (business.businessType == Enums.BusinessType.Franchise)
                        {
                            gameDataWrapper.franchiseBusinesses.Add(business as FranchiseModel);
                        }
                        else if (business.businessType == Enums.BusinessType.Bank)
                        {
                            gameDataWrapper.bankBusinesses.Add(business as BankModel);
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("[Saving] ERROR: Couldn't set business for serialization! Stack: " + e.StackTrace);
                    latestException = e.StackTrace;
                    return false;
                }
            }

            if (debugPrints)
            {
                Debug.Log("[Saving]: Business data completed!");
                Debug.Log($"[Saving]: " + gameDataWrapper.contractorBusinesses.Count + " contractors!");
                Debug.Log($"[Saving]: " + gameDataWrapper.aviationFuelSupplierBusinesses.Count + " aviation fuel suppliers!");
                Debug.Log($"[Saving]: " + gameDataWrapper.cateringFoodSupplierBusinesses.Count + " catering food suppliers!");
                Debug.Log($"[Saving]: " + gameDataWrapper.deicingFluidSupplierBusinesses.Count + " de-icing fluid suppliers!");
                Debug.Log($"[Saving]: " + gameDataWrapper.airlineBusinesses.Count + " airlines!");
                Debug.Log($"[Saving]: " + gameDataWrapper.franchiseBusinesses.Count + " franchises!");
                Debug.Log("[Saving]: " + gameDataWrapper.bankBusinesses.Count + " banks!");
            }

            // Negotiation points
            try
            {
                // Each Key/Value entry is copied into a NegotiationPoint with a label and points.
                // DeserializeGameData rebuilds the points from those two fields through
                // AddNegotiationPoints.
                foreach (var entry in SingletonNonDestroy<BusinessController>.Instance.globalNegotiationPoints)
                {
                    gameDataWrapper.globalNegotiationPoints.Add(new NegotiationPoint(entry.Key, entry.Value));
                }
            }
            catch (Exception e)
            {
                Debug.LogError("[Saving] ERROR: Couldn't set global negotiation points for serialization! Stack: " + e.StackTrace);
                latestException = e.StackTrace;
                return false;
            }

            // Initialization of flight array
            DynamicArray<FlightModel> allFlights;
            try
            {
                allFlights = AirTrafficController.Instance.flights;
            }
            catch (Exception e)
            {
                Debug.LogError("[Saving] ERROR: FlightModel array couldn't be initialized! Stack: " + e.StackTrace);
                latestException = e.StackTrace;
                return false;
            }

            // Flights
            for (int i = 0; i < allFlights.Length; i++)
            {
                FlightModel flight = allFlights.array[i];

                if (flight == null)
                    continue;
                try
                {
                    // SetForSerializer runs before the flight is sorted, in the same try, so an
                    // exception from it aborts the save.
                    flight.SetForSerializer();
                    if (flight.flightType == Enums.FlightType.Commercial)
                    {
                        gameDataWrapper.commercialFlights.Add(flight as CommercialFlightModel);
                    }
                    else if (flight.flightType == Enums.FlightType.GeneralAviation)
                    {
                        gameDataWrapper.generalFlights.Add(flight as GeneralFlightModel);
                    }
                    else
                    {
                        // Any flightType other than Commercial or GeneralAviation lands in
                        // testFlights. On load these come back with flightType set to Unspeficied.
                        gameDataWrapper.testFlights.Add(flight as TestFlightModel);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("[Saving] ERROR: Couldn't set flight for serialization! Stack: " + e.StackTrace);
                    latestException = e.StackTrace;
                    return false;
                }
            }

            if (debugPrints)
            {
                Debug.Log("[Saving]: Flight data completed!");
                Debug.Log($"[Saving]: " + gameDataWrapper.commercialFlights.Count + " commerical flights!");
                Debug.Log($"[Saving]: " + gameDataWrapper.generalFlights.Count + " general aviation flights!");
                Debug.Log($"[Saving]: " + gameDataWrapper.testFlights.Count + " test flights!");
            }

            // Initialization of job task array
            DynamicArray<JobTaskModel> allJobTasks;
            try
            {
                allJobTasks = JobTaskController.Instance.allJobTasksArray;
            }
            catch (Exception e)
            {
                Debug.LogError("[Saving] ERROR: Jobtask array couldn't be initialized! Stack: " + e.StackTrace);
                latestException = e.StackTrace;
                return false;
            }

            // Jobtasks
            for (int i = 0; i < allJobTasks.Length; i++)
            {
                if (allJobTasks.array[i] != null)
                {
                    JobTaskModel jobtask = allJobTasks.array[i];

                    try
                    {
                        // TimeSpan and DateTime values are copied into string fields before JSON
                        // conversion, because JsonUtility does not write those types.
                        jobtask.jobTaskTimeLengthString = Utils.GetStringFromTimeSpan(jobtask.jobTaskTimeLength);
                        jobtask.startTimeString = Utils.GetStringFromDateTime(jobtask.startTime);
                        jobtask.completionTimeString = Utils.GetStringFromDateTime(jobtask.completionTime);

                        if (jobtask is JobTaskModelEmployee)
                        {
                            JobTaskModelEmployee jobTaskEmployee = jobtask as JobTaskModelEmployee;
                            // For floor cleaning, the task's percentage is taken from the
                            // cleanliness of the grid node at the task's start location.
                            if (jobTaskEmployee.employeeJobTaskType == Enums.EmployeeJobTaskType.FloorCleaning)
                            {
                                PersonNode node = GridManager.GetPersonNodeFromPosition(jobtask.jobTaskLocationData.jobTaskStartLocation);
                                // When no node exists at that position, continue skips the task:
                                // it is not added to currentJobTasksEmployee, and the save carries
                                // on.
                                if (node != null)
                                    jobtask.percentage = node.cleanliness;
                                else
                                    continue;
                            }

                            gameDataWrapper.currentJobTasksEmployee.Add(jobTaskEmployee);
                        }
                        else if (jobtask is JobTaskModelVehicle)
                        {
                            // Job tasks of any other subclass get their time strings set but are
                            // not stored.
                            gameDataWrapper.currentJobTasksVehicle.Add(jobtask as JobTaskModelVehicle);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("[Saving] ERROR: Couldn't set jobtask for serialization! Stack: " + e.StackTrace);
                        latestException = e.StackTrace;
                        return false;
                    }
                }
            }

            if (debugPrints)
            {
                Debug.Log("[Saving]: Job task data completed!");
                Debug.Log($"[Saving]: " + gameDataWrapper.currentJobTasksEmployee.Count + " employee jobtasks!");
                Debug.Log($"[Saving]: " + gameDataWrapper.currentJobTasksVehicle.Count + " vehicle jobtasks!");
            }

            // Airport data
            try
            {
                // All the singleton blocks below share one try. An exception in any of them fails
                // the save with one generic message, and no later block is collected. Airport data
                // is prepared before it is placed in the wrapper.
                AirportController.Instance.AirportData.SetAirportDataForSerialization();

                gameDataWrapper.airportData = AirportController.Instance.AirportData;
                if (debugPrints)
                {
                    Debug.Log($"[Saving]: Airport data: " + gameDataWrapper.airportData);
                }

                // Session data
                gameDataWrapper.playerSessionProfileData = GameDataController.GetUpdatedPlayerSessionProfileData();

                if (debugPrints)
                {
                    Debug.Log($"[Saving]: Player session data: " + gameDataWrapper.playerSessionProfileData);
                }

                // Camera data
                gameDataWrapper.cameraData = CameraController.Instance.GetCameraData();
                if (debugPrints)
                {
                    Debug.Log($"[Saving]: Camera data: " + gameDataWrapper.cameraData);
                }

                //Economy data
                gameDataWrapper.economyData = EconomyController.Instance.GetEconomyDataSerialized();
                if (debugPrints)
                {
                    Debug.Log($"[Saving]: Economy data: " + gameDataWrapper.economyData);
                }

                // Statistic data
                gameDataWrapper.statisticData = StatisticsRepository.Instance.GetStatisticData();
                if (debugPrints)
                {
                    Debug.Log($"[Saving]: Statistic data: " + gameDataWrapper.statisticData);
                }

                // Airport rating data
                gameDataWrapper.airportRatingData = AirportRatingManager.Instance.GetAirportRatingData();
                if (debugPrints)
                {
                    Debug.Log($"[Saving]: Airport rating data: " + gameDataWrapper.airportRatingData);
                }

                // Procurement data
                gameDataWrapper.procurementData = ProcurementController.Instance.procurementData;
                if (debugPrints)
                {
                    Debug.Log($"[Saving]: Procurement data: " + gameDataWrapper.procurementData);
                }

                // Shifts data
                JobTaskController.Instance.SetJobTaskDataForSerializer();
                // SetJobTaskDataForSerializer is called first, so JobTaskData is read only after
                // it has been prepared.
                gameDataWrapper.jobTaskData = JobTaskController.Instance.JobTaskData;

                if (debugPrints)
                {
                    Debug.Log($"[Saving]: Shift and jobtask data: " + gameDataWrapper.jobTaskData);
                }

                // Email data
                gameDataWrapper.emailData = EmailController.Instance.GetEmailDataForSerialization();

                if (debugPrints)
                {
                    Debug.Log($"[Saving]: Email data: " + gameDataWrapper.emailData);
                }

                // Weather data
                gameDataWrapper.climateData = WeatherController.Instance.GetSerializedClimateData();
                if (debugPrints)
                {
                    Debug.Log($"[Saving]: Weather data: " + gameDataWrapper.climateData);
                }

                // World time data
                gameDataWrapper.worldTimeData = TimeController.Instance.GetWorldTimeData();
                if (debugPrints)
                {
                    Debug.Log($"[Saving]: World time data: " + gameDataWrapper.worldTimeData);
                }

                // Construction simulation time
                gameDataWrapper.constructionSimulationData = ConstructionController.Instance.GetConstructionSimulationData();
                if (debugPrints)
                {
                    Debug.Log($"[Saving]: Construction simulation data: " + gameDataWrapper.constructionSimulationData);
                }

                // Shipments
                gameDataWrapper.shipments = AirportDeliveryController.Instance.GetAllShipments();
                if (debugPrints)
                {
                    // Reading shipments.Count here means a null shipments result throws inside the
                    // try and fails the save.
                    Debug.Log($"[Saving]: Shipment data: " + gameDataWrapper.shipments + ", with count: " + gameDataWrapper.shipments.Count);
                }

                // Incidents
                gameDataWrapper.incidents = IncidentController.Instance.GetAllIncidents();
                if (debugPrints)
                {
                    Debug.Log($"[Saving]: Incident data: " + gameDataWrapper.incidents + ", with count: " + gameDataWrapper.incidents.Count);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("[Saving] ERROR: Couldn't set GameData for serialization! Stack: " + e.StackTrace);
                latestException = e.StackTrace;
                return false;
            }

            // Initialization of terminal area list
            System.Collections.Generic.List<TerminalArea> terminalList;
            try
            {
                // Terminal areas come from the static AreaManager. Null entries are skipped, and
                // each other area becomes a TerminalData.
                terminalList = AreaManager<TerminalArea>.GetAllAreas();
            }
            catch (Exception e)
            {
                Debug.LogError("[Saving] ERROR: Area list couldn't be initialized! Stack: " + e.StackTrace);
                latestException = e.StackTrace;
                return false;
            }

            // Terminals
            for (int i = 0; i < terminalList.Count; i++)
            {
                if (terminalList[i] != null)
                {
                    try
                    {
                        gameDataWrapper.terminalData.Add(new TerminalData(terminalList[i]));
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("[Saving] ERROR: Couldn't add area for serialization! Stack: " + e.StackTrace);
                        latestException = e.StackTrace;
                        return false;
                    }
                }
            }

            // Convert GameDataWrapper object to JSON string
            string json;
            try
            {
                json = JsonUtility.ToJson(gameDataWrapper);
            }
            catch (Exception e)
            {
                // Unlike the other stages, a failed JSON conversion is shown to the player in a
                // message panel instead of being logged.
                DialogPanel.Instance.ShowMessagePanel("[Saving] ERROR: GameDataWrapper object couldn't be serialized! Stack: " + e.StackTrace, false, TextAlignmentOptions.Center);
                latestException = e.StackTrace;
                return false;
            }

            // Debug validation
            GameDataArrayWrapper testImportData = Utils.CreateFromJSON<GameDataArrayWrapper>(json);
            // A null result from parsing the JSON back returns false with latestException still
            // empty, and no file is written.
            if (testImportData == null)
            {
                Debug.LogError("[Saving] ERROR: .json GameData not validated!");
                return false;
            }

            // Write the JSON file to the save directory
            if (!Utils.TryWriteFile(json, Path.Combine(savePath, "GameData.json"), out latestException))
            {
                Debug.LogError($"[Saving] ERROR: Error when writing save file to: {savePath}/GameData.json");
                return false;
            }
            if (debugPrints)
            {
                Debug.Log($"[Saving]: Game data was serialized!");
            }

            // These diagnostic lines run after every successful save, whatever debugPrints was.
            Debug.Log($"----------");
            Debug.Log($"[Saving (Debug)]: Now printing some valuable behavior and logging data... thank you!");
            Debug.Log($"[Saving (Debug - Pathfinding)]: Current A-star queue count: {PathRequestManagerPerson.Instance.currentPathQueue} is in progress {PathRequestManagerPerson.pathFindingInProgress}");
            Debug.Log($"[Saving (Debug - Timing)]: Current number of Update coroutines running: {Timing.Instance.UpdateCoroutines}");
            Debug.Log($"[Saving (Debug - Timing)]: Local time: {Timing.LocalTime}");
            Debug.Log($"[Saving (Debug - Generic)]: Current number of persons at airport: {AirportController.Instance.GetNbrOfEmployeesAtAirport() + AirportController.Instance.GetNbrOfContractorsAtAirport() + AirportController.Instance.GetNbrOfPassengersAtAirport()}");
            Debug.Log($"[Saving (Debug - Generic)]: Current number of employee job tasks in world: {JobTaskController.Instance.allEmployeeJobTasksArray.Length}");
            Debug.Log($"[Saving (Debug - Construction)]: Construction simulation: {ConstructionController.Instance.simulateConstruction}");
            Debug.Log($"----------");

            return true;
        }

        /// <summary>
        /// Returns nothing and expects GameData.json to exist and parse. isMod only forces
        /// uiAspectRatioFixed on the loaded airport data.
        /// </summary>
        public static void DeserializeGameData(bool debugPrints, string savePath, bool isMod)
        {
            Debug.Log("[Loading]: Loading game data...");
            // Overwritten as on saving, so the closing log always prints.
            debugPrints = true;

            GameDataArrayWrapper gameDataWrapper = Utils.CreateFromJSON<GameDataArrayWrapper>(Utils.ReadFile(savePath + "/GameData.json"));

            // Session and profile
            GameDataController.SetPlayerSessionProfileData(gameDataWrapper.playerSessionProfileData);
            // Sandbox mode is switched on when the saved profile asks for it, but never switched
            // off here.
            if (gameDataWrapper.playerSessionProfileData.sandbox)
            {
                GameDataController.Sandbox.EnableDisableFullSandbox(true);
            }

            // Camera data
            CameraController.Instance.SetCameraData(gameDataWrapper.cameraData);

            // Airport data
            AirportController.Instance.AirportData = gameDataWrapper.airportData;
            // AirportData is assigned before SetAirportDataFromSerialization runs on it. The
            // progression calls below read completedProjects and startedProjects from that same
            // object, so this order must stay.
            AirportController.Instance.AirportData.SetAirportDataFromSerialization();

            if (isMod)
                AirportController.Instance.AirportData.uiAspectRatioFixed = true;

            // Set progressionUnlockedProceduralParts to match unlocked procedural parts
            ProgressionManager.Instance.CompleteFromSerializedData(AirportController.Instance.AirportData.completedProjects);
            ProgressionManager.Instance.SetProjectsFromSerializedData(AirportController.Instance.AirportData.startedProjects);

            // Economy data
            EconomyController.Instance.SetEconomyData(gameDataWrapper.economyData);

            // Statistic data
            StatisticsRepository.Instance.SetStatisticData(gameDataWrapper.statisticData);

            // Airport rating data
            AirportRatingManager.Instance.SetAirportRatingData(gameDataWrapper.airportRatingData);

            // Procurement data
            ProcurementController.Instance.procurementData = gameDataWrapper.procurementData;

            // Email data
            EmailController.Instance.SetEmailDataForSerialization(gameDataWrapper.emailData);

            // Weather data
            WeatherController.Instance.SetSerializedClimateData(gameDataWrapper.climateData);

            // Construction simulation
            // Need to set this before construction script call (in terminal node below)
            ConstructionController.Instance.SetConstructionSimulationData(gameDataWrapper.constructionSimulationData);

            // Shift data
            JobTaskController.Instance.SetJobTaskData(gameDataWrapper.jobTaskData);
            // Saved employee and vehicle tasks are added after SetJobTaskData has applied the
            // shift data.
            JobTaskController.Instance.AddSerializedJobTasksToList<JobTaskModelEmployee>(gameDataWrapper.currentJobTasksEmployee);
            JobTaskController.Instance.AddSerializedJobTasksToList<JobTaskModelVehicle>(gameDataWrapper.currentJobTasksVehicle);

            // Cleared before terminals and businesses load; every business added below comes from
            // the save.
            SingletonNonDestroy<BusinessController>.Instance.ClearBusinessList();

            // Terminals
            for (int i = 0; i < gameDataWrapper.terminalData.Count; i++)
            {
                // Unlike ReadTerminalData, existing areas are not cleared before these are added.
                AreaManager<TerminalArea>.AddArea(gameDataWrapper.terminalData[i].GetTerminalArea());
            }

            // Businesses
            for (int i = 0; i < gameDataWrapper.contractorBusinesses.Count; i++)
            {
                // Each business is added to the list before SetFromSerializer runs on it. An
                // accepted contract stores its referenceID as the current contractor, so when
                // several are accepted the last one in the list wins. The three supplier loops
                // below follow the same rule.
                SingletonNonDestroy<BusinessController>.Instance.AddToBusinessList(gameDataWrapper.contractorBusinesses[i]);
                gameDataWrapper.contractorBusinesses[i].SetFromSerializer();
                if (gameDataWrapper.contractorBusinesses[i].contract.isAccepted)
                {
                    SingletonNonDestroy<BusinessController>.Instance.currentContractorRefID = gameDataWrapper.contractorBusinesses[i].referenceID;
                }
            }
            for (int i = 0; i < gameDataWrapper.aviationFuelSupplierBusinesses.Count; i++)
            {
                SingletonNonDestroy<BusinessController>.Instance.AddToBusinessList(gameDataWrapper.aviationFuelSupplierBusinesses[i]);
                gameDataWrapper.aviationFuelSupplierBusinesses[i].SetFromSerializer();
                if (gameDataWrapper.aviationFuelSupplierBusinesses[i].contract.isAccepted)
                {
                    SingletonNonDestroy<BusinessController>.Instance.currentAviationFuelSupplierRefID = gameDataWrapper.aviationFuelSupplierBusinesses[i].referenceID;
                }
            }
            for (int i = 0; i < gameDataWrapper.cateringFoodSupplierBusinesses.Count; i++)
            {
                SingletonNonDestroy<BusinessController>.Instance.AddToBusinessList(gameDataWrapper.cateringFoodSupplierBusinesses[i]);
                gameDataWrapper.cateringFoodSupplierBusinesses[i].SetFromSerializer();
                if (gameDataWrapper.cateringFoodSupplierBusinesses[i].contract.isAccepted)
                {
                    SingletonNonDestroy<BusinessController>.Instance.currentCateringFoodSupplierRefID = gameDataWrapper.cateringFoodSupplierBusinesses[i].referenceID;
                }
            }
            for (int i = 0; i < gameDataWrapper.deicingFluidSupplierBusinesses.Count; i++)
            {
                SingletonNonDestroy<BusinessController>.Instance.AddToBusinessList(gameDataWrapper.deicingFluidSupplierBusinesses[i]);
                gameDataWrapper.deicingFluidSupplierBusinesses[i].SetFromSerializer();
                if (gameDataWrapper.deicingFluidSupplierBusinesses[i].contract.isAccepted)
                {
                    SingletonNonDestroy<BusinessController>.Instance.currentDeicingFluidSupplierRefID = gameDataWrapper.deicingFluidSupplierBusinesses[i].referenceID;
                }
            }
            for (int i = 0; i < gameDataWrapper.airlineBusinesses.Count; i++)
            {
                // Only airlines flagged isMasterContract are added here, but every saved airline
                // gets SetFromSerializer again once flights are loaded.
                if (gameDataWrapper.airlineBusinesses[i].isMasterContract)
                {
                    SingletonNonDestroy<BusinessController>.Instance.AddToBusinessList(gameDataWrapper.airlineBusinesses[i]);
                    gameDataWrapper.airlineBusinesses[i].SetFromSerializer();
                }
            }

            for (int i = 0; i < gameDataWrapper.franchiseBusinesses.Count; i++)
            {
                SingletonNonDestroy<BusinessController>.Instance.AddToBusinessList(gameDataWrapper.franchiseBusinesses[i]);
                gameDataWrapper.franchiseBusinesses[i].SetFromSerializer();
            }

            for (int i = 0; i < gameDataWrapper.bankBusinesses.Count; i++)
            {
                SingletonNonDestroy<BusinessController>.Instance.AddToBusinessList(gameDataWrapper.bankBusinesses[i]);
                gameDataWrapper.bankBusinesses[i].SetFromSerializer();
                gameDataWrapper.bankBusinesses[i].SetFromSerialization();
            }

            // Global negotiation points
            for (int i = 0; i < gameDataWrapper.globalNegotiationPoints.Count; i++)
            {
                // Points are added by label, rebuilding the entries saved from
                // globalNegotiationPoints.
                SingletonNonDestroy<BusinessController>.Instance.AddNegotiationPoints(gameDataWrapper.globalNegotiationPoints[i].label, gameDataWrapper.globalNegotiationPoints[i].points);
            }

            // Shipments
            AirportDeliveryController.Instance.SetAllShipments(gameDataWrapper.shipments);

            // Incidents
            IncidentController.Instance.SetAllIncidents(gameDataWrapper.incidents);

            // Flights
            for (int i = 0; i < gameDataWrapper.commercialFlights.Count; i++)
            {
                CommercialFlightModel flight = gameDataWrapper.commercialFlights[i];
                // A commercial flight is restored only when it has an airline or is activated. Its
                // flightType is reassigned from the list it came from after SetFromSerializer.
                if (flight.Airline != null || flight.isActivated)
                {
                    flight.SetFromSerializer();
                    flight.flightType = Enums.FlightType.Commercial;
                    AirTrafficController.Instance.AddToFlightList(flight);
                }
            }
            for (int i = 0; i < gameDataWrapper.generalFlights.Count; i++)
            {
                GeneralFlightModel flight = gameDataWrapper.generalFlights[i];
                flight.SetFromSerializer();
                flight.flightType = Enums.FlightType.GeneralAviation;
                AirTrafficController.Instance.AddToFlightList(flight);
            }
            // Runs after commercial and general flights are added but before test flights, so test
            // flights are not yet in the list when completed flights are cleared.
            AirTrafficController.Instance.ClearCompletedFlights();

            for (int i = 0; i < gameDataWrapper.testFlights.Count; i++)
            {
                gameDataWrapper.testFlights[i].SetFromSerializer();
                // Test flights come back as Unspeficied, whatever type they had when saved.
                gameDataWrapper.testFlights[i].flightType = Enums.FlightType.Unspeficied;
                AirTrafficController.Instance.AddToFlightList(gameDataWrapper.testFlights[i]);
            }

            // Call this again after we have deserialized all the airline businesses
            for (int i = 0; i < gameDataWrapper.airlineBusinesses.Count; i++)
            {
                gameDataWrapper.airlineBusinesses[i].SetFromSerializer();
            }

            if (debugPrints)
            {
                Debug.Log("[Loading]: Game data was deseraliazed!");
            }
        }

        /// <summary>
        /// Loads only the terminal areas from GameData.json and replaces all current areas. A null
        /// parse returns before anything is cleared.
        /// </summary>
        public static void ReadTerminalData(string savePath)
        {
            GameDataArrayWrapper gameDataWrapper = Utils.CreateFromJSON<GameDataArrayWrapper>(Utils.ReadFile(savePath + "/GameData.json"));

            if (gameDataWrapper == null)
                return;

            AreaManager<TerminalArea>.ClearAreas();

            // Terminals
            for (int i = 0; i < gameDataWrapper.terminalData.Count; i++)
            {
                AreaManager<TerminalArea>.AddArea(gameDataWrapper.terminalData[i].GetTerminalArea());
            }
        }
    }
}
