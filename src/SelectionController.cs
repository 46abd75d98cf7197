/*
 * Turns mouse input over the game world into object selection, hover hints, right-click panels and
 * four drag-rectangle tools: template selection, terminal area painting, demolition and building
 * planned objects. Clickable objects register here by reference ID. On each click they are sorted
 * by kind into fixed priority buckets and hit-tested against the shared mousePosition, and the
 * first hit goes to a type-specific Select method. That method fills the highlight fields that are
 * later passed to SelectionHighlightController. SelectionLoop, started by InitializeSelection,
 * polls once per frame and hands control to one tool coroutine at a time, waiting for it to finish
 * before normal clicking resumes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Other code reaches this controller through its Singleton base, the same way this class reaches
/// the controllers it calls; Awake still runs the base Awake after preparing the buckets.
/// </summary>
public class SelectionController : Singleton<SelectionController>
{
    /// <summary>
    /// Registry of every clickable object, keyed by ReferenceID. The sort methods rebuild the
    /// priority buckets from a snapshot of its values on each click.
    /// </summary>
    readonly Dictionary<string, IGameWorldClickHandler> allClickableObjects = new Dictionary<string, IGameWorldClickHandler>();
    /// <summary>
    /// Priority buckets; the click loops test lower indices first, so a person in bucket 0 wins
    /// over a room in bucket 5 at the same spot. The contents are only current right after
    /// SortClickableObjects or SortRightClickableObjects.
    /// </summary>
    readonly List<List<IGameWorldClickHandler>> allClickableObjectsSorted = new List<List<IGameWorldClickHandler>>();
    /// <summary>
    /// Replaced by the controller's active notification array on every hover check, so the initial
    /// array only matters before the first check.
    /// </summary>
    DynamicArray<WorldNotificationHandler> tempAllWorldNotifications = new DynamicArray<WorldNotificationHandler>(8, true);
    /// <summary>
    /// Current multi-selection. Index 0 is the anchor that later shift-clicks must be compatible
    /// with, and shift-clicking the anchor clears the whole set.
    /// </summary>
    readonly List<IMultiSelectable> multipleSelected = new List<IMultiSelectable>();

    public List<Vector3> TerminalOverlays { get; } = new List<Vector3>();

    /// <summary>
    /// World position shared by every hit test. SelectionLoop stores GetWorldPosFromMousePos here
    /// each frame, and the drag coroutines overwrite it with GetMousePostionSnapped positions while
    /// they run.
    /// </summary>
    private Vector2 mousePosition;

    /// <summary>
    /// Set from SelectClickableObject during a left click; once true, it ends the hit search and
    /// triggers the selection highlight.
    /// </summary>
    private bool panelLoaded = false;

    /// <summary>
    /// Highlight settings are written together by the Select methods and read together when calling
    /// SetSelectionHighlighter. A hangar selection leaves them untouched, which is why
    /// ignoreSelectionCanvas gates that call.
    /// </summary>
    private ITransform selectedTransformToFollow;
    private Vector2 selectionImageCanvasSize;
    private Color selectionImageColor;
    private bool shouldFollow;
    private string selectedLayerName;
    private int selectedLayerOrder;
    private Enums.SelectionImage selectionImageType;

    /// <summary>
    /// When true, SelectionLoop runs the terminal-area drag instead of normal clicking. Change it
    /// through ToggleTerminalDragger so that the grid, the terminal display and the cursor follow.
    /// </summary>
    public bool terminalDraggerEnabled = false;

    /// <summary>
    /// Top object under the cursor whose outline and hint panel are shown. It is null when nothing
    /// is hovered or when the top object refused the hover.
    /// </summary>
    private PlaceableObject currentHoveredObject;

    #region Mouse Selection Fields
    /// <summary>
    /// Last object picked by any Select method, including right-click selections that load no
    /// panel.
    /// </summary>
    public GameObject selectedObject;
    /// <summary>
    /// Drag anchor and current end in snapped world space, written by the demolition, template and
    /// planned-object drags; the terminal drag uses locals instead.
    /// </summary>
    private Vector2 startPos;
    private Vector2 endPos;
    /// <summary>
    /// Positions covered by the current drag rectangle, recomputed each frame while a drag is
    /// anchored.
    /// </summary>
    private Vector3[] vectorArray;
    /// <summary>
    /// Corners derived from startPos and endPos; the template drag also uses them as the area of
    /// the captured image.
    /// </summary>
    private Vector2 alteredStartPos;
    private Vector2 alteredEndPos;
    #endregion

    #region World Notification Fields
    /// <summary>
    /// Notification currently under the cursor; while it is set, a left click interacts with it
    /// instead of selecting an object.
    /// </summary>
    private WorldNotificationHandler currentHoveredWorldNotificationHandler;
    /// <summary>
    /// Records whether the investigate cursor was set here, so the normal cursor is restored only
    /// once, on leaving the notification.
    /// </summary>
    private bool worldNotificationHoverCursorIconSet;
    /// <summary>
    /// Set to true only by SelectStructure for aircraft hangars, and reset by every
    /// SelectClickableObject call.
    /// </summary>
    private bool ignoreSelectionCanvas;
    #endregion

    #region Initializing
    private void Awake()
    {
        // Creates the eight bucket lists first, because the sort methods index buckets 0 to 6
        // directly and would fail on an empty outer list.
        for (int i = 0; i < 8; i++)
        {
            allClickableObjectsSorted.Add(new List<IGameWorldClickHandler>());
        }
        base.Awake();
    }

    /// <summary>
    /// Starts the per-frame selection loop; each call starts its own separate copy of
    /// SelectionLoop.
    /// </summary>
    public void InitializeSelection()
    {
        StartCoroutine(SelectionLoop());
    }
    #endregion

    #region Main Methods
    /// <summary>
    /// Main per-frame dispatcher. Each frame runs one branch, in the priority order template
    /// picker, terminal dragger, demolition, planned building, normal clicking. A tool coroutine is
    /// awaited with yield return, so this loop is suspended until that tool ends with yield break.
    /// </summary>
    private IEnumerator SelectionLoop()
    {
        // If loading has not finished, the loop waits one frame before starting.
        if(!SaveLoadGameDataController.loadComplete)
        {
            yield return null;
        }

        while (true)
        {
            // World position under the mouse, used by the click, hover and notification checks
            // below.
            mousePosition = Singleton<CameraController>.Instance.GetWorldPosFromMousePos(0f);

            if (Singleton<TemplateController>.Instance.GetIsTemplatePickerActive())
            {
                yield return StartCoroutine(CheckForTemplateObjects());
            }
            else if (terminalDraggerEnabled)
            {
                yield return StartCoroutine(SelectTerminalArea());
            }
            else if (Singleton<DemolitionController>.Instance.demolitionActive)
            {
                yield return StartCoroutine(CheckForDemolition());
            }
            else if (Singleton<BuildingController>.Instance.BuildPlannedMode)
            {
                yield return StartCoroutine(CheckPlannedObjects());
            }
            else
            {
                // Left clicks are handled even in color mode or when selection is blocked, because
                // the method applies its own guards.
                CheckLeftMouseButtonClicked();
                // Right clicks and notification hovering are skipped in color mode and while
                // selection is blocked.
                if (!Singleton<UIController>.Instance.colorModeActive && !Singleton<UIController>.Instance.BlockSelection)
                {
                    CheckRightMouseButtonClicked();
                    CheckIfHoveringOverWorldNotification();
                }
                // Hover outlines are refreshed on every normal-mode frame, whether or not a click
                // happened.
                UpdateHoverSelection(mousePosition);
            }
            // Yields once per pass, so the loop polls exactly once per frame.
            yield return null;
        }
    }

    /// <summary>
    /// Keeps currentHoveredObject pointed at the topmost object in the grid cell under the mouse,
    /// with a blue outline and a hint saying which mouse buttons act on it. An object stays
    /// hovered, without being redrawn, until a different top object or one of the early exits
    /// replaces it.
    /// </summary>
    private void UpdateHoverSelection(Vector2 mousePos)
    {
        // With true, outlines the current object in blue. With false, hides the outline, forgets
        // the object and hides the hover panel. Does nothing when no object is hovered.
        void ToggleCurrentObject(bool value)
        {
            if (currentHoveredObject != null)
            {
                currentHoveredObject.overlay.TogglePlacementOverlay(value, false);
                if (value)
                {
                    currentHoveredObject.overlay.SetPlacementOverlayColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.blue, true, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.spriteOutline);
                    return;
                }
                currentHoveredObject = null;
                HoverPanel.Instance.HidePanel();
            }
        }

        // Hovering is cancelled over UI, when the UI is hidden, during a connection attempt and in
        // demolition mode.
        if (Utils.IsMouseOverGameObject(false) || !UIController.showUI || Singleton<ConnectionLineController>.Instance.ConnectionAttempted || Singleton<DemolitionController>.Instance.demolitionActive)
        {
            ToggleCurrentObject(false);
            return;
        }

        GridReference gridReference;
        // Uses the current floor as z, so only objects on the visible floor can be hovered.
        if (!GridManager.TryGetGridReferenceFromPosition(Utils.SetZ(mousePos, FloorManager.currentFloor), out gridReference, false))
        {
            ToggleCurrentObject(false);
            return;
        }

        DynamicNoRemoveArray<PlaceableObject> objectsAtPosition = GridManager.GetArrayOfAllObjectsFromGridReference<PlaceableObject>(gridReference, false);
        if (objectsAtPosition.Length <= 0)
        {
            ToggleCurrentObject(false);
            return;
        }

        // The last entry of the cell array is treated as the topmost object.
        PlaceableObject topObject = objectsAtPosition.array[objectsAtPosition.Length - 1];
        // A different object first clears the old outline and panel. The same object returns
        // early, so the panel is not rebuilt every frame.
        if (currentHoveredObject != topObject)
        {
            ToggleCurrentObject(false);
        }
        if (currentHoveredObject == topObject)
        {
            return;
        }

        currentHoveredObject = topObject;
        bool isLeftClickable = currentHoveredObject.isLeftClickable;
        bool isRightClickable = currentHoveredObject.IsRightClickable;

        // The hint is chosen by which buttons apply: left-only uses the first hint key, right-only
        // the second, and both joins the two on separate lines. For example, an object clickable
        // with both buttons that passes CanClickOn for both shows both hints.
        if (isLeftClickable && !isRightClickable)
        {
            if (currentHoveredObject.CanClickOn(Enums.MouseClick.Left))
            {
                ToggleCurrentObject(true);
                HoverPanel.Instance.DisplayPanelInWorld(currentHoveredObject.ObjectName, LocalizationManager.GetLocalizedValue("HintDetails.key.0"), Color.white, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue, true);
                return;
            }
            // A refused object is dropped without an outline, so the same object is tested again
            // on the next frame.
            currentHoveredObject = null;
            return;
        }

        if (!isLeftClickable && isRightClickable)
        {
            if (currentHoveredObject.CanClickOn(Enums.MouseClick.Right))
            {
                ToggleCurrentObject(true);
                HoverPanel.Instance.DisplayPanelInWorld(currentHoveredObject.ObjectName, LocalizationManager.GetLocalizedValue("HintDetails.key.1"), Color.white, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue, true);
                return;
            }
            currentHoveredObject = null;
            return;
        }

        if (isLeftClickable && isRightClickable)
        {
            if (currentHoveredObject.CanClickOn(Enums.MouseClick.Right) && currentHoveredObject.CanClickOn(Enums.MouseClick.Left))
            {
                ToggleCurrentObject(true);
                HoverPanel.Instance.DisplayPanelInWorld(currentHoveredObject.ObjectName, LocalizationManager.GetLocalizedValue("HintDetails.key.0") + "\n" + LocalizationManager.GetLocalizedValue("HintDetails.key.1"), Color.white, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue, true);
                return;
            }
            currentHoveredObject = null;
            return;
        }

        // Objects that neither button can click are not kept as hovered.
        currentHoveredObject = null;
    }

    /// <summary>
    /// Handles a left-button press in normal mode. It either interacts with a hovered notification
    /// or finds the highest-priority clickable object whose hitbox contains the mouse and selects
    /// it. Holding shift builds a multi-selection, and in color mode a clicked vehicle is colored
    /// instead of selected.
    /// </summary>
    private void CheckLeftMouseButtonClicked()
    {
        // Acts only on the frame the button goes down, with the UI shown and selection not
        // blocked.
        if (!Input.GetMouseButtonDown(0) || !Singleton<GameController>.Instance.showUI || Singleton<UIController>.Instance.BlockSelection)
        {
            return;
        }

        // Clicks over UI, after a build attempt or during a connection attempt select nothing.
        // Outside color mode, and only when the connection line tool is not enabled, the pending
        // connection attempt is reset.
        if (Utils.IsMouseOverGameObject(false) || ObjectPlacementController.hasAttemptedBuild || Singleton<ConnectionLineController>.Instance.ConnectionAttempted)
        {
            if (!Singleton<ConnectionLineController>.Instance.IsEnabled && !Singleton<UIController>.Instance.colorModeActive)
            {
                Singleton<ConnectionLineController>.Instance.ResetConnectionAttempt();
            }
            return;
        }

        // Holding shift keeps open panels and the multi-selection so the click can extend them;
        // color mode keeps them too.
        if (!Singleton<UIController>.Instance.colorModeActive && !Singleton<PlayerInputController>.Instance.IsHoldingDownShift())
        {
            Singleton<UIController>.Instance.HideAllPanels();
            HideMultipleSelection();
        }

        // Default highlight color and panel flag for this click; the Select methods overwrite the
        // color.
        selectionImageColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
        panelLoaded = false;

        // A hovered notification takes the click, so objects beneath it are not selected.
        if (currentHoveredWorldNotificationHandler != null)
        {
            currentHoveredWorldNotificationHandler.Interact();
            return;
        }

        // Rebuilds the priority buckets from the registry before hit testing.
        SortClickableObjects();

        // Buckets are scanned in index order. A hit that leaves panelLoaded false only breaks out
        // of its own bucket, so later buckets are still tested. Only a loaded panel outside color
        // mode returns early.
        for (int i = 0; i < allClickableObjectsSorted.Count; i++)
        {
            for (int j = 0; j < allClickableObjectsSorted[i].Count; j++)
            {
                IGameWorldClickHandler clickHandler = allClickableObjectsSorted[i][j];
                // Skips null entries, handlers whose game object no longer exists and objects that
                // refuse left clicks.
                if (clickHandler == null || !clickHandler.DoesGameObjectExist() || !clickHandler.CanClickOn(Enums.MouseClick.Left))
                {
                    continue;
                }

                GameWorldClickData clickData = clickHandler.GetGameWorldClickData();
                if (clickData.hitboxes == null)
                {
                    continue;
                }

                // Complex hitboxes are rotated rectangles behind a distance pre-check; simple ones
                // are area tests at the world position.
                if (clickData.complex ? WasObjectComplexlyClicked(clickData) : WasObjectSimplyClicked(clickData))
                {
                    Nodes.PersonNode nearestNode = SingletonNonDestroy<GridController>.Instance.GetNearestNode(mousePosition, null, false);
                    // Ignores hits on objects from a lower floor when the node under the mouse has
                    // a terminal above it, so an upper terminal blocks clicks through it.
                    // Elevators are exempt.
                    if (nearestNode != null && FloorManager.currentFloor > clickHandler.FloorPosition.z && nearestNode.hasTerminalAbove && !(clickHandler is Elevator))
                    {
                        continue;
                    }

                    if (!Singleton<UIController>.Instance.colorModeActive)
                    {
                        // Multi-selectable objects follow the shift-click rules below; all other
                        // objects go through the single-selection path further down.
                        IMultiSelectable multiSelectable = clickHandler as IMultiSelectable;
                        if (multiSelectable != null)
                        {
                            // With no current multi-selection, this object becomes the anchor and
                            // gets its normal panel. Without shift the list was already cleared
                            // above, so a plain click always lands here.
                            if (multipleSelected.Count == 0)
                            {
                                Singleton<UIController>.Instance.HideAllPanels();
                                multipleSelected.Add(multiSelectable);
                                panelLoaded = SelectClickableObject(clickHandler, true);
                                break;
                            }

                            // An object that is not compatible with the anchor, or a click without
                            // shift, leaves the selection as it is.
                            if (multipleSelected.Count <= 0 || !Singleton<PlayerInputController>.Instance.IsHoldingDownShift() || !multiSelectable.IsMultiCompatible(multipleSelected[0]))
                            {
                                break;
                            }

                            // A shift-click toggles membership: a new object is added and
                            // highlighted, clicking the anchor clears everything, and clicking any
                            // other member removes it.
                            if (!multipleSelected.Contains(multiSelectable))
                            {
                                multipleSelected.Add(multiSelectable);
                                multiSelectable.HighlightSelected(true);
                            }
                            else if (multipleSelected[0] == multiSelectable)
                            {
                                HideMultipleSelection();
                                Singleton<UIController>.Instance.HideAllPanels();
                            }
                            else
                            {
                                multipleSelected.Remove(multiSelectable);
                                multiSelectable.HighlightSelected(false);
                            }

                            // With two or more members, the panel switches to its multi-selection
                            // view.
                            if (multipleSelected.Count > 1)
                            {
                                ObjectPanelUI.Instance.UpdateMultiSelectionElements(multiSelectable);
                                break;
                            }

                            // When exactly one member is left, the selection is rebuilt around it
                            // so it gets a regular single-object panel. For example, with anchor A
                            // plus B, shift-clicking B removes B, then A is re-added and
                            // reselected.
                            if (multipleSelected.Count == 1)
                            {
                                // Kept here before HideMultipleSelection empties the list.
                                IMultiSelectable remainingSelected = multipleSelected[0];
                                Singleton<UIController>.Instance.HideAllPanels();
                                HideMultipleSelection();
                                multipleSelected.Add(remainingSelected);
                                panelLoaded = SelectClickableObject(multipleSelected[0], true);
                                break;
                            }

                            // Nothing is left after removing the anchor, so panels close and the
                            // highlights are cleared.
                            Singleton<UIController>.Instance.HideAllPanels();
                            HideMultipleSelection();
                            break;
                        }

                        // Selecting a single object that is not multi-selectable discards any
                        // multi-selection.
                        HideMultipleSelection();
                        panelLoaded = SelectClickableObject(clickHandler, true);
                        // The click sound plays only when a panel actually loaded.
                        if (panelLoaded)
                        {
                            Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.PointerClick, true, 0.05f, 1f, false);
                        }
                        break;
                    }

                    // In color mode, a clicked vehicle is passed to the color picker, and clicks
                    // on other objects have no effect.
                    VehicleController vehicle = clickHandler as VehicleController;
                    if (vehicle != null)
                    {
                        ColorPickerPanelUI.Instance.ColorVehicle(vehicle);
                    }
                    break;
                }

                if (panelLoaded)
                {
                    break;
                }
            }

            // The highlight is placed only after a successful selection outside color mode, and it
            // is skipped for hangars.
            if (panelLoaded && !Singleton<UIController>.Instance.colorModeActive)
            {
                if (!ignoreSelectionCanvas)
                {
                    SelectionHighlightController.Instance.SetSelectionHighlighter(selectedTransformToFollow, selectionImageCanvasSize, shouldFollow, selectedLayerName, selectedLayerOrder, selectionImageColor, selectionImageType);
                }
                return;
            }
        }
    }

    /// <summary>
    /// Opens the right-click panel of the first matching placeable object under the mouse and
    /// returns whether any object was hit. Objects with options open the option panel, and others
    /// open the plain right-click panel. In both cases the object is selected without loading its
    /// normal panel.
    /// </summary>
    public bool CheckRightMouseButtonClicked()
    {
        bool objectClicked = false;

        // Acts only on the frame the right button goes down, with the UI shown and the mouse not
        // over UI.
        if (Input.GetMouseButtonDown(1) && Singleton<GameController>.Instance.showUI && !Utils.IsMouseOverGameObject(false))
        {
            // Closes panels and the multi-selection whenever no build has been attempted, whether
            // or not the placeable panel is open.
            if (!ObjectPlacementController.hasAttemptedBuild && !Singleton<PlaceablePanelUI>.Instance.isPanelOpen || !ObjectPlacementController.hasAttemptedBuild && Singleton<PlaceablePanelUI>.Instance.isPanelOpen)
            {
                Singleton<UIController>.Instance.HideAllPanels();
                HideMultipleSelection();
            }

            selectionImageColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
            panelLoaded = false;

            // The right-click buckets hold only PlaceableObjects: bucket 1 for objects with
            // options and bucket 2 for plain right-clickable ones, so option objects are tested
            // first.
            SortRightClickableObjects();

            // objectClicked stops the outer loop after the first hit, while the inner break only
            // ends the current bucket.
            for (int i = 0; !objectClicked && i < allClickableObjectsSorted.Count; i++)
            {
                for (int j = 0; j < allClickableObjectsSorted[i].Count; j++)
                {
                    IGameWorldClickHandler clickHandler = allClickableObjectsSorted[i][j];
                    // No null check is made here; SortRightClickableObjects adds only non-null
                    // PlaceableObjects.
                    GameWorldClickData clickData = clickHandler.GetGameWorldClickData();

                    if (clickData.hitboxes == null || !clickHandler.CanClickOn(Enums.MouseClick.Right))
                    {
                        continue;
                    }

                    if (clickData.complex ? WasObjectComplexlyClicked(clickData) : WasObjectSimplyClicked(clickData))
                    {
                        // Passing false fills the highlight fields without loading the object's
                        // left-click panel.
                        SelectClickableObject(clickHandler, false);
                        // The cast yields a non-null object here, since the right-click buckets
                        // contain only PlaceableObjects.
                        PlaceableObject placeableObject = clickHandler as PlaceableObject;

                        if (placeableObject.HasOptions())
                        {
                            if (!ignoreSelectionCanvas)
                            {
                                SelectionHighlightController.Instance.SetSelectionHighlighter(selectedTransformToFollow, selectionImageCanvasSize, shouldFollow, selectedLayerName, selectedLayerOrder, selectionImageColor, selectionImageType);
                            }
                            Singleton<UIController>.Instance.ToggleRightClickOptionPanel(placeableObject);
                        }
                        else
                        {
                            if (!ignoreSelectionCanvas)
                            {
                                SelectionHighlightController.Instance.SetSelectionHighlighter(selectedTransformToFollow, selectionImageCanvasSize, shouldFollow, selectedLayerName, selectedLayerOrder, selectionImageColor, selectionImageType);
                            }
                            RightClickPlaceableObjectPanelUI.Instance.ShowPanel(placeableObject);
                        }

                        objectClicked = true;
                        break;
                    }
                }
            }
        }

        return objectClicked;
    }
    #endregion

    #region Demolition
    /// <summary>
    /// Demolition drag tool. On each anchored frame it rebuilds the lists of objects and tiles
    /// inside the rectangle and tints the removable ones. On release it demolishes them, unless any
    /// object inside is occupied. A right click, demolition being switched off or a click on UI
    /// ends the coroutine and returns control to SelectionLoop.
    /// </summary>
    private IEnumerator CheckForDemolition()
    {
        DraggerManager draggerManager = null;
        bool isAnchoredLeftClick = false;
        float nodeSize = GridController.nodeDiameter;
        Vector2 snapOffset = Vector2.zero;
        // Objects and tiles picked up by the current rectangle. tilablesSet deduplicates tiles by
        // Position, so a tile reached from several cells is listed only once.
        List<PlaceableObject> objectsToRemove = new List<PlaceableObject>();
        List<ITileable> tileablesToRemove = new List<ITileable>();
        HashSet<Vector4> tilablesSet = new HashSet<Vector4>();
        Color selectionColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.objectSelectionCollor;
        Color removeColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.NotLegalOverlayColor;
        // Set when the rectangle contains occupied objects; while it is true, releasing the drag
        // does not demolish anything.
        bool containsOccupiedObjects = false;

        // Adds a tile and records its position so later lookups skip it.
        void AddTileableToRemove(ITileable tileable)
        {
            tileablesToRemove.Add(tileable);
            tilablesSet.Add(tileable.Position);
        }

        // Adds the tile only when the predicate accepts it; the callers use this to skip tiles of
        // type None.
        void AddTileableToRemoveIf(ITileable tileable, Func<ITileable, bool> condition)
        {
            if (condition(tileable))
            {
                AddTileableToRemove(tileable);
            }
        }

        while (true)
        {
            // Snapped mouse position; before anchoring, start and end both follow it, so the
            // rectangle is a single point.
            mousePosition = Singleton<CameraController>.Instance.GetMousePostionSnapped(nodeSize, snapOffset);
            endPos = mousePosition;
            startPos = mousePosition;

            // A press outside UI anchors the drag, while a press on UI clears the tints and leaves
            // demolition.
            if (Input.GetMouseButtonDown(0) && !isAnchoredLeftClick)
            {
                if (!Utils.IsMouseOverGameObject(false))
                {
                    startPos = mousePosition;
                    isAnchoredLeftClick = true;
                    draggerManager = PlacementUtils.GetDragger(false);
                    GameMessagePanelUI.Instance.HidePanel();
                }
                else
                {
                    HideAllOverlayFromList(objectsToRemove.Distinct().ToList());
                    // Waits 0.1 seconds of real time, independent of the time scale, before
                    // exiting.
                    yield return new WaitForSecondsRealtime(0.1f);
                    ExitDemolition();
                    yield break;
                }
            }

            // A right click, or demolition being switched off elsewhere, ends the tool.
            if (Input.GetMouseButtonDown(1) || !Singleton<DemolitionController>.Instance.demolitionActive)
            {
                HideAllOverlayFromList(objectsToRemove.Distinct().ToList());
                ExitDemolition();
                yield break;
            }

            // Runs once per frame while the drag is anchored. The previous tints and tile overlays
            // are cleared first, so cells that have left the rectangle lose their tint.
            while (isAnchoredLeftClick)
            {
                HideAllOverlayFromList(objectsToRemove.Distinct().ToList());
                Singleton<TileRenderManager>.Instance.ClearAllOverlays();

                mousePosition = Singleton<CameraController>.Instance.GetMousePostionSnapped(nodeSize, snapOffset);
                endPos = mousePosition;
                // Signed extent from the start to the current mouse position, passed to the
                // dragger for drawing.
                Vector2 dragSize = new Vector2(startPos.x - endPos.x, startPos.y - endPos.y);
                alteredStartPos = Utils.GetAlteredPositionForDrag(startPos, endPos, true);
                alteredEndPos = Utils.GetAlteredPositionForDrag(startPos, endPos, false);
                // Half a node is added to the start corner and subtracted from the end corner
                // before collecting positions on the current floor. For example, with nodeDiameter
                // 1 and corners (0,0) and (4,3), positions are taken between (0.5,0.5) and
                // (3.5,2.5).
                vectorArray = Utils.GetAllPositionsBetween(new Vector2(alteredStartPos.x + nodeSize / 2f, alteredStartPos.y + nodeSize / 2f), new Vector2(alteredEndPos.x - nodeSize / 2f, alteredEndPos.y - nodeSize / 2f), FloorManager.currentFloor);

                if (draggerManager != null)
                {
                    draggerManager.SetDraggerSpriteColor(selectionColor);
                    draggerManager.UpdateDragger(mousePosition, dragSize, snapOffset, nodeSize, true, true);
                }

                // The lists are rebuilt from scratch each frame.
                objectsToRemove.Clear();
                tileablesToRemove.Clear();
                tilablesSet.Clear();

                // In foundation mode only PlaceableItems are demolished. Any floor tile in the
                // rectangle pulls in the tiles GetFullGridPositions returns around its center, on
                // both the w = 0 and the w = 1 layers.
                if (Singleton<DemolitionController>.Instance.foundationDemolisher)
                {
                    List<PlaceableObject> foundObjects = new List<PlaceableObject>();
                    for (int i = 0; i < vectorArray.Length; i++)
                    {
                        foundObjects.AddRange(GridManager.GetListOfAllObjectsFromVector<PlaceableObject>(vectorArray[i]));
                        if (Singleton<TiledObjectsManager>.Instance.ContainsTileable(vectorArray[i], Enums.TileType.Floor))
                        {
                            foreach (Vector3 gridPosition in TiledObjectsManager.GetFullGridPositions(TiledObjectsManager.GetCenterPosition(vectorArray[i]), 4))
                            {
                                // The implicit Vector3 to Vector4 conversion gives w = 0; SetW
                                // then checks the same position on the w = 1 layer.
                                Vector4 tilePosition = gridPosition;
                                ITileable tileable;
                                if (!tilablesSet.Contains(tilePosition) && Singleton<TiledObjectsManager>.Instance.TryGetTileable(tilePosition, out tileable))
                                {
                                    AddTileableToRemove(tileable);
                                }
                                tilePosition = Utils.SetW(tilePosition, 1f);
                                if (!tilablesSet.Contains(tilePosition) && Singleton<TiledObjectsManager>.Instance.TryGetTileable(tilePosition, out tileable))
                                {
                                    AddTileableToRemove(tileable);
                                }
                            }
                        }
                    }

                    for (int i = 0; i < foundObjects.Count; i++)
                    {
                        if (foundObjects[i] is PlaceableItem)
                        {
                            objectsToRemove.Add(foundObjects[i]);
                        }
                    }
                }
                else
                {
                    // In normal mode the tool takes every placeable object in the rectangle, plus
                    // the center tile, the w = 0 tile and the w = 1 tile of each position,
                    // skipping tiles of type None.
                    for (int i = 0; i < vectorArray.Length; i++)
                    {
                        // AddRange can add an object once for each cell it covers; the lists go
                        // through Distinct before tints are hidden.
                        objectsToRemove.AddRange(GridManager.GetListOfAllObjectsFromVector<PlaceableObject>(vectorArray[i]));
                        ITileable tileable;
                        if (Singleton<TiledObjectsManager>.Instance.TryGetCenterTile(vectorArray[i], out tileable) && !tilablesSet.Contains(tileable.Position))
                        {
                            AddTileableToRemoveIf(tileable, t => t.TileType != Enums.TileType.None);
                        }
                        if (!tilablesSet.Contains(vectorArray[i]) && Singleton<TiledObjectsManager>.Instance.TryGetTileable(vectorArray[i], out tileable))
                        {
                            AddTileableToRemoveIf(tileable, t => t.TileType != Enums.TileType.None);
                        }
                        if (!tilablesSet.Contains(Utils.SetW(vectorArray[i], 1f)) && Singleton<TiledObjectsManager>.Instance.TryGetTileable(Utils.SetW(vectorArray[i], 1f), out tileable))
                        {
                            AddTileableToRemoveIf(tileable, t => t.TileType != Enums.TileType.None);
                        }
                    }
                }

                // Any occupied object blocks the whole demolition and shows a message at the
                // cursor. Otherwise only objects that are removable and allow demolishing are
                // tinted.
                if (Singleton<DemolitionController>.Instance.ContainsOccupiedObjects(objectsToRemove))
                {
                    GameMessagePanelUI.Instance.ShowTextAtPos("Cannot remove active or occupied objects!", Color.white, true, Input.mousePosition, SingletonNonDestroy<DataPlaceholderColors>.Instance.NotLegalOverlayColor);
                    containsOccupiedObjects = true;
                }
                else
                {
                    GameMessagePanelUI.Instance.HidePanel();
                    containsOccupiedObjects = false;
                    for (int i = 0; i < objectsToRemove.Count; i++)
                    {
                        if (Singleton<DemolitionController>.Instance.IsRemoveableObject(objectsToRemove[i]) && objectsToRemove[i].CanDemolish())
                        {
                            objectsToRemove[i].overlay.SetPlacementOverlayColor(removeColor, true, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.spriteDefault);
                        }
                    }
                }

                // Tile overlays are added for every collected tile, whichever branch ran above.
                Singleton<TileRenderManager>.Instance.AddOverlays(tileablesToRemove);

                // The checks below read input on the frame after the tint was drawn.
                yield return null;

                // Right click, Escape or demolition being switched off cancels this drag, and the
                // outer loop then waits for a new anchor or exit.
                if (Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Escape) || !Singleton<DemolitionController>.Instance.demolitionActive)
                {
                    HideAllOverlayFromList(objectsToRemove.Distinct().ToList());
                    Singleton<TileRenderManager>.Instance.ClearAllOverlays();
                    isAnchoredLeftClick = false;
                    PlacementUtils.DisableDragger();
                    GameMessagePanelUI.Instance.HidePanel();
                    break;
                }

                // With AlternativeDrag a second press ends the drag; otherwise releasing the
                // button does. The && operators bind tighter than the ||.
                bool dragReleased = GameSettingManager.AlternativeDrag && Input.GetMouseButtonDown(0) || !GameSettingManager.AlternativeDrag && Input.GetMouseButtonUp(0);
                // Nothing is committed while the drag is still held or while occupied objects are
                // inside the rectangle.
                if (!dragReleased || containsOccupiedObjects)
                {
                    continue;
                }

                // Releasing over UI leaves demolition without removing anything.
                if (Utils.IsMouseOverGameObject(false))
                {
                    isAnchoredLeftClick = false;
                    ExitDemolition();
                    break;
                }

                if (draggerManager == null)
                {
                    break;
                }

                endPos = mousePosition;
                // Commits the demolition: objects and tiles are removed, then the dragger, tints
                // and overlays are cleared and the tool waits for a new anchor.
                Singleton<DemolitionController>.Instance.DemolishListOfObjects(objectsToRemove, false, false);
                Singleton<TiledObjectsManager>.Instance.RemoveTileables(tileablesToRemove, true);
                PlacementUtils.DisableDragger();
                Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.RemoveObject, false, 1f, 1f, false);
                HideAllOverlayFromList(objectsToRemove.Distinct().ToList());
                Singleton<TileRenderManager>.Instance.ClearAllOverlays();
                isAnchoredLeftClick = false;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Shared teardown when demolition ends: clears tile overlays, the dragger and the message,
    /// turns off foundation demolition and clears the build-attempt flag.
    /// </summary>
    private void ExitDemolition()
    {
        Singleton<TileRenderManager>.Instance.ClearAllOverlays();
        PlacementUtils.DisableDragger();
        GameMessagePanelUI.Instance.HidePanel();
        Singleton<DemolitionController>.Instance.ToggleFoundationDemolition(false);
        ObjectPlacementController.hasAttemptedBuild = false;
    }
    #endregion

    #region Templates
    /// <summary>
    /// Template drag tool. It gathers objects snapped to a size of 1 and the fence, wall and flower
    /// bed tiles inside the rectangle, then turns them into a Template. In save mode the area is
    /// captured as an image and the save panel opens; otherwise the template is spawned for
    /// placement. A finished template, a right click or a click on UI ends the coroutine.
    /// </summary>
    private IEnumerator CheckForTemplateObjects()
    {
        DraggerManager draggerManager = null;
        bool isAnchoredLeftClick = false;
        float nodeSize = GridController.nodeDiameter;
        Vector2 snapOffset = Vector2.zero;
        List<PlaceableObject> templateObjects = new List<PlaceableObject>();
        List<ITileable> tileablesToTemplate = new List<ITileable>();
        HashSet<Vector4> tilablesSet = new HashSet<Vector4>();
        Color selectionColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.objectSelectionCollor;
        Color templateColor = Utils.Opacity(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue, 0.78f);
        bool templateFinished = false;
        Template template = null;

        // Only these tile types are copied into templates.
        bool IsTemplateTileType(Enums.TileType tileType)
        {
            return tileType == Enums.TileType.Fence || tileType == Enums.TileType.Wall || tileType == Enums.TileType.FlowerBed || tileType == Enums.TileType.Fence;
        }

        void AddTileableToTemplate(ITileable tileable)
        {
            tileablesToTemplate.Add(tileable);
            tilablesSet.Add(tileable.Position);
        }

        void AddTileableToTemplateIf(ITileable tileable, Func<ITileable, bool> condition)
        {
            if (condition(tileable))
            {
                AddTileableToTemplate(tileable);
            }
        }

        while (true)
        {
            mousePosition = Singleton<CameraController>.Instance.GetMousePostionSnapped(nodeSize, snapOffset);
            // Before anchoring, start and end follow the mouse; once anchored, the start stays
            // fixed.
            if (!isAnchoredLeftClick)
            {
                endPos = mousePosition;
                startPos = mousePosition;
            }

            if (Input.GetMouseButtonDown(0) && !isAnchoredLeftClick)
            {
                if (!Utils.IsMouseOverGameObject(false))
                {
                    startPos = mousePosition;
                    isAnchoredLeftClick = true;
                    draggerManager = PlacementUtils.GetDragger(false);
                    GameMessagePanelUI.Instance.HidePanel();
                }
                else
                {
                    HideAllOverlayFromList(templateObjects.Distinct().ToList());
                    isAnchoredLeftClick = false;
                    ExitDragging();
                    yield break;
                }
            }

            // A right click ends the tool and also closes the template picker if it is still
            // active.
            if (Input.GetMouseButtonDown(1))
            {
                HideAllOverlayFromList(templateObjects.Distinct().ToList());
                isAnchoredLeftClick = false;
                ExitDragging();
                if (Singleton<TemplateController>.Instance.GetIsTemplatePickerActive())
                {
                    Singleton<TemplateController>.Instance.ToggleTemplatePicker();
                }
                yield break;
            }

            // Set after a template was saved or spawned, so the coroutine ends on the next outer
            // pass.
            if (templateFinished)
            {
                yield break;
            }

            while (isAnchoredLeftClick)
            {
                HideAllOverlayFromList(templateObjects.Distinct().ToList());
                mousePosition = Singleton<CameraController>.Instance.GetMousePostionSnapped(nodeSize, snapOffset);
                endPos = mousePosition;
                Vector2 dragSize = new Vector2(startPos.x - endPos.x, startPos.y - endPos.y);
                alteredStartPos = Utils.GetAlteredPositionForDrag(startPos, endPos, true);
                alteredEndPos = Utils.GetAlteredPositionForDrag(startPos, endPos, false);
                vectorArray = Utils.GetAllPositionsBetween(new Vector2(alteredStartPos.x + nodeSize / 2f, alteredStartPos.y + nodeSize / 2f), new Vector2(alteredEndPos.x - nodeSize / 2f, alteredEndPos.y - nodeSize / 2f), FloorManager.currentFloor);

                if (draggerManager != null)
                {
                    draggerManager.SetDraggerSpriteColor(selectionColor);
                    draggerManager.UpdateDragger(mousePosition, dragSize, snapOffset, nodeSize, true, true);
                }

                templateObjects.Clear();
                tilablesSet.Clear();
                tileablesToTemplate.Clear();

                for (int i = 0; i < vectorArray.Length; i++)
                {
                    Vector3 position = vectorArray[i];
                    List<PlaceableObject> objectsAtPosition = GridManager.GetListOfAllObjectsFromVector<PlaceableObject>(position);
                    for (int j = 0; j < objectsAtPosition.Count; j++)
                    {
                        PlaceableObject placeableObject = objectsAtPosition[j];
                        // Only objects with snapSize 1 are included. Rooms also require left shift
                        // to be held, so they are left out by default.
                        if (placeableObject.snapSize == 1f)
                        {
                            if (placeableObject is PlaceableRoom)
                            {
                                if (Input.GetKey(KeyCode.LeftShift))
                                {
                                    templateObjects.Add(placeableObject);
                                }
                            }
                            else
                            {
                                templateObjects.Add(placeableObject);
                            }
                        }
                    }

                    ITileable tileable;
                    // Makes the same three tile lookups as demolition (center tile, w = 0 and w =
                    // 1), filtered by IsTemplateTileType and deduplicated by position.
                    if (Singleton<TiledObjectsManager>.Instance.TryGetCenterTile(position, out tileable) && !tilablesSet.Contains(tileable.Position))
                    {
                        AddTileableToTemplateIf(tileable, t => IsTemplateTileType(t.TileType));
                    }
                    if (!tilablesSet.Contains(position) && Singleton<TiledObjectsManager>.Instance.TryGetTileable(position, out tileable))
                    {
                        AddTileableToTemplateIf(tileable, t => IsTemplateTileType(t.TileType));
                    }
                    if (!tilablesSet.Contains(Utils.SetW(position, 1f)) && Singleton<TiledObjectsManager>.Instance.TryGetTileable(Utils.SetW(position, 1f), out tileable))
                    {
                        AddTileableToTemplateIf(tileable, t => IsTemplateTileType(t.TileType));
                    }
                }

                GameMessagePanelUI.Instance.HidePanel();
                for (int i = 0; i < templateObjects.Count; i++)
                {
                    // Included objects are tinted light blue at 0.78 opacity, and the tint is
                    // cleared at the start of the next frame.
                    templateObjects[i].overlay.SetPlacementOverlayColor(templateColor, true, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.spriteDefault);
                }

                yield return null;

                // Cancel keys, or the picker being closed elsewhere, end the drag; the outer loop
                // then waits for a new anchor.
                if (Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Escape) || !Singleton<TemplateController>.Instance.GetIsTemplatePickerActive())
                {
                    HideAllOverlayFromList(templateObjects.Distinct().ToList());
                    isAnchoredLeftClick = false;
                    ExitDragging();
                    break;
                }

                bool dragReleased = GameSettingManager.AlternativeDrag && Input.GetMouseButtonDown(0) || !GameSettingManager.AlternativeDrag && Input.GetMouseButtonUp(0);
                if (!dragReleased)
                {
                    continue;
                }

                // Any release ends the drag and hides the dragger, even when no template results.
                isAnchoredLeftClick = false;
                ExitDragging();

                if (Utils.IsMouseOverGameObject(false) || draggerManager == null)
                {
                    break;
                }

                endPos = mousePosition;
                HideAllOverlayFromList(templateObjects.Distinct().ToList());

                // TryGetTemplateFromItemList decides whether the selection forms a template. When
                // it fails, nothing happens and the user can drag again.
                if (Singleton<TemplateController>.Instance.TryGetTemplateFromItemList(templateObjects, tileablesToTemplate, out template))
                {
                    if (Singleton<TemplateController>.Instance.SaveMode)
                    {
                        // The capture coroutine, covering the dragged area, is awaited before the
                        // save panel opens.
                        yield return StartCoroutine(Singleton<TemplateController>.Instance.CaptureTemplateDescriptionImage(alteredStartPos, alteredEndPos));
                        Singleton<TemplateController>.Instance.SetTemplateAndOpenSavePanel(template);
                    }
                    else
                    {
                        // Spawn mode first closes the picker, then spawns the template and
                        // refreshes the overlays.
                        Singleton<TemplateController>.Instance.ActivateDeactivateTemplatePicker(false);
                        Singleton<TemplateController>.Instance.SpawnTemplate(template);
                        Singleton<UIController>.Instance.SetupOverlays(true, true, true, true, false);
                    }
                    templateFinished = true;
                }

                // Cleared so that a failed attempt cannot reuse an earlier template.
                template = null;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Shared teardown for a drag: hides the dragger and the message.
    /// </summary>
    private void ExitDragging()
    {
        PlacementUtils.DisableDragger();
        GameMessagePanelUI.Instance.HidePanel();
    }
    #endregion

    #region Terminal Area
    /// <summary>
    /// Switches the terminal dragger to the opposite of its current state.
    /// </summary>
    public void ToggleTerminalDragger()
    {
        ToggleTerminalDragger(!terminalDraggerEnabled);
    }

    /// <summary>
    /// Sets the flag and keeps the grid, the terminal display and the cursor in step with it.
    /// SelectionLoop starts SelectTerminalArea while the flag is on, and the running tool ends once
    /// it turns off.
    /// </summary>
    public void ToggleTerminalDragger(bool value)
    {
        terminalDraggerEnabled = value;
        Singleton<EnvironmentController>.Instance.ToggleGrid(value);
        Singleton<UIController>.Instance.ShowHideTerminals(value);
        if (value)
        {
            Singleton<UIController>.Instance.SetTerminalToolCursor();
            return;
        }
        Singleton<UIController>.Instance.SetNormalCursor();
    }

    /// <summary>
    /// Terminal area painting tool, always on floor 0. Dragging a rectangle marks its person nodes
    /// as terminal, and holding control unmarks them. A rectangle must be at least 16 units on both
    /// sides, unless it meets an existing terminal larger than 16 squared. A right click, the
    /// dragger being turned off or a click on UI ends the tool and turns the dragger off.
    /// </summary>
    private IEnumerator SelectTerminalArea()
    {
        DraggerManager draggerManager = null;
        bool isAnchoredLeftClick = false;
        float nodeSize = GridController.nodeDiameter;
        Vector2 snapOffset = Vector2.zero;
        // Local start and end variables shadow the fields, so this tool leaves the shared drag
        // fields untouched.
        Vector2 startPos = Singleton<CameraController>.Instance.GetMousePostionSnapped(nodeSize, snapOffset);

        // Terminal labels and terminals stay visible for the whole tool.
        SingletonNonDestroy<GridController>.Instance.ToggleAreaTexts(true, Area.AreaType.Terminal);
        Singleton<UIController>.Instance.ShowHideTerminals(true);

        while (true)
        {
            Vector2 mousePos = Singleton<CameraController>.Instance.GetMousePostionSnapped(nodeSize, snapOffset);

            if (Input.GetMouseButtonDown(0) && !isAnchoredLeftClick)
            {
                if (!Utils.IsMouseOverGameObject(false))
                {
                    startPos = mousePos;
                    isAnchoredLeftClick = true;
                    draggerManager = PlacementUtils.GetDragger(false);
                    GameMessagePanelUI.Instance.HidePanel();
                }
                else
                {
                    ExitDragging();
                    ToggleTerminalDragger(false);
                    yield break;
                }
            }

            if (Input.GetMouseButtonDown(1) || !terminalDraggerEnabled)
            {
                ExitDragging();
                ToggleTerminalDragger(false);
                yield break;
            }

            while (isAnchoredLeftClick)
            {
                mousePos = Singleton<CameraController>.Instance.GetMousePostionSnapped(nodeSize, snapOffset);
                Vector2 endPos = mousePos;
                Vector2 dragSize = new Vector2(startPos.x - endPos.x, startPos.y - endPos.y);
                Vector2 alteredStartPos = Utils.GetAlteredPositionForDrag(startPos, endPos, true);
                Vector2 alteredEndPos = Utils.GetAlteredPositionForDrag(startPos, endPos, false);
                // Positions are always taken on floor 0, whatever floor is shown.
                Vector3[] vectorArray = Utils.GetAllPositionsBetween(new Vector2(alteredStartPos.x + nodeSize / 2f, alteredStartPos.y + nodeSize / 2f), new Vector2(alteredEndPos.x - nodeSize / 2f, alteredEndPos.y - nodeSize / 2f), 0);

                int existingAreaSize = 0;
                // Finds the size of the first existing terminal area the rectangle meets, or 0
                // when there is none.
                if (AreaManager<TerminalArea>.AreaCount > 0)
                {
                    for (int i = 0; i < vectorArray.Length; i++)
                    {
                        TerminalArea terminalArea = AreaManager<TerminalArea>.GetArea(vectorArray[i]);
                        if (terminalArea != null)
                        {
                            existingAreaSize = terminalArea.Size;
                            break;
                        }
                    }
                }

                // For example, a drag from (0,0) to (20,10) gives |x| = 20 and |y| = 10. It is
                // therefore illegal unless it meets a terminal whose Size exceeds 256.
                bool sizeLegal = Mathf.Abs(dragSize.x) >= 16f && Mathf.Abs(dragSize.y) >= 16f || existingAreaSize > Mathf.Pow(16f, 2f);

                if (!sizeLegal)
                {
                    GameMessagePanelUI.Instance.ShowTextAtPos(LocalizationManager.GetLocalizedValueVariables("generic.key.terminal-size-requirement", new string[] { "16x16" }), Color.white, true, Input.mousePosition, SingletonNonDestroy<DataPlaceholderColors>.Instance.NotLegalOverlayColor);
                }
                else
                {
                    GameMessagePanelUI.Instance.HidePanel();
                }

                if (draggerManager != null)
                {
                    // Legal rectangles are drawn in magenta at 0.75 opacity, illegal ones in the
                    // not-legal color.
                    draggerManager.SetDraggerSpriteColor(sizeLegal ? Utils.Opacity(SingletonNonDestroy<DataPlaceholderColors>.Instance.magenta, 0.75f) : SingletonNonDestroy<DataPlaceholderColors>.Instance.NotLegalOverlayColor);
                    draggerManager.UpdateDragger(mousePos, dragSize, snapOffset, nodeSize, false, true);
                }

                yield return null;

                // Cancelling ends this drag, but the tool keeps running for another one.
                if (Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Escape) || !terminalDraggerEnabled)
                {
                    isAnchoredLeftClick = false;
                    ExitDragging();
                    break;
                }

                bool dragReleased = GameSettingManager.AlternativeDrag && Input.GetMouseButtonDown(0) || !GameSettingManager.AlternativeDrag && Input.GetMouseButtonUp(0);
                if (!dragReleased)
                {
                    continue;
                }

                // A release over UI, or with an illegal size, applies nothing but still ends the
                // drag.
                if (!Utils.IsMouseOverGameObject(false) && sizeLegal)
                {
                    if (draggerManager == null)
                    {
                        break;
                    }

                    Nodes.PersonNode[] personNodes = GridManager.GetPersonNodesFromPositions(vectorArray).ToArray();
                    // Holding control means removal: the nodes are unmarked and the area is reset
                    // and revalidated. Otherwise the nodes join a terminal zone, and employees and
                    // vehicles inside the rectangle are assigned to it.
                    bool removeTerminal = Singleton<PlayerInputController>.Instance.IsHoldingDownControl();
                    for (int i = 0; i < personNodes.Length; i++)
                    {
                        personNodes[i].isPartOfTerminal = !removeTerminal;
                    }

                    if (removeTerminal)
                    {
                        AreaManager<TerminalArea>.ResetArea(personNodes, true);
                        AreaManager<TerminalArea>.ValidateAreas();
                        Singleton<UIController>.Instance.UpdateTerminalOverlay();
                    }
                    else
                    {
                        AreaManager<TerminalArea>.UpdateZoneArea(personNodes);
                        Singleton<AirportController>.Instance.AssignEmployeesToTerminal(alteredStartPos, alteredEndPos);
                        Singleton<TrafficController>.Instance.AssignVehiclesToTerminal(alteredStartPos, alteredEndPos);
                    }

                    // In both cases the terminal objects, merged tiles and labels are refreshed.
                    TerminalManager.UpdateAllTerminalObjects();
                    TileMerger.MergeTerminal();
                    SingletonNonDestroy<GridController>.Instance.ToggleAreaTexts(true, Area.AreaType.Terminal);
                }

                // A drag is applied at most once; the tool then waits for the next anchor.
                isAnchoredLeftClick = false;
                ExitDragging();
                break;
            }

            yield return null;
        }
    }
    #endregion

    #region Planned Objects
    /// <summary>
    /// Planned-building drag tool. It collects planned objects and planned tiles inside the
    /// rectangle, prices them and tints them by affordability and legality. On release it starts
    /// construction if the total is affordable.
    /// </summary>
    private IEnumerator CheckPlannedObjects()
    {
        DraggerManager draggerManager = null;
        bool isAnchoredLeftClick = false;
        float nodeSize = GridController.nodeDiameter;
        Vector2 snapOffset = Vector2.zero;
        List<PlaceableObject> plannedObjects = new List<PlaceableObject>();
        List<IBuildable> plannedTiles = new List<IBuildable>();
        // Tiles are deduplicated by Position, since the same buildable can be found from several
        // cells and lookups.
        HashSet<Vector3> tilablesSet = new HashSet<Vector3>();
        Color selectionColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.objectSelectionCollor;
        Color legalColor = Utils.Opacity(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen, 0.5f);
        Color notLegalColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.NotLegalOverlayColor;
        // When the economy simulation is disabled, the cost stays 0.
        bool economyEnabled = !GameDataController.Sandbox.DisableEconomySimulation;
        float totalCost = 0f;
        bool canAfford = false;

        // Clears the object tints and resets every collected tile to white.
        void HidePlannedOverlays()
        {
            HideAllOverlayFromList(plannedObjects.Distinct().ToList());
            for (int i = 0; i < plannedTiles.Count; i++)
            {
                Singleton<TileRenderManager>.Instance.ColorBuildableTile(plannedTiles[i], Color.white, buildable => true);
            }
        }

        // Leaves planned mode: hides the dragger and the message, switches the mode off if it is
        // still on and clears the build-attempt flag.
        void ExitPlannedMode()
        {
            PlacementUtils.DisableDragger();
            GameMessagePanelUI.Instance.HidePanel();
            // Toggles planned mode off if it is still on.
            if (Singleton<BuildingController>.Instance.BuildPlannedMode)
            {
                Singleton<BuildingController>.Instance.ToggleBuildPlannedMode();
            }
            ObjectPlacementController.hasAttemptedBuild = false;
        }

        void AddPlannedTile(IBuildable buildable)
        {
            // Only tiles still in Planned status are taken, each one once.
            if (!tilablesSet.Contains(buildable.Position) && buildable.BuildStatus == Enums.ConstructionType.Planned)
            {
                plannedTiles.Add(buildable);
                tilablesSet.Add(buildable.Position);
            }
        }

        // Sums ObjectCost over the list, giving 0 for an empty list.
        float GetTotalCost<T>(List<T> objects) where T : ICostable
        {
            float cost = 0f;
            for (int i = 0; i < objects.Count; i++)
            {
                cost += objects[i].ObjectCost;
            }
            return cost;
        }

        while (true)
        {
            mousePosition = Singleton<CameraController>.Instance.GetMousePostionSnapped(nodeSize, snapOffset);
            endPos = mousePosition;
            startPos = mousePosition;

            if (Input.GetMouseButtonDown(0) && !isAnchoredLeftClick)
            {
                if (!Utils.IsMouseOverGameObject(false))
                {
                    startPos = mousePosition;
                    isAnchoredLeftClick = true;
                    draggerManager = PlacementUtils.GetDragger(false);
                    GameMessagePanelUI.Instance.HidePanel();
                }
                else
                {
                    HidePlannedOverlays();
                    yield return new WaitForSecondsRealtime(0.1f);
                    ExitPlannedMode();
                    yield break;
                }
            }

            if (Input.GetMouseButtonDown(1) || !Singleton<BuildingController>.Instance.BuildPlannedMode)
            {
                HidePlannedOverlays();
                ExitPlannedMode();
                yield break;
            }

            while (isAnchoredLeftClick)
            {
                // Tints and lists from the previous frame are cleared before collecting again.
                HidePlannedOverlays();
                plannedObjects.Clear();
                plannedTiles.Clear();

                mousePosition = Singleton<CameraController>.Instance.GetMousePostionSnapped(nodeSize, snapOffset);
                endPos = mousePosition;
                alteredStartPos = Utils.GetAlteredPositionForDrag(startPos, endPos, true);
                alteredEndPos = Utils.GetAlteredPositionForDrag(startPos, endPos, false);
                vectorArray = Utils.GetAllPositionsBetween(new Vector2(alteredStartPos.x + nodeSize / 2f, alteredStartPos.y + nodeSize / 2f), new Vector2(alteredEndPos.x - nodeSize / 2f, alteredEndPos.y - nodeSize / 2f), FloorManager.currentFloor);
                tilablesSet.Clear();

                for (int i = 0; i < vectorArray.Length; i++)
                {
                    List<PlaceableObject> objectsAtPosition = GridManager.GetListOfAllObjectsFromVector<PlaceableObject>(vectorArray[i]);
                    for (int j = 0; j < objectsAtPosition.Count; j++)
                    {
                        // Objects are taken only while they are planned; Contains prevents
                        // duplicates from objects that cover several cells.
                        if (objectsAtPosition[j].IsPlanned && !plannedObjects.Contains(objectsAtPosition[j]))
                        {
                            plannedObjects.Add(objectsAtPosition[j]);
                        }
                    }

                    IBuildable buildable;
                    // Makes three lookups per position: the w = 0 tile, the w = 1 tile and the
                    // center tile.
                    if (Singleton<TiledObjectsManager>.Instance.TryGetBuildableTile(vectorArray[i], out buildable))
                    {
                        AddPlannedTile(buildable);
                    }
                    if (Singleton<TiledObjectsManager>.Instance.TryGetBuildableTile(Utils.SetW(vectorArray[i], 1f), out buildable))
                    {
                        AddPlannedTile(buildable);
                    }
                    if (Singleton<TiledObjectsManager>.Instance.TryGetCenterBuildalbeTile(vectorArray[i], out buildable))
                    {
                        AddPlannedTile(buildable);
                    }
                }

                GameMessagePanelUI.Instance.HidePanel();

                totalCost = 0f;
                if (economyEnabled)
                {
                    // For example, planned objects costing 100 and 50 plus planned tiles costing
                    // 25 give a totalCost of 175.
                    totalCost = GetTotalCost(plannedObjects) + GetTotalCost(Singleton<TiledObjectsManager>.Instance.GetTileablesFromBuildables(plannedTiles));
                }
                // Affordability is checked even when the cost is 0.
                canAfford = Singleton<EconomyController>.Instance.CanAffordObject(totalCost);

                string plannedMessage = "";
                for (int i = 0; i < plannedObjects.Count; i++)
                {
                    ISpecialPlanned specialPlanned = plannedObjects[i] as ISpecialPlanned;
                    // Special planned objects get a legality check only when the total is
                    // affordable; IsPlannedLegal may write a reason into plannedMessage.
                    if (specialPlanned != null && canAfford)
                    {
                        plannedObjects[i].overlay.SetPlacementOverlayColor(specialPlanned.IsPlannedLegal(ref plannedMessage) ? legalColor : notLegalColor, true, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.spriteDefault);
                    }
                    else
                    {
                        plannedObjects[i].overlay.SetPlacementOverlayColor(canAfford ? legalColor : notLegalColor, true, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.spriteDefault);
                    }
                }

                for (int i = 0; i < plannedTiles.Count; i++)
                {
                    // Tiles are tinted only while they are still Planned.
                    Singleton<TileRenderManager>.Instance.ColorBuildableTile(plannedTiles[i], canAfford ? legalColor : notLegalColor, buildable => buildable.BuildStatus == Enums.ConstructionType.Planned);
                }

                if (draggerManager != null)
                {
                    string draggerText;
                    // A positive cost shows the formatted total if it is affordable, or a
                    // localized warning if not. A zero cost shows plannedMessage instead, which
                    // stays empty unless a legality check set it.
                    if (totalCost > 0f)
                    {
                        draggerText = canAfford ? Utils.GetCurrencyFormat(totalCost, "C0") : LocalizationManager.GetLocalizedValue("PlacementController.cs.key.5");
                    }
                    else
                    {
                        draggerText = plannedMessage;
                    }
                    draggerManager.SetDraggerSpriteColor(selectionColor);
                    draggerManager.UpdatePlannedDragger(mousePosition, new Vector2(startPos.x - endPos.x, startPos.y - endPos.y), snapOffset, nodeSize, draggerText);
                }

                yield return null;

                if (Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Escape) || !Singleton<BuildingController>.Instance.BuildPlannedMode)
                {
                    HidePlannedOverlays();
                    isAnchoredLeftClick = false;
                    PlacementUtils.DisableDragger();
                    GameMessagePanelUI.Instance.HidePanel();
                    break;
                }

                bool dragReleased = GameSettingManager.AlternativeDrag && Input.GetMouseButtonDown(0) || !GameSettingManager.AlternativeDrag && Input.GetMouseButtonUp(0);
                if (!dragReleased)
                {
                    continue;
                }

                if (Utils.IsMouseOverGameObject(false))
                {
                    isAnchoredLeftClick = false;
                    ExitPlannedMode();
                    break;
                }

                if (draggerManager == null)
                {
                    break;
                }

                endPos = mousePosition;
                // Nothing is built when the total is unaffordable, and the drag just ends. When
                // affordable, objects and tiles are handed to construction and totalCost is paid
                // at the release position.
                if (canAfford)
                {
                    Singleton<BuildingController>.Instance.BuildPlannedObjects(plannedObjects);
                    Singleton<ConstructionController>.Instance.ConvertPlannedTilesForConstruction(plannedTiles);
                    Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.RemoveObject, false, 1f, 1f, false);
                    Singleton<EconomyController>.Instance.PayForConstruction(totalCost, endPos);
                }
                PlacementUtils.DisableDragger();
                // Only the object tints are cleared here.
                HideAllOverlayFromList(plannedObjects);
                isAnchoredLeftClick = false;
            }

            yield return null;
        }
    }
    #endregion

    #region World Notifications
    /// <summary>
    /// Tracks which world notification the mouse is over and shows its text in the hover panel.
    /// Once one is hovered, only leaving its hitbox releases it, and other notifications are not
    /// tested meanwhile.
    /// </summary>
    private void CheckIfHoveringOverWorldNotification()
    {
        // Skipped during zone or pathfinding analysis and while interacting with patrols; any
        // current hover is kept as it is.
        if (Singleton<UIController>.Instance.zoneAnalysActive || Singleton<UIController>.Instance.pathfindingAnalysisActive || Singleton<UIController>.Instance.isInteractingWithPatrols)
        {
            return;
        }

        tempAllWorldNotifications = Singleton<NotificationController>.Instance.GetActiveWorldNotifications();

        if (currentHoveredWorldNotificationHandler == null)
        {
            for (int i = 0; i < tempAllWorldNotifications.Length; i++)
            {
                WorldNotificationHandler notificationHandler = tempAllWorldNotifications.array[i];
                // The first notification with data that shows on the current floor and whose
                // hitbox contains the mouse is taken.
                if (notificationHandler != null && notificationHandler.currentWorldNotificationData != null && notificationHandler.ShouldShowOnFloor(FloorManager.currentFloor) && Utils.IsPositionWithinArea(notificationHandler.Position, notificationHandler.HitBoxScaleSize, mousePosition))
                {
                    currentHoveredWorldNotificationHandler = notificationHandler;
                    HoverPanel.Instance.DisplayPanelInWorld("", currentHoveredWorldNotificationHandler.currentWorldNotificationData.Text, Color.white, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, false);
                    // Notifications with failed activity data switch to the investigate cursor,
                    // set only once.
                    if (!worldNotificationHoverCursorIconSet && currentHoveredWorldNotificationHandler.currentWorldNotificationData.FailedActivityData != null)
                    {
                        Singleton<UIController>.Instance.SetInvestigateCursor();
                        worldNotificationHoverCursorIconSet = true;
                    }
                    break;
                }
            }

            if (currentHoveredWorldNotificationHandler == null)
            {
                // The hover panel is hidden only when no object hover is using it.
                if (currentHoveredObject == null && HoverPanel.Instance.IsDisplayedInWorld)
                {
                    HoverPanel.Instance.HidePanel();
                }
                if (worldNotificationHoverCursorIconSet)
                {
                    Singleton<UIController>.Instance.SetNormalCursor();
                    worldNotificationHoverCursorIconSet = false;
                }
            }
        }
        else if (!Utils.IsPositionWithinArea(currentHoveredWorldNotificationHandler.Position, currentHoveredWorldNotificationHandler.HitBoxScaleSize, mousePosition))
        {
            if (currentHoveredObject == null && HoverPanel.Instance.IsDisplayedInWorld)
            {
                HoverPanel.Instance.HidePanel();
            }
            currentHoveredWorldNotificationHandler = null;
            if (worldNotificationHoverCursorIconSet)
            {
                Singleton<UIController>.Instance.SetNormalCursor();
                worldNotificationHoverCursorIconSet = false;
            }
        }
    }
    #endregion

    #region Copy Building
    /// <summary>
    /// Starts placing a copy of what is under the mouse. It copies the first object found that is
    /// neither a room nor a queue point, or else the tile there. Variation settings are copied into
    /// VariationsHandler before spawning, so the copy matches size, quality, variation, color and
    /// rotation.
    /// </summary>
    public void CopyHoveredBuilding()
    {
        // Maps a tile type to the structure to spawn and carries its quality over; tile types not
        // listed spawn nothing.
        void SpawnObjectFromTileable(ITileable tileable)
        {
            VariationsHandler.CurrentVariationQualityType = (Enums.QualityType)tileable.Quality;
            switch (tileable.TileType)
            {
                case Enums.TileType.Floor:
                    Singleton<BuildingController>.Instance.SpawnStructure(Enums.StructureType.TerminalFoundation);
                    break;
                case Enums.TileType.Wall:
                    Singleton<BuildingController>.Instance.SpawnStructure(Enums.StructureType.TerminalWall);
                    break;
                case Enums.TileType.Taxiway:
                    Singleton<BuildingController>.Instance.SpawnStructure(Enums.StructureType.Taxiway, Enums.ThreeStepScale.Small, (Enums.QualityType)tileable.Quality, 0);
                    break;
                case Enums.TileType.Sidewalk:
                    Singleton<BuildingController>.Instance.SpawnStructure(Enums.StructureType.SideWalk);
                    break;
                case Enums.TileType.Tarmac:
                    Singleton<BuildingController>.Instance.SpawnStructure(Enums.StructureType.Tarmac, Enums.ThreeStepScale.Small, (Enums.QualityType)tileable.Quality, 0);
                    break;
                case Enums.TileType.FlowerBed:
                    Singleton<BuildingController>.Instance.SpawnStructure(Enums.StructureType.FlowerBed, Enums.ThreeStepScale.Small, (Enums.QualityType)tileable.Quality, 0);
                    break;
                case Enums.TileType.Fence:
                    Singleton<BuildingController>.Instance.SpawnStructure(Enums.StructureType.Fence);
                    break;
                case Enums.TileType.Pond:
                    Singleton<BuildingController>.Instance.SpawnStructure(Enums.StructureType.Pond);
                    break;
            }
        }

        // Uses the same UI, build and connection guards as a left click.
        if (Utils.IsMouseOverGameObject(false) || ObjectPlacementController.hasAttemptedBuild || Singleton<ConnectionLineController>.Instance.ConnectionAttempted)
        {
            return;
        }

        // Outside color mode and without shift, panels and the multi-selection close first.
        if (!Singleton<UIController>.Instance.colorModeActive && !Singleton<PlayerInputController>.Instance.IsHoldingDownShift())
        {
            Singleton<UIController>.Instance.HideAllPanels();
            HideMultipleSelection();
        }

        List<PlaceableObject> objectsAtMouse = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVector<PlaceableObject>(Utils.ToVector3(mousePosition, FloorManager.currentFloor));
        for (int i = 0; i < objectsAtMouse.Count; i++)
        {
            PlaceableObject placeableObject = objectsAtMouse[i];
            // Rooms and queue points are skipped, so the object on or under them is copied
            // instead.
            if (placeableObject is PlaceableRoom || placeableObject is QueuePointModel)
            {
                continue;
            }

            VariationsHandler.CurrentVariationSizeType = placeableObject.objectSize;
            VariationsHandler.CurrentVariationQualityType = placeableObject.objectQuality;
            VariationsHandler.currentVariationIndex = placeableObject.variationIndex;
            VariationsHandler.setVariationsColor = true;
            VariationsHandler.currentVariationColor = placeableObject.GetFirstColorableSpriteColor();
            VariationsHandler.setVariationsRotation = false;
            // The z rotation is rounded to whole degrees; for example, 89.6 becomes 90.
            VariationsHandler.currentVariationRotation = Mathf.RoundToInt(placeableObject.Rotation.eulerAngles.z);

            PlaceableItem item = placeableObject as PlaceableItem;
            if (item != null)
            {
                // Conveyor belts are spawned directly as items. Other items are wrapped in a
                // one-item template and spawned through the template path.
                if (item is ConveyorBeltModel)
                {
                    Singleton<BuildingController>.Instance.SpawnItem(item.itemType);
                    VariationsHandler.setVariationsColor = false;
                    VariationsHandler.setVariationsRotation = false;
                    return;
                }

                Template itemTemplate;
                Singleton<TemplateController>.Instance.TryGetTemplateFromItemList(new List<PlaceableObject> { item }, new List<ITileable>(), out itemTemplate);
                Singleton<TemplateController>.Instance.ActivateDeactivateTemplatePicker(false);
                Singleton<TemplateController>.Instance.SpawnTemplate(itemTemplate);
                return;
            }

            PlaceableStructure structure = placeableObject as PlaceableStructure;
            if (structure != null)
            {
                // Taxiway nodes and roads are spawned by structure type; other structures go
                // through a one-structure template.
                if (structure is TaxiwayNodeModel || structure is PlaceableRoad)
                {
                    Singleton<BuildingController>.Instance.SpawnStructure(structure.structureType);
                    VariationsHandler.setVariationsColor = false;
                    VariationsHandler.setVariationsRotation = false;
                    return;
                }

                Template structureTemplate;
                Singleton<TemplateController>.Instance.TryGetTemplateFromItemList(new List<PlaceableObject> { structure }, new List<ITileable>(), out structureTemplate);
                Singleton<TemplateController>.Instance.ActivateDeactivateTemplatePicker(false);
                Singleton<TemplateController>.Instance.SpawnTemplate(structureTemplate);
                return;
            }
        }

        // With no copyable object, tiles are tried on the w = 1 layer first, then w = 0, then the
        // center tile, all at rounded coordinates.
        ITileable tileable;
        if (Singleton<TiledObjectsManager>.Instance.TryGetTileable(Utils.RoundVectorToInt(Utils.ToVector4(mousePosition, FloorManager.currentFloor, 1f)), out tileable))
        {
            SpawnObjectFromTileable(tileable);
        }
        else if (Singleton<TiledObjectsManager>.Instance.TryGetTileable(Utils.RoundVectorToInt(Utils.ToVector4(mousePosition, FloorManager.currentFloor, 0f)), out tileable))
        {
            SpawnObjectFromTileable(tileable);
        }
        else if (Singleton<TiledObjectsManager>.Instance.TryGetCenterTile(Utils.RoundVectorToInt(Utils.ToVector4(mousePosition, FloorManager.currentFloor, 0f)), out tileable))
        {
            SpawnObjectFromTileable(tileable);
        }

        // Reset after tile spawning, or when nothing was found.
        VariationsHandler.setVariationsColor = false;
        VariationsHandler.setVariationsRotation = false;
    }
    #endregion

    #region Click Helpers
    /// <summary>
    /// Area test of the shared mouse position against the first hitbox at the object's world
    /// position.
    /// </summary>
    private bool WasObjectSimplyClicked(GameWorldClickData gameWorldClickData)
    {
        return Utils.IsPositionWithinArea(gameWorldClickData.worldPosition, gameWorldClickData.hitboxes[0], mousePosition);
    }

    /// <summary>
    /// Rotated hit test. Objects more than 20 units from the mouse are rejected before the
    /// rectangle test; for example, an object at (0,0) with the mouse at (25,0) returns false at
    /// once.
    /// </summary>
    private bool WasObjectComplexlyClicked(GameWorldClickData gameWorldClickData)
    {
        if (Utils.GetDistance2D(gameWorldClickData.worldPosition, mousePosition) > 20f)
        {
            return false;
        }
        return Utils.IsPointWithinRectangle(gameWorldClickData.worldPosition, gameWorldClickData.hitboxes[0], gameWorldClickData.rotation, mousePosition);
    }

    /// <summary>
    /// Removes the placement overlay from each object, skipping null entries.
    /// </summary>
    private void HideAllOverlayFromList(List<PlaceableObject> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            PlaceableObject placeableObject = list[i];
            if (placeableObject != null)
            {
                placeableObject.overlay.TogglePlacementOverlay(false, false);
            }
        }
    }

    /// <summary>
    /// Clears all buckets and refills them by type: people in 0, assets in 1, placeable items in 2,
    /// aircraft in 3, vehicles in 4, rooms in 5 and other placeable objects in 6. Types are tested
    /// in the order person, asset, vehicle, aircraft, item, room, placeable object, so an object
    /// matching several goes to its first match.
    /// </summary>
    private void SortClickableObjects()
    {
        for (int i = 0; i < allClickableObjectsSorted.Count; i++)
        {
            allClickableObjectsSorted[i].Clear();
        }

        // ToArray iterates over a copy of the registry values.
        foreach (IGameWorldClickHandler clickHandler in allClickableObjects.Values.ToArray())
        {
            if (clickHandler == null)
            {
                continue;
            }

            if (clickHandler is PersonController)
            {
                allClickableObjectsSorted[0].Add(clickHandler);
            }
            else if (clickHandler is AssetController)
            {
                allClickableObjectsSorted[1].Add(clickHandler);
            }
            else if (clickHandler is VehicleController)
            {
                allClickableObjectsSorted[4].Add(clickHandler);
            }
            else if (clickHandler is AircraftController)
            {
                allClickableObjectsSorted[3].Add(clickHandler);
            }
            else if (clickHandler is PlaceableItem)
            {
                allClickableObjectsSorted[2].Add(clickHandler);
            }
            else if (clickHandler is PlaceableRoom room)
            {
                if (room.roomType == Enums.RoomType.Bathroom)
                {
                    // Bathrooms are inserted at the front so they are hit-tested before other
                    // rooms.
                    allClickableObjectsSorted[5].Insert(0, clickHandler);
                }
                else
                {
                    allClickableObjectsSorted[5].Add(clickHandler);
                }
            }
            else if (clickHandler is PlaceableObject)
            {
                allClickableObjectsSorted[6].Add(clickHandler);
            }
        }
    }

    /// <summary>
    /// Right-click variant: only PlaceableObjects are bucketed, with option objects in 1 ahead of
    /// plain right-clickable ones in 2. All other objects are left out.
    /// </summary>
    private void SortRightClickableObjects()
    {
        for (int i = 0; i < allClickableObjectsSorted.Count; i++)
        {
            allClickableObjectsSorted[i].Clear();
        }

        foreach (IGameWorldClickHandler clickHandler in allClickableObjects.Values.ToArray())
        {
            PlaceableObject placeableObject = clickHandler as PlaceableObject;
            if (placeableObject != null)
            {
                if (placeableObject.HasOptions())
                {
                    allClickableObjectsSorted[1].Add(clickHandler);
                }
                else if (placeableObject.IsRightClickable)
                {
                    allClickableObjectsSorted[2].Add(clickHandler);
                }
            }
        }
    }
    #endregion

    #region Multi Selection
    /// <summary>
    /// Removes the highlight from every member, then empties the list.
    /// </summary>
    public void HideMultipleSelection()
    {
        for (int i = 0; i < multipleSelected.Count; i++)
        {
            multipleSelected[i].HighlightSelected(false);
        }
        multipleSelected.Clear();
    }

    /// <summary>
    /// Returns the members as T only when more than one is selected and the anchor is a T.
    /// Cast&lt;T&gt; throws if a later member is not a T.
    /// </summary>
    public bool TryGetMultipleSelectedOfType<T>(out T[] selectables)
    {
        if (multipleSelected.Count > 1 && multipleSelected[0] is T)
        {
            selectables = multipleSelected.Cast<T>().ToArray();
            return true;
        }
        selectables = null;
        return false;
    }

    /// <summary>
    /// A single selected object does not count as a multi-selection.
    /// </summary>
    public bool IsMultipleSelected()
    {
        return multipleSelected.Count > 1;
    }
    #endregion

    #region Selecting
    /// <summary>
    /// Dispatches by concrete type to fill the highlight fields and optionally load a panel. It
    /// returns shouldLoadPanel for vehicles, items and structures, and true for people, assets,
    /// aircraft, rooms and any other type. The left-click path stores the result as panelLoaded.
    /// </summary>
    private bool SelectClickableObject(IGameWorldClickHandler clickableObject, bool shouldLoadPanel)
    {
        // Reset on every call, so only a hangar selection suppresses the highlight.
        ignoreSelectionCanvas = false;

        if (clickableObject is PersonController person)
        {
            SelectPerson(person, shouldLoadPanel);
        }
        else if (clickableObject is AssetController asset)
        {
            SelectAsset(asset, shouldLoadPanel);
        }
        else if (clickableObject is VehicleController vehicle)
        {
            return SelectVehicle(vehicle, shouldLoadPanel);
        }
        else if (clickableObject is AircraftController aircraft)
        {
            SelectAircraft(aircraft, shouldLoadPanel);
        }
        else if (clickableObject is PlaceableItem item)
        {
            return SelectItem(item, shouldLoadPanel);
        }
        else if (clickableObject is PlaceableRoom room)
        {
            return SelectRoom(room, shouldLoadPanel);
        }
        else if (clickableObject is PlaceableStructure structure)
        {
            return SelectStructure(structure, shouldLoadPanel);
        }

        return true;
    }

    private void SelectPerson(PersonController person, bool shouldLoadPanel)
    {
        selectedObject = person.gameObject;
        selectedTransformToFollow = person;
        selectionImageCanvasSize = person.GetGameWorldClickData().hitboxes[0];
        shouldFollow = true;
        selectedLayerName = "SpriteOverlay";
        selectedLayerOrder = -10;
        selectionImageColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.selectionCanvasColor;
        selectionImageType = Enums.SelectionImage.Circle;

        if (!shouldLoadPanel)
        {
            return;
        }

        // Loads the passenger, employee or contractor panel; other person types load nothing.
        if (person is PassengerController passenger)
        {
            PassengerUI.Instance.LoadPanel(passenger);
        }
        else if (person is EmployeeController employee)
        {
            EmployeeUI.Instance.LoadPanel(employee);
        }
        else if (person is ContractorController contractor)
        {
            EmployeeUI.Instance.LoadPanel(contractor);
        }
    }

    private void SelectAsset(AssetController asset, bool shouldLoadPanel)
    {
        selectedObject = asset.gameObject;
        selectedTransformToFollow = asset;
        selectionImageCanvasSize = asset.GetGameWorldClickData().hitboxes[0];
        shouldFollow = true;
        selectedLayerName = "SpriteOverlay";
        selectedLayerOrder = -100;
        selectionImageColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.selectionCanvasColor;
        selectionImageType = Enums.SelectionImage.Circle;

        // Only transportable assets have a panel.
        if (shouldLoadPanel && asset is TransportableAssetController transportableAsset)
        {
            AssetUI.Instance.LoadPanel(transportableAsset);
        }
    }

    private bool SelectVehicle(VehicleController vehicle, bool shouldLoadPanel)
    {
        selectedObject = vehicle.gameObject;
        selectedTransformToFollow = vehicle;
        // The highlight box is 2.25 times the absolute boundary size; for example, a boundary of
        // (2, 1) gives (4.5, 2.25).
        selectionImageCanvasSize = new Vector2(Mathf.Abs(vehicle.VehicleBoundarySize.x) * 2.25f, Mathf.Abs(vehicle.VehicleBoundarySize.y) * 2.25f);
        shouldFollow = true;
        selectedLayerName = "VehicleBelow";
        selectedLayerOrder = -10;
        selectionImageColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.selectionCanvasColor;
        selectionImageType = Enums.SelectionImage.Square;

        if (shouldLoadPanel)
        {
            ObjectPanelUI.Instance.LoadPanel(vehicle);
        }
        return shouldLoadPanel;
    }

    private void SelectAircraft(AircraftController aircraft, bool shouldLoadPanel)
    {
        selectedObject = aircraft.gameObject;
        selectedTransformToFollow = aircraft;
        selectionImageCanvasSize = aircraft.GetGameWorldClickData().hitboxes[0];
        shouldFollow = true;
        selectedLayerName = "Aircraft";
        selectedLayerOrder = -10;
        selectionImageColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.selectionCanvasColor;
        selectionImageType = Enums.SelectionImage.Circle;

        if (shouldLoadPanel)
        {
            FlightInformationDisplayUI.Instance.LoadPanel(aircraft);
        }
    }

    private bool SelectItem(PlaceableItem item, bool shouldLoadPanel)
    {
        selectedObject = item.gameObject;
        // Also registers the item with PlacementUtils as the selected object.
        PlacementUtils.SetSelectedObject(item);
        selectedTransformToFollow = item;
        selectionImageCanvasSize = item.objectGridSize;
        shouldFollow = false;
        // Items above floor 0 use their own sprite layer; other items use the Zones layer.
        selectedLayerName = item.Floor > 0 ? item.GetSpriteLayer() : "Zones";
        selectedLayerOrder = -100;
        selectionImageColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.selectionCanvasColor;
        selectionImageType = Enums.SelectionImage.Square;

        if (shouldLoadPanel)
        {
            ObjectPanelUI.Instance.LoadPanel((PlaceableObject)item);
        }
        return shouldLoadPanel;
    }

    private bool SelectRoom(PlaceableRoom room, bool shouldLoadPanel)
    {
        // The room is recolored by its type, and the highlight uses the room type color at full
        // opacity.
        room.SetColorAccordingToType(room.roomType);
        selectedObject = room.gameObject;
        selectedTransformToFollow = room;
        selectionImageCanvasSize = room.objectGridSize;
        shouldFollow = false;
        selectedLayerName = room.Floor > 0 ? room.GetSpriteLayer() : "AboveObjects";
        selectedLayerOrder = -100;
        selectionImageColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetRoomColorByTypeAndOpacity(room.roomType, 1f);
        selectionImageType = Enums.SelectionImage.Square;

        if (shouldLoadPanel)
        {
            ObjectPanelUI.Instance.LoadPanel((PlaceableObject)room);
        }
        // Always returns true, even when no panel was loaded.
        return true;
    }

    private bool SelectStructure(PlaceableStructure structure, bool shouldLoadPanel)
    {
        selectedObject = structure.gameObject;
        // Aircraft hangars keep the previous highlight fields and set ignoreSelectionCanvas, so
        // callers skip the highlight.
        ignoreSelectionCanvas = structure.structureType == Enums.StructureType.AircraftHangar;

        if (!ignoreSelectionCanvas)
        {
            selectedTransformToFollow = structure;
            selectionImageCanvasSize = structure.objectGridSize;
            shouldFollow = false;
            selectedLayerName = "BelowStructures";
            selectedLayerOrder = -2;
            selectionImageColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.selectionCanvasColor;
            selectionImageType = Enums.SelectionImage.Square;
        }

        if (shouldLoadPanel)
        {
            ObjectPanelUI.Instance.LoadPanel((PlaceableObject)structure);
        }
        return shouldLoadPanel;
    }
    #endregion

    #region Clickable Objects Registry
    /// <summary>
    /// Registers by ReferenceID. A second object with the same ID is ignored, and the first one
    /// stays.
    /// </summary>
    public void AddClickableObjectToList(IGameWorldClickHandler clickableObject)
    {
        if (!allClickableObjects.ContainsKey(clickableObject.ReferenceID))
        {
            allClickableObjects.Add(clickableObject.ReferenceID, clickableObject);
        }
    }

    /// <summary>
    /// Removes by ID, whichever object was stored under it.
    /// </summary>
    public void RemoveClickableObjectFromList(IGameWorldClickHandler clickableObject)
    {
        allClickableObjects.Remove(clickableObject.ReferenceID);
    }

    /// <summary>
    /// Empties the registry; the buckets keep their contents until the next sort.
    /// </summary>
    public void ClearClickableObjectsList()
    {
        allClickableObjects.Clear();
    }
    #endregion
}
