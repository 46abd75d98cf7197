/*
 * Draws pooled, tinted marker sprites over selected game objects or at fixed positions, and can
 * draw connection lines back to an anchor through the connection line controller. Every marker
 * comes from one pool built in Awake and is tracked in currentlyHighlightedObjects until it is
 * returned, either by reference or all at once. The object type picks the sorting layer, order,
 * colour and shape, and override flags applied after that choice take precedence. A failed path is
 * shown with two extra markers kept in dedicated fields plus a red line. While that display is up,
 * self-deselection through AttemptDeleteSelectionHighlighter is switched off until
 * DeleteFailedPathHighlighting runs.
 */
using static Enums;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Displays the SelectionHighlighters
/// </summary>
public class MultipleSelectionHighlightContoller : Singleton<MultipleSelectionHighlightContoller>
{
    /// <summary>
    /// Created in Awake, so no highlighter can be spawned before this component has woken.
    /// </summary>
    private PoolHandler<MultipleSelectionHighlighterUI> multipleSelectionHighlightPool;
    public GameObject multipleSelectionHighlightPrefab;
    /// <summary>
    /// Holds every marker handed out by the public spawn methods, including the failed-path
    /// markers, so that removal can find it and return it to the pool.
    /// </summary>
    public readonly List<MultipleSelectionHighlighterUI> currentlyHighlightedObjects = new List<MultipleSelectionHighlighterUI>();
    /// <summary>
    /// Shared scratch list for the remove methods. Each of them fills it and then clears it at the
    /// end, so it is empty between calls.
    /// </summary>
    private readonly List<MultipleSelectionHighlighterUI> listToRemove = new List<MultipleSelectionHighlighterUI>();
    /// <summary>
    /// Kept apart from the reference-based entries so the failed-path display can be torn down on
    /// its own. It is null when no failed path is shown.
    /// </summary>
    private MultipleSelectionHighlighterUI pathFailedStartMultipleSelectionHighlighter;
    private MultipleSelectionHighlighterUI pathFailedTargetMultipleSelectionHighlighter;
    private void Awake()
    {
        base.Awake();

        // Pooled instances live under this child object, which keeps them out of the scene root
        // and ties their lifetime to the controller.
        Transform poolTransform = new GameObject("PoolTransform").transform;
        poolTransform.SetParent(transform);
        multipleSelectionHighlightPool = new PoolHandler<MultipleSelectionHighlighterUI>(multipleSelectionHighlightPrefab, poolTransform, 8,true);
    }

    public void CreateSelectionHighlighters(List<SelectionHighlighterData> listOfSelections, InteractableObjectType clickableObjectType, ITransform anchorTransform,bool createMovingLines = true)
    {
        // An empty list spawns nothing. Each entry gets its own marker and, if requested, its own
        // line from the same anchor.
        for (int i = 0; i < listOfSelections.Count; i++)
        {
            AttachMultipleSelectionHighlighterToObject(listOfSelections[i], clickableObjectType, anchorTransform,createMovingLines);
        }
    }

    public void CreateSelectionHighlighter(SelectionHighlighterData selectionData, InteractableObjectType clickableObjectType, ITransform anchorTransform, bool createMovingLines = true)
    {
        AttachMultipleSelectionHighlighterToObject(selectionData, clickableObjectType, anchorTransform, createMovingLines);
    }

    public void CreateSelectionHighlighterWithStaticAnchorPoint(Vector3 anchorPoint, InteractableObjectType clickableObjectType, SelectionHighlighterData agent, bool createMovingLine, bool overrideColorDetermination = false, Color overrideColor = default(Color), Sprite iconSprite = null,bool overrideAllSorting = false)
    {
        // With overrideColorDetermination false, the colour chosen by object type is ignored here;
        // the line below is always yellow.
        SpawnMultipleHighlightObjectOnTransform(agent, clickableObjectType, overrideColorDetermination, overrideColor, iconSprite, overrideAllSorting);

        if(createMovingLine)
        Singleton<ConnectionLineController>.Instance.SpawnMovingConnectionLineWithStaticAnchorPoint(anchorPoint, agent.transformObject, Color.yellow);
    }

