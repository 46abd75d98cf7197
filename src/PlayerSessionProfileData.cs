/*
 * Holds the player's session state: name, age, appearance, logo, home airport, world time,
 * difficulty and sandbox options. GameDataController creates it for a new game or receives a
 * loaded one, and the rest of the game reads it from there.
 */
using System;

[Serializable]
public class PlayerSessionProfileData
{
    public string playerFirstName;
    public string playerLastName;
    /// <summary>
    /// Recomputed on each read from the two name fields, joined by a single space.
    /// </summary>
    public string PlayerFullName => playerFirstName + " " + playerLastName;
    public int playerAge;
    public PersonAppearance playerAppearance;

    //Custom logo option
    public LogoSettings playerAirportLogoSettings;

    //Object.Airport
    public Airport playerAirport;

    public WorldTimeData playerWorldTimeData;
    public Enums.DifficultySetting playerDifficultySetting;

    //Sandbox Options
    public Sandbox sandboxSettings;
    public bool sandbox;
    public bool largeWorld;

    public PlayerSessionProfileData(string playerFirstName, string playerLastName, 
        PersonAppearance playerAppearance, 
        UnityEngine.Vector2 playerAirportLocation, string playerAirportName, string playerAirportIATACode, 
        Enums.DifficultySetting playerDifficultySetting, 
        Sandbox sandbox, LogoSettings logoSettings)
    {
        this.playerFirstName = playerFirstName;
        this.playerLastName = playerLastName;

        // Without a supplied appearance, it builds a female one with random hair, skin and shoe
        // colors taken from DataPlaceholderPerson, and sets all photo indices to 0.
        if (playerAppearance == null)
        {
            this.playerAppearance = new PersonAppearance
            {
                genderType = Enums.Gender.Female,
                personHairColorVector = DataPlaceholderPerson.Instance.personHairColors.RandomItemInCollection(),
                personSkinColorVector = DataPlaceholderPerson.Instance.personSkinColor.RandomItemInCollection(),
                personShoeColorVector = DataPlaceholderPerson.Instance.personShoeColors.RandomItemInCollection(),
                photoHairIndex = 0,
                photoEyeIndex = 0,
                photoFaceIndex = 0,
                photoNoseIndex = 0,
                photoMouthIndex = 0,
                photoClothesIndex = 0
            };
        }
        else
        {
            this.playerAppearance = playerAppearance;
        }

        playerAirportLogoSettings = logoSettings;

        // The home airport always gets id 1. x is used as latitude and y as longitude, and the
        // city is the one nearest to those coordinates. The IATA code is uppercased, so "abc"
        // becomes "ABC", and it must not be null.
        playerAirport = new Airport
        {
            id = 1,
            city = TravelController.GetNearestCity(playerAirportLocation.x, playerAirportLocation.y),
            airportIATACode = playerAirportIATACode.ToUpper(),
            airportName = playerAirportName,
            latitude = playerAirportLocation.x,
            longitude = playerAirportLocation.y
        };

        this.playerDifficultySetting = playerDifficultySetting;
        sandboxSettings = sandbox;
    }

    /// <summary>
    /// Used on the load path to reset the home airport's id to 1.
    /// </summary>
    public void AddPlayerAirport()
    {
        playerAirport.id = 1;
    }
}
