/*
 * Keeps four registries of IConnectionObserver objects and re-runs their CheckConnections from one
 * coroutine per registry, all started by Initialize. Each loop waits for
 * SaveLoadGameDataController.loadComplete, and the stand loop also waits for
 * TaxiwayConnectionManager.hasValidatedAll. The desk, stand and runway loops then sweep their
 * lists every half second with 0.1 s between objects. The generic loop sweeps only while the
 * genericUpdates budget set by TriggerUpdate is above zero. Unsubscribe only queues objects, and
 * the generic loop drops them after a sweep; Initialize must run before any subscribe call, since
 * it creates the lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * The Connection Manager is responsible for managing connections / disconnections between 
 * all roads, desks, stands and runways. It loops over Road, Desk, Stand and Runway 
 * connectable objects respectively and calls their CheckConnections() methods 
 * to update their underlying connections or disconnections in the final graph.
 */

public class ConnectionManager : Singleton<ConnectionManager>
{
    public void Initialize()
    {
        connectableObjects = new List<IConnectionObserver>();
        connectableDeskObjects = new List<IConnectionObserver>();
        connectableStands = new List<IConnectionObserver>();
        connectableRunways = new List<IConnectionObserver>();
        objectsToRemove = new List<IConnectionObserver>();
        StartCoroutine(GenericConnectionLoop());
        StartCoroutine(DeskConnectionLoop());
        StartCoroutine(StandConnectionLoop());
        StartCoroutine(RunwayConnectionLoop());
    }

    /// <summary>
    /// Duplicates are ignored; a new object gets one CheckConnections call straight away, then
    /// joins the list for later sweeps. The other three subscribe methods follow the same rule for
    /// their own lists.
    /// </summary>
    public void SubscribeGenericConnectableObject(IConnectionObserver roadConnectableObject)
    {
        if (connectableObjects.Contains(roadConnectableObject))
        {
            return;
        }

        roadConnectableObject.CheckConnections();
        connectableObjects.Add(roadConnectableObject);
    }

    public void SubscribeDeskObject(IConnectionObserver deskObject)
    {
        if (connectableDeskObjects.Contains(deskObject))
        {
            return;
        }

        deskObject.CheckConnections();
        connectableDeskObjects.Add(deskObject);
    }

    public void SubscribeStand(IConnectionObserver stand)
    {
        if (connectableStands.Contains(stand))
        {
            return;
        }

        stand.CheckConnections();
        connectableStands.Add(stand);
    }

    public void SubscribeRunway(IConnectionObserver runway)
    {
        if (connectableRunways.Contains(runway))
        {
            return;
        }

        runway.CheckConnections();
        connectableRunways.Add(runway);
    }

    /// <summary>
    /// Removal is queued because the loops yield between objects; taking an item out mid-sweep
    /// would shift the indexes they are walking.
    /// </summary>
    public void Unsubscribe(IConnectionObserver connectableObject)
    {
        objectsToRemove.Add(connectableObject);
    }

    /// <summary>
    /// Walks the queue backwards and drops each object from the first list that held it, checking
    /// generic, desk, stand and runway lists in that order. It runs only after a generic sweep, so
    /// queued objects stay listed until a sweep happens.
    /// </summary>
    private void ClearRemovedList()
    {
        for (int i = objectsToRemove.Count - 1; i >= 0; i--)
        {
            if (!connectableObjects.Remove(objectsToRemove[i]))
            {
                if (!connectableDeskObjects.Remove(objectsToRemove[i]))
                {
                    if (!connectableStands.Remove(objectsToRemove[i]))
                    {
                        connectableRunways.Remove(objectsToRemove[i]);
                    }
                }
            }
        }

        objectsToRemove.Clear();
    }

    /// <summary>
    /// Only All and Generic act; any other type is ignored.
    /// </summary>
    public void TriggerUpdate(Enums.ConnectionTriggerType triggerType = Enums.ConnectionTriggerType.All, bool triggerImmediately = false)
    {
        switch (triggerType)
        {
            case Enums.ConnectionTriggerType.All:
            case Enums.ConnectionTriggerType.Generic:
              // Immediate mode checks generic objects synchronously with no exception guard, so a
              // failure reaches the caller. Otherwise the budget is reset to 2 rather than added
              // to, so repeated triggers still give two sweeps.
              if (triggerImmediately)
              {
                  for (int i = 0; i < connectableObjects.Count; i++)
                  {
                      connectableObjects[i].CheckConnections();
                  }
              }
              else
              {
                  genericUpdates = NUMBER_OF_AUTO_UPDATES;
              }

              break;
            default:
                break;
        }
    }

