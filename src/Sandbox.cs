/*
 * Holds the sandbox options as plain flags, each with a matching property. SandboxEnabled reports
 * whether any option is on. EnableDisableFullSandbox switches all of them together, and ToString
 * lists them for logging.
 */
using System;

[Serializable]
public class Sandbox
{
    /// <summary>
    /// SandboxEnabled below does not read this field, and EnableDisableFullSandbox does not set it.
    /// </summary>
    public bool sandboxEnabled = false;
    public bool unlimitedFunds = false;
    public bool disableEconomySimulation = false;
    public bool disableConstructionSimulation = false;
    public bool projectsUnlocked = false;
    public bool allAreasUnlocked = false;
    public bool unlimitedFlights = false;
    public bool emergenciesDisabled = false;
    public bool animalsDisabled = false;

    /// <summary>
    /// True as soon as any single option flag is set. For example, setting only animalsDisabled
    /// makes this true.
    /// </summary>
    public bool SandboxEnabled
    {
        get { return (this.UnlimitedFunds ||this.DisableEconomySimulation || this.DisableConstructionSimulation || this.ProjectsUnlocked || this.AllAreasUnlocked || this.UnlimitedFlights || this.UnlimitedFunds || this.AnimalsDisabled || this.EmergenciesDisabled); }
    }

    public bool UnlimitedFunds
    {
        get { return unlimitedFunds; }
        set { unlimitedFunds = value; }
    }

    public bool DisableEconomySimulation
    {
        get { return disableEconomySimulation; }
        set { disableEconomySimulation = value; }
    }

    public bool DisableConstructionSimulation
    {
        get { return disableConstructionSimulation; }
        set { disableConstructionSimulation = value; }
    }

    public bool ProjectsUnlocked
    {
        get { return projectsUnlocked; }
        set { projectsUnlocked = value; }
    }

    public bool AllAreasUnlocked
    {
        get { return allAreasUnlocked; }
        set { allAreasUnlocked = value; }
    }

    public bool UnlimitedFlights
    {
        get { return unlimitedFlights; }
        set { unlimitedFlights = value; }
    }

    public bool EmergenciesDisabled
    {
        get { return emergenciesDisabled; }
        set { emergenciesDisabled = value; }
    }

    public bool AnimalsDisabled
    {
        get { return animalsDisabled; }
        set { animalsDisabled = value; }
    }

    /// <summary>
    /// Sets all eight option flags to the given value. Passing false turns SandboxEnabled back to
    /// false.
    /// </summary>
    public void EnableDisableFullSandbox(bool status)
    {
        this.unlimitedFunds     = status;
        this.disableEconomySimulation = status;
        this.disableConstructionSimulation = status;
        this.projectsUnlocked   = status;
        this.allAreasUnlocked   = status;
        this.unlimitedFlights   = status;
        this.emergenciesDisabled = status;
        this.animalsDisabled = status;
    }

    /// <summary>
    /// The first line shows the derived SandboxEnabled value, followed by a blank line and one line
    /// per flag.
    /// </summary>
    public override string ToString()
    {
        var sb = new System.Text.StringBuilder();

        sb.AppendLine("Sandbox enabled: " + this.SandboxEnabled);
        sb.AppendLine();

        sb.AppendLine("unlimitedFunds: " + this.unlimitedFunds);
        sb.AppendLine("disableEconomySimulation  " + this.disableEconomySimulation);
        sb.AppendLine("disableConstructionSimulation  " + this.disableConstructionSimulation);
        sb.AppendLine("projectsUnlocked  " + this.projectsUnlocked);
        sb.AppendLine("allAreasUnlocked  " + this.allAreasUnlocked);
        sb.AppendLine("unlimitedFlights  " + this.unlimitedFlights);
        sb.AppendLine("emergenciesDisabled  " + this.emergenciesDisabled);
        sb.AppendLine("animalsDisabled  " + this.animalsDisabled);

        return sb.ToString();
    }

}
