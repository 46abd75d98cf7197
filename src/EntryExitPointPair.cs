/*
 * Serializable pairing of an entry and an exit transform with a last-spawn time.
 */
using System;
using UnityEngine;

[System.Serializable]
public class EntryExitPointPair
{
    public Transform entryPoint;
    public Transform exitPoint;
    public DateTime timeLastSpawned;
}
