/*
 * Models an escalator item that links its own floor to the floor above it. Awake must run first,
 * because it caches the child renderers, animators and transition points that every later method
 * reads. When the item is placed, ChangeToPlaced marks the upper landing cells on the main grid,
 * builds the transition data with an Up pair and a Down pair and registers it with
 * GenericAreaManager. It then sets the belt animation from the activation state and assigns
 * sorting layers and depths. ToggleSprite and ShouldShowOnFloor split the item's visibility
 * between its own floor and the floor above.
 */
using UnityEngine;

public class Escalator : PlaceableItem, IFloorTransition
{
    private SpriteRenderer shadowRight;
    private SpriteRenderer shadowLeft;
    private SpriteRenderer stairLeft;
    private SpriteRenderer stairRight;
    private SpriteRenderer stairLeftUpper;
    private SpriteRenderer stairRightUpper;
    private Transform transitionPointLowerA;
    private Transform transitionPointUpperA;
    private Transform transitionPointLowerB;
    private Transform transitionPointUpperB;
    /// <summary>
    /// Holds the two ends of the upper landing. Placement, border listing and removal all read
    /// indices 0 and 1, so this array needs at least two entries.
    /// </summary>
    public Transform[] upperBorder;
    private Animator leftStairAnimator;
    private Animator rightStairAnimator;
    private Animator leftStairAnimatorUpper;
    private Animator rightStairAnimatorUpper;
    /// <summary>
    /// Sets the size of the animator "speed" parameter. Left belts get the negative value and right
    /// belts the positive one, so the two sides run in opposite directions.
    /// </summary>
    private const float ESCALATOR_SPEED = 3.3f;

    public FloorTransitionData TransitionData
    {
        get;set;
    }

    /// <summary>
    /// Gives the floor of the upper landing, one above the placement floor; for example, Floor 0
    /// gives 1.
    /// </summary>
    private int EscalatorFloor
    {
        get
        {
            return Floor + 1;
        }
    }

    /// <summary>
    /// Maps variationIndex to a direction: 1 means Up, 2 means Down and any other value means None.
    /// Placement resets variationIndex to 0, so this property reads None afterwards.
    /// </summary>
    public Enums.EscalatorDirection EscalatorDirection
    {
        get
        {
            if (variationIndex == 1)
            {
                return Enums.EscalatorDirection.Up;
            }
            if (variationIndex != 2)
            {
                return Enums.EscalatorDirection.None;
            }
            return Enums.EscalatorDirection.Down;
        }
    }

    protected new void Awake()
    {
        base.Awake();
        // Each lookup needs a child with exactly this name. If none exists, Find returns null and
        // the GetComponent call then throws.
        shadowLeft = spriteTransform.Find("TopShadowLeft").GetComponent<SpriteRenderer>();
        shadowRight = spriteTransform.Find("TopShadowRight").GetComponent<SpriteRenderer>();
        transitionPointUpperA = transform.Find("TransitionPointUpperA");
        transitionPointLowerA = transform.Find("TransitionPointLowerA");
        transitionPointUpperB = transform.Find("TransitionPointUpperB");
        transitionPointLowerB = transform.Find("TransitionPointLowerB");
        var leftSide = this.spriteTransform.Find("LeftSide");
        this.leftStairAnimator = leftSide.GetComponent<Animator>();
        this.stairLeft = leftSide.GetComponent<SpriteRenderer>();
        var leftSideUpper = this.spriteTransform.Find("LeftSideUpper");
        this.leftStairAnimatorUpper = leftSideUpper.GetComponent<Animator>();
        this.stairLeftUpper = leftSideUpper.GetComponent<SpriteRenderer>();
        var rightSide = this.spriteTransform.Find("RightSide");
        this.rightStairAnimator = rightSide.GetComponent<Animator>();
        this.stairRight = rightSide.GetComponent<SpriteRenderer>();
        var rightSideUpper = this.spriteTransform.Find("RightSideUpper");
        this.rightStairAnimatorUpper = rightSideUpper.GetComponent<Animator>();
        this.stairRightUpper = rightSideUpper.GetComponent<SpriteRenderer>();
    }

