/*
 * Finds which runways each aircraft stand can reach over the taxiway graph, and answers queries
 * from those results. Every second, a main-thread coroutine copies the current stands and runways
 * into the allStands and allRunways arrays. A background task loops over those copies. For each
 * compatible stand and runway pair it runs a breadth-first search in both travel directions and
 * stores the resulting Connection in connectionsByObject under a lock. The query and overlay
 * methods only read that dictionary. Both loops wait for SaveLoadGameDataController.loadComplete
 * before they start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

public class TaxiwayConnectionManager : Singleton<TaxiwayConnectionManager>
{
    /// <summary>
    /// Set by the worker task once it has stored a Connection for the last stand of a pass, or
    /// after a pass that found no stands.
    /// </summary>
    public bool hasValidatedAll = false;
    /// <summary>
    /// Set by the worker task at the end of every pass, even when the pass threw.
    /// </summary>
    public bool hasCheckedConnections = false;

    /// <summary>
    /// Starting with empty arrays lets the worker's first passes run over nothing until
    /// GetConnections publishes a snapshot.
    /// </summary>
    private CurrentStands[] allStands = new CurrentStands[0];
    private CurrentRunway[] allRunways = new CurrentRunway[0];

    /// <summary>
    /// Keyed by a stand's ReferenceBytes. Because the key is a byte[], the default comparer matches
    /// keys by array reference, not by content. connectedFromObjects holds runways the stand can
    /// depart to, and connectedToObjects holds runways it can be reached from on arrival.
    /// </summary>
    public readonly Dictionary<byte[], Connection> connectionsByObject = new Dictionary<byte[], Connection>();

    public struct CurrentRunway
    {
        public Nodes.TaxiwayNode taxiwayNode;
        public byte[] reference;
        public Enums.ThreeStepScale size;
        public bool acceptGA;
        public bool acceptCommercial;
        public Enums.RunwayOperationTypes runwayOperationTypes;
        public Enums.ThreeStepScale[] acceptedAircraftType;
        public bool AcceptAircraftType(Enums.ThreeStepScale size)
        {
            return acceptedAircraftType.CheckCondition(a => a == size);
        }

    }

    public struct CurrentStands
    {
        public Nodes.TaxiwayNode taxiwayNode;
        public byte[] reference;
        public Enums.ThreeStepScale objectSize;
        public bool acceptGA;
        public bool acceptMediumOnLarge;
    }

    /// <summary>
    /// The coroutine runs on the main thread and takes snapshots from BuildingController. The
    /// TaskManager task does the path searches away from the main thread.
    /// </summary>
    private void Start()
    {
        StartCoroutine(CheckConnections());
        TaskManager.RunTask(CheckConnectionsThread, "TaxiwayConnectionManager");
    }

    /// <summary>
    /// Refreshes the snapshot every realtime second. A throwing refresh is logged and the loop
    /// continues, so one bad pass does not stop later ones.
    /// </summary>
    private IEnumerator CheckConnections()
    {
        while (!SaveLoadGameDataController.loadComplete)
        {
            yield return null;
        }
        while (true)
        {
            try
            {
                GetConnections();
            }
            catch (Exception e)
            {
                Debug.LogError("1) " + e + e.StackTrace);
            }
            yield return new WaitForSecondsRealtime(1);
        }
    }

    /// <summary>
    /// This function will run in a thread. It needs to be a while(true) running the all the time and it will be terminated when the save selection screen is called by the TaskManager.
    /// </summary>
    private void CheckConnectionsThread()
    {
        // Breadth-first search from startNode toward targetNode, matching nodes by worldPosition.
        // A neighbour is queued only if it is non-null, activated, supports the size and travel
        // direction, and is neither visited nor already queued. The start node itself is not
        // filtered. Returns false on cancellation or when the queue empties without reaching the
        // target.
        bool ValidatePathExists(Nodes.TaxiwayNode startNode, Nodes.TaxiwayNode targetNode, Enums.ThreeStepScale size, Enums.TravelDirection travelDirection)
        {
            if (TaskManager.IsCancellationRequested)
            {
                return false;
            }
            if(startNode.worldPosition == targetNode.worldPosition || ReferenceEquals(startNode, targetNode))
            {
                return true;
            }
            // Visited nodes are tracked by position, so two node objects at the same position
            // count as one.
            HashSet<Vector3> visited = new HashSet<Vector3>();
            Queue<Nodes.TaxiwayNode> queue = new Queue<Nodes.TaxiwayNode>();
            bool foundNode = false;

            queue.Enqueue(startNode); // Start at the starting node
            while (queue.Count > 0)
            {
                if (TaskManager.IsCancellationRequested)
                {
                    return false;
                }
                Nodes.TaxiwayNode currentNode = queue.Dequeue();
                visited.Add(currentNode.worldPosition); // Mark the node as visited

                if (currentNode.worldPosition == targetNode.worldPosition || ReferenceEquals(startNode, targetNode))
                {
                    foundNode = true;
                    break;
                }

                try
                {
                    for (int i = 0; i < currentNode.adjacentTaxiwayNodes.Count; i++)
                    {
                        if (TaskManager.IsCancellationRequested)
                        {
                            return false;
                        }
                        // The count is re-read on every step, so if the adjacency list shrinks
                        // during iteration the loop ends instead of indexing past the end.
                        if(i >= currentNode.adjacentTaxiwayNodes.Count)
                        {
                            break;
                        }
                        Nodes.TaxiwayNode adjacentNode = currentNode.adjacentTaxiwayNodes[i];
                        if (adjacentNode != null && adjacentNode.activated && adjacentNode.CanSupportSize(size) && adjacentNode.CanSupportTravelDirection(travelDirection) && !visited.Contains(adjacentNode.worldPosition) && !queue.Contains(adjacentNode))
                        {
                            queue.Enqueue(adjacentNode); // Enqueue the adjacent node if it's not visited
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("1) " + ex + ex.StackTrace);
                }
            }

            return foundNode; // Return false if no path was found between the nodes
        }

        while (!SaveLoadGameDataController.loadComplete)
        {
            Thread.Sleep(1000);
        }
        // Each pass builds a fresh Connection for every stand and then replaces the stored one. A
        // runway that is no longer reachable therefore drops out of the results on the next pass.
        while (!TaskManager.IsCancellationRequested)
        {
            try
            {
                // Copying the field references into locals keeps the whole pass on one snapshot,
                // even if GetConnections swaps in new arrays partway through.
                CurrentStands[] currentServices = allStands;
                CurrentRunway[] currentRunways = allRunways;
                for (int i = 0; i < currentServices.Length; i++)
                {
                    if (TaskManager.IsCancellationRequested)
                    {
                        return;
                    }
                    CurrentStands currentService = currentServices[i];
                    Connection currentConnection = new Connection(currentService.reference);
                    for (int j = 0; j < currentRunways.Length; j++)
                    {
                        if (TaskManager.IsCancellationRequested)
                        {
                            return;
                        }
                        CurrentRunway currentRunway = currentRunways[j];

                        // Commercial runways pair with stands that do not accept GA, and GA
                        // runways pair with stands that do. Default-valued entries in the runway
                        // array have both accept flags false, so they never get past this check.
                        if ((currentRunway.acceptCommercial && currentService.acceptGA == false) || (currentRunway.acceptGA && currentService.acceptGA))
                        {
                            // Example: a Large stand with acceptMediumOnLarge set still matches a
                            // runway whose accepted types include Medium but not Large.
                            if (currentRunway.AcceptAircraftType(currentService.objectSize) || (currentService.objectSize == Enums.ThreeStepScale.Large && currentService.acceptMediumOnLarge && currentRunway.AcceptAircraftType(Enums.ThreeStepScale.Medium)))
                            {
                                // A departure needs a stand-to-runway path in the Departure
                                // direction, and the runway must not be arrival-only. The search
                                // uses the stand's objectSize.
                                if(ValidatePathExists(currentService.taxiwayNode, currentRunway.taxiwayNode, currentService.objectSize, Enums.TravelDirection.Departure) && currentRunway.runwayOperationTypes != Enums.RunwayOperationTypes.Arrival)
                                {
                                    currentConnection.AddFrom(currentRunway.reference);
                                }
                                // An arrival needs a runway-to-stand path in the Arrival
                                // direction, and the runway must not be departure-only.
                                if (ValidatePathExists(currentRunway.taxiwayNode, currentService.taxiwayNode, currentService.objectSize, Enums.TravelDirection.Arrival) && currentRunway.runwayOperationTypes != Enums.RunwayOperationTypes.Departure)
                                {
                                    currentConnection.AddTo(currentRunway.reference);
                                }
                            }
                        }
                    }
                    if (TaskManager.IsCancellationRequested)
                    {
                        return;
                    }
                    // Writes happen under the same lock that TryGetConnection and
                    // GetConnectedStands take to read the dictionary.
                    lock (connectionsByObject)
                    {
                        if (connectionsByObject.ContainsKey(currentService.reference))
                        {
                            connectionsByObject[currentService.reference] = currentConnection;
                        }
                        else
                        {
                            connectionsByObject.Add(currentService.reference, currentConnection);
                        }
                    }

                    // The condition is reached only after the last stand of a pass has been
                    // stored. Together with the empty-list case below, this makes hasValidatedAll
                    // mean that at least one full pass has completed.
                    if(hasValidatedAll == false && i >= currentServices.Length - 1)
                    {
                        hasValidatedAll = true;
                    }
                }
                if(currentServices.Length == 0)
                {
                    hasValidatedAll = true;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("2) " + e + e.StackTrace);
            }
            hasCheckedConnections = true;
            Thread.Sleep(1000);
        }
    }

    /// <summary>
    /// Runs on the main thread through the coroutine. It builds new arrays and swaps them into the
    /// fields; the worker task reads those fields once per pass.
    /// </summary>
    private void GetConnections()
    {
        PlaceableStructure[] standArray = BuildingController.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.AircraftStand);
        PlaceableStructure[] runwayArray = BuildingController.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.Runway);
        CurrentStands[] array = new CurrentStands[standArray.Length];
        CurrentRunway[] runwayCopy = new CurrentRunway[runwayArray.Length];
        for (int i = 0; i < standArray.Length; i++)
        {
            StandModel currentStand = standArray[i] as StandModel;

            array[i] = new CurrentStands()
            {
                acceptGA = currentStand.acceptGA,
                acceptMediumOnLarge = currentStand.acceptMediumOnLarge,
                objectSize = currentStand.objectSize,
                reference = currentStand.ReferenceBytes,
                taxiwayNode = currentStand.TaxiwayNode,
            };
        }
        // A runway that is not an available RunwayModel with a taxiway node at its position leaves
        // its slot as a default CurrentRunway. The length still equals the runway count, so
        // indices line up with runwayArray.
        for (int i = 0; i < runwayArray.Length; i++)
        {
            if (runwayArray[i] is RunwayModel currentRunway && currentRunway.IsAvailable() && TaxiwayController.Instance.TryGetNodeAtPosition(currentRunway.Position, out Nodes.TaxiwayNode tn))
            {
                runwayCopy[i] = new CurrentRunway()
                {
                    acceptGA = currentRunway.acceptGA,
                    acceptCommercial = currentRunway.acceptCommercial,
                    acceptedAircraftType = currentRunway.acceptedAircraftType.ToArray(),
                    runwayOperationTypes = currentRunway.runwayOperationTypes,
                    size = currentRunway.objectSize,
                    reference = currentRunway.ReferenceBytes,
                    taxiwayNode = tn,
                };
            }
        }
        // Publishing is a field assignment, so readers see either the whole old array or the whole
        // new one.
        lock (allStands)
        {
            allStands = array;
        }
        lock (allRunways)
        {
            allRunways = runwayCopy;
        }
    }

    private bool TryGetConnection(byte[] reference, out Connection connection)
    {
        lock (connectionsByObject)
        {
            return connectionsByObject.TryGetValue(reference, out connection);
        }
    }

    /// <summary>
    /// Both returns the combined list only when the stand has at least one departure runway and at
    /// least one arrival runway. For example, two departure runways and zero arrival runways give
    /// an empty list. Arrival and Departure return the stored list itself, not a copy. A null
    /// stand, an unknown stand, or any other operation type gives a new empty list.
    /// </summary>
    public List<byte[]> GetConnectedRunways(StandModel stand, Enums.RunwayOperationTypes operationType)
    {
        if(stand != null)
        {
            switch(operationType)
            {
                case Enums.RunwayOperationTypes.Both:
                    if(TryGetConnection(stand.ReferenceBytes, out Connection connection))
                    {
                        if (connection.connectedFromObjects.Count > 0 && connection.connectedToObjects.Count > 0)
                        {
                            return connection.connectedFromObjects.CombineList(connection.connectedToObjects);
                        }
                    }
                    break;
                case Enums.RunwayOperationTypes.Arrival:
                    if (TryGetConnection(stand.ReferenceBytes, out connection))
                    {
                        return connection.connectedToObjects;
                    }
                    break;
                case Enums.RunwayOperationTypes.Departure:
                    if (TryGetConnection(stand.ReferenceBytes, out connection))
                    {
                        return connection.connectedFromObjects;
                    }
                    break;
            }
        }
        return new List<byte[]>();
    }

    public bool IsConnectedToRunway(StandModel stand, Enums.RunwayOperationTypes operationType)
    {
        // A stand with acceptHelicopter set counts as connected without any runway lookup.
        return stand.acceptHelicopter || GetConnectedRunways(stand, operationType).Count > 0;
    }

    /// <summary>
    /// Copies the dictionary values under the lock, then scans the copy without holding it. A stand
    /// is included if the runway appears in either of its lists. Entries whose mainObject no longer
    /// resolves to a StandModel are skipped.
    /// </summary>
    public List<StandModel> GetConnectedStands(RunwayModel runway)
    {
        List<StandModel> buildings = new List<StandModel>();
        if(connectionsByObject.Count > 0)
        {
            Connection[] copyArray = new Connection[0];
            lock (connectionsByObject)
            {
                copyArray = connectionsByObject.Values.ToArray();
            }
            try
            {
                for (int i = 0; i < copyArray.Length; i++)
                {
                    if (copyArray[i].ContainsRunway(runway.ReferenceBytes))
                    {
                        if (BuildingController.Instance.TryGetObjectByReferenceID(copyArray[i].mainObject, out StandModel stand))
                        {
                            buildings.Add(stand);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("5) " + e + e.StackTrace);
            }
        }
        return buildings;
    }

    public bool IsConnectedToStand(RunwayModel runway)
    {
        return GetConnectedStands(runway).Count > 0;
    }

    /// <summary>
    /// Builds the full list of stands connected to the runway, then compares each one with Equals.
    /// </summary>
    public bool IsConnectedToStandAndRunway(RunwayModel runway, StandModel stand)
    {
        List<StandModel> allStands = GetConnectedStands(runway);
        for (int i = 0; i < allStands.Count; i++)
        {
            if (allStands[i].Equals(stand))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Does nothing unless the stand has a stored Connection. With value true, arrival runways are
    /// shown in light blue. Departure runways are light green if an arrival loop already displayed
    /// them, otherwise magenta. Every runway still not displayed is then tinted light red. The loop
    /// order matters, because each later loop reads IsDisplayed as set by the earlier ones. With
    /// value false, all three loops hide the overlays. All tints use 0.4 opacity.
    /// </summary>
    public void SetConnectedRunwayOverlay(StandModel stand, bool value = true)
    {
        try
        {
            float runwayOpacity = 0.4f;
            if(TryGetConnection(stand.ReferenceBytes, out Connection connection))
            {
                for (int i = 0; i < connection.connectedToObjects.Count; i++)
                {
                    if (BuildingController.Instance.TryGetObjectByReferenceID(connection.connectedToObjects[i], out RunwayModel runway))
                    {
                        var overlay = runway.overlay;
                        overlay.TogglePlacementOverlay(value, false);
                        if (value)
                        {
                            overlay.SetPlacementOverlayColor(DataPlaceholderColors.Instance.lightBlue.Opacity(runwayOpacity), true, DataPlaceholderMaterials.Instance.spriteDefault);
                        }
                    }
                }
                for (int i = 0; i < connection.connectedFromObjects.Count; i++)
                {
                    if (BuildingController.Instance.TryGetObjectByReferenceID(connection.connectedFromObjects[i], out RunwayModel runway))
                    {
                        var overlay = runway.overlay;
                        if (value)
                        {
                            overlay.SetPlacementOverlayColor(overlay.IsDisplayed == true ? DataPlaceholderColors.Instance.lightGreen.Opacity(runwayOpacity) : DataPlaceholderColors.Instance.magenta.Opacity(runwayOpacity), true, DataPlaceholderMaterials.Instance.spriteDefault);
                        }
                        overlay.TogglePlacementOverlay(value, false);
                    }
                }

                PlaceableStructure[] allRunways = BuildingController.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.Runway);
                for (int i = 0; i < allRunways.Length; i++)
                {
                    if (value && allRunways[i].overlay.IsDisplayed == false)
                    {
                        allRunways[i].overlay.SetPlacementOverlayColor(DataPlaceholderColors.Instance.lightRed.Opacity(runwayOpacity), true, DataPlaceholderMaterials.Instance.spriteDefault);
                    }
                    allRunways[i].overlay.TogglePlacementOverlay(value, false);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("6) " + e + e.StackTrace);
        }
    }
}

/// <summary>
/// Holds one stand's reachable runways as reference byte arrays: connectedToObjects for arrivals
/// and connectedFromObjects for departures.
/// </summary>
[Serializable]
public class Connection
{
    public byte[] mainObject = new byte[0];
    public List<byte[]> connectedToObjects = new List<byte[]>();
    public List<byte[]> connectedFromObjects = new List<byte[]>();

    public Connection(byte[] mainObject)
    {
        this.mainObject = mainObject;
    }

    /// <summary>
    /// Adds the runway to the arrival list through AddIfNotContains, so a second add of a matching
    /// entry does not insert it again.
    /// </summary>
    public void AddTo(byte[] connectObject)
    {
        this.connectedToObjects.AddIfNotContains(connectObject);
    }

    public void AddFrom(byte[] connectObject)
    {
        this.connectedFromObjects.AddIfNotContains(connectObject);
    }

    /// <summary>
    /// Matches with ByteEquals across both lists, so a runway counts if it is reachable in either
    /// direction. A null reference returns false.
    /// </summary>
    public bool ContainsRunway(byte[] runwayReference)
    {
        if (runwayReference == null)
            return false;

        for (int i = 0; i < connectedToObjects.Count; i++)
        {
            if (runwayReference.ByteEquals(connectedToObjects[i]))
                return true;
        }
        for (int i = 0; i < connectedFromObjects.Count; i++)
        {
            if (runwayReference.ByteEquals(connectedFromObjects[i]))
                return true;
        }
        return false;
    }
}
