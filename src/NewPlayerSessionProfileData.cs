/*
 * Collects the choices made when starting a new game, including the sandbox options.
 * GameDataController.SetPlayerSessionProfileData turns it into a PlayerSessionProfileData. Its
 * sandbox properties read and write straight through to the Sandbox object.
 */
using System;

[Serializable]
public class NewPlayerSessionProfileData
{
    public string playerFirstName;
    public string playerLastName;
    public PersonAppearance playerAppearance;
    public LogoSettings logoSettings;
    public UnityEngine.Vector2 playerAirportLocation;
    public string playerAirportName;
    public string playerAirportIATACode;
    /// <summary>
    /// largeWorld is not passed through the profile constructor. GameDataController copies it
    /// across separately.
    /// </summary>
    public bool largeWorld = false;
    public Sandbox sandboxSettings;
    public Enums.DifficultySetting playerDifficultySetting;

    /// <summary>
    /// Creates the Sandbox up front so the forwarding properties below have an object to read and
    /// write.
    /// </summary>
    public NewPlayerSessionProfileData()
    {
        sandboxSettings = new Sandbox();
    }

    /// <summary>
    /// True when any one sandbox flag is set. It is derived from the flags themselves, not from a
    /// stored value.
    /// </summary>
    public bool SandboxEnabled
    {
       get { return (this.UnlimitedFunds ||this.DisableEconomySimulation || this.DisableConstructionSimulation || this.ProjectsUnlocked || this.AllAreasUnlocked || this.UnlimitedFlights || this.UnlimitedFunds || this.AnimalsDisabled || this.EmergenciesDisabled); }
    }

    /// <summary>
    /// This property and the ones below it hold no state of their own. Each one reads or writes the
    /// matching flag on sandboxSettings.
    /// </summary>
    public bool UnlimitedFunds
    {
        get { return this.sandboxSettings.UnlimitedFunds; }
        set { this.sandboxSettings.UnlimitedFunds = value; }
    }

    public bool DisableEconomySimulation
    {
        get { return this.sandboxSettings.DisableEconomySimulation; }
        set { this.sandboxSettings.DisableEconomySimulation = value; }
    }

    public bool DisableConstructionSimulation
    {
        get { return this.sandboxSettings.DisableConstructionSimulation; }
        set { this.sandboxSettings.DisableConstructionSimulation = value; }
    }

    public bool ProjectsUnlocked
    {
        get { return this.sandboxSettings.ProjectsUnlocked; }
        set { this.sandboxSettings.ProjectsUnlocked = value; }
    }

    public bool AllAreasUnlocked
    {
        get { return this.sandboxSettings.AllAreasUnlocked; }
        set { this.sandboxSettings.AllAreasUnlocked = value; }
    }

    public bool UnlimitedFlights
    {
        get { return this.sandboxSettings.UnlimitedFlights; }
        set { this.sandboxSettings.UnlimitedFlights = value; }
    }

    public bool EmergenciesDisabled
    {
        get { return this.sandboxSettings.EmergenciesDisabled; }
        set { this.sandboxSettings.EmergenciesDisabled = value; }
    }

    public bool AnimalsDisabled
    {
        get { return this.sandboxSettings.AnimalsDisabled; }
        set { this.sandboxSettings.AnimalsDisabled = value; }
    }
}
