/*
 * Holds a save's passenger and employee records and builds itself from JSON text through Unity's
 * JsonUtility.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Save file content of the persons (PersonData.json).
/// </summary>
[Serializable]
public class PersonDataWrapper
{
    public List<PassengerModelSerializable> passengers = new List<PassengerModelSerializable>();
    public List<EmployeeModelSerializable> employees = new List<EmployeeModelSerializable>();

    /// <summary>
    /// Counts both lists together, e.g. 40 passengers and 5 employees give 45.
    /// </summary>
    public int TotalObjectsCount { get => passengers.Count + employees.Count; }

    public static PersonDataWrapper CreateFromJSON(string jsonString)
    {
        return JsonUtility.FromJson<PersonDataWrapper>(jsonString);
    }
}
