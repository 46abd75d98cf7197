/*
 * Bus stop transit structure that loads up to 250 objects and picks random walkable points inside
 * its own custom area.
 */
using UnityEngine;

public class BusStopController : TransitStructureController
{
    public Transform customWalkableAreaStartPos;
    public Transform customWalkableAreaEndPos;

    public override int MaxObjectsToLoad => 250;

    /// <summary>
    /// Gets two corner positions from the start and end markers, with the true/false flag. It picks
    /// random integer x and y between them, each bound shifted down by 1, on this floor. Then it
    /// snaps that point to the nearest grid node.
    /// </summary>
    public override Vector3 GetRandomWalkablePositionWithinBorder()
    {
        var alteredXYs = new[]
        {
            Utils.GetAlteredPositionForDrag(customWalkableAreaStartPos.position, customWalkableAreaEndPos.position, true),
            Utils.GetAlteredPositionForDrag(customWalkableAreaStartPos.position, customWalkableAreaEndPos.position, false)
        };

        return SingletonNonDestroy<GridController>.Instance.GetNearestNode(
            new Vector3(Utils.RandomRangeI(alteredXYs[0].x - 1, alteredXYs[1].x - 1),
                Utils.RandomRangeI(alteredXYs[0].y - 1, alteredXYs[1].y - 1), Floor)).worldPosition;
    }
}
