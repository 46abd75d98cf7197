/*
 * Describes an admin project. Fixed settings such as title, admin range, duration and unlock lists
 * live on Project, while the state that changes during play sits in ProjectSerialized and is
 * reached through the accessor properties. StaticProject adds a modifier value and
 * ConditionalProject adds a completion condition with a failure message.
 */
using System;

[System.Serializable]
public class Project
{
    public Enums.ProjectGroup projectGroup;

    /// <summary>
    /// Every accessor below reads and writes through this object, so it must be assigned before any
    /// of them is used.
    /// </summary>
    public ProjectSerialized serializedProjectData;
    public string projectTitle;
    public string projectDescription = "";

    public int minAdmins;
    public int maxAdmins;
    /// <summary>
    /// These arrays are empty by default, so loops over them run zero times rather than hitting
    /// null.
    /// </summary>
    public Enums.SpecificProjectType[] nextProjects = Array.Empty<Enums.SpecificProjectType>();
    public int minutesToComplete = 360;
    public string[] unlockObjects = Array.Empty<string>();
    public string[] unlockVehicles = Array.Empty<string>();

    public UnityEngine.Sprite projectIcon;
    public bool isUnlocked;
    public bool isCompleted;

    // Serialized Variable Accessors
    public int AssignedAdmins
    {
        get { return serializedProjectData.nbrAssignedAdmins; }
        set { serializedProjectData.nbrAssignedAdmins = value; }
    }
    
    public float Efficiency
    {
        get { return serializedProjectData.efficiency; }
        set { serializedProjectData.efficiency = value; }
    }

    public float Progress
    {
        get { return serializedProjectData.progress; }
        set { serializedProjectData.progress = value; }
    }
    
    public Enums.SpecificProjectType SpecificProjectType
    {
        get { return serializedProjectData.specificProjectType; }
        set { serializedProjectData.specificProjectType = value; }
    }
    

}

public class StaticProject : Project
{
    public float modifier = 0.05f;
}

public class ConditionalProject : Project
{
    public ProgressionManager.CompletionCondition completionCondition = new ProgressionManager.CompletionCondition(CompletionConditions.AlwaysCompleted);
    public string conditionFailedMessage = "";
}

[Serializable]
public class ProjectSerialized
{
    // Serialized parameters - NEVER CHANGE VALUES
    public Enums.SpecificProjectType specificProjectType;
    public float progress;
    public int nbrAssignedAdmins;
    public float efficiency;
}
