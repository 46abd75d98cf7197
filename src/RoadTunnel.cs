/*
 * Models a road tunnel that links a road on its own floor with one a floor above or below, as set
 * by escalatorDirection. Two RoadConnectionValidator instances watch the connectors at each end;
 * when either reports a type, SetType restyles both road sprites and tells foundation observers.
 * Legality, grid occupancy and visibility all consider both Floor and the other end's floor.
 * ChangeToPlaced registers the tunnel with the grid, the validators and ConnectionManager, and
 * Remove undoes these registrations.
 */
using System;
using System.Collections.Generic;
using static Enums;
using UnityEngine;

public class RoadTunnel : PlaceableStructure, ISubjectOnFoundationChange, IConnectionObserver
{
	public override bool DisplayPriceText
	{
		get
		{
			return false;
		}
	}

	public override bool DisplayRawVariationsText
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Floor of the tunnel's other end: one above for Up, one below for Down, otherwise the same
	/// floor. For example, Floor -1 with Up gives 0.
	/// </summary>
	private int EscalatorFloor
	{
		get
		{
			if (this.escalatorDirection == EscalatorDirection.Up)
			{
				return this.Floor + 1;
			}
			if (this.escalatorDirection == EscalatorDirection.Down)
			{
				return this.Floor - 1;
			}
			return this.Floor;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		this.tunnel = base.spriteTransform.Find("Tunnel").GetComponent<SpriteRenderer>();
		this.roadsRight = base.spriteTransform.Find("RoadRight").GetComponent<SpriteRenderer>();
		this.roadsLeft = base.spriteTransform.Find("RoadLeft").GetComponent<SpriteRenderer>();
		// The upper validator reads GetFloor(), the lower one the other end's floor. Both route
		// detected types through SetType.
		this.roadConnectionValidatorUpper = new RoadConnectionValidator(this.roadType, () => this.GetFloor(), base.transform.Find("RoadConnectorsUpper"))
		{
			setType = delegate (int type)
			{
				this.SetType(type);
			}
		};
		this.roadConnectionValidatorLower = new RoadConnectionValidator(this.roadType, delegate ()
		{
			return this.EscalatorFloor;
		}, base.transform.Find("RoadConnectorsLower"))
		{
			setType = delegate (int type)
			{
				this.SetType(type);
			}
		};
		this.shouldSetZ = false;
	}

	public override bool IsLegalPosition(UnityEngine.Vector3[] positionArray, ref string helperText)
	{
		bool isLegal = true;
		List<PlaceableObject> listOfAllObjectsFromVectors = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(positionArray);
		// Objects at the boundary on the other end's floor also count, since the tunnel occupies
		// both floors.
		listOfAllObjectsFromVectors.AddRange(SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(base.boundary.GetAllBorderPositions(this.EscalatorFloor)));
		for (int i = 0; i < listOfAllObjectsFromVectors.Count; i++)
		{
			// Any structure except environment terrain makes the spot illegal.
			if (listOfAllObjectsFromVectors[i] is PlaceableStructure && !(listOfAllObjectsFromVectors[i] is EnvironmentTerrainObject))
			{
				isLegal = false;
				break;
			}
		}
		if (isLegal)
		{
			int legalTileCount;
			isLegal = this.IsLegalTiles(positionArray, out legalTileCount, true, 0);
			if (isLegal)
			{
				// Tiles must be legal on both floors; the second check moves the positions to the
				// other end's floor.
				isLegal = this.IsLegalTiles(Utils.SetZ(positionArray, (float)this.EscalatorFloor), out legalTileCount, true, 0);
			}
		}
		if (!isLegal)
		{
			helperText = LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.10");
			return false;
		}
		// Once the tunnel checks pass, IsLegalWorldPosition decides the result.
		return this.IsLegalWorldPosition(positionArray, ref helperText);
	}

	public override void ToggleSprite(bool value)
	{
		this.tunnel.enabled = value;
		// The tunnel is flipped when viewing the other end's floor, or, for an Up tunnel, any
		// floor from that end upward. For example, Floor -1 with Up flips on floors 0 and above.
		this.tunnel.flipX = (FloorManager.currentFloor == this.EscalatorFloor || (this.escalatorDirection == EscalatorDirection.Up && FloorManager.currentFloor >= this.EscalatorFloor));
		this.roadsRight.enabled = value;
		this.roadsLeft.enabled = value;
		base.ToggleSprite(value);
	}

	public override void ChangeToPlaced(bool setFolder)
	{
		base.ChangeToPlaced(setFolder);
		// After base placement, this adds the tunnel's reference on the other end's floor so both
		// floors are occupied.
		GridManager.AddObjectToMainGrid(base.boundary.GetAllBorderPositions(this.EscalatorFloor), base.boundary.penalty, base.reference.referenceBytes);
		this.CheckConnections();
		base.SubscribeToShowHide(this.roadConnectionValidatorUpper.SubscribeToObserver());
		base.SubscribeToShowHide(this.roadConnectionValidatorLower.SubscribeToObserver());
		Singleton<ConnectionManager>.Instance.SubscribeGenericConnectableObject(this);
	}

	public override void Remove()
	{
		// Unsubscribes before base removal, then clears the grid reference on the other end's
		// floor that was added at placement.
		Singleton<ConnectionManager>.Instance.Unsubscribe(this);
		base.Remove();
		SingletonNonDestroy<GridController>.Instance.RemoveReferenceFromMainGrid(base.boundary.GetAllBorderPositions(this.EscalatorFloor), base.reference.referenceBytes);
	}

	public bool IsConnected()
	{
		return true;
	}

	public void CheckConnections()
	{
		// Both ends are checked with the current visibility.
		this.roadConnectionValidatorUpper.CheckIfConnected(this.shouldBeVisible);
		this.roadConnectionValidatorLower.CheckIfConnected(this.shouldBeVisible);
	}

	private void SetType(int type)
	{
		// Unchanged types return early, so observers are notified only of actual foundation
		// changes.
		if ((int)this.foundationType != type)
		{
			this.foundationType = (FoundationType)type;
			this.roadsRight.sprite = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetRoadSprite(this.roadType, this.foundationType, BuilderPieceType.Straight);
			this.roadsRight.material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetRoadMaterial(this.roadType, this.foundationType, false);
			this.roadsLeft.sprite = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetRoadSprite(this.roadType, this.foundationType, BuilderPieceType.Straight);
			this.roadsLeft.material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetRoadMaterial(this.roadType, this.foundationType, false);
			this.NotifyObserversOnFoundationChange(this.foundationType);
		}
	}

	public override bool ShouldShowOnFloor(int floor)
	{
		// With either end on floor 0, the tunnel shows on every floor from 0 up; otherwise it
		// shows only on its two floors. For example, Floor -2 with Down shows on -2 and -3.
		if (this.Floor == 0 || this.EscalatorFloor == 0)
		{
			if (floor >= 0)
			{
				return true;
			}
		}
		return this.Floor == floor || floor == this.EscalatorFloor;
	}

	public override bool CanBuildOnFloor(int floor)
	{
		// An Up tunnel must start below ground, so its top is at most floor 0. Other directions
		// allow floor 0 down to just above MIN_FLOOR, which keeps a Down end at or above
		// MIN_FLOOR.
		if (this.escalatorDirection == EscalatorDirection.Up)
		{
			return floor < 0;
		}
		return floor <= 0 && floor > FloorManager.MIN_FLOOR;
	}

	public override Variation[] GetVariations()
	{
		// Entries 0 and 1 (Small, Medium quality) are public road tunnels, and entries 2 and 3
		// (Medium, High quality) are service tunnels, each listed as down then up.
		return new Variation[]
		{
			new Variation(ThreeStepScale.Small, QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderStructures>.Instance.publicRoadTunnelDown, LocalizationManager.GetLocalizedValue("object-name.key.road-tunnel-down")),
			new Variation(ThreeStepScale.Small, QualityType.Medium, 1, SingletonNonDestroy<DataPlaceholderStructures>.Instance.publicRoadTunnelUp, LocalizationManager.GetLocalizedValue("object-name.key.road-tunnel-up")),
			new Variation(ThreeStepScale.Medium, QualityType.High, 2, SingletonNonDestroy<DataPlaceholderStructures>.Instance.serviceRoadTunnelDown, LocalizationManager.GetLocalizedValue("object-name.key.road-tunnel-down")),
			new Variation(ThreeStepScale.Medium, QualityType.High, 3, SingletonNonDestroy<DataPlaceholderStructures>.Instance.serviceRoadTunnelUp, LocalizationManager.GetLocalizedValue("object-name.key.road-tunnel-up"))
		};
	}

	public override string GetVariationsText(ThreeStepScale size)
	{
		if (size == ThreeStepScale.Small)
		{
			return "Public";
		}
		if (size == ThreeStepScale.Medium)
		{
			return "Service";
		}
		return "";
	}

	public override void SetVariation(ThreeStepScale sizeType, QualityType qualityType, int variationIndex, bool invokedAtPlacement = false)
	{
		this.variationIndex = variationIndex;
		this.objectSize = sizeType;
		this.objectQuality = qualityType;
		// Medium quality picks the public asphalt straight sprite, any other quality the service
		// concrete one. Only sprites are set here, and both sides share the same sprite.
		if (qualityType == QualityType.Medium)
		{
			this.roadsLeft.sprite = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetRoadSprite(RoadType.PublicRoad, FoundationType.Asphalt, BuilderPieceType.Straight);
		}
		else
		{
			this.roadsLeft.sprite = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetRoadSprite(RoadType.ServiceRoad, FoundationType.Concrete, BuilderPieceType.Straight);
		}
		this.roadsRight.sprite = this.roadsLeft.sprite;
	}

	public void NotifyObserversOnFoundationChange(FoundationType newFoundation)
	{
		// No list yet means no subscribers.
		if (this.observerList == null)
		{
			return;
		}
		for (int i = 0; i < this.observerList.Count; i++)
		{
			this.observerList[i].NotifyOnFoundationChange(newFoundation);
		}
	}

	public void SubscribeToFoundationChange(IObserverOnFoundationChange observer)
	{
		// The list is created on the first subscription and ignores repeat subscribers.
		if (this.observerList == null)
		{
			this.observerList = new List<IObserverOnFoundationChange>();
		}
		if (!this.observerList.Contains(observer))
		{
			this.observerList.Add(observer);
		}
	}

	public void UnsubscribeFromFoundationChange(IObserverOnFoundationChange observer)
	{
		if (this.observerList != null)
		{
			this.observerList.Remove(observer);
		}
	}

	private SpriteRenderer tunnel;

	private SpriteRenderer roadsRight;

	private SpriteRenderer roadsLeft;

	/// <summary>
	/// Selects the other end's floor through EscalatorFloor.
	/// </summary>
	public EscalatorDirection escalatorDirection;

	/// <summary>
	/// SetType compares incoming types against this value.
	/// </summary>
	public FoundationType foundationType = FoundationType.Concrete;

	public RoadType roadType;

	private RoadConnectionValidator roadConnectionValidatorUpper;

	private RoadConnectionValidator roadConnectionValidatorLower;

	public List<IObserverOnFoundationChange> observerList;
}
