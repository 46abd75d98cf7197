/*
 * Base component that gives a placed object a connector point, an eight-entry set of surrounding
 * grid positions with matching connection flags, and lookups that map sides and corners onto those
 * flags.
 */
using UnityEngine;

public abstract class NodeAttacher : MonoBehaviour, IPosition {
    public Transform connector;
    public bool nodeNonDriveable;
    public bool nodeNonAccessible;
    public bool autoFindNeighbours;
    public bool transitionUp;
    public bool transitionDown;

    [Header("PLO is required to enable correct behavoir when built.")]
    public PlaceableObject plo; // Is required when using 'NotifyOnPlaced' and 'Build'. The node will only be added to neighbours when built.

    public bool cantGetPlaceableObject;
    protected Vector3[] surroundingPositions;
    public bool[] connectors;
    public Transform[] nonAllowedTransforms;

    public Vector3 Position {
        get => transform.position;
        set => transform.position = value;
    }

    protected virtual void Awake() {
        // Eight slots, one for each surrounding grid offset written by subclasses.
        surroundingPositions = new Vector3[8];
        connectors = new bool[8];
        if (!cantGetPlaceableObject) {
            plo = GetComponent<PlaceableObject>();
        }
    }

    /// <summary>
    /// In the dx-outer, dy-inner order that ConveyorBeltNodeAttacher fills, Front reads offset (0,
    /// +1), Right (+1, 0), Back (0, -1) and Left (-1, 0); any other value returns false.
    /// </summary>
    public bool GetConnectorStatus(Enums.DirectionNonCompass id) {
        switch (id) {
            case Enums.DirectionNonCompass.Front:
                return connectors[4];
            case Enums.DirectionNonCompass.Right:
                return connectors[6];
            case Enums.DirectionNonCompass.Back:
                return connectors[3];
            case Enums.DirectionNonCompass.Left:
                return connectors[1];
        }

        return false;
    }

    /// <summary>
    /// Corners map to 2 (-1, +1), 7 (+1, +1), 5 (+1, -1) and 0 (-1, -1), in the order listed.
    /// </summary>
    public bool GetConnectorStatus(Enums.CornerType id) {
        switch (id) {
            case Enums.CornerType.TopLeft:
                return connectors[2];
            case Enums.CornerType.TopRight:
                return connectors[7];
            case Enums.CornerType.BottomRight:
                return connectors[5];
            case Enums.CornerType.BottomLeft:
                return connectors[0];
        }

        return false;
    }
}
