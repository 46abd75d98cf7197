/*
 * Checks in the background that every terminal can reach every other one, and rebuilds the object
 * lists of all areas on request. Once loading completes, a coroutine queues one request per
 * unordered pair of terminals every ten seconds. For each pair it sends a path request between
 * random walkable nodes of the two terminals and waits for the answer before the next. The
 * callback reads the shared currentRequest, counts failures, and raises or clears no-pathway
 * notifications keyed by terminal number.
 */
using System.Collections;
using System.Collections.Generic;
using Nodes;
using UnityEngine;

public class TerminalManager : Singleton<TerminalManager>
{
    readonly Queue<AreaPathRequest> areaPathRequests = new Queue<AreaPathRequest>();
    AreaPathRequest currentRequest;

    bool pathRequestInProgress;
    /// <summary>
    /// Counts failures in a row across all pairs, not per pair; any success resets it.
    /// </summary>
    private int failCount = 0;

    private void Awake()
    {
        base.Awake();
        StartCoroutine(ValidateTerminalWalkable());
    }

    public IEnumerator ValidateTerminalWalkable()
    {
        // Areas are not checked until save data has loaded.
        while (!SaveLoadGameDataController.loadComplete)
        {
            yield return null;
        }
        
        while (true)
        {
            var areaList = AreaManager<TerminalArea>.GetAllAreas();
            
            if (areaList.Count > 1)
            {
                // Each unordered pair is queued once: for three terminals the pairs are (0,1),
                // (0,2) and (1,2).
                for (int i = 0; i < areaList.Count; i++)
                {
                    TerminalArea area = areaList[i];
                    for (int j = i + 1; j < areaList.Count; j++)
                    {
                        TerminalArea areaB = areaList[j];
                        areaPathRequests.Enqueue(new AreaPathRequest(){areaA = area, areaB = areaB});
                    }
                }

                while (areaPathRequests.Count > 0)
                {
                    currentRequest = areaPathRequests.Dequeue();
                    if (currentRequest.areaA != null && currentRequest.areaB != null)
                    {
                        // A pair whose terminals lack a walkable node is skipped without counting
                        // as a failure.
                        PersonNode randomPersonNodeA = currentRequest.areaA.GetRandomWalkableNode();
                        if (randomPersonNodeA != null)
                        {
                            PersonNode randomPersonNodeB = currentRequest.areaB.GetRandomWalkableNode();
                            if (randomPersonNodeB != null)
                            {
                                // Unrestricted access means the check tests whether the terminals
                                // connect at all, regardless of zone permissions.
                                PersonPermissions permissions = new PersonPermissions();
                                permissions.unrestrictedAccess = true;
                                PathRequestManagerPerson.Instance.RequestPath(randomPersonNodeA.worldPosition, randomPersonNodeB.worldPosition, Callback, permissions, message => { });
                                // Holds the coroutine until Callback clears the flag, so
                                // currentRequest stays the pair the answer belongs to. If no
                                // callback arrives, the check waits here.
                                pathRequestInProgress = true;
                                while (pathRequestInProgress)
                                {
                                    yield return null;
                                }
                            }
                        }                       
                    }
                }
            }
            yield return new WaitForSeconds(10);
        }
    }

    private void Callback(PersonNode[] path, bool success)
    {
        if (success)
        {
            failCount = 0;
            NotificationController.Instance.RemoveNotificationBySituationReference(Enums.NotificationType.TerminalNoPathway, "Terminal" + currentRequest.areaA.nbr + "cannotConnect");
            NotificationController.Instance.RemoveNotificationBySituationReference(Enums.NotificationType.TerminalNoPathway, "Terminal" + currentRequest.areaB.nbr + "cannotConnect");
        }
        else
        {
            failCount++;
            // Notifications appear only from the eleventh failure in a row, and each further
            // failure spawns them again for that pair. The key matches the one TerminalArea clears
            // on removal.
            if (failCount > 10)
            {
                NotificationController.Instance.SpawnWorldNotification(
                    Enums.NotificationType.TerminalNoPathway,
                    currentRequest.areaA.GetAreaCenter(),
                    false,
                    null,
                    LocalizationManager.GetLocalizedValueVariables("TerminalManager.cs.key.0", new string[] { currentRequest.areaA.nbr.ToString() }),
                    null,
                    null,
                    false,
                    true,
                    "Terminal" + currentRequest.areaA.nbr + "cannotConnect");
                
                NotificationController.Instance.SpawnWorldNotification(
                    Enums.NotificationType.TerminalNoPathway,
                    currentRequest.areaB.GetAreaCenter(),
                    false,
                    null,
                    LocalizationManager.GetLocalizedValueVariables("TerminalManager.cs.key.0", new string[] { currentRequest.areaB.nbr.ToString() }),
                    null,
                    null,
                    false,
                    true,
                    "Terminal" + currentRequest.areaB.nbr + "cannotConnect");
            }
        }  
        pathRequestInProgress = false;
    }
    
    /// <summary>
    /// Clears the object lists of international, zone and terminal areas, then lets each built area
    /// object add itself again. Unbuilt objects are left out, and the zone and terminal labels are
    /// refreshed at the end.
    /// </summary>
    public static void UpdateAllTerminalObjects()
    {
        AreaManager<InternationalArea>.ClearAllAreaObjects();
        AreaManager<ZoneArea>.ClearAllAreaObjects();
        AreaManager<TerminalArea>.ClearAllAreaObjects();
        
        DynamicSimpleArray<PlaceableObject> objects = BuildingController.Instance.GetDynamicArrayOfAllObjects();
        for (int i = 0; i < objects.Length; i++)
        {
            PlaceableObject po = objects.array[i];
            if (po.isBuilt)
            {
                if (po is IAreaObject areaObject)
                {
                    areaObject.AddObjectToArea();
                }
            }
        }
        
        GridController.Instance.UpdateAreaText(Area.AreaType.Zone);
        GridController.Instance.UpdateAreaText(Area.AreaType.Terminal);
    }
    
    /// <summary>
    /// A value type copied into currentRequest, so each dequeue replaces the whole pair.
    /// </summary>
    struct AreaPathRequest
    {
        public TerminalArea areaA;
        public TerminalArea areaB;
    }
}
