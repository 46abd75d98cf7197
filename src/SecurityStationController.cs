using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SecurityStationController : DeskController, IObserverOnPlaced, IObjectConnectable, IVariation, IFloorTransition, IMultiSelectable, IAreaObject, IConnectionObserver
{
    [Space]
    [Header("--- Security Station Controller ---")]

    public string XRaySystemAssetDropPointOccupierReferenceID;

    [Space]
    public bool XRaySystemDetectionLightisFlashing = false;
    [Space]
    public bool acceptPAX;
    public bool acceptEMP;

    public Transform[] assetDropOffPoints;
    [HideInInspector]
    public Transform[] XRaySystemPersonAssetDropPoints;
    [HideInInspector]
    public Transform XRaySystemPersonAssetPickupPoint;    
    [HideInInspector]
    public Transform[] XRaySystemAssetStartPoints;
    [HideInInspector]
    public Transform XRaySystemScanningPoint;
    [HideInInspector]
    public Transform XRaySystemAssetEndPoint;

    [HideInInspector]
    public Transform XRaySystemOpenExitPoint;
    [HideInInspector]
    public Transform XRaySystemSecureExitPoint;

    SpriteRenderer XRaySystemDetectionLight;

    [Header("Metal Detector")]

    public string metalDetectorPassageOccupierReferenceID;

    [Space]
    public bool metalDetectorLightisFlashing = false;

    [HideInInspector]
    public Transform metalDetectorPassengerSearchPoint;

    [HideInInspector]
    public Transform[] metalDetectorExitPoints;
    [HideInInspector]
    public Transform[] metalDetectorDetectionPoints;
    [HideInInspector]
    public Transform[] metalDetectorEntryPoints;
    [HideInInspector]
    public Transform[] connectorTransform;

    public Transform[] metalDetectorPoints;

    [HideInInspector]
    public SpriteRenderer metalDetectorDetectionLight;
    [HideInInspector]
    public SpriteRenderer metalDetectorGoStopLight;

    AudioSource detectorAudio;
    AudioSource ambienceAudio;

    readonly WaitForSeconds lightFlashWait = new WaitForSeconds(0.1f);

    [Header("UI")]

    [HideInInspector]
    public SpriteRenderer circleIndicator;

    [HideInInspector]
    public SpriteRenderer[] directionArrows;

    public bool hasSecurityExitConnection = false;
    private bool securityExitConnectionIconSpawned = false;

    public FloorTransitionData TransitionData { get; set; }


    #region Loading Methods
    protected void Awake()
    {
        base.Awake();

        #region Audio

        detectorAudio = transform.Find("Audio/Detector").GetComponent<AudioSource>();
        ambienceAudio = transform.Find("Audio/Ambience").GetComponent<AudioSource>();

        detectorAudio.volume = 0.4f;
        detectorAudio.maxDistance = 20f;

        ambienceAudio.volume = 0.25f;
        ambienceAudio.maxDistance = 20f;

        ambienceAudio.Stop();

        #endregion

        XRaySystemPersonAssetDropPoints = new Transform[assetDropOffPoints.Length];
        XRaySystemAssetStartPoints = new Transform[assetDropOffPoints.Length];

        for (int index = 0; index < assetDropOffPoints.Length; ++index)
        {
            XRaySystemPersonAssetDropPoints[index] = assetDropOffPoints[index].Find("XRaySystemPersonAssetDropPoint");
            XRaySystemAssetStartPoints[index] = assetDropOffPoints[index].Find("XRaySystemAssetStartPoint");
        }

        XRaySystemPersonAssetPickupPoint = interactionPointFolder.Find("XRaySystemPersonAssetPickupPoint");

        XRaySystemScanningPoint = interactionPointFolder.Find("XRaySystemScanningPoint");
        XRaySystemAssetEndPoint = interactionPointFolder.Find("XRaySystemAssetEndPoint");

        XRaySystemOpenExitPoint = interactionPointFolder.Find("XRaySystemOpenExitPoint");
        XRaySystemSecureExitPoint = interactionPointFolder.Find("XRaySystemSecureExitPoint");

        if (objectSize != Enums.ThreeStepScale.Small)
        {
            XRaySystemDetectionLight = spriteTransform.Find("XRaySprites/Lights/DetectionLight").GetComponent<SpriteRenderer>();
            XRaySystemDetectionLight.enabled = false;
        }

        metalDetectorPassengerSearchPoint = interactionPointFolder.Find("MetalDetectorPassengerSearchPoint");

        metalDetectorExitPoints = new Transform[metalDetectorPoints.Length];
        metalDetectorDetectionPoints = new Transform[metalDetectorPoints.Length];
        metalDetectorEntryPoints = new Transform[metalDetectorPoints.Length];

        for (int index = 0; index < metalDetectorPoints.Length; ++index)
        {
            metalDetectorExitPoints[index] = metalDetectorPoints[index].Find("MetalDetectorExitPoint");
            metalDetectorDetectionPoints[index] = metalDetectorPoints[index].Find("MetalDetectorDetectionPoint");
            metalDetectorEntryPoints[index] = metalDetectorPoints[index].Find("MetalDetectorEntryPoint");
        }
        
        metalDetectorDetectionLight = spriteTransform.Find("MetalDetectorSprites/Lights/DetectionLight").GetComponent<SpriteRenderer>();
        metalDetectorGoStopLight = spriteTransform.Find("MetalDetectorSprites/Lights/GoStopLight").GetComponent<SpriteRenderer>();

        metalDetectorDetectionLight.enabled = false;
        metalDetectorGoStopLight.enabled = false;
    }
    #endregion

    public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
    {
        bool legalPlacement = true;
        Vector3[] positions = Utils.GetAllPositionsBetweenPositions(connectorTransform[0].position, connectorTransform[1].position, Floor);

        GridReference[] gridReferences = SingletonNonDestroy<GridController>.Instance.GetGridReferencesArrayFromPositions(positions);

        foreach (GridReference gridReference in gridReferences)
        {
            if (gridReference?.personNode.GenericZoneType == Enums.GenericZoneType.SecureZone)
            {
                helperText = LocalizationManager.GetLocalizedValue("SecurityStationController.cs.key.30");
                legalPlacement = false;
                break;
            }
        }

        if (legalPlacement)
        {
            Vector3 entryPos = GetEntryPosition().SetZ(Floor);

            List<PlaceableObject> placeableObjects = GridManager.GetListOfAllObjectsFromVector<PlaceableObject>(entryPos);
            legalPlacement = placeableObjects.Count == 0;

            if (!legalPlacement)
            {
                helperText = LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.21");
            }
        }

        circleIndicator.color = legalPlacement ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;

        for (int i = 0; i < directionArrows.Length; i++)
        {
            directionArrows[i].color = circleIndicator.color;
        }

        if (!legalPlacement)
        {
            return false;
        }

        legalPlacement = base.IsLegalPosition(positionArray, ref helperText);

        circleIndicator.color = legalPlacement ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;

        for (int i = 0; i < directionArrows.Length; i++)
        {
            directionArrows[i].color = circleIndicator.color;
        }

        return legalPlacement;
    }

    public override void ToggleActivation(bool status, bool invokedFromBuild = false, bool allowDialog = false)
    {
        base.ToggleActivation(status, invokedFromBuild, allowDialog);

        if (status)
        {
            CreateJobTasks();
        }
        else
        {
            Singleton<JobTaskController>.Instance.CompleteJobTaskByJobTaskObject(ReferenceID);
            HasCreatedJobTasks = false;
        }

        XRaySystemAssetDropPointOccupierReferenceID = "";
        metalDetectorPassageOccupierReferenceID = "";
    }

    public override void ChangeToPlaced(bool setFolder)
    {
        if (!spawnFromSerializable)
        {
            acceptEMP = true;
            acceptPAX = true;
        }

        Vector3 dropOffPointPos = XRaySystemOpenExitPoint.position.SetZ(Floor);
        if (spawnFromSerializable)
        {
            List<PlaceableItem> placeableItems = GridManager.GetListOfAllObjectsFromVector<PlaceableItem>(dropOffPointPos);

            for (int i = 0; i < placeableItems.Count; i++)
            {
                if (placeableItems[i].itemType == Enums.ItemType.SecurityCheckpoint || placeableItems[i].itemType == Enums.ItemType.QueuePoint)
                {
                    continue;
                }

                placeableItems[i].shouldNotConstruct = true;
                Singleton<DemolitionController>.Instance.DemolishSinglePlaceableObject(placeableItems[i]);
            }
        }

        GridManager.AddObjectToMainGrid(new[] { dropOffPointPos }, boundary.penalty, ReferenceBytes);


        Nodes.PersonNode securityExit = GridManager.GetPersonNodeFromPosition(interactionPointFolder.Find("XRaySystemSecurityTransitionPoint").position.SetZ(Floor));

        TransitionData = new FloorTransitionData(this,
            new[] { new TransitionPair(Enums.EscalatorDirection.None,
                           GridManager.GetPersonNodeFromPosition(dropOffPointPos),
                           securityExit,
                           Enums.TransitionType.None,
                           Enums.TransitionItemType.SecurityCheckpoint) })
        {
            isSecurityCheckpoint = true,
            ignoreNodeZoneTransitionWarning = true
        };

        GenericAreaManager.AddTransitionItem(TransitionData);

        SingletonNonDestroy<GridController>.Instance.SetGenericZoneTypeAtPositions(Enums.GenericZoneType.OpenZone, Floor, Utils.GetAllPositionsBetweenPositions(interactionPointFolder.Find("OpenZoneStartPos").position, interactionPointFolder.Find("OpenZoneEndPos").position, Floor));




        Singleton<ConnectionManager>.Instance.SubscribeDeskObject(this);

        base.ChangeToPlaced(setFolder);
    }

    public override void ChangeToBuilt(bool activateOnBuild)
    {
        base.ChangeToBuilt(activateOnBuild);

        TerminalManager.UpdateAllTerminalObjects();
    }

    public override void Remove()
    {
        Singleton<ConnectionManager>.Instance.Unsubscribe(this);

        SingletonNonDestroy<GridController>.Instance.RemoveReferenceFromMainGrid(new[] { new Vector3(XRaySystemOpenExitPoint.position.x, XRaySystemOpenExitPoint.position.y, Floor)}, ReferenceBytes);

        base.Remove();
    }

    public void CheckConnections()
    {
        List<SecurityStationController> secureExits = ZoneAreaManager.GetItemsInSameArea<SecurityStationController>(Enums.ItemType.SecureAreaExit, XRaySystemSecureExitPoint.position.SetZ(Floor));
        int count = secureExits.Count;

        if (count == 0 && isOperated && isActivated)
        {
            hasSecurityExitConnection = false;

            if (!securityExitConnectionIconSpawned)
            {
                Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectNoSecureAreaZoneExit, FloorPosition, false, ReferenceBytes, LocalizationManager.GetLocalizedValue("SecurityStationController.cs.key.1"), this);
                securityExitConnectionIconSpawned = true;
            }
        }
        else
        {
            hasSecurityExitConnection = true;

            if (securityExitConnectionIconSpawned)
            {
                Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectNoSecureAreaZoneExit, ReferenceBytes);
                securityExitConnectionIconSpawned = false;
            }
        }

        if (GridManager.TryGetPersonNodeFromPosition(GetStaticQueueEntryPoint().SetZ(Floor), out Nodes.PersonNode queueEntryNode, true))
        {
            if (!queueEntryNode.isWalkable || queueEntryNode.GenericZoneType == Enums.GenericZoneType.SecureZone)
            {
                Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectNotReachable, FloorPosition, false, ReferenceBytes, "Queue not accessible", this);
                return;
            }
            else
            {
                Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectNotReachable, ReferenceBytes);
            }
        }
    }

    #region JobTask Creation
    public override void CreateJobTasks(bool forceCreation = false)
    {
        if ((isActivated && !HasCreatedJobTasks) || forceCreation)
        {
            CreateSecurityStationJobTasks();
            HasCreatedJobTasks = true;
        }
    }

    private void CreateSecurityStationJobTasks()
    {
        Transform destinationTransform = GetInteractionPointByIndexAndPersonType(0, Enums.PersonType.Employee);

        if (destinationTransform == null)
        {
            HasCreatedJobTasks = false;
            return;
        }

        Vector3 transPos = destinationTransform.position.SetZ(Floor);
        var currentTime = Singleton<TimeController>.Instance.GetCurrentContinuousTimeAsTimeSpan();

        Singleton<JobTaskController>.Instance.CreateGenericJobTask(
            currentTime,
            Enums.JobTaskOccuranceType.Continuous,
            "",
            Enums.EmployeeType.SecurityOfficer,
            Enums.EmployeeJobTaskType.SecurityStationOperation,
            new[] { ReferenceID },
            false,
            transPos,
            destinationTransform.eulerAngles,
            Enums.GenericZoneType.OpenZone);

        if (objectSize != Enums.ThreeStepScale.Small)
        {
            destinationTransform = GetInteractionPointByIndexAndPersonType(1, Enums.PersonType.Employee);

            transPos = destinationTransform.position;
            transPos.z = Floor;

            Singleton<JobTaskController>.Instance.CreateGenericJobTask(
                currentTime,
                Enums.JobTaskOccuranceType.Continuous,
                "",
                Enums.EmployeeType.SecurityOfficer,
                Enums.EmployeeJobTaskType.SecurityStationHelp,
                new[] { ReferenceID },
                false,
                transPos,
                destinationTransform.eulerAngles,
                Enums.GenericZoneType.OpenZone);

            destinationTransform = GetInteractionPointByIndexAndPersonType(2, Enums.PersonType.Employee);

            transPos = destinationTransform.position;
            transPos.z = Floor;

            Singleton<JobTaskController>.Instance.CreateGenericJobTask(
                currentTime,
                Enums.JobTaskOccuranceType.Continuous,
                "",
                Enums.EmployeeType.SecurityOfficer,
                Enums.EmployeeJobTaskType.SecurityStationSearch,
                new[] { ReferenceID },
                false,
                transPos,
                destinationTransform.eulerAngles,
                Enums.GenericZoneType.OpenZone);

            //MetalDetector
            destinationTransform = GetInteractionPointByIndexAndPersonType(3, Enums.PersonType.Employee);

            transPos = destinationTransform.position;
            transPos.z = Floor;

            Singleton<JobTaskController>.Instance.CreateGenericJobTask(
                currentTime,
                Enums.JobTaskOccuranceType.Continuous,
                "",
                Enums.EmployeeType.SecurityOfficer,
                Enums.EmployeeJobTaskType.SecurityStationMetalDetector,
                new[] { ReferenceID },
                false,
                transPos,
                destinationTransform.eulerAngles,
                Enums.GenericZoneType.OpenZone);

            if (objectSize == Enums.ThreeStepScale.Large)
            {
                destinationTransform = GetInteractionPointByIndexAndPersonType(4, Enums.PersonType.Employee);

                transPos = destinationTransform.position;
                transPos.z = Floor;

                Singleton<JobTaskController>.Instance.CreateGenericJobTask(
                    currentTime,
                    Enums.JobTaskOccuranceType.Continuous,
                    "",
                    Enums.EmployeeType.SecurityOfficer,
                    Enums.EmployeeJobTaskType.SecurityStationBodyScanner,
                    new[] { ReferenceID },
                    false,
                    transPos,
                    destinationTransform.eulerAngles,
                    Enums.GenericZoneType.OpenZone);
            }
        }

        TimeToRegenerateJobTasks = Singleton<TimeController>.Instance.GetCurrentContinuousTime().Add(Singleton<JobTaskController>.Instance.GetEmployeeJobTaskShiftLength(Enums.EmployeeJobTaskType.SecurityStationHelp));
    }
    #endregion

    #region Status Methods

    public override bool ActivateDeactivateJobTaskObject(IJobTaskAgent agent, bool status)
    {
        EmployeeModel employeeModel = ((EmployeeController)agent).EmployeeModel;

        JobTaskModelEmployee stationJob = Singleton<JobTaskController>.Instance.GetJobTaskModelByReferenceID<JobTaskModelEmployee>(employeeModel.currentJobTaskReferenceID);

        if (stationJob != null)
        {
            if (status)
            {
                stationedEmployees.Add(employeeModel);
            }
            else
            {
                stationedEmployees.Remove(employeeModel);
            }

            deskSkill = GetEmplyeeProductivity();

            if (!status)
            {
                XRaySystemAssetDropPointOccupierReferenceID = "";
                metalDetectorPassageOccupierReferenceID = "";
            }
        }

        return true;
    }

    protected override void UpdateOperationStatus()
    {
        if (isActivated)
        {
            int interactionItemTotalInteractors = 0;
            for (int i = 0; i < interactionPoints.Length; i++)
            {
                if (interactionPoints[i].allowedPersonType == Enums.PersonType.Employee)
                {
                    if (!string.IsNullOrEmpty(interactionPoints[i].OccupyingObjectReferenceID))
                    {
                        interactionItemTotalInteractors++;
                    }
                }
            }

            if (!isOperated)
            {
                if ((objectSize == Enums.ThreeStepScale.Small && interactionItemTotalInteractors == 1) ||
                    (objectSize == Enums.ThreeStepScale.Medium && interactionItemTotalInteractors == 4) ||
                    (objectSize == Enums.ThreeStepScale.Large && interactionItemTotalInteractors == 5))
                {
                    ToggleOperation(true);
                }
            }
            else if ((objectSize == Enums.ThreeStepScale.Small && interactionItemTotalInteractors < 1) ||
                    (objectSize == Enums.ThreeStepScale.Medium && interactionItemTotalInteractors < 4) ||
                    (objectSize == Enums.ThreeStepScale.Large && interactionItemTotalInteractors < 5))
            {
                ToggleOperation(false);
            }
        }
    }

    public override void ToggleOperation(bool status)
    {
        base.ToggleOperation(status);

        queuersShouldWait &= !status;

        if (!status)
        {
            StartCoroutine(AnalyzeDeskOperationStatus(false));
        }

        ForceUnoccupyAllPersonSearchPoints();
        SetMetalDetectorLightByStatus(status);
        metalDetectorGoStopLight.enabled = status;
    }

    public bool RequestMetalDetectionAnalysis()
    {
        if (Utils.RandomRangeI(0f, 10f) < 2)
        {
            if (ShouldShowOnFloor(FloorManager.currentFloor))
            {
                StartCoroutine(FlashMetalDetectorDetectionLight());
                detectorAudio.Play();
                SetMetalDetectorLightByStatus(false);
            }

            return false;
        }

        return true;
    }

    public bool IsXRaySystemAssetDropPointOccupied(string occupyingPersonReferenceID)
    {
        return !XRaySystemAssetDropPointOccupierReferenceID.Equals("") && !XRaySystemAssetDropPointOccupierReferenceID.Equals(occupyingPersonReferenceID);
    }

    public void OccupyXRaySystemAssetDropPoint(string occupyingPersonReferenceID)
    {
        XRaySystemAssetDropPointOccupierReferenceID = occupyingPersonReferenceID;
    }

    public void SafeUnoccupyXRaySystemAssetDropPoint(string occupyingPersonReferenceID)
    {
        if (XRaySystemAssetDropPointOccupierReferenceID.Equals(occupyingPersonReferenceID))
        {
            XRaySystemAssetDropPointOccupierReferenceID = "";
        }
    }

    public bool IsMetalDetectorPassageOccupied(string occupyingPersonReferenceID)
    {
        return !metalDetectorPassageOccupierReferenceID.Equals("") && !metalDetectorPassageOccupierReferenceID.Equals(occupyingPersonReferenceID);
    }

    public void OccupyMetalDetectorPassage(string occupyingPersonReferenceID)
    {
        metalDetectorPassageOccupierReferenceID = occupyingPersonReferenceID;
    }

    public void SafeUnoccupyMetalDetectorPassage(string occupyingPersonReferenceID)
    {
        if (metalDetectorPassageOccupierReferenceID.Equals(occupyingPersonReferenceID))
        {
            metalDetectorPassageOccupierReferenceID = "";
            SetMetalDetectorLightByStatus(true);
        }
    }

    public void SafeUnoccupyAllPersonSearchPoints(string occupyingPersonReferenceID)
    {
        SafeUnoccupyXRaySystemAssetDropPoint(occupyingPersonReferenceID);
        SafeUnoccupyMetalDetectorPassage(occupyingPersonReferenceID);
    }

    void ForceUnoccupyAllPersonSearchPoints()
    {
        XRaySystemAssetDropPointOccupierReferenceID = "";
        metalDetectorPassageOccupierReferenceID = "";
    }

    public void ScanAsset(TransportableAssetModel objectToScan)
    {
        if (objectToScan.threatLevel >= 1)
        {
            if (ShouldShowOnFloor(FloorManager.currentFloor) && objectSize != Enums.ThreeStepScale.Small)
            {
                StartCoroutine(FlashXRaySystemDetectionLight());
            }
        }

        objectToScan.maxTierScanned = 2;
    }
    #endregion

    #region IObjectConnectable
    public bool IsConnected(Enums.ConnectableObjectType connectableObjectType)
    {
        return false;
    }

    public bool ConnectionExists(string connectedObjectReferenceID, Enums.ConnectableObjectType connectableObjectType)
    {
        return false;
    }

    public bool MultipleConnectionsPossible(Enums.ConnectableObjectType connectableObjectType)
    {
        return true;
    }

    public void ConnectObject(string connectedObjectReferenceID, Enums.ConnectableObjectType connectableObjectType)
    {

    }

    public List<ConnectedObjectDataPackage> GetConnectedObjects()
    {
        return null;
    }
    public void ClearConnectedObjectConnection(string connectedObjectReferenceIDToRemove)
    {

    }
    #endregion

    #region IGameWorldClickHandler - implement only the parts relevant to clicking
    public override void HighlightInteractors()
    {
        base.HighlightInteractors();

        Singleton<MultipleSelectionHighlightContoller>.Instance.CreateSelectionHighlighters(Singleton<AirportController>.Instance.GetPersonSelectionHighlighterDatas<PersonController>(Singleton<AirportController>.Instance.GetPersonReferenceIDsInteractingWithInteractionItem(ReferenceID)), Enums.InteractableObjectType.Asset, this);
    }

    public override void UnhighlightInteractors()
    {
        base.UnhighlightInteractors();

        Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighters(Singleton<AirportController>.Instance.GetPersonReferenceIDsInteractingWithInteractionItem(ReferenceID));
    }

    #endregion

    #region Utility Methods
    public Transform GetMetalDetectorEntry(int index)
    {
        index = Utils.ClampMax(index, metalDetectorEntryPoints.Length - 1);

        return metalDetectorEntryPoints[index];
    }

    public Transform GetMetalDetectorExit(int index)
    {
        index = Utils.ClampMax(index, metalDetectorExitPoints.Length - 1);

        return metalDetectorExitPoints[index];
    }

    public Transform GetMetalDetectorDetection(int index)
    {
        index = Utils.ClampMax(index, metalDetectorDetectionPoints.Length - 1);

        return metalDetectorDetectionPoints[index];
    }

    public Transform GetPersonAssetDropPoint(int index)
    {
        index = Utils.ClampMax(index, assetDropOffPoints.Length - 1);

        return XRaySystemPersonAssetDropPoints[index];
    }

    public Transform GetAssetStartPoint(int index)
    {
        index = Utils.ClampMax(index, assetDropOffPoints.Length - 1);

        return XRaySystemAssetStartPoints[index];
    }

    public float GetWaitTimeBasedOnSize()
    {
        if (objectSize == Enums.ThreeStepScale.Small)
        {
            return Utils.RandomVeryLongWait;
        }
        else if (objectSize == Enums.ThreeStepScale.Medium)
        {
            return Utils.RandomMediumWait;
        }
        else
        {
            return Utils.RandomVeryShortWait;
        }
    }

    public override float GetDeskWaitTime()
    {
        float timeToWait = 0f;
        switch (objectSize)
        {
            case Enums.ThreeStepScale.Small:
                timeToWait += 2.5f;
                break;
            case Enums.ThreeStepScale.Medium:
                timeToWait += 1.5f;
                break;
            case Enums.ThreeStepScale.Large:
                timeToWait += 0.5f;
                break;
        }

        timeToWait /= Utils.ClampMin(GetEmplyeeProductivity(), 1f);

        return timeToWait;
    }

    public override bool CanBeRelocated(out string reason)
    {
        if (isActivated)
        {
            reason = LocalizationManager.GetLocalizedValue("RunwayModel.cs.key.3");
            return false;
        }

        reason = "";
        return true;
    }

    void SetMetalDetectorLightByStatus(bool status)
    {
        metalDetectorGoStopLight.color = status ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
    }

    IEnumerator FlashMetalDetectorDetectionLight()
    {
        metalDetectorLightisFlashing = true;
        metalDetectorDetectionLight.enabled = true;
        yield return Utils.veryShortWait;
        metalDetectorDetectionLight.enabled = false;
        metalDetectorLightisFlashing = false;
    }

    IEnumerator FlashXRaySystemDetectionLight()
    {
        XRaySystemDetectionLightisFlashing = true;

        for (int i = 0; i < 6; i++)
        {
            XRaySystemDetectionLight.enabled = i % 2 == 0;

            yield return lightFlashWait;
        }

        XRaySystemDetectionLightisFlashing = false;
    }
    #endregion

    #region Variations
    public override Variation[] GetVariations()
    {
        List<Variation> args = new List<Variation>
        {
            new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.smallSecurityCheckpointIcon, LocalizationManager.GetLocalizedValue("generic.key.small")),
            new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.mediumSecurityCheckpointIcon, LocalizationManager.GetLocalizedValue("generic.key.medium")),
            new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.mediumSecurityCheckpointIcon, LocalizationManager.GetLocalizedValue("generic.key.large"))
        };

        for (int i = args.Count - 1; i >= 0; i--)
        {
            if (!Singleton<ProgressionManager>.Instance.IsItemUnlocked(itemType, args[i]))
            {
                args.RemoveAt(i);
            }
        }

        return args.ToArray();
    }
    #endregion

    #region IAreaObject
    public void AddObjectToArea()
    {
        if (AreaManager<ZoneArea>.GetArea(FloorPosition) is ZoneArea area)
        {
            area.AddSecurityCheckpoint(this);
        }
    }

    public void RemoveObjectFromArea()
    {
        if (AreaManager<ZoneArea>.GetArea(FloorPosition) is ZoneArea area)
        {
            area.RemoveSecurityCheckpoint(this);
        }
    }
    #endregion

    #region Save & Load
    public void SetObjectFromSerializer(SecurityStationSerializable cds)
    {
        acceptPAX = cds.acceptPAX;
        acceptEMP = cds.acceptEMP;

        base.SetObjectFromSerializer(cds);
    }
    #endregion

    #region IMultiSelectable
    public bool IsMultiCompatible(IMultiSelectable other)
    {
        return other is SecurityStationController;
    }

    public void HighlightSelected(bool status)
    {
        overlay.TogglePlacementOverlay(status);
    }
    #endregion
}

[System.Serializable]
public class SecurityStationSerializable : DeskItemSerializeable
{
    public bool acceptPAX;
    public bool acceptEMP;

    public void SetObjectForSerializer(SecurityStationController scs)
    {
        acceptPAX = scs.acceptPAX;
        acceptEMP = scs.acceptEMP;

        base.SetObjectForSerializer(scs);
    }
}