    public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
    {
        // The transition check runs against the upper floor first and returns early, so the base
        // check runs only when it passes.
        if (!TransitionObjectIsLegal.IsLegalPosition(positionArray, ref helperText, upperBorder, EscalatorFloor, ObjectName))
        {
            return false;
        }
        return base.IsLegalPosition(positionArray, ref helperText);
    }

    public override void ChangeToPlaced(bool setFolder)
    {
        shouldSetZ = false;
        variationIndex = 0;
        // Marks the upper landing cells on the floor above with this item's penalty. Remove clears
        // the same cells using the same ReferenceBytes.
        GridManager.AddObjectToMainGrid(Utils.GetAllPositionsBetweenPositions(upperBorder[0].position, upperBorder[1].position, EscalatorFloor), boundary.penalty, ReferenceBytes);
        // Skips tile merging when the item is spawned from saved data.
        if (!spawnFromSerializable)
        {
            TileMerger.MergeTileablesByType(Enums.TileType.Floor);
        }
        // Pair A carries Up traffic and pair B carries Down traffic. Each lower node is looked up
        // with z set to Floor, and each upper node with z set to EscalatorFloor.
        this.TransitionData = new FloorTransitionData(this, new TransitionPair[] { new TransitionPair(Enums.EscalatorDirection.Up, GridManager.GetPersonNodeFromPosition(Utils.SetZ(this.transitionPointLowerA.position, this.Floor)), GridManager.GetPersonNodeFromPosition(Utils.SetZ(this.transitionPointUpperA.position, this.EscalatorFloor)), Enums.TransitionType.Move, Enums.TransitionItemType.Escalator), new TransitionPair(Enums.EscalatorDirection.Down, GridManager.GetPersonNodeFromPosition(Utils.SetZ(this.transitionPointLowerB.position, this.Floor)), GridManager.GetPersonNodeFromPosition(Utils.SetZ(this.transitionPointUpperB.position, this.EscalatorFloor)), Enums.TransitionType.Move, Enums.TransitionItemType.Escalator) });
        GenericAreaManager.AddTransitionItem(this.TransitionData);
        // Creates a zone area only for a fresh placement, and only when the sampled lower and
        // upper nodes both have a positive zoneAreaNbr.
        if (!spawnFromSerializable && this.TransitionData.GetRandomLowerTransitionNode().zoneAreaNbr > 0 && this.TransitionData.GetRandomUpperTransitionNode().zoneAreaNbr > 0)
        {
            AreaManager<ZoneArea>.CreateArea(this.TransitionData.GetRandomLowerTransitionNode());
        }
        // Must come after the TransitionData assignment, because SetUpAndDown writes into that
        // data.
        SetUpAndDown();
        string itemsLayer = Utils.GetItemsLayer(Floor);
        // The upper stair sprites use this floor's items layer only above floor 0; on floor 0 they
        // keep their existing layer.
        if (this.Floor > 0)
        {
            this.stairLeftUpper.sortingLayerName = itemsLayer;
            this.stairRightUpper.sortingLayerName = itemsLayer;
        }
        // Places the lower stairs and shadows in the upper floor's layer. For example, Floor 1
        // puts the shadows at z -0.2 and the stairs at z -0.1. This block is skipped on negative
        // floors.
        if (this.Floor >= 0)
        {
            itemsLayer = Utils.GetItemsLayer(EscalatorFloor);
            this.stairLeft.sortingLayerName = itemsLayer;
            this.stairRight.sortingLayerName = itemsLayer;
            this.shadowLeft.sortingLayerName = itemsLayer;
            this.shadowRight.sortingLayerName = itemsLayer;
            this.shadowLeft.transform.position = Utils.SetZ(this.shadowLeft.transform.position, -0.1f + -0.05f * EscalatorFloor);
            this.shadowRight.transform.position = Utils.SetZ(this.shadowRight.transform.position, -0.1f + -0.05f * EscalatorFloor);
            this.stairLeft.transform.position = Utils.SetZ(this.stairLeft.transform.position, -0.1f * Floor);
            this.stairRight.transform.position = Utils.SetZ(this.stairRight.transform.position, -0.1f * Floor);
        }
        base.ChangeToPlaced(setFolder);
    }

