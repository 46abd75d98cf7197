/*
 * Flat save-data mirror of the employee-specific fields of EmployeeModel.
 * SetEmployeeModelForSerializer copies them out of a live model after the person fields, and
 * EmployeeModel.SetEmployeeModelFromSerializer reads them back in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EmployeeModelSerializable : PersonModelSerializable
{
    public Enums.EmployeeType employeeType;
    public float skill;
    public Enums.EmployeeActivity currentActivity;
    public List<FailedActivityData> recentlyFailedActivities;
    public List<Enums.EmployeeAction> currentActionDescriptionList;
    public string currentJobTaskReferenceID;
    public string currentConstructionMaterialReferenceID;
    public bool isHired;
    public bool isFired;
    public bool isWorking;
    public bool isPerformingJobTask;
    public bool isOnStrike;
    public int trainedIndex;
    public bool isAtStaffRoom;
    public bool isAtJobTaskLocation;
    public int assignedTerminalNbr;
    /// <summary>
    /// Not set by SetEmployeeModelForSerializer.
    /// </summary>
    public string title;
    public string IDNbr;
    public float salary;
    /// <summary>
    /// An empty seed makes the matching EmployeeModel property return entry 0 of its fallback list.
    /// </summary>
    public string educationSeed = "";
    public string degreeSeed = "";
    public float GPA;
    public string experienceSeed = "";
    public int yearsOfExperience;
    public WorldTime hiringDate;
    public int informationSeed;

    public void SetEmployeeModelForSerializer(EmployeeModel em)
    {
        // The base person fields are copied first. The two lists are stored by reference, so they
        // share instances with the live model until serialized.
        SetPersonModelForSerializer(em);
        employeeType = em.employeeType;
        skill = em.skill;
        currentActivity = em.currentActivity;
        recentlyFailedActivities = em.recentlyFailedActivities;
        currentActionDescriptionList = em.currentActionDescriptionList;
        currentJobTaskReferenceID = em.currentJobTaskReferenceID;
        currentConstructionMaterialReferenceID = em.currentConstructionMaterialReferenceID;
        isFired = em.isFired;
        isHired = em.isHired;
        isWorking = em.isWorking;
        isPerformingJobTask = em.isPerformingJobTask;
        isOnStrike = em.isOnStrike;
        trainedIndex = em.trainedIndex;
        isAtStaffRoom = em.isAtStaffRoom;
        isAtJobTaskLocation = em.isAtJobTaskLocation;
        assignedTerminalNbr = em.assignedTerminalNbr;
        IDNbr = em.IDNbr;
        salary = em.salary;
        educationSeed = em.educationSeed;
        degreeSeed = em.degreeSeed;
        GPA = em.GPA;
        experienceSeed = em.experienceSeed;
        yearsOfExperience = em.yearsOfExperience;
        informationSeed = em.informationSeed;
        hiringDate = em.hiringDate;
    }
}
