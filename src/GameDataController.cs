/*
 * Loads the name lists and the custom franchise and aircraft types, and holds the player's session
 * profile that other code reads its settings from. InitializeGameDataController fills the name
 * tables from bundled resources straight away. It then loads the custom types, on a worker task or
 * inline depending on the threading setting, and sets HasLoadedGameData at the end. The profile
 * comes either from new-game choices or from a loaded profile. The getters read it through
 * GetUpdatedPlayerSessionProfileData, which fills in a default profile and world time when they
 * are missing.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// One entry of the JSON name data. countryCode is the key that LoadPersonNames groups entries by.
/// </summary>
[System.Serializable]
public struct PersonName
{
    public string firstName;
    public Enums.Gender gender;
    public string lastName;
    public string countryCode;

    /// <summary>
    /// The parameter order (first name, gender, last name, country) differs from the field order,
    /// so positional calls must follow this signature.
    /// </summary>
    public PersonName(string firstName, Enums.Gender gender, string lastName, string countryCode)
    {
        this.firstName = firstName;
        this.lastName = lastName;
        this.countryCode = countryCode;
        this.gender = gender;
    }
}

public class GameDataController
{
    // Name fetching
    static readonly Dictionary<string, List<PersonName>> personNamesByCountry = new Dictionary<string, List<PersonName>>();
    /// <summary>
    /// Holds each country code once, in the order first seen, so a random pick here weighs every
    /// country equally, however many names it has.
    /// </summary>
    static readonly List<string> countryCodes = new List<string>();
    static readonly List<PersonName> uniqueNames = new List<PersonName>();
    /// <summary>
    /// Scratch buffer shared by every GetRandomPersonByGender call. It is cleared at the start of
    /// each draw and refilled with one country's first names for the requested gender.
    /// </summary>
    static readonly DynamicNoRemoveArray<string> firstNames = new DynamicNoRemoveArray<string>(1024);

    // Player Profile Data used for a session
    static PlayerSessionProfileData playerSessionProfileData;


    /// <summary>
    /// Becomes true only after LoadData finishes. With threading on, that happens after
    /// InitializeGameDataController has already returned, so callers must check this flag rather
    /// than assume the data is ready.
    /// </summary>
    public static bool HasLoadedGameData { get; private set; }

    /// <summary>
    /// Reads through GetUpdatedPlayerSessionProfileData, so reading it before any profile is set
    /// installs the default test profile.
    /// </summary>
    public static Sandbox Sandbox
    {
        get { return GetUpdatedPlayerSessionProfileData().sandboxSettings; }
    }

    public static void InitializeGameDataController()
    {
        // The name tables are filled synchronously before the type loading, so they are ready as
        // soon as this call returns, even when the rest runs on a task.
        if (HasLoadedGameData) return;

        LoadPersonNames();
        LoadUniqueNames();

        // The data path is read here on the calling thread and handed to the task as a plain
        // string.
        var dataPath = Application.dataPath;
        if (GameSettingManager.EnableThreading) //Multi Thread
        {
            TaskManager.RunTask(() => { LoadData(dataPath); }, "GameDataController");
        }
        else //Single Thread
        {
            LoadData(dataPath);
        }
    }

    private static void LoadData(string dataPath)
    {
        // Both loaders run in sequence, and the loaded flag below is set only after the aircraft
        // types are done.
        LoadFranchises(dataPath + "/DataFiles/CustomEnums/FranchiseTypes/");
        LoadAircraftTypes(dataPath + "/DataFiles/CustomEnums/AircraftTypes/");

        HasLoadedGameData = true;
    }

    private static void LoadFranchises(string path)
    {
        CustomEnums.LoadFranchiseTypes(path);

        // An empty array is only logged. Startup carries on without franchise types.
        if (CustomEnums.GetFranchiseArray().Length == 0)
            Debug.LogError("[ERROR]: Franchise types unit test failed, franchise types was not loaded correctly.");
    }

    private static void LoadPersonNames()
    {
        // Resources paths are relative to a Resources folder and carry no file extension.
        var personNames = LoadDataToList<PersonName>("GameData/JSON/PersonNames");
        // Groups names by country. For entries with codes SE, SE, US, this gives SE with 2 names,
        // US with 1, and countryCodes holding SE and US.
        for (var i = 0; i < personNames.Length; i++)
            if (personNamesByCountry.TryGetValue(personNames[i].countryCode, out var names))
                names.Add(personNames[i]);
            else
            {
                personNamesByCountry.Add(personNames[i].countryCode, new List<PersonName> { personNames[i] });
                countryCodes.Add(personNames[i].countryCode);
            }

        // With no names loaded, the tables stay empty and GetRandomPersonByGender falls through to
        // its fixed fallback name.
        if (personNames.Length == 0) Debug.LogError("[ERROR]: Person Names unit test failed. Person Names was not loaded correctly.");
    }

    private static void LoadUniqueNames()
    {
        var tempUniqueNames = LoadDataToList<PersonName>("GameData/JSON/UniqueNames");
        for (var i = 0; i < tempUniqueNames.Length; i++)
        {
            uniqueNames.Add(tempUniqueNames[i]);
        }
        // Optional extra unique names from the data folder are appended after the bundled ones.
        string path = Application.dataPath + "/DataFiles/GameData/JSON/CustomUniqueNames.json";
        if (File.Exists(path))
        {
            // Any exception while reading or parsing the custom file is logged, and the bundled
            // unique names already added stay in place.
            try
            {
                var packageUniqueNames = Wrapper<PersonName>.CreateFromJSON(Utils.ReadFile(path));
                for (int i = 0; i < packageUniqueNames.Length; i++)
                {
                    uniqueNames.Add(packageUniqueNames[i]);
                }
            }
            catch
            {
                Debug.LogError("[ERROR]: " + "CustomUniqueNames.json couldn't be loaded. Check json-file");
            }
        }
    }

    private static void LoadAircraftTypes(string path)
    {
        CustomEnums.LoadAircraftTypes(path);

        if (CustomEnums.GetAircraftArray().Length == 0)
            Debug.LogError("[ERROR]: Aircraft types unit test failed. Aircraft types was not loaded correctly.");
    }

    /// <summary>
    /// Loads a TextAsset from Resources and parses it into an array through Wrapper&lt;T&gt;. On an
    /// ArgumentException it logs the error, shows a dialog naming the file, and returns an empty
    /// array. For "GameData/JSON/PersonNames", the dialog shows "PersonNames".
    /// </summary>
    public static T[] LoadDataToList<T>(string path)
    {
        var personNames = new T[0];
        try
        {
            personNames = Wrapper<T>.CreateFromJSON((Resources.Load(path, typeof(TextAsset)) as TextAsset).text).array;
        }
        catch (System.ArgumentException e)
        {
            Debug.LogError("[ERROR]: Could not load game data. JSON not vaild!");
            Debug.LogException(e);
            // If there was an error parsing a json file, show a dialog with the file name to the user
            DialogPanel.Instance.ShowMessagePanel("[ERROR]: An error occurred while reading a modded JSON file form: " + Path.GetFileName(path), false, TMPro.TextAlignmentOptions.Center);
        }

        return personNames;
    }

    #region Player Session Profile Data
    // Spawn a representation of the player object in the-world based on the player profile
    public static void AttemptSpawnInGamePlayerAvatar()
    {
        // With no profile set, this call only fills in the default profile and returns without
        // spawning. A later call does the spawn.
        if (playerSessionProfileData == null)
        {
            GetUpdatedPlayerSessionProfileData();
            if (playerSessionProfileData == null)
            {
                Debug.Log("[ERROR]: Can't spawn CEO avatar, player session profile data is null!");
            }
            return;
        }

        // The CEO avatar is created only when no CEO executive is registered yet.
        var checkForCEO = AirportController.Instance.GetExecutiveByType(Enums.EmployeeType.CEO);
        if (checkForCEO == null)
        {
            var employee = ObjectPoolController.Instance.GetEmployee();
            employee.Initialize(Enums.EmployeeType.CEO);
            employee.EmployeeModel.reference = new Reference();

            employee.EmployeeModel.personApperance = playerSessionProfileData.playerAppearance;
            // Colors are set after the appearance is assigned, so they follow the player's chosen
            // look.
            employee.EmployeeModel.SetEmployeeColors();
            employee.EmployeeModel.firstName = playerSessionProfileData.playerFirstName;
            employee.EmployeeModel.lastName = playerSessionProfileData.playerLastName;
            employee.EmployeeModel.originCity = playerSessionProfileData.playerAirport.city.cityName;
            employee.EmployeeModel.originCountry = playerSessionProfileData.playerAirport.CountryName;
            // Age flows the other way: the profile takes whatever age the employee model holds.
            playerSessionProfileData.playerAge = employee.EmployeeModel.age;
            employee.EmployeeModel.hiringDate = TimeController.Instance.GetCurrentWorldTime();

            // The employee is registered as the CEO executive, so later calls to this method find
            // it and do not spawn a second one.
            AirportController.Instance.SetExecutiveByType(employee.EmployeeModel.employeeType, employee.ReferenceID);

            // The avatar starts away from the airport, already hired and working, on its way in.
            employee.EmployeeModel.isAtAirport = false;
            employee.EmployeeModel.isHired = true;
            employee.EmployeeModel.isWorking = true;
            employee.EmployeeModel.currentActivity = Enums.EmployeeActivity.EnrouteToAirport;

            employee.name = "CEO " + employee.EmployeeModel.IDNbr;

            AirportController.Instance.AddPersonToList(employee);
        }
    }


    public static void SetPlayerSessionProfileData(NewPlayerSessionProfileData playerData)
    {
        // New-game path. The world time data is left unset here and is filled in from
        // TimeController on the first call to GetUpdatedPlayerSessionProfileData.
        playerSessionProfileData = new PlayerSessionProfileData(
            playerData.playerFirstName, playerData.playerLastName,
            playerData.playerAppearance,
            playerData.playerAirportLocation, playerData.playerAirportName, playerData.playerAirportIATACode,
            playerData.playerDifficultySetting,
            playerData.sandboxSettings,
            playerData.logoSettings);
        // largeWorld is not a constructor parameter, so it is copied separately.
        playerSessionProfileData.largeWorld = playerData.largeWorld;
    }

    public static void SetPlayerSessionProfileData(PlayerSessionProfileData playerSessionData)
    {
        playerSessionProfileData = playerSessionData;
        // Loaded-profile path. The airport id is reset, and the city's country is replaced with
        // the instance TravelController returns for that country name. Then the saved world time
        // is pushed into TimeController.
        playerSessionProfileData.AddPlayerAirport();
        playerSessionProfileData.playerAirport.city.country = TravelController.GetCountryByName(playerSessionProfileData.playerAirport.city.country.countryName);
        TimeController.Instance.SetWorldTimeData(playerSessionProfileData.playerWorldTimeData);
    }

    /// <summary>
    /// Builds a fixed default profile. The null appearance makes the constructor generate a random
    /// one.
    /// </summary>
    public static PlayerSessionProfileData GetTemporaryTestPlayerSessionProfileData()
    {
        return new PlayerSessionProfileData("Elin", "Musk", null,
          new Vector2(55.71592f, 13.25883f), "Lund International", "LUX",
          Enums.DifficultySetting.Easy, new Sandbox(), new LogoSettings());
    }

    public static PlayerSessionProfileData GetUpdatedPlayerSessionProfileData()
    {
        if (playerSessionProfileData == null)
        {
            Debug.Log("[GAME DATA] WARNING: Was force to fetch default player data!");
            playerSessionProfileData = GetTemporaryTestPlayerSessionProfileData();
        }

        // The world time is taken from TimeController the first time it is missing, and kept in
        // the profile afterwards.
        if (playerSessionProfileData.playerWorldTimeData == null)
        {
            playerSessionProfileData.playerWorldTimeData = TimeController.Instance.GetWorldTimeData();
        }

        return playerSessionProfileData;
    }
    #endregion


    /// <summary>
    /// Returns either a name put together from a random country's name list or a whole entry from
    /// the unique names, depending on Utils.ChanceOccured(0.999f). It returns John Doe when no
    /// country data exists or no unique name matches the gender.
    /// </summary>
    public static PersonName GetRandomPersonByGender(Enums.Gender genderToSpawn)
    {
        if (Utils.ChanceOccured(0.999f))
        {
            if (personNamesByCountry.Count > 0)
            {
                firstNames.Clear();

                var person = new PersonName
                {
                    gender = genderToSpawn,
                    countryCode = Utils.RandomItemInCollection(countryCodes)
                };

                // The last name comes from any entry of the country, whatever its gender. Only the
                // first name is filtered by gender.
                if (personNamesByCountry.TryGetValue(person.countryCode, out var names))
                {
                    // Draws again until it gets a non-empty last name.
                    while (string.IsNullOrEmpty(person.lastName))
                        person.lastName = Utils.RandomItemInCollection(names).lastName;

                    for (var i = 0; i < names.Count; i++)
                        if (names[i].gender == genderToSpawn)
                            firstNames.Add(names[i].firstName);

                    person.firstName = firstNames.GetRandomItem();

                    return person;
                }
            }
        }
        else
        {
            // The shared list is shuffled so that the first entry matching the gender varies
            // between calls.
            Utils.ShuffleList(uniqueNames);
            for (int i = 0; i < uniqueNames.Count; i++)
            {
                if (uniqueNames[i].gender == genderToSpawn)
                {
                    return uniqueNames[i];
                }
            }
        }

        return new PersonName("John", Enums.Gender.Male, "Doe", "USA");
    }

    #region Difficulty Settings
    public static Enums.DifficultySetting GetDifficultySetting()
    {
        return GetUpdatedPlayerSessionProfileData().playerDifficultySetting;
    }

    public static float GetEmergencyChance()
    {
        // For example, Moderate returns 0.05. Any setting not listed falls back to the Easy value.
        switch (GetUpdatedPlayerSessionProfileData().playerDifficultySetting)
        {
            case Enums.DifficultySetting.Easy:
                return 0.001f;
            case Enums.DifficultySetting.Moderate:
                return 0.05f;
            case Enums.DifficultySetting.Difficult:
                return 0.1f;
            case Enums.DifficultySetting.Extreme:
                return 0.2f;
        }
        return 0.001f;
    }
    #endregion
}
