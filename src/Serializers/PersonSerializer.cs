/*
 * Saves and restores passengers, employees and contractors as PersonData.json in a save folder.
 * Saving collects all persons from AirportController and keeps the passenger and employee models
 * that take part in activity execution. It turns them into records on a PersonDataWrapper, checks
 * the JSON by parsing it back and writes it. Loading reads the file, takes controllers from the
 * object pool, applies each record, registers each person with AirportController and launches
 * those who were at the airport and not paused. Loading can be limited to one person chosen by
 * SaveLoadGameDataController.
 */
namespace Serializers
{
    public class PersonSerializer
    {
        private static bool debugPrints;
        private static string savePath;
        /// <summary>
        /// Collecting the persons is guarded on its own, so a failure there is reported before any
        /// record is built.
        /// </summary>
        public static bool TryStartPersonSerializer(bool _debugPrints, string _savePath, out string exception)
        {
            savePath = _savePath;
            debugPrints = true;

            PersonController[] persons;
            try
            {
                persons = Singleton<AirportController>.Instance.GetAllPersons();
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError("Couldn't create person array for serialization: " + e.StackTrace);
                exception = e.StackTrace;
                return false;
            }
            return TrySerializePersons(persons, out exception);
        }
        public static void StartPersonDeserializer(bool _debugPrints, string _savePath)
        {
            savePath = _savePath;
            debugPrints = true;
            DeserializePersons();
        }

        /// <summary>
        /// Stops at the first person that fails to convert; nothing is written in that case.
        /// </summary>
        private static bool TrySerializePersons(PersonController[] persons, out string latestException)
        {
            PersonDataWrapper personWrapperToSerialize = new PersonDataWrapper();
            latestException = "";

            for (int i = 0; i < persons.Length; i++)
            {
                // Null entries are skipped silently.
                if (persons[i] == null) continue;

                PersonModel model = persons[i].GetModel<PersonModel>();

                // Persons whose model has ignoreActivityExecution set are left out of the save.
                if (model.ignoreActivityExecution) continue;

                //serialize the passenger
                if (model is PassengerModel passenger)
                {
                    // Only PassengerModel and EmployeeModel are stored; any other PersonModel
                    // subtype is left out without a log.
                    try
                    {
                        PassengerModelSerializable passengerData = new PassengerModelSerializable();
                        passengerData.SetPassengerModelForSerializer(passenger);
                        personWrapperToSerialize.passengers.Add(passengerData);
                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.LogError("[Saving] ERROR: Couldn't set passenger for serialization! Stack: " + e.StackTrace);
                        latestException = e.StackTrace;
                        return false;
                    }

                }
                //serialize the employee
                else if (model is EmployeeModel employee)
                {
                    try
                    {
                        EmployeeModelSerializable employeeData = new EmployeeModelSerializable();
                        employeeData.SetEmployeeModelForSerializer(employee);
                        personWrapperToSerialize.employees.Add(employeeData);
                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.LogError("[Saving] ERROR: Couldn't set employee for serialization! Stack: " + e.StackTrace);
                        latestException = e.StackTrace;
                        return false;
                    }
                }
            }

            // The JSON is parsed back as a PersonDataWrapper before writing; a null result returns
            // false and nothing is written.
            string personDataToJson;
            try
            {
                personDataToJson = UnityEngine.JsonUtility.ToJson(personWrapperToSerialize);
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError("[Saving] ERROR: PersonWrapper object couldn't be serialized! Stack: " + e.StackTrace);
                latestException = e.StackTrace;
                return false;
            }

            //validate person data
            if (Utils.CreateFromJSON<PersonDataWrapper>(personDataToJson) == null)
            {
                UnityEngine.Debug.LogError("[Saving] ERROR: .json AircraftData not validated!");
                return false;
            }

            //store person data
            if (Utils.TryWriteFile(personDataToJson, System.IO.Path.Combine(savePath, "PersonData.json"), out latestException) == false)
            {
                UnityEngine.Debug.LogError("[Saving] ERROR: Error when writing save file to: " + savePath + "/PersonData.json");
                return false;
            }
            else
            {
                if (debugPrints)
                {
                    UnityEngine.Debug.Log(personWrapperToSerialize.TotalObjectsCount + " Persons were serialized");
                }

                return true;
            }
        }

