/*
 * Runs a placeable exit from a secure area that has two passage lanes. Each lane has a count of
 * people passing through it, and a coroutine started in Start polls those counts and opens or
 * closes that lane's entry and exit door animations. Callers pick a lane with
 * GetEntryExitPointIndex, then fetch that lane's entry and exit transforms by index. They report
 * people entering and leaving through IncreaseDecreaseOccupyingPesons. Placement is legal only if
 * no cell between the two connector points is already a secure zone. Once the exit is placed, the
 * cells between two location points are marked as an open zone.
 */
using System.Collections;
using UnityEngine;
using static Enums;

public class SecurityAreaExitController : PlaceableItem, IAreaObject
{
    /// <summary>
    /// These counts are the people currently in each lane. The RightOpenDoors and LeftOpenDoors
    /// properties turn them into whether the doors should be open.
    /// </summary>
    [Space][Header("--- Security Area Exit Controller ---")]

    private int rightPassingPersons;
    private int leftPassingPersons;
    private bool RightOpenDoors
    {
        get { return rightPassingPersons > 0; }
    }

    private bool LeftOpenDoors
    {
        get { return leftPassingPersons > 0; }
    }

    /// <summary>
    /// These flags record the state the door animations were last sent to, so each open or close
    /// animation plays only once per change.
    /// </summary>
    private bool rightDoorsOpen;
    private bool leftDoorsOpen;
    /// <summary>
    /// Holds the next lane index that GetEntryExitPointIndex will hand out.
    /// </summary>
    public int cycleCounter;

    public Transform[] entryPointTransformsList;
    public Transform[] exitPointTransformsList;

    private Animator entryDoorRightAnimator;
    private Animator exitDoorRightAnimator;

    private Animator entryDoorLeftAnimator;
    private Animator exitDoorLeftAnimator;

    public SpriteRenderer circleIndicator;
    public SpriteRenderer[] directionArrows;

    private void Awake()
    {
        base.Awake();
        cycleCounter = 0;

        // The prefab needs these four door children under Sprite, each with an Animator, or Awake
        // throws.
        entryDoorRightAnimator = transform.Find("Sprite/DoorsRightEntry").GetComponent<Animator>();
        exitDoorRightAnimator = transform.Find("Sprite/DoorsRightExit").GetComponent<Animator>();

        entryDoorLeftAnimator = transform.Find("Sprite/DoorsLeftEntry").GetComponent<Animator>();
        exitDoorLeftAnimator = transform.Find("Sprite/DoorsLeftExit").GetComponent<Animator>();

    }
    private void Start()
    {
        StartCoroutine(SimulateDoors());
    }

    /// <summary>
    /// The two end points whose cells IsLegalPosition checks for an existing secure zone.
    /// </summary>
    public Transform[] connectorTransform;

    public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
    {
        //save if the wanted position is legal:

        bool legal = true;

        GridReference[] referenceArray = SingletonNonDestroy<GridController>.Instance.GetGridReferencesArrayFromPositions(
               Utils.GetAllPositionsBetweenPositions(connectorTransform[0].position, connectorTransform[1].position, Floor));

        foreach (GridReference gridReference in referenceArray)
        {
            // A null grid reference makes the whole comparison false, so cells with no grid data
            // never block placement.
            if (gridReference?.personNode.GenericZoneType == GenericZoneType.SecureZone)
            {
                helperText = LocalizationManager.GetLocalizedValue("SecurityAreaExitController.cs.key.9");
                legal = false;
                break;
            }
        }

        // The indicators are colored before the base check so the player sees the secure-zone
        // failure. If this check passes, the base result below recolors them.
        Color color = legal ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen
                                : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
        circleIndicator.color = color;

        for (int i = 0; i < directionArrows.Length; i++)
            directionArrows[i].color = color;

        if (!legal)
            return false;

        legal = base.IsLegalPosition(positionArray, ref helperText);

        color = legal ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen
                                : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
        circleIndicator.color = color;

        for (int i = 0; i < directionArrows.Length; i++)
            directionArrows[i].color = color;

        return legal;

    }

