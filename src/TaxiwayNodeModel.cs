/*
 * Models a taxiway node placed on taxiway tiles at floor 0, with a right-click menu that edits the
 * routing data on its TaxiwayNodeAttacher. Menu actions set the travel direction (two-way, or
 * one-way with a rotated arrow sprite), the allowed sizes and the arrival/departure restrictions
 * on the attacher's TaxiwayNode. They then respawn indicator prefabs under lengthsTransform or
 * travelDirectionTransform and have the taxiway controller refresh runway connections. The cycle
 * and count counters flip the orientation of indicators and menu arrows by their parity. Nodes
 * restored from saved data rebuild their indicators and arrow when placed.
 */
using System.Collections.Generic;
using UnityEngine;
using static Enums;

public class TaxiwayNodeModel : PlaceableStructure, IPlaceableObjectBuilderUpdate
{
    public TaxiwayNodeAttacher taxiwayNodeAttacher;
    /// <summary>
    /// Arrow sprite shown while the node is one-way; its Z rotation is the direction handed to the
    /// attacher.
    /// </summary>
    SpriteRenderer oneWay;
    /// <summary>
    /// When false and the node is two-way, GetObjectOptions returns an empty menu.
    /// </summary>
    public bool canPlaceOneWay;
    public Transform lengthsTransform;
    public Transform travelDirectionTransform;

    ObjectLightHandler lightHandler;

    /// <summary>
    /// Incremented by each SetSize call; its parity picks a 90 or 270 degree offset for indicator
    /// prefabs.
    /// </summary>
    int cycle;
    /// <summary>
    /// Incremented by each SetOneWay call; its parity decides which way the menu arrows point.
    /// </summary>
    int count;

    void Awake()
    {
        base.Awake();

        taxiwayNodeAttacher = GetComponent<TaxiwayNodeAttacher>();

        oneWay = spriteTransform.Find("OneWay").GetComponent<SpriteRenderer>();
        // The arrow starts hidden; RestoreOneWayStatus or a one-way action shows it.
        Utils.AttemptEnableDisableGameObject(oneWay.gameObject, false);

        lightHandler = spriteTransform.Find("Lights").GetComponent<ObjectLightHandler>();
    }

    public override void ChangeToPlaced(bool setFolder)
    {
        // Z placement is skipped for nodes, and the node is marked as built before the base
        // placement runs.
        shouldSetZ = false;

        IsPlanned = false;
        base.ChangeToPlaced(setFolder);

        // After placement the node sits on floor 0 with zero rotation, whatever the preview had.
        Floor = 0;
        transform.eulerAngles = Vector3.zero;

        // Only nodes spawned from saved data rebuild their indicators here; interactive edits
        // rebuild them in the setters.
        if (spawnFromSerializable)
        {
            SetLengthTexts();
            SpawnTravelDirectionText();
        }

        RestoreOneWayStatus();
    }

    public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
    {
        // Can only build taxiway nodes on the 1st floor
        if (FloorManager.currentFloor != 0)
        {
            // Off floor 0 the object and tile checks are skipped and only the world-position check
            // decides.
            return IsLegalWorldPosition(positionArray, ref helperText);
        }

        bool isLegalPosition = false;

        int correctTilesCounter = 0;
        List<PlaceableObject> placeables = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(positionArray);
        for (int i = 0; i < placeables.Count; i++)
        {
            // An unsupported object writes the helper text and makes the position illegal.
            if (placeables[i] is PlaceableRoad || placeables[i] is TaxiwayNodeModel || placeables[i] is PlaceableItem || placeables[i] is EnvironmentTerrainObject)
            {
                isLegalPosition = true;
            }
            else
            {
                helperText = LocalizationManager.GetLocalizedValue("TaxiwayNodeModel.cs.key.2");

                return false;
            }
        }

        // Each position needs a taxiway tile, looked up first as a tileable and then as a center
        // tile. E.g. a 4-position footprint with 3 taxiway tiles gives a counter of 3, so the
        // position fails.
        for (int i = 0; i < positionArray.Length; i++)
        {
            if (Singleton<TiledObjectsManager>.Instance.TryGetTileable(positionArray[i], out ITileable tileable) || Singleton<TiledObjectsManager>.Instance.TryGetCenterTile(positionArray[i], out tileable))
            {
                if (tileable.TileType == TileType.Taxiway)
                {
                    correctTilesCounter++;
                    isLegalPosition = true;
                }
            }
        }

        // Can only place on a taxiway
        if (correctTilesCounter != positionArray.Length)
        {
            isLegalPosition = false;
            helperText = LocalizationManager.GetLocalizedValue("TaxiwayNodeModel.cs.key.2");
        }

        // An empty footprint skips both loops; the counter 0 equals length 0, so the initial false
        // is returned.
        return isLegalPosition;
    }