    private void AttachMultipleSelectionHighlighterToObject(SelectionHighlighterData selectionData, InteractableObjectType clickableObjectType, ITransform anchorTransform,bool createMovingLines)
    {
        // The returned colour is used even when the pool had no object to give, so the moving line
        // can still appear without a marker.
        Color color = SpawnMultipleHighlightObjectOnTransform(selectionData, clickableObjectType);

        if (createMovingLines)
            Singleton<ConnectionLineController>.Instance.SpawnMovingConnectionLine(anchorTransform, selectionData.transformObject,color);
    }

    /// <summary>
    /// Chooses the layer, order, colour and shape from the object type. Any type not listed keeps
    /// the defaults: empty layer name, order 0, white, and a circle.
    /// </summary>
    private Color SpawnMultipleHighlightObjectOnTransform(SelectionHighlighterData selectionData, InteractableObjectType clickableObjectType, bool overrideColorDetermination = false, Color overrideColor = default(Color), Sprite iconSprite = null,bool overrideAllSorting = false)
    {
        var targetLayer = "";
        var targetSortOrder = 0;
        Color color = Color.white;
        SelectionImage selectionImage = SelectionImage.Circle;

        switch (clickableObjectType)
        {
            case InteractableObjectType.Person:
            case InteractableObjectType.Passenger:
            case InteractableObjectType.Employee:
                // A floor above zero uses that floor's item layer. Floor 0 or below falls back to
                // "PersonBelow", so ground-level and underground agents share one layer.
                targetLayer = selectionData.Floor > 0 ? Utils.GetItemsLayer(selectionData.Floor) : "PersonBelow";
                targetSortOrder = -10;
                color = clickableObjectType == InteractableObjectType.Employee ? SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
                selectionImage = SelectionImage.Circle;
                break;
            case InteractableObjectType.Asset:
                targetLayer = Utils.belowObjectsLayer;
                targetSortOrder = 2;
                color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
                selectionImage = SelectionImage.Circle;

                break;
            case InteractableObjectType.Vehicle:
                targetLayer = "VehicleBelow";
                targetSortOrder = -10;
                color = SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow;
                selectionImage =  SelectionImage.Square;
                break;
            case InteractableObjectType.Aircraft:
                targetLayer = "Aircraft";
                targetSortOrder = -10;
                color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
                selectionImage = SelectionImage.Circle;
                break;
            case InteractableObjectType.JobTask:
                targetLayer = "Zones";
                targetSortOrder = 10;
                color = SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow;
                selectionImage = SelectionImage.Square;
                break;
            case InteractableObjectType.Object:
            case InteractableObjectType.Item:
                targetLayer = "Zones";
                targetSortOrder = 10;
                color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
                selectionImage = SelectionImage.Square;
                break;
            case InteractableObjectType.Structure:
                targetLayer = "BelowStructures";
                targetSortOrder = -2;
                color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
                selectionImage = SelectionImage.Square;
                break;
        }

        // The overrides run after the switch so that they replace whatever the type chose.
        if(overrideColorDetermination)
        {
            color = overrideColor;
        }


        if(overrideAllSorting)
        {
            // "Weather" with order 10 lifts the marker above the normal per-type layers. The
            // failed-path display depends on this.
            targetLayer = "Weather";
            targetSortOrder = 10;
        }

        // If the pool yields nothing, the marker is neither drawn nor tracked, but the caller
        // still gets the colour.
        if (multipleSelectionHighlightPool.TryGetPoolObject(true, out MultipleSelectionHighlighterUI highlightObject))
        {
            highlightObject.SetSelectionHighlighterValues(selectionData, targetLayer, targetSortOrder, Utils.Opacity(color, 0.5f), selectionImage, iconSprite, overrideAllSorting);
            currentlyHighlightedObjects.Add(highlightObject);
        }

        return color;

    }

