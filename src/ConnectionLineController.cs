/*
 * Draws and manages connection lines between placeable objects and the mouse, and runs the
 * interactive flow that picks a connection target under the cursor. Static lines (curves and
 * radius rings) are spawned under one child container and stay there until everything is
 * destroyed. Moving lines live under a second container whose children stay index-aligned with
 * movingConnectionLinesAnchorPoints, and a coroutine started in Start repositions them every frame
 * from those pairs. A separate single LineRenderer on this object follows the cursor while
 * UpdateAttachmentLine runs. AttemptConnectToConnectableObject checks each frame which object is
 * under the mouse, recolours lines green or red and shows feedback, then connects on left click or
 * stops on right click or Escape.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConnectionLineController : Singleton<ConnectionLineController>
{
    /// <summary>
    /// The component's own LineRenderer, used only for the single cursor-following attachment line;
    /// spawned lines are separate prefab instances.
    /// </summary>
    private LineRenderer lineRenderer;

    private Transform staticConnectionLinesTransform;
    private Transform movingConnectionLinesTransform;
    /// <summary>
    /// One entry per child of movingConnectionLinesTransform, in the same order: slot 0 is the
    /// start anchor and slot 1 the end anchor. A null slot is never repositioned by the update
    /// coroutine, so that end keeps its spawn position; an entry with both slots null is queued for
    /// destruction.
    /// </summary>
    private List<ITransform[]> movingConnectionLinesAnchorPoints;
    /// <summary>
    /// Kept as float because the curve loop steps by 1 / lineVertexCount; 12 gives steps of about
    /// 0.083.
    /// </summary>
    public float lineVertexCount = 12f;
    public float lineOffsetStrength = 2f;

    public GameObject connectionLinePrefab;
    /// <summary>
    /// Assigned as a prefab, then replaced in Awake by a scene instance whose ObjectAsITransform
    /// serves as the end anchor of mouse-following lines.
    /// </summary>
    public GameObject mouseAsITransform;

    public List<PlaceableObject> currentlyColoredObjects = new List<PlaceableObject>();

    /// <summary>
    /// While true, the update coroutine overwrites the start and end colours of every live moving
    /// line with movingColor each frame; only DestroyAllConnectionLines sets it back to false.
    /// </summary>
    private bool changeMovingColor;
    private Color movingColor;

    /// <summary>
    /// Lines found with both anchors null during one update pass, keyed by their child index at
    /// that time; filled and emptied within a single pass of UpdateMovingConnectionsLines.
    /// </summary>
    Dictionary<int, GameObject> movingConnectionLinesToDestroy;

    public bool IsEnabled { get; set; }
    public bool ConnectionAttempted { get; set; }

    private void Awake()
    {
        base.Awake();
        this.IsEnabled = false;
        this.lineRenderer = this.transform.GetComponent<LineRenderer>();
        // Both child containers must exist under this object with these exact names, or Find
        // returns null and the .transform access throws.
        this.staticConnectionLinesTransform = base.transform.Find("StaticConnectionLines").transform;
        this.movingConnectionLinesTransform = base.transform.Find("MovingConnectionLines").transform;
        this.movingConnectionLinesAnchorPoints = new List<ITransform[]>();
        this.movingConnectionLinesToDestroy = new Dictionary<int, GameObject>();

        this.lineRenderer.sortingLayerName = "Weather";
        // The attachment line starts red, the same colour used when no legal target is under the
        // cursor.
        this.SetColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
        this.lineRenderer.enabled = false;

        // Instantiate with no parent places the copy at the scene root, so setting its
        // localPosition later is the same as setting its world position. It stays inactive until a
        // mouse-following line is spawned and is hidden again by DestroyAllConnectionLines.
        this.mouseAsITransform = GameObject.Instantiate(mouseAsITransform);
        this.mouseAsITransform.SetActive(false);
    }

    // Start is called before the first frame update
    void Start()
    {
        // This coroutine never exits, so moving lines follow their anchors for the lifetime of the
        // component.
        this.StartCoroutine(this.UpdateMovingConnectionsLines());
    }

    /// <summary>
    /// Pins point 0 at the given position and starts UpdateAttachmentLine, which sets IsEnabled and
    /// drags point 1 with the mouse until DisableConnectionLine clears IsEnabled.
    /// </summary>
    public void EnableConnectionLine(Vector3 inputAnchorPosition)
    {
        this.ConnectionAttempted = true;
        this.lineRenderer.SetPosition(0, inputAnchorPosition);
        this.lineRenderer.enabled = true;
        this.StartCoroutine(this.UpdateAttachmentLine());
    }

    /// <summary>
    /// Clearing IsEnabled is what ends the UpdateAttachmentLine loop on its next frame, which then
    /// zeroes both points.
    /// </summary>
    public void DisableConnectionLine()
    {
        this.IsEnabled = false;
        this.lineRenderer.enabled = false;
        this.ResetAllColoredObjects();
    }

    public void SetColor(Color color)
    {
        // Start and end get the same colour, so the line has no gradient; the colour is passed
        // through Utils.Opacity with 0.75.
        this.lineRenderer.startColor = Utils.Opacity(color, 0.75f);
        this.lineRenderer.endColor = Utils.Opacity(color, 0.75f);
    }

    public void SetMovingColor(Color color)
    {
        // Nothing is recoloured here; UpdateMovingConnectionsLines applies the colour to all
        // moving lines on its next pass.
        this.movingColor = color;
        this.changeMovingColor = true;
    }

    public void ResetConnectionAttempt()
    {
        this.ConnectionAttempted = false;
    }

    public void RestartConnectionAttempt()
    {
        this.ConnectionAttempted = true;
    }

    public void ResetConnectionLine()
    {
        // Hides the attachment line, switches off the coloured objects' overlays and clears
        // ConnectionAttempted in one call.
        this.DisableConnectionLine();
        this.ResetConnectionAttempt();
    }

    // STATIC DRAW LINE
    public void SpawnStaticConnectionLine(Vector3 anchorPoint, Vector3 targetPoint, Color color, float lineThickness = 0.5f, bool useDirectionArrowMaterial = false, bool tileMaterial = false)
    {
        LineRenderer currentLine = GameObject.Instantiate(this.connectionLinePrefab, this.staticConnectionLinesTransform).GetComponent<LineRenderer>();

        List<Vector3> linePathVertexPos = new List<Vector3>();

        // Creating a midpoint which is the middle between both, and is offset upwards based on the distance between
        // the given source and destination positions
        float lineLength = Vector2.Distance(anchorPoint, targetPoint);
        // Distance is measured in x and y only, since both points are converted to Vector2.
        float lineOffset = lineLength / lineOffsetStrength;

        // Example: anchor (0,0,0) and target (4,0,0) give length 4, offset 2 and a midpoint of
        // (2,2,0).
        Vector3 linePathMidPoint = Vector3.Lerp(anchorPoint, targetPoint, 0.5f) + new Vector3(0, lineOffset, 0);

        // Creating the line point positions using the above start, mid and target points
        for (float i = 0; i <= 1f; i += (1 / lineVertexCount))
        {
            // Two-stage interpolation traces a quadratic Bezier curve with the raised midpoint as
            // its control point. With the example above at i = 0.5: pos1 = (1,1), pos2 = (3,1),
            // pos3 = (2,1), so the curve peaks at half the control point's height.
            Vector3 pos1 = Vector3.Lerp(anchorPoint, linePathMidPoint, i);
            Vector3 pos2 = Vector3.Lerp(linePathMidPoint, targetPoint, i);

            Vector3 pos3 = Vector3.Lerp(pos1, pos2, i);
            // Every vertex gets z = -0.1 whatever the inputs' z; the vertex count comes from how
            // many float steps stay at or below 1, nominally lineVertexCount + 1.
            linePathVertexPos.Add(pos3.SetZ(-0.1f));
        }

        // Assigning them to the line renderer
        currentLine.positionCount = linePathVertexPos.Count;
        // positionCount is set from the list first so the renderer holds exactly the generated
        // vertices when SetPositions copies them.
        currentLine.SetPositions(linePathVertexPos.ToArray());

        // Assigning the color
        currentLine.sortingLayerName = "Weather";
        // This is the only spawned line given an explicit sorting order in this class.
        currentLine.sortingOrder = 10;
        currentLine.startColor = Utils.Opacity(color, 0.7f);
        currentLine.endColor = Utils.Opacity(color, 0.7f);
        currentLine.startWidth = lineThickness;
        currentLine.endWidth = lineThickness;

        if (useDirectionArrowMaterial)
        {
            // Tiling is only applied together with the arrow material; otherwise the texture mode
            // stays as the prefab has it.
            if (tileMaterial)
            {
                currentLine.textureMode = LineTextureMode.Tile;
            }
            currentLine.material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.directionArrow;
        }
    }

    public void SpawnRadius(Vector3 anchorPoint, Color color, float radius, int segments, float width)
    {
        LineRenderer currentLine = GameObject.Instantiate(this.connectionLinePrefab, this.staticConnectionLinesTransform).GetComponent<LineRenderer>();
        // Without cap vertices and with loop set below, the last segment joins back to the first,
        // so segments is both the vertex count and the number of sides of the ring.
        currentLine.numCapVertices = 0;
        currentLine.widthMultiplier = width;

        // positionCount must match the array from Utils.GetRadius before SetPositions is called.
        currentLine.positionCount = segments;
        currentLine.SetPositions(Utils.GetRadius(anchorPoint, radius, segments));
        currentLine.sortingLayerName = "Weather";
        currentLine.startColor = Utils.Opacity(color, 0.5f);
        currentLine.endColor = Utils.Opacity(color, 0.5f);
        currentLine.loop = true;
    }

    // MOVING DRAW LINE
    /// <summary>
    /// Spawns a moving connection line, anchored from the ITransforms' positions. Can be refreshed with the color of line arguement
    /// Accepts an ITransform interface which is the parent, as well as its target point which should ONLY BE OFFSET DOWNWARDS and SIMPLE.
    /// Targets in this context would be a vehicle that wants to connect to a stand, for example, which should not be capable of moving.
    /// </summary>
    public void SpawnMovingConnectionLine(ITransform anchorPoint, ITransform targetPoint, Color color)
    {
        // Instantiating with a parent appends the line as the last child, matching the pair
        // appended to the end of the anchor list below, so child index and list index stay
        // aligned.
        LineRenderer currentLine = GameObject.Instantiate(this.connectionLinePrefab, this.movingConnectionLinesTransform).GetComponent<LineRenderer>();

        // These are only the spawn positions; from the next update pass both ends follow their
        // ITransforms with z set to -0.2.
        currentLine.SetPosition(0, anchorPoint.Position);
        currentLine.SetPosition(1, targetPoint.Position);
        currentLine.startWidth = 0.25f;
        currentLine.endWidth = 0.25f;
        currentLine.sortingLayerName = "Weather";
        currentLine.startColor = Utils.Opacity(color, 0.5f);
        currentLine.endColor = Utils.Opacity(color, 0.5f);

        this.movingConnectionLinesAnchorPoints.Add(new ITransform[] { anchorPoint, targetPoint });
    }

    public void SpawnMouseMovingConnectionLine(ITransform anchorPoint, Color color)
    {
        // The mouse proxy is activated and used as the target, so the update coroutine drags the
        // line's end with the cursor.
        this.ConnectionAttempted = true;
        this.mouseAsITransform.SetActive(true);
        this.SpawnMovingConnectionLine(anchorPoint, mouseAsITransform.GetComponent<ObjectAsITransform>(), color);
    }

    public void SpawnMovingConnectionLineWithStaticAnchorPoint(Vector3 anchorPoint, ITransform targetPoint, Color color, int index = -1)
    {
        // Point 0 stays at the given Vector3 because the pair stores null in slot 0; only the
        // target end is moved by the update coroutine. The line tapers from width 0.25 to 0.1 and
        // fades from 0.5 to 0.05 opacity unless SetMovingColor later overrides both colours.
        this.ConnectionAttempted = true;
        GameObject spawnedObject = GameObject.Instantiate(this.connectionLinePrefab, this.movingConnectionLinesTransform);

        // Reordering siblings here moves this line to index; its anchor pair is inserted at the
        // same index below so the two lists agree.
        if (index != -1)
        {
            spawnedObject.transform.SetSiblingIndex(index);
        }
        LineRenderer currentLine = spawnedObject.GetComponent<LineRenderer>();

        currentLine.SetPosition(0, anchorPoint);
        currentLine.SetPosition(1, targetPoint.Position);
        currentLine.startWidth = 0.25f;
        currentLine.endWidth = 0.1f;
        currentLine.sortingLayerName = "Weather";
        currentLine.startColor = Utils.Opacity(color, 0.5f);
        currentLine.endColor = Utils.Opacity(color, 0.05f);


        if (index != -1)
        {
            // Mathf.Min clamps the insert position to the list length so Insert never goes past
            // the end: with 3 pairs and index 5 the pair is appended at position 3.
            this.movingConnectionLinesAnchorPoints.Insert(Mathf.Min(index, this.movingConnectionLinesAnchorPoints.Count), new ITransform[] { null, targetPoint });
        }
        else
        {
            this.movingConnectionLinesAnchorPoints.Add(new ITransform[] { null, targetPoint });
        }
    }

    public void SpawnMouseMovingConnectionDirectionLineWithStaticAnchorPoint(Vector3 anchorPoint, Color color, float lineThickness, int index = -1, bool useDirectionArrowMaterial = false)
    {
        // Same fixed-start layout as SpawnMovingConnectionLineWithStaticAnchorPoint, but the end
        // is the mouse proxy, the width is uniform and the texture tiles along the line.
        this.ConnectionAttempted = true;
        this.mouseAsITransform.SetActive(true);

        GameObject spawnedObject = GameObject.Instantiate(this.connectionLinePrefab, this.movingConnectionLinesTransform);

        if (index != -1)
        {
            spawnedObject.transform.SetSiblingIndex(index);
        }
        LineRenderer currentLine = spawnedObject.GetComponent<LineRenderer>();

        // Point 0 keeps this z of -0.2; point 1 is moved by the update coroutine, which uses the
        // same z.
        currentLine.SetPosition(0, anchorPoint.SetZ(-0.2f));
        currentLine.SetPosition(1, mouseAsITransform.GetComponent<ObjectAsITransform>().Position);
        currentLine.startWidth = lineThickness;
        currentLine.endWidth = lineThickness;
        currentLine.sortingLayerName = "Weather";
        currentLine.startColor = Utils.Opacity(color, 0.5f);
        currentLine.endColor = Utils.Opacity(color, 0.5f);
        currentLine.textureMode = LineTextureMode.Tile;

        if (useDirectionArrowMaterial)
        {
            currentLine.material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.directionArrow;
        }
        else
        {
            currentLine.material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.directionArrow;
        }

        if (index != -1)
        {
            this.movingConnectionLinesAnchorPoints.Insert(Mathf.Min(index, this.movingConnectionLinesAnchorPoints.Count), new ITransform[] { null, mouseAsITransform.GetComponent<ObjectAsITransform>() });
        }
        else
        {
            this.movingConnectionLinesAnchorPoints.Add(new ITransform[] { null, mouseAsITransform.GetComponent<ObjectAsITransform>() });
        }
    }

    public void SetStaticLineColorByIndex(int index, Color color)
    {
        // Indexes children of the moving-line container; AttemptConnectToConnectableObject uses it
        // to tint the line at a given index green or red. The colour is applied as given, with no
        // Opacity adjustment.
        LineRenderer selectedLineRenderer = this.movingConnectionLinesTransform.GetChild(index).GetComponent<LineRenderer>();

        selectedLineRenderer.startColor = color;
        selectedLineRenderer.endColor = color;
    }

    // DESTROY DRAW LINE
    public void DestroyMovingConnectionLineByAnchoredTransform(ITransform anchoredTransform)
    {
        for (int i = 0; i < movingConnectionLinesTransform.childCount; i++)
        {
            // Child count and pair count can differ, for example after DestroyAllConnectionLines
            // has emptied the list while its deferred destroys are pending, so the loop stops at
            // whichever runs out first.
            if (i > movingConnectionLinesAnchorPoints.Count - 1)
            {
                break;
            }
            // Either end may match, so every line touching the transform is removed, not just the
            // first.
            if (movingConnectionLinesAnchorPoints[i][0] == anchoredTransform || movingConnectionLinesAnchorPoints[i][1] == anchoredTransform)
            {
                // The line is detached before its deferred destroy, so child indices shift in step
                // with the anchor pair removed here.
                GameObject lineObject = movingConnectionLinesTransform.GetChild(i).gameObject;
                lineObject.transform.SetParent(null);
                GameObject.Destroy(lineObject);
                movingConnectionLinesAnchorPoints.RemoveAt(i);
                // Stepping back re-checks the same index, which now holds the next pair and the
                // next child.
                i--;
            }
        }
    }

    public void DestroyAllConnectionLines()
    {
        // Destroy is deferred to the end of the frame, so the child count does not shrink while
        // this loop runs and indexing by i reaches every child.
        for (int i = 0; i < movingConnectionLinesTransform.childCount; i++)
        {
            GameObject.Destroy(movingConnectionLinesTransform.GetChild(i).gameObject);
        }
        for (int i = 0; i < staticConnectionLinesTransform.childCount; i++)
        {
            GameObject.Destroy(staticConnectionLinesTransform.GetChild(i).gameObject);
        }
        // The pair list is emptied at once while the child lines remain until the frame ends; the
        // index guard in the update coroutine keeps it from reading past the emptied list.
        this.movingConnectionLinesAnchorPoints.Clear();
        this.mouseAsITransform.SetActive(false);
        // Ends any colour override set by SetMovingColor, so lines spawned afterwards keep their
        // own colours.
        if (this.changeMovingColor)
        {
            this.changeMovingColor = false;
        }
    }

    public void ResetAllColoredObjects()
    {
        // Switches off the placement overlay of each listed object, then empties the list.
        for (int i = 0; i < currentlyColoredObjects.Count; i++)
        {
            currentlyColoredObjects[i].overlay.TogglePlacementOverlay(false);
        }
        this.currentlyColoredObjects.Clear();
    }

    IEnumerator UpdateAttachmentLine()
    {
        // IsEnabled becomes true only once this coroutine first runs, not at the
        // EnableConnectionLine call.
        this.IsEnabled = true;
        while (true)
        {
            lineRenderer.SetPosition(1, CameraController.Instance.GetWorldPosFromMousePos(0f));

            if (!IsEnabled)
            {
                break;
            }

            yield return null;
        }

        // Once the loop exits both points are zeroed, so the next EnableConnectionLine starts from
        // a clean line.
        lineRenderer.SetPosition(0, Vector3.zero);
        lineRenderer.SetPosition(1, Vector3.zero);
    }

    // Updates all moving connection lines' points
    IEnumerator UpdateMovingConnectionsLines()
    {
        while (true)
        {
            // Nothing happens while there are no moving lines, including moving the mouse proxy.
            if (movingConnectionLinesTransform.childCount > 0)
            {
                // The proxy is moved first so mouse-anchored lines below use this frame's cursor
                // position.
                this.mouseAsITransform.transform.localPosition = CameraController.Instance.GetWorldPosFromMousePos(0f);

                for (int i = 0; i < movingConnectionLinesTransform.childCount; i++)
                {
                    // Children can outnumber pairs until deferred destroys complete; this stops
                    // the pass at the last pair.
                    if (i >= movingConnectionLinesAnchorPoints.Count)
                    {
                        break;
                    }

                    if (movingConnectionLinesAnchorPoints[i][0] == null && movingConnectionLinesAnchorPoints[i][1] == null)
                    {
                        // Both anchor points are missing, i.e. the connections has been deleted but still exists in the list
                        movingConnectionLinesToDestroy.Add(i, movingConnectionLinesTransform.GetChild(i).gameObject);
                    }
                    else
                    {
                        LineRenderer lineRenderer = movingConnectionLinesTransform.GetChild(i).GetComponent<LineRenderer>();

                        // Applied every frame while the flag is set, replacing any per-line
                        // gradient such as the 0.5 to 0.05 fade of static-anchor lines.
                        if (changeMovingColor == true)
                        {
                            lineRenderer.startColor = movingColor;
                            lineRenderer.endColor = movingColor;
                        }

                        // Only non-null slots are moved; each end takes the anchor's x and y with
                        // z fixed at -0.2.
                        if (movingConnectionLinesAnchorPoints[i][0] != null)
                        {
                            // if not null, must NOT be destroyed
                            lineRenderer.SetPosition(0, new Vector3(movingConnectionLinesAnchorPoints[i][0].Position.x, movingConnectionLinesAnchorPoints[i][0].Position.y, -0.2f));
                        }
                        if (movingConnectionLinesAnchorPoints[i][1] != null)
                        {
                            // if not null, must NOT be destroyed
                            lineRenderer.SetPosition(1, new Vector3(movingConnectionLinesAnchorPoints[i][1].Position.x, movingConnectionLinesAnchorPoints[i][1].Position.y, -0.2f));
                        }
                    }
                }

                // Waiting a frame before destroying potential broken connections
                yield return null;
                foreach (var item in movingConnectionLinesToDestroy)
                {
                    // Each pair is found by its line's current sibling index and the line is
                    // detached, so later entries stay in step.
                    if (item.Value != null && item.Value.transform.parent == movingConnectionLinesTransform)
                    {
                        int currentIndex = item.Value.transform.GetSiblingIndex();
                        // The guard keeps RemoveAt from throwing when the list was emptied or
                        // shortened during the waited frame.
                        if (currentIndex < movingConnectionLinesAnchorPoints.Count)
                        {
                            movingConnectionLinesAnchorPoints.RemoveAt(currentIndex);
                        }
                        item.Value.transform.SetParent(null);
                    }
                    // Lines already destroyed during the waited frame compare equal to null under
                    // Unity's object equality and are skipped.
                    if (item.Value != null)
                    {
                        Destroy(item.Value);
                    }
                }
                // Emptied after each pass so keys from this pass cannot collide with those added
                // on the next one.
                movingConnectionLinesToDestroy.Clear();
            }

            yield return null;
        }
    }

    public void StartConnection(Enums.ConnectableObjectType connectableObjectType, IObjectConnectable connectableObject, System.Action connectionSuccessCallback)
    {
        // Both starters pass isMoving = true, so the attempt recolours lines through
        // SetMovingColor; this one keeps index -1, which shows the floating feedback text and
        // tints no line by index.
        this.StartCoroutine(this.AttemptConnectToConnectableObject(connectableObjectType, connectableObject, connectionSuccessCallback, true));
    }

    public void StartMultipleConnection(Enums.ConnectableObjectType connectableObjectType, IObjectConnectable connectableObject, System.Action connectionSuccessCallback, int index)
    {
        // With an index, the moving line at that child index is tinted with the result and no
        // feedback text is shown; confirmation audio plays only when index is 0 or below.
        this.StartCoroutine(this.AttemptConnectToConnectableObject(connectableObjectType, connectableObject, connectionSuccessCallback, true, index));
    }

    // This method will attempt to match connectable objects in the grid to the specified enum CO type, on left click - if accepted, will fire the callback
    // If not accepted, will stay open until closed or a successful connection is made
    IEnumerator AttemptConnectToConnectableObject(Enums.ConnectableObjectType connectableObjectType, IObjectConnectable connectableObject, System.Action connectionSuccessCallback, bool isMoving = false, int index = -1)
    {
        // Declared outside the loop, so the last matched reference survives frames where nothing
        // matches; isLegal is reset every frame and gates its use.
        string referenceIDToReturn = ""; // this string gets returned as the referenceID to connect to the object with

        // Also persists across frames; it is only acted on while isLegal is true.
        PlaceableObject tempConnectionObject = null; // this will get cleared once the mouse leaves the item's collider
        Color errorDisplayBackgroundColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.NotLegalOverlayColor;
        Color correctDisplayBackgroundColor = Utils.Opacity(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen, 0.75f);
        Color messageTextColor = Color.white;
        Color displayBackgroundColor = Color.white;
        string defaultNotSupportedConnectionMessage = LocalizationManager.GetLocalizedValue("ObjectPanelUI.cs.key.0");
        string defaultSupportedConnectionMessage = LocalizationManager.GetLocalizedValue("ObjectPanelUI.cs.key.1");

        while (true)
        {
            // Reset each frame, so legality reflects only what is under the cursor now.
            bool isLegal = false;
            string feedbackReason = "";

            // grab the collider from the tilemap and do checks

            List<PlaceableObject> objectsOnTile = GridController.Instance.GetListOfAllObjectsFromVector<PlaceableObject>(CameraController.Instance.GetWorldPosFromMousePos(FloorManager.currentFloor));

            // WORKAROUND : if aircraft stand, also check for objects on the floor below, since it is anchored under the structure at the top floors
            if (connectableObjectType == Enums.ConnectableObjectType.AircraftStand && FloorManager.currentFloor > 0)
            {
                // Results from floor 0 are appended after those of the current floor, so a stand
                // found below is checked too.
                objectsOnTile.AddRange(GridController.Instance.GetListOfAllObjectsFromVector<PlaceableObject>(CameraController.Instance.GetWorldPosFromMousePos(0)));
            }

            // Each matching object overwrites tempConnectionObject, referenceIDToReturn and
            // isLegal, so when several match, the last one in the list decides the result.
            for (int i = 0; i < objectsOnTile.Count; i++)
            {
                if (objectsOnTile[i] is PlaceableItem itemReference)
                {
                    switch (connectableObjectType)
                    {
                        case Enums.ConnectableObjectType.BaggageBay:
                            if (itemReference.itemType == Enums.ItemType.BaggageBay)
                            {
                                tempConnectionObject = objectsOnTile[i];
                                referenceIDToReturn = tempConnectionObject.ReferenceID;
                                if (connectableObject is BaggageClaimRoom baggageClaimRoom)
                                {
                                    // Legality depends on the bay accepting the room's generic
                                    // zone type; the reason text set here is replaced by the
                                    // supported message further down when legal.
                                    isLegal = (tempConnectionObject as CargoBayController).ConnectedBaggageClaimGenericZoneTypesMatch(baggageClaimRoom.genericZoneType);
                                    feedbackReason = LocalizationManager.GetLocalizedValue("ObjectPanelUI.cs.key.5");
                                }
                                else if (connectableObject is StandModel standModel)
                                {
                                    isLegal = (tempConnectionObject as CargoBayController).CanConnectStand(standModel.objectSize);
                                    feedbackReason = LocalizationManager.GetLocalizedValue("ConnectionLineController.cs.key.0");
                                }
                                else
                                {
                                    isLegal = true;
                                }
                            }
                            break;
                        case Enums.ConnectableObjectType.SecurityStation:
                            if (itemReference.itemType == Enums.ItemType.SecurityCheckpoint)
                            {
                                tempConnectionObject = objectsOnTile[i];
                                referenceIDToReturn = tempConnectionObject.ReferenceID;
                                isLegal = true;
                            }
                            break;
                        case Enums.ConnectableObjectType.CheckInDesk:
                            if (itemReference.itemType == Enums.ItemType.CheckInDesk)
                            {
                                tempConnectionObject = objectsOnTile[i];
                                referenceIDToReturn = tempConnectionObject.ReferenceID;
                                isLegal = true;
                            }
                            break;
                        default:
                            break;
                    }
                }

                if (objectsOnTile[i] is PlaceableStructure structureReference)
                {
                    switch (connectableObjectType)
                    {
                        case Enums.ConnectableObjectType.AircraftStand:
                            if (structureReference.structureType == Enums.StructureType.AircraftStand || structureReference.structureType == Enums.StructureType.HelicopterStand)
                            {
                                /* Stands with more specific conditions - only international, for example
                                 * If the zone type from the connectableObject is not the same zone type as the structure provided
                                 * If the object is null, just accept the connection, example, upon construction we don't have a viable connectableObject
                                */
                                if (connectableObject is BoardingDeskController boardingDeskController)
                                {
                                    // A stand is rejected when the desk's international status
                                    // differs from the stand's onlyAcceptInternational flag: an
                                    // international desk needs an international-only stand, and
                                    // any other desk needs a stand without that flag. The continue
                                    // skips this object without recording it, so a later object on
                                    // the tile can still make the frame legal.
                                    if ((boardingDeskController.currentSpecificZoneType == Enums.SpecificZoneType.InternationalZone) != (structureReference as StandModel).onlyAcceptInternational)
                                    {
                                        isLegal = false;
                                        feedbackReason = LocalizationManager.GetLocalizedValue("ObjectPanelUI.cs.key.2");
                                        continue;
                                    }
                                }
                                tempConnectionObject = objectsOnTile[i];
                                referenceIDToReturn = tempConnectionObject.ReferenceID;
                                isLegal = true;
                            }
                            break;
                        case Enums.ConnectableObjectType.TaxiwayNode:
                            if (objectsOnTile[i] is TaxiwayNodeModel)
                            {
                                tempConnectionObject = objectsOnTile[i];
                                referenceIDToReturn = tempConnectionObject.ReferenceID;
                                isLegal = true;
                            }
                            break;
                        case Enums.ConnectableObjectType.AirsideShuttleBusStop:
                            if (structureReference.structureType == Enums.StructureType.AirsideShuttleBusStop)
                            {
                                tempConnectionObject = objectsOnTile[i];
                                referenceIDToReturn = tempConnectionObject.ReferenceID;
                                if (connectableObject is BoardingDeskController boardingDeskController)
                                {
                                    // The structure or stand decides for a boarding desk or a
                                    // stand; for any other caller isLegal stays false and the
                                    // bus-stop message is shown.
                                    isLegal = (tempConnectionObject as TransitStructureController).CanConnectBoardingDesk(boardingDeskController.currentSpecificZoneType);
                                }
                                else if (connectableObject is StandModel standModel)
                                {
                                    isLegal = standModel.CanConnectArrivalOnlyAirsideShuttleBusStop(tempConnectionObject as TransitStructureController);
                                }
                                if (!isLegal)
                                {
                                    feedbackReason = LocalizationManager.GetLocalizedValue("ObjectPanelUI.cs.key.3");
                                }
                            }
                            break;
                        case Enums.ConnectableObjectType.ServiceCarStop:
                            if (structureReference.structureType == Enums.StructureType.ServiceCarStop)
                            {
                                tempConnectionObject = objectsOnTile[i];
                                referenceIDToReturn = tempConnectionObject.ReferenceID;
                                isLegal = true;
                            }
                            break;
                        case Enums.ConnectableObjectType.ParkingObject:
                            // Here connectableObject is cast to ServiceVehicleController and
                            // decides by structure type and size, rather than a single structure
                            // type being matched.
                            if ((connectableObject as ServiceVehicleController).CanConnectWithStructure(structureReference.structureType, structureReference.objectSize))
                            {
                                tempConnectionObject = objectsOnTile[i];
                                referenceIDToReturn = tempConnectionObject.ReferenceID;
                                isLegal = true;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            // If no duplicates exist, we probably have a valid connection to the object, and it exists!
            if (isLegal && tempConnectionObject != null)
            {
                // A target already connected for this type is refused with its own message, even
                // if otherwise legal.
                if (connectableObject.ConnectionExists(tempConnectionObject.ReferenceID, connectableObjectType))
                {
                    feedbackReason = LocalizationManager.GetLocalizedValue("ObjectPanelUI.cs.key.4");
                    isLegal = false;
                }

                // Targets not yet built are refused; the feedback keeps any reason set above or
                // falls back to the default not-supported message.
                if (!tempConnectionObject.isBuilt)
                {
                    isLegal = false;
                }
            }

            if (isLegal)
            {
                if (!isMoving)
                {
                    this.SetColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);
                }
                else
                {
                    this.SetMovingColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);
                }

                if (index != -1)
                {
                    this.SetStaticLineColorByIndex(index, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);
                }

                displayBackgroundColor = correctDisplayBackgroundColor;
                // On success any specific reason set above is replaced by the generic supported
                // message.
                feedbackReason = defaultSupportedConnectionMessage;
            }
            else
            {
                if (!isMoving)
                {
                    this.SetColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
                }
                else
                {
                    this.SetMovingColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
                }

                if (index != -1)
                {
                    this.SetStaticLineColorByIndex(index, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
                }

                displayBackgroundColor = errorDisplayBackgroundColor;
                // set feedback reason
                if (string.IsNullOrEmpty(feedbackReason))
                {
                    feedbackReason = defaultNotSupportedConnectionMessage;
                }
            }

            // Attempts with an index show no floating text at the cursor.
            if (index == -1)
            {
                GameMessagePanelUI.Instance.ShowTextAtPos(feedbackReason, messageTextColor, true, Input.mousePosition, displayBackgroundColor);
            }

            // Right click or Escape ends the attempt without connecting.
            if (Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.Escape))
            {
                break;
            }

            if (Input.GetMouseButtonDown(0) && !Utils.IsMouseOverUIInteractable())
            {
                // Waits one frame after the click before acting, using the isLegal value from the
                // click frame.
                yield return null;

                // Clicking an illegal target ends the whole attempt instead of leaving it open.
                if (isLegal == false)
                {
                    break;
                }

                connectableObject.ConnectObject(referenceIDToReturn, connectableObjectType);
                connectionSuccessCallback?.Invoke();
                if (index <= 0)
                {
                    Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.ConfirmOption);
                }
                // If the object accepts more connections of this type, the loop keeps running and
                // ConnectionAttempted is set again so further targets can be clicked.
                if (!connectableObject.MultipleConnectionsPossible(connectableObjectType))
                {
                    break;
                }
                this.RestartConnectionAttempt();
            }

            yield return null;
        }

        // Every exit from the loop hides the attachment line, clears coloured overlays and hides
        // the message panel.
        this.DisableConnectionLine();
        GameMessagePanelUI.Instance.HidePanel();
    }
}
