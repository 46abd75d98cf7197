/*
 * Pairs a ProcurementController.Prerequisite value with a name string, both public fields set by
 * the constructor.
 */
using UnityEngine;

public class PrerequisiteContainer
{
    public ProcurementController.Prerequisite prerequisite;
    public string name;

    public PrerequisiteContainer(ProcurementController.Prerequisite prerequisite, string name)
    {
        this.prerequisite = prerequisite;
        this.name = name;
    }
    
}