    public void SpawnMultipleSelectionHighlighterAtPosition(Vector3 spawnPosition, Vector2 agentHitboxSize, InteractableObjectType interactableObjectType, Color color, Sprite iconSprite = null,bool overrideAllSorting = false)
    {   
        if(multipleSelectionHighlightPool.TryGetPoolObject(true,out MultipleSelectionHighlighterUI multipleSelectionHighlightObject))
        {
            SpawnMultipleSelectionHighlighterAtPosition(multipleSelectionHighlightObject, spawnPosition, agentHitboxSize, interactableObjectType, color, iconSprite, overrideAllSorting);
        }
    }

    /// <summary>
    /// Takes a fixed position instead of a transform to follow. It never sets the marker's
    /// reference, so reference-based deletion is not meant to find these markers. Only Person,
    /// Asset, Vehicle and Aircraft get a layer; other types keep an empty layer name and order 0.
    /// </summary>
    private void SpawnMultipleSelectionHighlighterAtPosition(MultipleSelectionHighlighterUI multipleSelectionHighlighter,Vector3 spawnPosition, Vector2 agentHitboxSize, InteractableObjectType interactableObjectType, Color color, Sprite iconSprite = null, bool overrideAllSorting = false)
    {
        var targetLayer = "";
        var targetSortOrder = 0;
        var selectionImage = SelectionImage.Circle;
        switch (interactableObjectType)
        {
            case InteractableObjectType.Person:
                targetLayer = "PersonBelow";
                targetSortOrder = -10;
                selectionImage = SelectionImage.Circle;
                break;

            case InteractableObjectType.Asset:
                targetLayer = Utils.belowObjectsLayer;
                targetSortOrder = 2;
                selectionImage = SelectionImage.Circle;
                break;
            case InteractableObjectType.Vehicle:
                targetLayer = "VehiclesBelow";
                targetSortOrder = -10;
                selectionImage = SelectionImage.Circle;
                break;
            case InteractableObjectType.Aircraft:
                targetLayer = "Aircraft";
                targetSortOrder = -10;
                selectionImage = SelectionImage.Circle;
                break;
        }

        if (overrideAllSorting)
        {
            targetLayer = "Weather";
            targetSortOrder = 10;
        }

        // Markers sorted on top get 0.8 opacity and the rest 0.5, so failed-path markers stand out
        // more.
        multipleSelectionHighlighter.SetSelectionHighlighterValues(spawnPosition, Quaternion.identity,  agentHitboxSize, targetLayer, targetSortOrder, Utils.Opacity(color, overrideAllSorting? 0.8f : 0.5f),selectionImage,iconSprite, overrideAllSorting);
        currentlyHighlightedObjects.Add(multipleSelectionHighlighter);
    }


    public void DeleteSelectionHighlighters(List<string> listOfReferences)
    {
        // A null list is ignored, while a non-null list is walked entry by entry.
        if (listOfReferences == null)
        {
            return;
        }
        RemoveMultipleSelectionHighlighterFromObjects(listOfReferences);
    }
    public void DeleteSelectionHighlighter(Reference reference)
    {
        RemoveMultipleSelectionHighlighter(reference);
    }

    /// <summary>
    /// Turned off by HighlightFailedPath and back on by DeleteFailedPathHighlighting. It gates only
    /// AttemptDeleteSelectionHighlighter; DeleteSelectionHighlighter removes regardless.
    /// </summary>
    bool allowAgentsToDeselectSelf = true;
    public void AttemptDeleteSelectionHighlighter(Reference reference)
    {
        if (allowAgentsToDeselectSelf)
            RemoveMultipleSelectionHighlighter(reference);
    }

