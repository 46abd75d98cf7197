/*
 * Detaches its object from any parent on start and registers it with MestTest under a new GUID, at
 * speed 5, heading for a random integer point within MestTest.size on x and y.
 */
using System;
using UnityEngine;

public class PersonControllerTest : MonoBehaviour
{
    private void Start()
    {
        transform.SetParent(null);

        var size = MestTest.size;
        MestTest.SubscribeToSystem(new MestTest.PersonMovementData
        {
            referenceID = Guid.NewGuid().ToString(),
            currentWaypoint = new Vector3(Utils.RandomRangeI(-size, size), Utils.RandomRangeI(-size, size), 0),
            transform = transform,
            speed = 5,
            position = transform.position,
            rotation = transform.rotation
        });
        
    }
}
