/*
 * Models placeable stairs linking their own Floor to the floor above, EscalatorFloor. Awake caches
 * child renderers and transition points by name. On placement, the cells between the two
 * upperBorder transforms on the upper floor are claimed in the grid. An up pair and a down pair of
 * person nodes are then registered as a walk transition, and each sprite part is put on the
 * sorting layer of the floor it belongs to. ToggleSprite shows the lower stair parts only on the
 * upper floor and the upper parts only on the stairs' own floor.
 */
using System.Collections.Generic;
using UnityEngine;

public class Stairs : PlaceableItem, IFloorTransition
{
    private SpriteRenderer shadowTop, shadow;
    private SpriteRenderer[] stairLower, stairUpper;
    private Transform transitionPointLowerA, transitionPointUpperA, transitionPointLowerB, transitionPointUpperB;
    public Transform[] upperBorder;
    /// <summary>
    /// The floor reached by the stairs, one above their own; Floor 0 gives 1.
    /// </summary>
    private int EscalatorFloor => Floor + 1;

    public FloorTransitionData TransitionData { get; set; }

    /// <summary>
    /// Children are found by exact name; if one is missing, Find returns null and the following
    /// GetComponent call throws.
    /// </summary>
    protected void Awake()
    {
        base.Awake();

        shadowTop = spriteTransform.Find("TopShadow").GetComponent<SpriteRenderer>();
        shadow = spriteTransform.Find("Shadow").GetComponent<SpriteRenderer>();
        transitionPointUpperA = transform.Find("TransitionPointUpperA");
        transitionPointLowerA = transform.Find("TransitionPointLowerA");
        transitionPointUpperB = transform.Find("TransitionPointUpperB");
        transitionPointLowerB = transform.Find("TransitionPointLowerB");
        stairLower = spriteTransform.Find("LowerStairs").GetComponentsInChildren<SpriteRenderer>();
        stairUpper = spriteTransform.Find("UpperStairs").GetComponentsInChildren<SpriteRenderer>();
    }