    private void RemoveMultipleSelectionHighlighterFromObjects(List<string> transformsToRemoveFrom)
    {
        var listCount = transformsToRemoveFrom.Count;
        for (int i = 0; i < listCount; i++)
        {
            // A null entry ends the whole loop, so entries after it are not processed.
            if (transformsToRemoveFrom[i] == null)
            {
                return;
            }

            RemoveMultipleSelectionHighlighter(transformsToRemoveFrom[i]);
        }
    }

    /// <summary>
    /// Runs in two passes: it first collects matches, then removes them. Removing inside the first
    /// index loop would shift the list under a cached count. Every marker whose non-null reference
    /// compares equal is removed, so duplicates go together.
    /// </summary>
    private void RemoveMultipleSelectionHighlighter(Reference reference)
    {
        var listCount = currentlyHighlightedObjects.Count;
        for (int i = 0; i < listCount; i++)
        {
            if (currentlyHighlightedObjects[i].reference != null && currentlyHighlightedObjects[i].reference.CompareTo(reference) == 0)
            {
                listToRemove.Add(currentlyHighlightedObjects[i]);
            }
        }

        listCount = listToRemove.Count;
        for (int i = 0; i < listCount; i++)
        {
            currentlyHighlightedObjects.Remove(listToRemove[i]);
            multipleSelectionHighlightPool.ReturnPoolObject(listToRemove[i]);
        }

        listToRemove.Clear();
    }

    /// <summary>
    /// Works the same way as the Reference overload, but matches on the reference's referenceID
    /// string.
    /// </summary>
    private void RemoveMultipleSelectionHighlighter(string reference)
    {
        var listCount = currentlyHighlightedObjects.Count;
        for (int i = 0; i < listCount; i++)
        {
            if (currentlyHighlightedObjects[i].reference != null && currentlyHighlightedObjects[i].reference.referenceID.Equals(reference))
            {
                listToRemove.Add(currentlyHighlightedObjects[i]);
            }
        }

        listCount = listToRemove.Count;
        for (int i = 0; i < listCount; i++)
        {
            currentlyHighlightedObjects.Remove(listToRemove[i]);
            multipleSelectionHighlightPool.ReturnPoolObject(listToRemove[i]);
        }

        listToRemove.Clear();
    }

    /// <summary>
    /// Returns every highlighter to the pool, including the failed-path markers. Their fields are
    /// cleared here, but self-deselection is not re-enabled.
    /// </summary>
    public void RemoveAllDisplayedSelectionHighlighters()
    {
        // Copies every entry before removing any, so that the list is not changed while it is read
        // by index.
        var listCount = currentlyHighlightedObjects.Count;
        for (int i = 0; i < listCount; i++)
        {
            listToRemove.Add(currentlyHighlightedObjects[i]);
        }


        listCount = listToRemove.Count;
        for (int i = 0; i < listCount; i++)
        {
            currentlyHighlightedObjects.Remove(listToRemove[i]);
            multipleSelectionHighlightPool.ReturnPoolObject(listToRemove[i]);
        }

        listToRemove.Clear();
        pathFailedStartMultipleSelectionHighlighter = null;
        pathFailedTargetMultipleSelectionHighlighter = null;
    }