        /// <summary>
        /// Passengers are restored before employees, and AddDeserializedAdmins runs only after
        /// every employee record has been processed.
        /// </summary>
        private static void DeserializePersons()
        {
            string json = Utils.ReadFile(savePath + "/PersonData.json");
            PersonDataWrapper serializedWrapper = PersonDataWrapper.CreateFromJSON(json);

            //deserialize passengers
            for (int i = 0; i < serializedWrapper.passengers.Count; i++)
            {
                // When SaveLoadGameDataController asks for a single person, every record whose
                // referenceID differs from personToDeserialize is skipped; the employee loop
                // applies the same filter.
                if (Singleton<SaveLoadGameDataController>.Instance.deserializeOnlyOnePerson == true)
                {
                    if (Singleton<SaveLoadGameDataController>.Instance.personToDeserialize.Equals(serializedWrapper.passengers[i].referenceID) == false)
                    {
                        continue;
                    }
                }

                // This loop has no try/catch, unlike the employee loop, so one failing passenger
                // record ends the whole load with an exception.
                PassengerController passenger = Singleton<ObjectPoolController>.Instance.GetPassenger();
                passenger.InitializePerson();
                passenger.PassengerModel.SetPassengerModelFromSerializer(serializedWrapper.passengers[i]);

                //set the passenger to spawnable if he has been spawned and is not paused
                if (serializedWrapper.passengers[i].isAtAirport == true && serializedWrapper.passengers[i].isPaused == false) passenger.Launch();

                // Every restored passenger is registered, whether or not it was launched above.
                Singleton<AirportController>.Instance.AddPersonToList(passenger);

                // Checked on the model after the record has been applied; each restored visitor
                // adds one to the airport's visitor count.
                if (passenger.PassengerModel.isVisitor) Singleton<AirportController>.Instance.IncreaseVisitorCount();
            }

            //deserialize employees and contractors
            bool ceoExists = false;
            // Each employee record runs in its own try; an exception is logged and the loop moves
            // on, so later employees still load.
            for (int i = 0; i < serializedWrapper.employees.Count; i++)
            {
                try
                {
                    if (Singleton<SaveLoadGameDataController>.Instance.deserializeOnlyOnePerson == true)
                    {
                        if (Singleton<SaveLoadGameDataController>.Instance.personToDeserialize.Equals(serializedWrapper.employees[i].referenceID) == false)
                        {
                            continue;
                        }
                    }

                    //contractors
                    if (serializedWrapper.employees[i].employeeType == Enums.EmployeeType.Contractor)
                    {
                        // Contractors come from their own pool and bypass the CEO and job-site
                        // handling below.
                        ContractorController contractor = Singleton<ObjectPoolController>.Instance.GetContractor();
                        contractor.Initialize(Enums.EmployeeType.Contractor);
                        contractor.EmployeeModel.SetEmployeeModelFromSerializer(serializedWrapper.employees[i]);

                        Singleton<AirportController>.Instance.AddPersonToList(contractor);

                        //set the employee to spawnable if he has been spawned and is not paused
                        if (serializedWrapper.employees[i].isAtAirport == true && serializedWrapper.employees[i].isPaused == false) contractor.Launch();
                    }
                    //other employees
                    else
                    {
                        EmployeeController employee = Singleton<ObjectPoolController>.Instance.GetEmployee();

                        //deserialize only the first CEO found (skip all others after this point)
                        if (ceoExists == false && serializedWrapper.employees[i].employeeType == Enums.EmployeeType.CEO)
                        {
                            // ceoExists persists across the loop, so the first CEO record is kept
                            // and every later CEO record hits continue. Example: a CEO, another
                            // employee, then a second CEO restore only the first two records. The
                            // single-person filter runs before this check.
                            ceoExists = true;
                        }
                        else if (serializedWrapper.employees[i].employeeType == Enums.EmployeeType.CEO)
                        {
                            continue;
                        }

                        // Initialize receives the saved employee type, and the saved model is
                        // applied right after it.
                        employee.Initialize(serializedWrapper.employees[i].employeeType);
                        employee.EmployeeModel.SetEmployeeModelFromSerializer(serializedWrapper.employees[i]);

                        Singleton<AirportController>.Instance.AddPersonToList(employee);

                        //check if the employee can get counted towards his job site capacity
                        if (employee.EmployeeModel.isHired)
                        {
                            // Only hired employees whose type maps to a white-collar type other
                            // than None join JobTaskController's list. Their isWorking flag is
                            // then recomputed from that type's working hours, replacing whatever
                            // the record set.
                            Enums.WhiteCollarEmployeeType _type = Singleton<JobTaskController>.Instance.GetWhiteCollarEmployeeType(employee.EmployeeModel.employeeType);
                            if (_type != Enums.WhiteCollarEmployeeType.None)
                            {
                                Singleton<JobTaskController>.Instance.AddWhiteCollarWorkerToList(employee.EmployeeModel);
                                employee.EmployeeModel.isWorking = Singleton<JobTaskController>.Instance.IsEmployeeWorkingHours(_type);
                            }
                        }

                        //set the employee to spawnable if he has been spawned and is not paused
                        if (serializedWrapper.employees[i].isAtAirport == true && serializedWrapper.employees[i].isPaused == false) employee.Launch();
                    }


                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.LogError("Error when deserializing employees: " + e.StackTrace);
                    continue;
                }
            }

            Singleton<ProgressionManager>.Instance.AddDeserializedAdmins();

            if (debugPrints)
            {
                UnityEngine.Debug.Log(serializedWrapper.TotalObjectsCount + " Persons were deseraliazed");
            }
        }
    }
}