    public override Variation[] GetVariations()
    {
        List<Variation> newVariations = new List<Variation>();
        // Only the Stairs item type offers variations, Small and Medium; any other type gets an
        // empty array.
        if (itemType == Enums.ItemType.Stairs)
        {
            newVariations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.stairIcon, LocalizationManager.GetLocalizedValue("generic.key.small")));
            newVariations.Add(new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.stairIcon, LocalizationManager.GetLocalizedValue("generic.key.medium")));
        }

        return newVariations.ToArray();
    }

    public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
    {
        // The transition-specific check on the upper floor runs first and short-circuits the base
        // check.
        if (!TransitionObjectIsLegal.IsLegalPosition(positionArray, ref helperText, upperBorder, EscalatorFloor, ObjectName))
            return false;

        return base.IsLegalPosition(positionArray, ref helperText);
    }

    public override void ChangeToPlaced(bool setFolder)
    {
        // Cleared before the base placement runs.
        shouldSetZ = false;

        // clear the upper floor
        SingletonNonDestroy<GridController>.Instance.RemoveReferenceFromMainGrid(Utils.GetAllPositionsBetweenPositions(upperBorder[0].position, upperBorder[1].position, EscalatorFloor), ReferenceBytes);
        // Re-adds this object's reference to the same upper-floor cells with the boundary penalty,
        // after the previous line removed it.
        GridManager.AddObjectToMainGrid(Utils.GetAllPositionsBetweenPositions(upperBorder[0].position, upperBorder[1].position, EscalatorFloor), boundary.penalty, ReferenceBytes);

        // Floor tiles are re-merged only for a new placement, not when loading from saved data.
        if (!spawnFromSerializable)
            TileMerger.MergeTileablesByType(Enums.TileType.Floor);

        // Up runs from LowerA on Floor to UpperA on EscalatorFloor, and down uses the B points.
        // Each node is looked up from the transform's x and y with z replaced by the floor number.
        TransitionData = new FloorTransitionData(this, new TransitionPair[] {
            new TransitionPair(Enums.EscalatorDirection.Up,
                GridManager.GetPersonNodeFromPosition(new Vector3(transitionPointLowerA.position.x, transitionPointLowerA.position.y, Floor)),
                GridManager.GetPersonNodeFromPosition(new Vector3(transitionPointUpperA.position.x, transitionPointUpperA.position.y, EscalatorFloor)),
                Enums.TransitionType.Walk,
                Enums.TransitionItemType.Stair),
            new TransitionPair(Enums.EscalatorDirection.Down,
                GridManager.GetPersonNodeFromPosition(new Vector3(transitionPointLowerB.position.x, transitionPointLowerB.position.y, Floor)),
                GridManager.GetPersonNodeFromPosition(new Vector3(transitionPointUpperB.position.x, transitionPointUpperB.position.y, EscalatorFloor)),
                Enums.TransitionType.Walk,
                Enums.TransitionItemType.Stair) });

        GenericAreaManager.AddTransitionItem(TransitionData);

        // A zone area is created only for a new placement, and only when both a lower and an upper
        // transition node have zoneAreaNbr above 0.
        if (!spawnFromSerializable &&
            TransitionData.GetRandomLowerTransitionNode().zoneAreaNbr > 0 &&
            TransitionData.GetRandomUpperTransitionNode().zoneAreaNbr > 0)
        {
            AreaManager<ZoneArea>.CreateArea(TransitionData.GetRandomLowerTransitionNode());
        }

        // Upper stair parts are moved to their own floor's items layer only above ground level.
        if (Floor > 0)
        {
            for (int i = 0; i < stairUpper.Length; i++)
                stairUpper[i].sortingLayerName = Utils.GetItemsLayer(Floor);
        }
        // Lower parts and the top shadow go on the upper floor's items layer. For Floor 1 the
        // lower parts get z -0.1 and the top shadow gets -0.1 + -0.05 × 2 = -0.2.
        if (Floor >= 0)
        {
            for (int i = 0; i < stairLower.Length; i++)
            {
                stairLower[i].sortingLayerName = Utils.GetItemsLayer(EscalatorFloor);
                stairLower[i].transform.position = Utils.SetZ(stairLower[i].transform.position, (-.1f * Floor));
            }
            shadowTop.sortingLayerName = Utils.GetItemsLayer(EscalatorFloor);
            shadowTop.transform.position = Utils.SetZ(shadowTop.transform.position, -.1f + (-.05f * EscalatorFloor));
        }

        // Base placement runs last, after the transition data and layers are set.
        base.ChangeToPlaced(setFolder);
    }

    /// <summary>
    /// Frees the upper-floor cells, runs base removal, then re-merges floor tiles.
    /// </summary>
    public override void Remove()
    {
        // remove the area above
        SingletonNonDestroy<GridController>.Instance.RemoveReferenceFromMainGrid(Utils.GetAllPositionsBetweenPositions(upperBorder[0].position, upperBorder[1].position, EscalatorFloor), ReferenceBytes);
        SingletonNonDestroy<GridController>.Instance.RemoveReferenceFromMainGrid(Utils.GetAllPositionsBetweenPositions(upperBorder[0].position, upperBorder[1].position, EscalatorFloor), ReferenceBytes);

        base.Remove();

        TileMerger.MergeTileablesByType(Enums.TileType.Floor);
    }

    /// <summary>
    /// Stairs can never be relocated, and the reason is left empty.
    /// </summary>
    public override bool CanBeRelocated(out string reason)
    {
        reason = "";
        return false;
    }

    /// <summary>
    /// Appends the upper-floor cells after the base border positions; for example, 4 base cells and
    /// 6 upper cells give 10 positions.
    /// </summary>
    public override Vector3[] GetAllBorderPositions()
    {
        Vector3[] prev = base.GetAllBorderPositions();
        Vector3[] all = Utils.GetAllPositionsBetweenPositions(upperBorder[0].position, upperBorder[1].position, EscalatorFloor);
        Vector3[] combined = new Vector3[prev.Length + all.Length];
        prev.CopyTo(combined, 0);
        all.CopyTo(combined, prev.Length);
        return combined;
    }

    /// <summary>
    /// Part visibility follows the current floor alone; value is passed only to the base class.
    /// </summary>
    public override void ToggleSprite(bool value)
    {
        shadowTop.enabled = FloorManager.currentFloor == EscalatorFloor;
        for (int i = 0; i < stairLower.Length; i++)
        {
            stairLower[i].enabled = FloorManager.currentFloor == EscalatorFloor;
        }
        for (int i = 0; i < stairUpper.Length; i++)
        {
            stairUpper[i].enabled = FloorManager.currentFloor == Floor;
        }
        shadow.enabled = FloorManager.currentFloor == Floor;
        base.ToggleSprite(value);
    }

    public override bool ShouldShowOnFloor(int floor) => floor == Floor || floor == EscalatorFloor;

    /// <summary>
    /// Disallowed on the top floor, since EscalatorFloor would then be past MAX_FLOOR.
    /// </summary>
    public override bool CanBuildOnFloor(int floor) => floor < FloorManager.MAX_FLOOR;
}