    /// <summary>
    /// Both fields must already be set for the old display to be cleared first. The incoming z
    /// values are read as floor indices for the icons, truncated by the int cast, for example z 1.9
    /// gives floor 1. They are then replaced by -0.2 for the marker positions.
    /// </summary>
    public void HighlightFailedPath(Vector3 pathStartPosition, Vector3 pathEndPosition, InteractableObjectType interactableObjectType,SelectionHighlighterData sourceAgent)
    {
        if(pathFailedStartMultipleSelectionHighlighter != null && pathFailedTargetMultipleSelectionHighlighter)
        {
            DeleteFailedPathHighlighting();
        }

        Vector3 failedStartPosition = new Vector3(pathStartPosition.x, pathStartPosition.y, -0.2f);
        Vector3 failedEndPosition = new Vector3(pathEndPosition.x, pathEndPosition.y, -0.2f);

        // The pool results are not checked, so these fields hold whatever the pool returned
        // through out.
        multipleSelectionHighlightPool.TryGetPoolObject(true, out pathFailedStartMultipleSelectionHighlighter);
        multipleSelectionHighlightPool.TryGetPoolObject(true, out pathFailedTargetMultipleSelectionHighlighter);

        // The start marker is green and the target marker is red, both drawn on top. Each carries
        // the icon for its floor.
        SpawnMultipleSelectionHighlighterAtPosition(pathFailedStartMultipleSelectionHighlighter,failedStartPosition, sourceAgent.objectSize, interactableObjectType, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen,GetPathFailedSprite((int)pathStartPosition.z),true);
        SpawnMultipleSelectionHighlighterAtPosition(pathFailedTargetMultipleSelectionHighlighter,failedEndPosition, sourceAgent.objectSize, interactableObjectType, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, GetPathFailedSprite((int)pathEndPosition.z),true);

        Singleton<ConnectionLineController>.Instance.SpawnStaticConnectionLine(failedStartPosition, failedEndPosition, Utils.Opacity(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, 0.5f), 0.5f,false,false);

        // The agent itself is also highlighted in yellow on top, with a path icon for vehicles or
        // for others, and a moving line from the start point to the agent.
        CreateSelectionHighlighterWithStaticAnchorPoint(failedStartPosition, interactableObjectType, sourceAgent, true, true, Color.yellow, interactableObjectType == InteractableObjectType.Vehicle ? SingletonNonDestroy<DataPlaceholderUI>.Instance.UIPathVehicle : SingletonNonDestroy<DataPlaceholderUI>.Instance.UIPath,true);

        // This is done last, so agents cannot remove their own highlight while the failed path is
        // shown.
        SetAgentSelfDeletionStatus(false);
    }

    public Sprite GetPathFailedSprite(int floorIndex)
    {
        return SingletonNonDestroy<DataPlaceholderUI>.Instance.GetFloorIconSprite(floorIndex);
    }

    /// <summary>
    /// Each field is checked separately, so a half-built display is still cleaned up. The fields
    /// are nulled so a second call does nothing but re-enable self-deselection.
    /// </summary>
    public void DeleteFailedPathHighlighting()
    {
       if(pathFailedStartMultipleSelectionHighlighter != null)
        {
            currentlyHighlightedObjects.Remove(pathFailedStartMultipleSelectionHighlighter);
            multipleSelectionHighlightPool.ReturnPoolObject(pathFailedStartMultipleSelectionHighlighter);
            pathFailedStartMultipleSelectionHighlighter = null;
        }

        if (pathFailedTargetMultipleSelectionHighlighter != null)
        {
            currentlyHighlightedObjects.Remove(pathFailedTargetMultipleSelectionHighlighter);
            multipleSelectionHighlightPool.ReturnPoolObject(pathFailedTargetMultipleSelectionHighlighter);
            pathFailedTargetMultipleSelectionHighlighter = null;
        }
        SetAgentSelfDeletionStatus(true);
    }


    public void SetAgentSelfDeletionStatus(bool status)
    {
        allowAgentsToDeselectSelf = status;
    }



}


/// <summary>
/// Holds info about what gameobjects need to be highlighted
/// </summary>
public struct SelectionHighlighterData : IFloor
{
    /// <summary>
    /// Used to match highlighters when they are deleted by Reference or by referenceID.
    /// </summary>
    public Reference reference;
    public ITransform transformObject;
    public Vector2 objectSize;
    /// <summary>
    /// HighlightFailedPath passes objectSize straight through as the marker size; Floor is used
    /// only for Person, Passenger and Employee layers.
    /// </summary>
    public int Floor { get; set; }

    public SelectionHighlighterData(ITransform transform, Reference reference, Vector2 objectSize,int floor = 0)
    {
        this.reference = reference;
        this.transformObject = transform;
        this.objectSize = objectSize;
        Floor = floor;
    }
}
