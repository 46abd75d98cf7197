/*
 * Runs a road checkpoint gate that joins a public road and a service road. Awake finds the lights
 * and ground sprites and builds one road validator per road, and each validator's foundation
 * callback repaints that road's ground and tells foundation observers. Once the gate is placed,
 * CheckConnections tests both roads and looks for a world entrance tunnel linked to this gate.
 * When other checkpoints exist, it asks for service-road paths to them and shows or clears a
 * not-connected notice from the replies. Vehicles open the gate through RequestGateOpening, which
 * drives a coroutine that keeps the gate open while requests keep arriving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CheckPointGateController : PlaceableStructure, IRoadConnectableObject, ISubjectOnFoundationChange, IConnectionObserver
{
    private void Awake()
    {
        base.Awake();
        // Children are found by fixed paths under spriteTransform; if a child is missing, Find
        // returns null and the chained call throws.
        normalRoadGoLight = spriteTransform.Find("NormalRoadGoStopLight").Find("GoLight").GetComponent<SpriteRenderer>();
        normalRoadStopLight = spriteTransform.Find("NormalRoadGoStopLight").Find("StopLight").GetComponent<SpriteRenderer>();
        serviceRoadGoLight = spriteTransform.Find("ServiceRoadGoStopLight").Find("GoLight").GetComponent<SpriteRenderer>();
        serviceRoadStopLight = spriteTransform.Find("ServiceRoadGoStopLight").Find("StopLight").GetComponent<SpriteRenderer>();
        // The four ground pieces are ordered public entry, public exit, service entry and service
        // exit; SetPublicType writes slots 0 and 1 and SetServiceType writes slots 2 and 3.
        selfAsphaltSprites = new SpriteRenderer[4];
        selfAsphaltSprites[0] = spriteTransform.Find("Ground/GroundPublicEntry").GetComponent<SpriteRenderer>();
        selfAsphaltSprites[1] = spriteTransform.Find("Ground/GroundPublicExit").GetComponent<SpriteRenderer>();
        selfAsphaltSprites[2] = spriteTransform.Find("Ground/GroundServiceEntry").GetComponent<SpriteRenderer>();
        selfAsphaltSprites[3] = spriteTransform.Find("Ground/GroundServiceExit").GetComponent<SpriteRenderer>();
        // Indexed by the foundation type's int value: 0 leaves the ground piece without a sprite,
        // 1 shows asphalt and 2 shows concrete.
        groundSprites = new Sprite[]
        {
            null,
            SingletonNonDestroy<DataPlaceholderMaterials>.Instance.asphaltSprite,
            SingletonNonDestroy<DataPlaceholderMaterials>.Instance.concreteSprite
        };
        // The gate starts closed, so stop lights show and go lights are hidden.
        SetGoStopLightStatus(false);
        // Connectors 1 and 2 belong to the service road and 3 and 4 to the public road; each
        // validator reports its road's foundation through setType.
        serviceRoadConnectionValidator = new RoadConnectionValidator(Enums.RoadType.ServiceRoad, new Func<int>(GetFloor), new GameObject[]
        {
            transform.Find("RoadConnector1").gameObject,
            transform.Find("RoadConnector2").gameObject
        })
        {
            setType = new Action<int>(SetServiceType)
        };
        normalRoadConnectionValidator = new RoadConnectionValidator(Enums.RoadType.PublicRoad, new Func<int>(GetFloor), new GameObject[]
        {
            transform.Find("RoadConnector3").gameObject,
            transform.Find("RoadConnector4").gameObject
        })
        {
            setType = new Action<int>(SetPublicType)
        };
    }

    public override void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);
        // Connections are checked before the validators are subscribed, so the gate gets its first
        // state without waiting for a change notice.
        CheckConnections();
        SubscribeToShowHide(serviceRoadConnectionValidator.SubscribeToObserver());
        SubscribeToShowHide(normalRoadConnectionValidator.SubscribeToObserver());
        Singleton<ConnectionManager>.Instance.SubscribeGenericConnectableObject(this);
        // One fence builder per fence connector, placed at the connector's position with Z set to
        // this floor; Remove releases them in the same order.
        fenceBuilders = new FenceBuilder[fenceConnectors.Length];
        for (int i = 0; i < fenceConnectors.Length; i++)
        {
            fenceBuilders[i] = Singleton<TileBuilderManager>.Instance.CreateFenceBuilder(Utils.SetZ(fenceConnectors[i].position, (float)Floor));
        }
    }

    public override void Remove()
    {
        // Undoes ChangeToPlaced: it leaves the connection manager and drops each fence builder
        // before the base removal runs.
        Singleton<ConnectionManager>.Instance.Unsubscribe(this);
        for (int i = 0; i < fenceBuilders.Length; i++)
        {
            Singleton<TileBuilderManager>.Instance.RemoveFenceBuilder(fenceBuilders[i]);
        }
        base.Remove();
    }

    private void SetServiceType(int type)
    {
        // Only a real change repaints and notifies, so repeated reports of the same type stay
        // silent.
        if (foundationTypeService != (Enums.FoundationType)type)
        {
            foundationTypeService = (Enums.FoundationType)type;
            selfAsphaltSprites[2].sprite = groundSprites[(int)foundationTypeService];
            selfAsphaltSprites[3].sprite = groundSprites[(int)foundationTypeService];
            NotifyObserversOnFoundationChange(foundationTypeService);
        }
    }

    private void SetPublicType(int type)
    {
        if (foundationTypePublic != (Enums.FoundationType)type)
        {
            foundationTypePublic = (Enums.FoundationType)type;
            selfAsphaltSprites[0].sprite = groundSprites[(int)foundationTypePublic];
            selfAsphaltSprites[1].sprite = groundSprites[(int)foundationTypePublic];
            NotifyObserversOnFoundationChange(foundationTypePublic);
        }
    }

    /// <summary>
    /// Observers get the new type but not which road changed, because both setters share this call.
    /// </summary>
    public void NotifyObserversOnFoundationChange(Enums.FoundationType newFoundation)
    {
        if (this.observerList == null)
        {
            return;
        }
        for (int i = 0; i < this.observerList.Count; i++)
        {
            this.observerList[i].NotifyOnFoundationChange(newFoundation);
        }
    }

    /// <summary>
    /// The list is created on the first subscription; subscribing the same observer a second time
    /// is ignored.
    /// </summary>
    public void SubscribeToFoundationChange(IObserverOnFoundationChange observer)
    {
        if (this.observerList == null)
        {
            this.observerList = new List<IObserverOnFoundationChange>();
        }
        if (!this.observerList.Contains(observer))
        {
            this.observerList.Add(observer);
        }
    }

    /// <summary>
    /// Removing an observer that never subscribed, or removing one before any subscription, does
    /// nothing.
    /// </summary>
    public void UnsubscribeFromFoundationChange(IObserverOnFoundationChange observer)
    {
        if (this.observerList != null)
        {
            this.observerList.Remove(observer);
        }
    }

    private void PerformCheckPointReachabilityTest(PlaceableStructure[] allCheckPoints)
    {
        // Skips itself through CompareTo and sends one path request per other checkpoint, from
        // this gate's public exit to that gate's service entry over service roads; each reply
        // comes back through ConnectionFoundCallback.
        for (int i = 0; i < allCheckPoints.Length; i++)
        {
            if (allCheckPoints[i].CompareTo(this) != 0)
            {
                // Every array entry is cast to CheckPointGateController, so the caller passes only
                // road checkpoints.
                Singleton<PathRequestManagerVehicle>.Instance.RequestPath(this.normalRoadExitPoint.position, (allCheckPoints[i] as CheckPointGateController).serviceRoadEntryPoint.position, Enums.RoadType.ServiceRoad, Enums.VehicleType.All, Enums.VehicleSubType.Unspecified, new Action<Nodes.RoadNode[], bool>(this.ConnectionFoundCallback), true);
            }
        }
    }

    public void ConnectionFoundCallback(Nodes.RoadNode[] path, bool success)
    {
        // A failed path shows the not-connected notice at this gate and a found path clears it;
        // both are keyed by ReferenceBytes, so each reply replaces the previous outcome.
        if (!success)
        {
            Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectNotConnected, this.FloorPosition, false, this.ReferenceBytes, LocalizationManager.GetLocalizedValue("CheckPointGateController.cs.key.18"), this, null, false, false, "");
            return;
        }
        Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectNotConnected, this.ReferenceBytes);
    }

    public override bool IsAvailable()
    {
        // Adds the base availability check on top of the two-road test that IsConnected does
        // alone.
        return normalRoadConnectionValidator.IsConnected && serviceRoadConnectionValidator.IsConnected && base.IsAvailable();
    }

    public bool IsConnected()
    {
        return normalRoadConnectionValidator.IsConnected && serviceRoadConnectionValidator.IsConnected;
    }

    public void CheckConnections()
    {
        // Both validators are refreshed with the current visibility before the tunnel and
        // reachability checks run.
        normalRoadConnectionValidator.CheckIfConnected(this.shouldBeVisible);
        serviceRoadConnectionValidator.CheckIfConnected(this.shouldBeVisible);
        // A cached tunnel is dropped once it no longer reports a link to this gate, which forces a
        // new search below.
        if (this.connectedWorldEntranceTunnel != null && !this.connectedWorldEntranceTunnel.IsConnectedToStructure(this.ReferenceBytes))
        {
            this.connectedWorldEntranceTunnel = null;
        }
        if (this.connectedWorldEntranceTunnel == null)
        {
            // Takes the first world entrance tunnel linked to this gate; entries that are not a
            // WorldEntranceTunnel fail the as-cast and are skipped.
            PlaceableStructure[] arrayOfSpecificStructureType = Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.WorldEntranceTunnel);
            for (int i = 0; i < arrayOfSpecificStructureType.Length; i++)
            {
                WorldEntranceTunnel worldEntranceTunnel;
                if ((worldEntranceTunnel = (arrayOfSpecificStructureType[i] as WorldEntranceTunnel)) != null && worldEntranceTunnel.IsConnectedToStructure(this.ReferenceBytes))
                {
                    this.connectedWorldEntranceTunnel = worldEntranceTunnel;
                    break;
                }
            }
            if (this.connectedWorldEntranceTunnel != null)
            {
                Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectNotConnected, this.ReferenceBytes);
            }
        }
        if (this.connectedWorldEntranceTunnel != null)
        {
            PlaceableStructure[] arrayOfSpecificStructureType = Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.RoadCheckPoint);
            // With a tunnel and at least one other checkpoint, the notice waits on the path
            // replies; if this gate is the only checkpoint, the notice is cleared at once.
            if (arrayOfSpecificStructureType.Length > 1)
            {
                this.PerformCheckPointReachabilityTest(arrayOfSpecificStructureType);
                return;
            }
            Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectNotConnected, this.ReferenceBytes);
            return;
        }
        else
        {
            // No tunnel is linked, so the not-connected notice is shown at the gate's floor
            // position.
            Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectNotConnected, this.FloorPosition, false, this.ReferenceBytes, LocalizationManager.GetLocalizedValue("CheckPointGateController.cs.key.0"), this, null, false, false, "");
            return;
        }
    }

    public void RequestGateOpening()
    {
        // Setting the flag before the attempt lets a running ControlGate see the request and keep
        // the gate open for another cycle.
        this.gateShouldOpen = true;
        this.AttemptOpenGate();
    }

    public void AttemptOpenGate()
    {
        // Only one ControlGate runs at a time; while the gate is open, a request only sets
        // gateShouldOpen.
        if (!this.gateIsOpen)
        {
            base.StartCoroutine(this.ControlGate());
        }
    }

    private void SetGoStopLightStatus(bool status)
    {
        // true shows the go lights and hides the stop lights on both roads at once; false does the
        // reverse.
        Utils.AttemptEnableDisableGameObjects(status, new GameObject[]
        {
            normalRoadGoLight.gameObject,
            serviceRoadGoLight.gameObject
        });
        Utils.AttemptEnableDisableGameObjects(!status, new GameObject[]
        {
            normalRoadStopLight.gameObject,
            serviceRoadStopLight.gameObject
        });
    }

    /// <summary>
    /// Trace: a request opens the gate and shows the go lights, then the flag is cleared and the
    /// coroutine waits five seconds. If another request came in during that wait, the open
    /// animation replays and the wait repeats. Otherwise the gate closes, the stop lights return
    /// and gateIsOpen turns false before a last half-second wait, so a request in that half second
    /// starts a new coroutine.
    /// </summary>
    private IEnumerator ControlGate()
    {
        this.gateIsOpen = true;
        this.SetGoStopLightStatus(true);
        while (this.gateIsOpen)
        {
            this.gateShouldOpen = false;
            this.animator.Play("Gate_Open");
            yield return Utils.fiveSecondWait;
            if (!this.gateShouldOpen)
            {
                this.animator.Play("Gate_Close");
                this.gateIsOpen = false;
                this.SetGoStopLightStatus(false);
                yield return Utils.halfSecondWait;
                yield break;
            }
        }
        yield break;
    }

    /// <summary>
    /// Set by RequestGateOpening and cleared at the start of each open cycle.
    /// </summary>
    private bool gateShouldOpen;
    /// <summary>
    /// True from the start of ControlGate until the coroutine closes the gate.
    /// </summary>
    private bool gateIsOpen;
    private RoadConnectionValidator normalRoadConnectionValidator;
    private RoadConnectionValidator serviceRoadConnectionValidator;
    private SpriteRenderer[] selfAsphaltSprites;
    private Sprite[] groundSprites;
    private Enums.FoundationType foundationTypePublic;
    private Enums.FoundationType foundationTypeService;
    private List<IObserverOnFoundationChange> observerList;
    public Transform normalRoadEntryPoint;
    public Transform serviceRoadExitPoint;
    public Transform serviceRoadEntryPoint;
    public Transform normalRoadExitPoint;
    public Transform[] fenceConnectors;
    private FenceBuilder[] fenceBuilders;
    public Animator animator;
    private SpriteRenderer normalRoadGoLight;
    private SpriteRenderer normalRoadStopLight;
    private SpriteRenderer serviceRoadGoLight;
    private SpriteRenderer serviceRoadStopLight;
    /// <summary>
    /// The tunnel found by CheckConnections; it stays null while no tunnel is linked.
    /// </summary>
    private WorldEntranceTunnel connectedWorldEntranceTunnel;
}