    public override bool CanBuildOnFloor(int floor)
    {
        return floor == 0;
    }

    public override bool CanDemolish()
    {
        // An occupied node cannot be removed. Holding Control also opens a dialog; the one-second
        // colored message is shown either way.
        if (taxiwayNodeAttacher.IsNodeOccupied())
        {
            if (Singleton<PlayerInputController>.Instance.IsHoldingDownControl())
            {
                DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("TaxiwayNodeModel.cs.key.4"), false, TMPro.TextAlignmentOptions.Center);
            }

            GameMessagePanelUI.Instance.ShowTextDuration(LocalizationManager.GetLocalizedValue("TaxiwayNodeModel.cs.key.4"), Color.white, true, SingletonNonDestroy<DataPlaceholderColors>.Instance.NotLegalOverlayColor, 1f);

            return false;
        }

        return true;
    }

    public override void Remove()
    {
        base.Remove();

        // The node refresh runs only after the base removal.
        Singleton<TaxiwayController>.Instance.UpdateAllTaxiwayNodes();
    }

    public void SetFoundationType(FoundationType foundation)
    {
        taxiwayNodeAttacher.FoundationType = foundation;

        // Grass foundations keep the lights off; the lights are then toggled for visibility on the
        // current floor.
        lightHandler.alwaysOff = foundation == FoundationType.Grass;
        lightHandler.ToggleLights(ShouldShowOnFloor(FloorManager.currentFloor), false, false, false);
    }

    public override bool HasOptions()
    {
        return true;
    }

    public override List<RightClickOption> GetObjectOptions()
    {
        List<RightClickOption> options = new List<RightClickOption>();

        // The menu is built only if one-way placement is allowed or the node is already not
        // two-way; otherwise the list stays empty.
        if (canPlaceOneWay || taxiwayNodeAttacher.TravelDirection != TravelDirectionRule.TwoWay)
        {
            // True when SetOneWay has been chosen an even number of times, including zero.
            bool isTwoWayRotation = count % 2 == 0;
            // The arrow angle offsets the camera rotation and adds the sprite's Z. E.g. camera 90
            // and sprite 0 give 270.
            int rotationValue = 360 - Singleton<CameraController>.Instance.cameraRotation + (int)spriteTransform.rotation.eulerAngles.z;

            string arrowUp = Utils.TextSprite(1);
            string arrowDown = Utils.TextSprite(1, Color.black);
            string currentNodeIsOneWayHelperText = LocalizationManager.GetLocalizedValue("TaxiwayNodeModel.cs.key.11") + " ";
            // The two helper texts point opposite ways; count parity decides which one gets the
            // extra 180.
            currentNodeIsOneWayHelperText += isTwoWayRotation ? Utils.RotateText(arrowUp, rotationValue + 180) : Utils.RotateText(arrowUp, rotationValue);
            string otherNodeIsOneWayHelperText = LocalizationManager.GetLocalizedValue("TaxiwayNodeModel.cs.key.10") + " ";
            otherNodeIsOneWayHelperText += isTwoWayRotation ? Utils.RotateText(arrowDown, rotationValue) : Utils.RotateText(arrowDown, rotationValue + 180);

            switch (taxiwayNodeAttacher.TravelDirection)
            {
                case TravelDirectionRule.TwoWay:

                    // Two-way shows a label with no action, then two one-way entries 180 degrees
                    // apart. Count parity swaps which arrow calls SetOneWay and which calls
                    // SetCurrentOneWay.
                    options.Add(new RightClickOption($"{LocalizationManager.GetLocalizedValue("TaxiwayNodeModel.cs.key.8")} {Utils.RotateText(Utils.TextSprite(2), rotationValue)}", null));

                    if (isTwoWayRotation)
                    {
                        options.Add(new RightClickOption($"{LocalizationManager.GetLocalizedValue("TaxiwayNodeModel.cs.key.9")} {Utils.RotateText((Utils.TextSprite(1, Color.black)), rotationValue)}", SetOneWay));
                        options.Add(new RightClickOption($"{LocalizationManager.GetLocalizedValue("TaxiwayNodeModel.cs.key.9")} {Utils.RotateText((Utils.TextSprite(1, Color.black)), rotationValue + 180)}", SetCurrentOneWay));
                    }
                    else
                    {
                        options.Add(new RightClickOption($"{LocalizationManager.GetLocalizedValue("TaxiwayNodeModel.cs.key.9")} {Utils.RotateText((Utils.TextSprite(1, Color.black)), rotationValue)}", SetCurrentOneWay));
                        options.Add(new RightClickOption($"{LocalizationManager.GetLocalizedValue("TaxiwayNodeModel.cs.key.9")} {Utils.RotateText((Utils.TextSprite(1, Color.black)), rotationValue + 180)}", SetOneWay));
                    }

                    break;
                case TravelDirectionRule.OneWay:

                    // One-way shows the current direction as a label, the opposite direction wired
                    // to SetOneWay, and a return to two-way.
                    options.Add(new RightClickOption(currentNodeIsOneWayHelperText, null));

                    options.Add(new RightClickOption(otherNodeIsOneWayHelperText, SetOneWay));

                    options.Add(new RightClickOption($"{LocalizationManager.GetLocalizedValue("TaxiwayNodeModel.cs.key.13")} {Utils.RotateText(Utils.TextSprite(2, Color.black), rotationValue)}", SetTwoWay));

                    break;
                default:
                    break;
            }

            options.Add(new RightClickOption("--------------------", null));

            // The 'all' entry calls ResetSize; each size toggle starts from whether the node
            // currently supports that size.
            options.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("generic.key.all"), ResetSize) { colors = Colors.green });

            options.Add(new RightClickOption("Small", (bool value) => { SetSize(ThreeStepScale.Small, value); }, taxiwayNodeAttacher.TaxiwayNode.CanSupportSize(ThreeStepScale.Small)) { colors = Colors.orange });
            options.Add(new RightClickOption("Medium", (bool value) => { SetSize(ThreeStepScale.Medium, value); }, taxiwayNodeAttacher.TaxiwayNode.CanSupportSize(ThreeStepScale.Medium)) { colors = Colors.orange });
            options.Add(new RightClickOption("Large", (bool value) => { SetSize(ThreeStepScale.Large, value); }, taxiwayNodeAttacher.TaxiwayNode.CanSupportSize(ThreeStepScale.Large)) { colors = Colors.orange });

            options.Add(new RightClickOption("--------------------", null));

            // Arrival starts on unless the node is departure-only, and departure starts on unless
            // it is arrival-only.
            options.Add(new RightClickOption("Arrival", (bool value) => { SetArrival(value); }, !taxiwayNodeAttacher.TaxiwayNode.departureOnly) { colors = Colors.blue });
            options.Add(new RightClickOption("Departure", (bool value) => { SetDeparture(value); }, !taxiwayNodeAttacher.TaxiwayNode.arrivalOnly) { colors = Colors.blue });
        }
        
        return options;
    }

    void SetArrival(bool value)
    {
        // Turning arrival off makes the node departure-only.
        taxiwayNodeAttacher.TaxiwayNode.departureOnly = !value;

        // If both flags end up set, the other one is cleared and the menu panel is toggled. E.g.
        // an arrival-only node with arrival switched off ends up departure-only.
        if (taxiwayNodeAttacher.TaxiwayNode.arrivalOnly && taxiwayNodeAttacher.TaxiwayNode.departureOnly)
        {
            taxiwayNodeAttacher.TaxiwayNode.arrivalOnly = false;

            Singleton<UIController>.Instance.ToggleRightClickOptionPanel(this);
        }

        SpawnTravelDirectionText();
    }

    void SetDeparture(bool value)
    {
        // Mirrors SetArrival: turning departure off makes the node arrival-only, and a conflicting
        // departure-only flag is cleared.
        taxiwayNodeAttacher.TaxiwayNode.arrivalOnly = !value;

        if (taxiwayNodeAttacher.TaxiwayNode.arrivalOnly && taxiwayNodeAttacher.TaxiwayNode.departureOnly)
        {
            taxiwayNodeAttacher.TaxiwayNode.departureOnly = false;

            Singleton<UIController>.Instance.ToggleRightClickOptionPanel(this);
        }

        SpawnTravelDirectionText();
    }

    void SpawnTravelDirectionText()
    {
        Transform lengthTransform = null;

        // Old indicators are destroyed first, so at most one travel-direction prefab remains.
        DestorySpawnedTravelDirectionTexts();

        // Only a node with exactly one restriction gets an indicator; none or both leaves it
        // empty.
        if (taxiwayNodeAttacher.TaxiwayNode.arrivalOnly && !taxiwayNodeAttacher.TaxiwayNode.departureOnly)
        {
            lengthTransform = Instantiate(SingletonNonDestroy<DataPlaceholderStructures>.Instance.taxiwayArrivalOnly, travelDirectionTransform).transform;
        } else if (!taxiwayNodeAttacher.TaxiwayNode.arrivalOnly && taxiwayNodeAttacher.TaxiwayNode.departureOnly)
        {
            lengthTransform = Instantiate(SingletonNonDestroy<DataPlaceholderStructures>.Instance.taxiwayDepartureOnly, travelDirectionTransform).transform;
        }

        if (lengthTransform != null)
        {
            // An even cycle adds 90 degrees to the sprite's Z and an odd one adds 270. E.g. sprite
            // 0 with cycle 1 gives 270.
            int rotation = cycle % 2 == 0 ? (int)spriteTransform.eulerAngles.z + 90 : (int)spriteTransform.eulerAngles.z + 270;
            lengthTransform.eulerAngles = new Vector3(0, 0, rotation);
        }
    }

    void SetLengthTexts()
    {
        // A node that allows every size shows no length indicator.
        bool supportAllSizes = taxiwayNodeAttacher.TaxiwayNode.CanSupportAllSizes();

        Transform lengthTransform = null;

        if (!supportAllSizes)
        {
            // The prefab follows the largest supported size, checked from large down.
            if (taxiwayNodeAttacher.TaxiwayNode.CanSupportSize(ThreeStepScale.Large))
            {
                lengthTransform = Instantiate(SingletonNonDestroy<DataPlaceholderStructures>.Instance.taxiwayLengthLarge, lengthsTransform).transform;
            }
            else if (taxiwayNodeAttacher.TaxiwayNode.CanSupportSize(ThreeStepScale.Medium))
            {
                lengthTransform = Instantiate(SingletonNonDestroy<DataPlaceholderStructures>.Instance.taxiwayLengthMedium, lengthsTransform).transform;
            }
            else if (taxiwayNodeAttacher.TaxiwayNode.CanSupportSize(ThreeStepScale.Small))
            {
                lengthTransform = Instantiate(SingletonNonDestroy<DataPlaceholderStructures>.Instance.taxiwayLengthSmall, lengthsTransform).transform;
            }

            if (lengthTransform != null)
            {
                int rotation = cycle % 2 == 0 ? (int)spriteTransform.eulerAngles.z + 90 : (int)spriteTransform.eulerAngles.z + 270;
                lengthTransform.eulerAngles = new Vector3(0, 0, rotation);
            }
        }

        if (lengthTransform != null && !supportAllSizes)
        {
            TaxiwayLengthText taxiwayLengthText = lengthTransform.GetComponent<TaxiwayLengthText>();

            taxiwayLengthText.ClearText();

            // The text lists supported sizes from smallest up. E.g. Small and Large only gives
            // "Small & Large".
            if (taxiwayNodeAttacher.TaxiwayNode.CanSupportSize(ThreeStepScale.Small))
            {
                taxiwayLengthText.AddText("Small");

                if (taxiwayNodeAttacher.TaxiwayNode.CanSupportSize(ThreeStepScale.Medium))
                {
                    taxiwayLengthText.AddText(" & Medium");
                }

                if (taxiwayNodeAttacher.TaxiwayNode.CanSupportSize(ThreeStepScale.Large))
                {
                    taxiwayLengthText.AddText(" & Large");
                }
            }
            else if (taxiwayNodeAttacher.TaxiwayNode.CanSupportSize(ThreeStepScale.Medium))
            {
                taxiwayLengthText.AddText("Medium");

                if (taxiwayNodeAttacher.TaxiwayNode.CanSupportSize(ThreeStepScale.Large))
                {
                    taxiwayLengthText.AddText(" & Large");
                }

            }
            else if (taxiwayNodeAttacher.TaxiwayNode.CanSupportSize(ThreeStepScale.Large))
            {
                taxiwayLengthText.AddText("Large");
            }
        }

        // A node supporting no size gets the closed marker.
        if (taxiwayNodeAttacher.TaxiwayNode.SupportNoSizes())
        {
            Instantiate(SingletonNonDestroy<DataPlaceholderStructures>.Instance.taxiwayClosed, lengthsTransform);
        }
    }

    void SetSize(ThreeStepScale size, bool value)
    {
        DestorySpawnedLengthText();

        // Advancing cycle before the rebuild flips the indicator offset between 90 and 270 on each
        // size change.
        cycle++;

        taxiwayNodeAttacher.TaxiwayNode.SetAllowedSize(size, value);

        SetLengthTexts();
    }

    public void DestorySpawnedTravelDirectionTexts()
    {
        // Destroy is deferred to the end of the frame, so childCount stays stable while iterating
        // by index.
        for (int i = 0; i < travelDirectionTransform.childCount; i++)
        {
            Destroy(travelDirectionTransform.GetChild(i).gameObject);
        }
    }

    void DestorySpawnedLengthText()
    {
        for (int i = 0; i < lengthsTransform.childCount; i++)
        {
            Destroy(lengthsTransform.GetChild(i).gameObject);
        }
    }

    void ResetSize()
    {
        DestorySpawnedLengthText();

        // Nothing is respawned here, so no length indicator shows until the next SetSize or
        // restore.
        taxiwayNodeAttacher.TaxiwayNode.ResetSizes();
    }

    void SetTwoWay()
    {
        Utils.AttemptEnableDisableGameObject(oneWay.gameObject, false);

        // The arrow is hidden, but its current angle is still passed along with the two-way rule.
        taxiwayNodeAttacher.UpdateOneWayStatus(TravelDirectionRule.TwoWay, (int)oneWay.transform.eulerAngles.z);

        Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();
        Singleton<UIController>.Instance.ToggleRightClickOptionPanel(this);
    }

    void SetCurrentOneWay()
    {
        Utils.AttemptEnableDisableGameObject(oneWay.gameObject, true);

        // Keeps the arrow's current direction, rounded with step 10, so it stays on the same side.
        int rotation = (int)Utils.RoundToNearestGivenNumber(oneWay.transform.eulerAngles.z, 10);
        oneWay.transform.eulerAngles = new Vector3(0, 0, rotation);

        taxiwayNodeAttacher.UpdateOneWayStatus(TravelDirectionRule.OneWay, rotation);

        Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();
        Singleton<UIController>.Instance.ToggleRightClickOptionPanel(this);
    }

    void SetOneWay()
    {
        // Each reversal advances count, which flips the menu arrow parity.
        count++;

        Utils.AttemptEnableDisableGameObject(oneWay.gameObject, true);

        // Adds 180 before rounding to reverse the arrow. E.g. 0 becomes 180, and 180 becomes 360,
        // which Unity reads back as 0.
        int rotation = (int)Utils.RoundToNearestGivenNumber(oneWay.transform.eulerAngles.z + 180, 10);
        oneWay.transform.eulerAngles = new Vector3(0, 0, rotation);

        taxiwayNodeAttacher.UpdateOneWayStatus(TravelDirectionRule.OneWay, rotation);

        Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();
        Singleton<UIController>.Instance.ToggleRightClickOptionPanel(this);
    }

    void RestoreOneWayStatus()
    {
        if (taxiwayNodeAttacher.TravelDirection == TravelDirectionRule.OneWay)
        {
            Utils.AttemptEnableDisableGameObject(oneWay.gameObject, true);

            // The attacher returns the saved angle. 90 and 450 map to 0 and 270 maps to 180; other
            // values are applied unchanged.
            float rotation = taxiwayNodeAttacher.RestoreOneWayStatus();

            if (rotation == 450 || rotation == 90)
            {
                rotation = 0;
            }
            else if (rotation == 270)
            {
                rotation = 180;
            }

            oneWay.transform.eulerAngles = new Vector3(0, 0, (int)rotation);
        }
    }

    public void UpdateBuilders(Vector2 startPos, Vector2 endPos)
    {
        // Nodes are refreshed before runway connections. Center builders in the changed area are
        // then rebuilt with this structure's snap size and floor.
        Singleton<TaxiwayController>.Instance.UpdateAllTaxiwayNodes();
        Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();

        Singleton<BuildingController>.Instance.UpdateBuildersByTypeAndPos<TaxiwayCenterBuilder, TaxiwayNodeModel>(startPos, endPos, snapSize, Floor, GridManager.GetStructureByTypeFromPosition<TaxiwayNodeModel>);
    }


    /// <summary>
    /// Nodes keep their normal appearance while planned.
    /// </summary>
    public override void SetPlanningAppearance(bool status) { }
}