    public override void ToggleActivation(bool status, bool invokedFromBuild = false, bool allowDialog = false)
    {
        // Keeps the belt motion in step with the activation state before the base class handles
        // the toggle.
        this.ToggleBeltAnimation(status);
        base.ToggleActivation(status, invokedFromBuild, allowDialog);
    }

    public override bool CanBeRelocated(out string reason)
    {
        // Escalators always refuse relocation and give an empty reason.
        reason = "";
        return false;
    }

    public override Vector3[] GetAllBorderPositions()
    {
        // Returns the base border followed by the upper landing cells. These are the same cells
        // that placement marks on the grid.
        var allBorderPositions = base.GetAllBorderPositions();
        var allPositionsBetweenPositions = Utils.GetAllPositionsBetweenPositions(upperBorder[0].position, upperBorder[1].position, EscalatorFloor);
        var concatenatedArray = new Vector3[allBorderPositions.Length + allPositionsBetweenPositions.Length];
        allBorderPositions.CopyTo(concatenatedArray, 0);
        allPositionsBetweenPositions.CopyTo(concatenatedArray, allBorderPositions.Length);
        return concatenatedArray;
    }

    public override void Remove()
    {
        // Clears the landing cells before the base removal. Floor tiles are re-merged afterwards
        // so the gap closes.
        SingletonNonDestroy<GridController>.Instance.RemoveReferenceFromMainGrid(Utils.GetAllPositionsBetweenPositions(upperBorder[0].position, upperBorder[1].position, EscalatorFloor), ReferenceBytes);
        base.Remove();
        TileMerger.MergeTileablesByType(Enums.TileType.Floor);
    }

    /// <summary>
    /// A true status sets running speeds, and a false status sets every speed to 0, which freezes
    /// the belts.
    /// </summary>
    private void ToggleBeltAnimation(bool status)
    {
        if (status)
        {
            this.leftStairAnimator.SetFloat("speed", -ESCALATOR_SPEED);
            this.rightStairAnimator.SetFloat("speed", ESCALATOR_SPEED);
            this.rightStairAnimatorUpper.SetFloat("speed", ESCALATOR_SPEED);
            this.leftStairAnimatorUpper.SetFloat("speed", -ESCALATOR_SPEED);
            return;
        }
        this.leftStairAnimator.SetFloat("speed", 0f);
        this.rightStairAnimator.SetFloat("speed", 0f);
        this.rightStairAnimatorUpper.SetFloat("speed", 0f);
        this.leftStairAnimatorUpper.SetFloat("speed", 0f);
    }

    private void SetUpAndDown()
    {
        this.ToggleBeltAnimation(isActivated);
        // Resetting variationIndex here makes the overall direction None, while each pair keeps
        // its own fixed Up or Down.
        this.variationIndex = 0;
        TransitionData.direction = EscalatorDirection;
        TransitionData.transitionPair[0].direction = Enums.EscalatorDirection.Up;
        TransitionData.transitionPair[1].direction = Enums.EscalatorDirection.Down;
    }

    public override void ToggleSprite(bool value)
    {
        // The shadows and the lower stair sprites show only when the upper floor is being viewed.
        // The sprites named Upper show only on this item's own floor. The value argument only
        // reaches the base call.
        shadowRight.enabled = FloorManager.currentFloor == EscalatorFloor;
        shadowLeft.enabled = FloorManager.currentFloor == EscalatorFloor;
        stairLeft.enabled = FloorManager.currentFloor == EscalatorFloor;
        stairRight.enabled = FloorManager.currentFloor == EscalatorFloor;
        stairLeftUpper.enabled = FloorManager.currentFloor == Floor;
        stairRightUpper.enabled = FloorManager.currentFloor == Floor;
        base.ToggleSprite(value);
    }

    public override bool ShouldShowOnFloor(int floor)
    {
        // The item is visible on its own floor and on the floor above; for example, Floor 2 shows
        // on floors 2 and 3.
        if (floor != this.Floor)
        {
            return floor == this.EscalatorFloor;
        }
        return true;
    }

    public override bool CanBuildOnFloor(int floor)
    {
        // Allows any floor below MAX_FLOOR, so the upper landing can reach MAX_FLOOR at most.
        return floor < FloorManager.MAX_FLOOR;
    }
}
