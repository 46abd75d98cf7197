/*
 * A transit structure with a fixed large load cap that activates itself if it is placed already
 * built, and that picks random walkable spots inside a box set by two marker transforms.
 */
using UnityEngine;

public class ContractorTransferSite : TransitStructureController
{
    public override int MaxObjectsToLoad
    {
        get
        {
            return 99999;
        }
    }

    public override void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);
        if (this.isBuilt)
        {
            this.ToggleActivation(true, false, false);
        }
    }

    public override Vector3 GetRandomWalkablePositionWithinBorder()
    {
        // The two calls give the box corners from the start and end markers. A random whole number
        // is drawn on each axis, with both bounds shifted down by one, and the point is snapped to
        // the nearest grid node on this floor.
        Vector2[] array = new Vector2[]
        {
            Utils.GetAlteredPositionForDrag((Vector2)this.customWalkableAreaStartPos.position, (Vector2)this.customWalkableAreaEndPos.position, true),
            Utils.GetAlteredPositionForDrag((Vector2)this.customWalkableAreaStartPos.position, (Vector2)this.customWalkableAreaEndPos.position, false)
        };
        return SingletonNonDestroy<GridController>.Instance.GetNearestNode(new Vector3((float)Utils.RandomRangeI(array[0].x - 1f, array[1].x - 1f), (float)Utils.RandomRangeI(array[0].y - 1f, array[1].y - 1f), (float)base.Floor), null, false).worldPosition;
    }

    public Transform customWalkableAreaStartPos;
    public Transform customWalkableAreaEndPos;
}
