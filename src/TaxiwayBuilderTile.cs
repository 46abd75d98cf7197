/*
 * Acts as a standalone taxiway tile that configures itself from a quality value and then runs the
 * inherited placement logic. It joins the FloorManager, shows itself only on floors zero and
 * above, and on removal leaves both FloorManager and TaxiwayController.
 */
using UnityEngine;
using static Enums;

public class TaxiwayBuilderTile : TaxiwayBuilderNode, IMultipleFloorObject
{
    public IndexWrapper floorManagerIndex;

    public int Floor { get; set; }

    public void Initialize(QualityType quality)
    {
        foundationType = Utils.GetFoundationByQuality(quality);
        // These assignments use the fields directly. NotifyOnPlaced at the end computes
        // worldPosition and the neighbours, and marking pieces are parented straight to this tile.
        connector = transform;
        taxiwayLines = transform;
        enableBuilder = true;
        Floor = Floor;
        floorManagerIndex = FloorManager.Subscribe(this, true);
        NotifyOnPlaced();
    }

    public bool ShouldShowOnFloor(int floor)
    {
        return floor >= 0;
    }

    public void ShowHide(int floor)
    {
        Utils.AttemptEnableDisableGameObject(gameObject, ShouldShowOnFloor(floor));
    }

    public void SwapIndex(System.Guid arrayHashCode, int newIndex)
    {
        // Ignores swaps that belong to a different FloorManager array.
        if (floorManagerIndex.ArrayID == arrayHashCode)
        {
            floorManagerIndex.Index = newIndex;
        }
    }

    public void Remove()
    {
        FloorManager.UnSubscribe(floorManagerIndex);
        Singleton<TaxiwayController>.Instance.RemoveBuilderNode(this, true);
    }
}