    public override void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);
        // The exit itself counts as a secure zone, while the strip between the two location points
        // becomes an open zone on the grid.
        currentGenericZoneType = GenericZoneType.SecureZone;

        SingletonNonDestroy<GridController>.Instance.SetGenericZoneTypeAtPositions(GenericZoneType.OpenZone, Floor,
            Utils.GetAllPositionsBetweenPositions(transform.Find("LocationPoints/OpenZoneStartPos").position,
            transform.Find("LocationPoints/OpenZoneEndPos").position, Floor));
    }

    public int GetEntryExitPointIndex()
    {
        // The index wraps before it is read, so calls go round the lanes in turn. With two entry
        // points, the calls return 0, 1, 0, 1 and so on.
        if (cycleCounter == entryPointTransformsList.Length)
            cycleCounter = 0;

        int retValue = cycleCounter;
        cycleCounter++;

        return retValue;
    }

    public Transform GetEntryPointByIndex(int index)
    {
        return entryPointTransformsList[index];
    }

    public Transform GetExitPointByIndex(int index)
    {
        return exitPointTransformsList[index];
    }

    public void IncreaseDecreaseOccupyingPesons(int index, OperatorType operatorType)
    {
        // Index 0 is the right lane and any other index is the left lane. Operators other than Add
        // and Subtract change nothing.
        if (index == 0)
        {
            switch (operatorType)
            {
                default:
                    break;
                case OperatorType.Add:
                    rightPassingPersons += 1;
                    break;

                case OperatorType.Subtract:
                    // The count never goes below zero, so a surplus Subtract cannot leave a lane
                    // needing extra Adds before its doors open.
                    rightPassingPersons = Mathf.Max(0, rightPassingPersons - 1);
                    break;
            }
        }
        else
        {
            switch (operatorType)
            {
                default:

                    break;

                case OperatorType.Add:
                    leftPassingPersons += 1;
                    break;


                case OperatorType.Subtract:
                    leftPassingPersons = Mathf.Max(0, leftPassingPersons - 1);
                    break;
            }
        }
    }

    /// <summary>
    /// For each lane the entry doors open, then the exit doors open one second later, and closing
    /// follows the same order. The open flag changes even when an animator is inactive and its
    /// animation is skipped. Both lanes share one loop, so a one-second wait on the right side also
    /// delays the left side's check.
    /// </summary>
    private IEnumerator SimulateDoors()
    {
        while (true)
        {
            if (RightOpenDoors)
            {
                if (!rightDoorsOpen)
                {
                    if (entryDoorRightAnimator.gameObject.activeInHierarchy)
                        entryDoorRightAnimator.Play("SecurityAreaExitOpenEntryDoors");

                    yield return Utils.oneSecondWait;

                    if (exitDoorRightAnimator.gameObject.activeInHierarchy)
                        exitDoorRightAnimator.Play("SecurityAreaExitOpenExitDoors");

                    rightDoorsOpen = true;
                }
            }
            else if (!RightOpenDoors && rightDoorsOpen)
            {
                if (entryDoorRightAnimator.gameObject.activeInHierarchy)
                    entryDoorRightAnimator.Play("SecurityAreaExitCloseEntryDoors");

                yield return Utils.oneSecondWait;

                if (exitDoorRightAnimator.gameObject.activeInHierarchy)
                    exitDoorRightAnimator.Play("SecurityAreaExitCloseExitDoors");

                rightDoorsOpen = false;
            }

            if (LeftOpenDoors)
            {
                if (!leftDoorsOpen)
                {
                    if (entryDoorLeftAnimator.gameObject.activeInHierarchy)
                        entryDoorLeftAnimator.Play("SecurityAreaExitOpenEntryDoors");

                    yield return Utils.oneSecondWait;

                    if (exitDoorLeftAnimator.gameObject.activeInHierarchy)
                        exitDoorLeftAnimator.Play("SecurityAreaExitOpenExitDoors");

                    leftDoorsOpen = true;
                }

            }
            else if (!LeftOpenDoors && leftDoorsOpen)
            {
                if (entryDoorLeftAnimator.gameObject.activeInHierarchy)
                    entryDoorLeftAnimator.Play("SecurityAreaExitCloseEntryDoors");

                yield return Utils.oneSecondWait;

                if (exitDoorLeftAnimator.gameObject.activeInHierarchy)
                    exitDoorLeftAnimator.Play("SecurityAreaExitCloseExitDoors");

                leftDoorsOpen = false;
            }

            // Sets how often the loop checks the counts again.
            yield return Utils.veryShortWait;
        }
    }

    public void AddObjectToArea()
    {
        // Registers the exit with the zone area found at its floor position. If no area is found
        // there, nothing is registered.
        ZoneArea closestArea = AreaManager<ZoneArea>.GetArea(FloorPosition);

        if (closestArea != null)
        {
            closestArea.AddSecurityExit(this);
        }
    }

    public void RemoveObjectFromArea()
    {
        // Looks up the area again from the current floor position, so removal reaches the same
        // area only if the exit has not moved.
        ZoneArea closestArea = AreaManager<ZoneArea>.GetArea(FloorPosition);

        if (closestArea != null)
        {
            closestArea.RemoveSecurityExit(this);
        }
    }
}
