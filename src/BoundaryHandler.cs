/*
 * Awake scans the object's direct children once: the first child whose name starts with "Border"
 * becomes the single border, and each child whose name starts with "Person" becomes a PersonGrid
 * boundary, with its first and second children as start and end markers. The other methods read
 * these boundaries to list grid positions, find walkable areas and push zone tags from boundary
 * objects onto the GridController's person nodes. After a zone changes, TileMerger is asked to
 * merge the changed zones. Awake must run before any of them.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// A class to store a boundary vs object, and methods that are needed to adjust, get, and set.
/// </summary>
public class BoundaryHandler : MonoBehaviour
{
    /// <summary>
    /// Holds only PersonGrid boundaries, since Awake adds nothing else to it; a Border child is
    /// kept in border instead.
    /// </summary>
    private Boundary[] arrayOfGridBoundary;
    /// <summary>
    /// Shared result buffer: GetAllPersonGrid and GetAllPersonGridAtPos clear and refill this same
    /// instance, so a list returned earlier changes on the next call.
    /// </summary>
    private DynamicArray<Boundary> boundaryList = new DynamicArray<Boundary>(2, true);
    public enum BoundaryType
    {
        Border,
        PersonGrid,
    }

    public Boundary border = default;
    public int penalty = default;

    public bool hasWalkableAffectingLayer = default; //For demolishing

    public bool hasZoneAffectingLayer = default; //For demolishing

    private void Awake()
    {
        DynamicArray<Boundary> tempBoundaryList = new DynamicArray<Boundary>(2, true);
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.name.StartsWith("Border"))
            {
                // Later Border children are logged and skipped, so the first one found wins.
                if (border != null)
                {
                    Debug.Log("Duplicate border found!");
                    continue;
                }
                border = new Boundary(BoundaryType.Border, child.GetChild(0), child.GetChild(1), child.gameObject);
            }
            if (child.name.StartsWith("Person"))
            {
                //Extra logic
                //Set to be walkable or unwalkable
                if (!hasWalkableAffectingLayer)
                {
                    // The flag records whether any Person child sits on the walkable or the
                    // unwalkable layer.
                    if (child.gameObject.layer == GridController.Instance.walkableLayer || child.gameObject.layer == GridController.Instance.unWalkableLayer)
                    {
                        hasWalkableAffectingLayer = true;
                    }
                }

                //Flag an Zone Effecting Areas
                if (!hasZoneAffectingLayer && !child.gameObject.CompareTag("Untagged"))
                {
                    // A tag that parses as either a generic or a specific zone marks the handler
                    // as zone affecting; Untagged children are skipped before any parsing.
                    if (Utils.TryParseToGenericZone(child.gameObject.tag, out _))
                    {
                        hasZoneAffectingLayer = true;
                    }
                    if (Utils.TryParseToSpecificZone(child.gameObject.tag, out _))
                    {
                        hasZoneAffectingLayer = true;
                    }
                }
                //Add
                tempBoundaryList.Add(new Boundary(BoundaryType.PersonGrid, child.GetChild(0), child.GetChild(1), child.gameObject));
            }   
        }
        arrayOfGridBoundary = tempBoundaryList.ToArray();
    }

    /// <summary>
    /// Returns the first grid boundary on the walkable layer, or null when there is none.
    /// </summary>
    public Boundary GetWalkableBoundary()
    {
        for (int i = 0; i < arrayOfGridBoundary.Length; i++)
        {
            if (arrayOfGridBoundary[i].gameObject.layer == GridController.Instance.walkableLayer)
            {
                return arrayOfGridBoundary[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Same scan as GetWalkableBoundary, for the unwalkable layer.
    /// </summary>
    public Boundary GetUnWalkableBoundary()
    {
        for (int i = 0; i < arrayOfGridBoundary.Length; i++)
        {
            if (arrayOfGridBoundary[i].gameObject.layer == GridController.Instance.unWalkableLayer)
            {
                return arrayOfGridBoundary[i];
            }
        }
        return null;
    }

    public Vector2 GetBorderCenter()
    {
        // Midpoint of the two markers, e.g. start (0,0) and end (4,2) give (2,1).
        return Vector2.Lerp(border.startPos.position, border.endPos.position, 0.5f);
    }
    public Vector3 GetBorderStart(int floor = 0)
    {
        // Returns the border center, not its start marker, with z carrying the floor number.
        var startPos = GetBorderCenter();
        return new Vector3(startPos.x, startPos.y, floor);
    }
    public Vector3[] GetAllBorderPositions(int floor)
    {
        // The this != null test uses Unity's null check, so a destroyed handler or one without a
        // border yields an empty array.
        return
            (this != null && border != null) ?
                Utils.GetAllPositionsBetweenPositions(border.startPos.position, border.endPos.position, floor) :
                new Vector3[0];
    }

    public Vector3[] GetAllBorderPositionsForPlacement(int floor)
    {
        return
            (this != null && border != null) ?
                Utils.GetAllPositionsBetweenPositionsForPlacement(border.startPos.position, border.endPos.position, floor) :
                new Vector3[0];
    }

    /// <summary>
    /// Copies every stored grid boundary into the shared buffer; since arrayOfGridBoundary holds
    /// only PersonGrid entries, the type filter keeps all of them.
    /// </summary>
    public DynamicArray<Boundary> GetAllPersonGrid()
    {
        boundaryList.Clear();
        for (int i = 0; i < arrayOfGridBoundary.Length; i++)
        {
            if (arrayOfGridBoundary[i].boundaryType == BoundaryType.PersonGrid)
            {
                boundaryList.Add(arrayOfGridBoundary[i]);
            }
        }
        return boundaryList;
    }

    public DynamicArray<Boundary> GetAllPersonGridAtPos(Vector3 position)
    {
        boundaryList.Clear();
        for (int i = 0; i < arrayOfGridBoundary.Length; i++)
        {
            if (arrayOfGridBoundary[i].boundaryType == BoundaryType.PersonGrid)
            {
                // Every position in the boundary's area is tested; only x and y must match exactly
                // and z is ignored, while the break plus the Contains check add each boundary at
                // most once.
                Vector3[] allPositions = Utils.GetAllPositionsBetweenPositions(arrayOfGridBoundary[i].startPos.position, arrayOfGridBoundary[i].endPos.position);
                for (int j = 0; j < allPositions.Length; j++)
                {
                    if (allPositions[j].x == position.x && allPositions[j].y == position.y && !boundaryList.Contains(arrayOfGridBoundary[i]))
                    {
                        boundaryList.Add(arrayOfGridBoundary[i]);
                        break;
                    }
                }
            }
        }
        return boundaryList;
    }

    public void SetBorder(Vector3 startPos, Vector3 endPos)
    {
        // Moves the marker transforms themselves, so later reads of the area follow the move; a
        // border must exist.
        border.startPos.position = startPos;
        border.endPos.position = endPos;
    }

    public void SetAllPersonGridTag(string tag)
    {
        // GetAllPersonGrid returns the shared buffer, so this assignment keeps the same instance.
        boundaryList = GetAllPersonGrid(); //If this was a square, should return only one boundary
        for (int i = 0; i < boundaryList.Length; i++)
        {
            // Unity throws if the tag is not defined in the project's tag list.
            boundaryList.array[i].gameObject.tag = tag;
        }
    }

    public void SetZoneTypeFromBoundary(int floor)
    {
        boundaryList = GetAllPersonGrid();
        for (int i = 0; i < boundaryList.Length; i++)
        {
            if (!boundaryList.array[i].gameObject.CompareTag("Untagged"))
            {
                GridReference[] refArray = GridController.Instance.GetGridReferencesArrayFromPositions(Utils.GetAllPositionsBetweenPositions(boundaryList.array[i].startPos.position, boundaryList.array[i].endPos.position, floor));

                bool hasGenericZone = Utils.TryParseToGenericZone(boundaryList.array[i].gameObject.tag, out Enums.GenericZoneType generic);
                bool hasSpecificZone = Utils.TryParseToSpecificZone(boundaryList.array[i].gameObject.tag, out Enums.SpecificZoneType specific);

                for (int j = 0; j < refArray.Length; j++)
                {
                    if (refArray[j] == null)
                    {
                        continue;
                    }

                    if (hasGenericZone)
                    {
                        // A RestrictedZone tag only overwrites cells still in GlobalZone; any
                        // other generic zone overwrites whatever is there.
                        if(generic != Enums.GenericZoneType.RestrictedZone || refArray[j].personNode.GenericZoneType != Enums.GenericZoneType.GlobalZone)
                        {
                            refArray[j].personNode.GenericZoneType = generic;
                        }
                    }

                    if (hasSpecificZone)
                    {
                        refArray[j].personNode.SpecificZoneType = specific;
                    }
                }

                //Merge after
                if (hasGenericZone)
                {
                    // Merging runs after each tagged boundary, so several tagged boundaries
                    // trigger several merges.
                    TileMerger.MergeSecureZone();
                }

                if (hasSpecificZone)
                {
                    TileMerger.MergeSpecificZones(specific);
                }
            }
        }
    }

    /// <summary>
    /// Resets cells under tagged boundaries whose tag no longer parses: a missing specific zone
    /// becomes None and a missing generic zone becomes GlobalZone. Cells are only reset here; no
    /// zone is assigned.
    /// </summary>
    public void UpdateZoneAreas(int floor)
    {
        boundaryList = GetAllPersonGrid();
        bool hasGenericZone = false;
        bool hasSpecificZone = false;
        Enums.SpecificZoneType specific = Enums.SpecificZoneType.None;

        for (int i = 0; i < boundaryList.Length; i++)
        {
            if (!boundaryList.array[i].gameObject.CompareTag("Untagged"))
            {
                // Both flags are overwritten for each tagged boundary, so after the loop they
                // describe only the last tagged boundary.
                hasGenericZone = Utils.TryParseToGenericZone(boundaryList.array[i].gameObject.tag, out _);
                hasSpecificZone = Utils.TryParseToSpecificZone(boundaryList.array[i].gameObject.tag, out specific);

                GridReference[] refArray = GridController.Instance.GetGridReferencesArrayFromPositions(Utils.GetAllPositionsBetweenPositions(boundaryList.array[i].startPos.position, boundaryList.array[i].endPos.position, floor));
                
                for (int j = 0; j < refArray.Length; j++)
                {
                    if (refArray[j] == null)
                    {
                        continue;
                    }

                    if (!hasSpecificZone)
                    {
                        refArray[j].personNode.SpecificZoneType = Enums.SpecificZoneType.None;
                    }
                    
                    if (!hasGenericZone)
                    {
                        refArray[j].personNode.GenericZoneType = Enums.GenericZoneType.GlobalZone;
                    }
                }
            }
        }

        if (hasGenericZone)
        {
            TileMerger.MergeSecureZone();
        }

        // specific holds the zone parsed from the last tagged boundary.
        if (hasSpecificZone && specific != Enums.SpecificZoneType.None)
        {
            TileMerger.MergeSpecificZones(specific);
        }
    }
}