    /// <summary>
    /// All waits use WaitForSecondsRealtime, so scaling game time does not change them.
    /// </summary>
    private IEnumerator GenericConnectionLoop()
    {
        while (!SaveLoadGameDataController.loadComplete)
        {
            yield return null;
        }
        
        yield return new WaitForSecondsRealtime(0.5f);
        
        while (true)
        {
            // Idle: poll every frame while objects exist, or once a second when the list is empty.
            if (genericUpdates == 0)
            {
                if (connectableObjects.Count == 0)
                {
                    yield return new WaitForSecondsRealtime(1f);
                }
                else
                {
                    yield return null;
                }
            }
            else
            {
                // A sweep of n objects takes about 0.5 + 0.1 n seconds of real time; e.g. 10
                // objects take about 1.5 s, so the default two sweeps take about 3 s.
                genericUpdates--;
                yield return new WaitForSecondsRealtime(0.5f);
                for (int i = 0; i < connectableObjects.Count; i++)
                {
                    try
                    {
                        // Failures are swallowed so one broken object cannot stop the sweep or the
                        // coroutine.
                        connectableObjects[i].CheckConnections();
                    }
                    catch (Exception)
                    { 
                        // Ignored
                    }
                    yield return new WaitForSecondsRealtime(0.1f);
                }

                try
                {
                    ClearRemovedList();
                }
                catch (Exception)
                {
                    // Ignored
                }
            }
        }
    }

    private IEnumerator DeskConnectionLoop()
    {
        while (!SaveLoadGameDataController.loadComplete)
        {
            yield return null;
        }
        
        yield return new WaitForSecondsRealtime(0.5f);
        
        while (true)
        {
            // Desks are re-checked continuously rather than on demand.
            yield return new WaitForSecondsRealtime(0.5f);
            
            for (int i = 0; i < connectableDeskObjects.Count; i++)
            {
                try
                {
                    connectableDeskObjects[i].CheckConnections();
                }
                catch (Exception)
                { 
                    // Ignored
                }
                yield return new WaitForSecondsRealtime(0.1f);
            }
        }
    }

    private IEnumerator StandConnectionLoop()
    {
        // Polls once a second until both the save load and taxiway validation have finished.
        while (!SaveLoadGameDataController.loadComplete || !Singleton<TaxiwayConnectionManager>.Instance.hasValidatedAll)
        {
            yield return new WaitForSecondsRealtime(1f);
        }
        
        yield return new WaitForSecondsRealtime(0.5f);
        
        try
        {
            // One full pass over stands and then runways before the regular stand sweeps start.
            CheckStandsAndRunways();
        }
        catch (Exception)
        {
            // Ignored
        }
        
        while (true)
        {
            yield return new WaitForSecondsRealtime(0.5f);
            
            for (int i = 0; i < connectableStands.Count; i++)
            {
                try
                {
                    connectableStands[i].CheckConnections();
                }
                catch (Exception)
                { 
                    // Ignored
                }
                yield return new WaitForSecondsRealtime(0.1f);
            }
        }
    }

    private IEnumerator RunwayConnectionLoop()
    {
        while (!SaveLoadGameDataController.loadComplete)
        {
            yield return new WaitForSecondsRealtime(1f);
        }
        
        yield return new WaitForSecondsRealtime(0.5f);

        while (true)
        {
            // Unlike stands, runways do not wait for taxiway validation.
            yield return new WaitForSecondsRealtime(0.5f);

            for (int i = 0; i < connectableRunways.Count; i++)
            {
                try
                {
                    connectableRunways[i].CheckConnections();
                }
                catch (Exception)
                { 
                    // Ignored
                }
                yield return new WaitForSecondsRealtime(0.1f);
            }
        }
    }

    /// <summary>
    /// Synchronous and unguarded, so an exception from any object stops the pass and reaches the
    /// caller.
    /// </summary>
    public void CheckStandsAndRunways()
    {
        for (int i = 0; i < connectableStands.Count; i++)
        {
            connectableStands[i].CheckConnections();
        }

        for (int i = 0; i < connectableRunways.Count; i++)
        {
            connectableRunways[i].CheckConnections();
        }
    }

    private List<IConnectionObserver> connectableObjects;
    private List<IConnectionObserver> connectableDeskObjects;
    private List<IConnectionObserver> connectableStands;
    private List<IConnectionObserver> connectableRunways;
    private List<IConnectionObserver> objectsToRemove;

    private const int NUMBER_OF_AUTO_UPDATES = 2;
    /// <summary>
    /// Starts at the full budget so the generic loop sweeps twice after loading without any
    /// TriggerUpdate call.
    /// </summary>
    private int genericUpdates = NUMBER_OF_AUTO_UPDATES;
}
