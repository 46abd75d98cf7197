/*
 * Models a placed runway: it maps the chosen size and quality to a grass, asphalt or concrete
 * surface with matching sprites, decides where the runway may be placed, and runs the queue of
 * aircraft asking to use it. Placement goes through SetVariation, ChangeToPlaced and
 * ChangeToBuilt, which set the direction letters, switch on the child taxiway nodes and subscribe
 * the runway to the connection manager. Surface upgrades go back through SetFoundationType. At run
 * time aircraft call RequestRunwayEntry, Update hands the runway to the front of the sorted queue
 * whenever currentAircraft is null, and ReportRunwayExit frees it again. Each landing or takeoff
 * wears the surface, charges a fee and may trigger a repair, while currentDirectionIndex picks
 * which end of the paired spawn, touchdown and takeoff point arrays is used.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class RunwayModel : PlaceableStructure, IFoundation, IMultiSelectable, IGameWorldClickHandler, IConnectionObserver
{
	#region RunwayModel Class

	[Space]
	[Header("-- Runway Model --")]
	public Enums.RunwayOperationTypes runwayOperationTypes;
	/// <summary>
	/// Compass heading derived from the rotation in SetDirection; it picks which runway number
	/// sprites go on the left and right ends.
	/// </summary>
	public Enums.Direction direction;
	/// <summary>
	/// Raw length in local units; the Length property reports three times this, and the approach
	/// lights are placed at half this value plus 20 from the centre.
	/// </summary>
	public float length;
	public bool hasApproachLights;
	/// <summary>
	/// Together with acceptGA, this decides in FindHangars and FindDeicingPads which hangars and
	/// pads count as connected.
	/// </summary>
	public bool acceptCommercial;
	public bool acceptGA;
	/// <summary>
	/// Aircraft sizes allowed to use this runway; Awake seeds it with the runway's own size, and
	/// ChangeAcceptedAircraftType edits it without ever adding a duplicate.
	/// </summary>
	public List<Enums.ThreeStepScale> acceptedAircraftType;
	/// <summary>
	/// Per aircraft size takeoff points, each holding one transform per direction index;
	/// GetTakeoffPositon falls back to entry 0, so the array must not be empty.
	/// </summary>
	public RunwayTakeOffPoint[] runwayTakeOffPoints;
	/// <summary>
	/// Indexed by currentDirectionIndex (0 or 1), so this needs at least two entries, one for each
	/// end of the runway.
	/// </summary>
	public Transform[] aircraftSpawnPoints;
	/// <summary>
	/// Also indexed by currentDirectionIndex; GetTouchDownRotationQuaternion reads the other entry
	/// to get the opposite heading.
	/// </summary>
	public Transform[] touchDownZones;
	public int nbrOfLandings;
	public int nbrOfTakeoffs;
	/// <summary>
	/// When false, every aircraft size uses takeoff point entry 0, and the arrow shows the common
	/// takeoff point marker instead of the per size markers.
	/// </summary>
	public bool useSpecificTakeoffPoints = true;
	/// <summary>
	/// Either 0 or 1; ToggleDirection flips it, and every spawn, touchdown and takeoff lookup uses
	/// it as an array index.
	/// </summary>
	public int currentDirectionIndex;
	/// <summary>
	/// UseObject compares Condition against this threshold after each use; the default of 0.25
	/// means repair starts once a quarter of the condition is left.
	/// </summary>
	public float repairAt = 0.25f;
	/// <summary>
	/// Counts calls to SortQueue; on every even count a waiting departure is pulled to the front of
	/// the queue.
	/// </summary>
	private int counter;

	// General structure
	#region Structure

	public SpriteRenderer runwayMiddle;
	public SpriteRenderer[] runwayEnds;
	public SpriteRenderer[] runwayAimsA;
	public SpriteRenderer[] runwayAimsB;
	public SpriteRenderer tearFront;
	public SpriteRenderer tearBack;
	/// <summary>
	/// Found by name in Awake; ShowHide hides it below ground level and on grass (Low quality)
	/// runways.
	/// </summary>
	Transform allLightsFolder;

	/// <summary>
	/// Aircraft waiting for the runway, in the order they will be served after SortQueue reorders
	/// them; RequestRunwayEntry keeps referenceIDs unique.
	/// </summary>
	private readonly LinkedList<AircraftQueueItem> aircraftQueue = new LinkedList<AircraftQueueItem>();

	#endregion

	// Runway indicators
	#region Runway Indicators

	public SpriteRenderer leftNumber;
	public SpriteRenderer leftNumberExtra;
	public SpriteRenderer rightNumber;
	public SpriteRenderer rightNumberExtra;
	SpriteRenderer directionArrow;
	GameObject takeoffPoints;
	GameObject takeoffPointCommon;

	#endregion

	/// <summary>
	/// The aircraft currently using the runway; while it is non-null, Update serves no one else
	/// from the queue, and only ReportRunwayExit with a matching reference clears it.
	/// </summary>
	public AircraftController currentAircraft;
	public Enums.FoundationType Foundation { get; set; }
	public List<HangarController> connectedHangars = new List<HangarController>();
	public List<DeicingPadController> connectedDeicingPads = new List<DeicingPadController>();
	/// <summary>
	/// Entrances attached to this runway; HasEnoughEntrances, GetNearestRunwayEntrance and the
	/// entrance upgrade methods all read this list.
	/// </summary>
	public List<RunwayEntrance> runwayEntrances = new List<RunwayEntrance>();
	/// <summary>
	/// For example, a stored length of 100 is reported as 300.
	/// </summary>
	public float Length { get { return length * 3; } }
	public int AircraftQueueLength { get { return aircraftQueue.Count; } }
	/// <summary>
	/// Scales with the damage so far: with Condition 0.6 and ObjectCost 2000 the cost is 0.4 × 100
	/// = 40, multiplied by the repair reduction modifier from progression.
	/// </summary>
	public float RepairCost { get { return (1- Condition) * (ObjectCost/20f) * Singleton<ProgressionManager>.Instance.GetStaticModifier(Enums.SpecificProjectType.RepairReduction); } }
	/// <summary>
	/// Slows wear by dividing the base rate by the quality's integer value plus 2 for High quality,
	/// or plus 1 for any other quality.
	/// </summary>
	public override float ConditionReductionRate { get { return base.ConditionReductionRate / (objectQuality == Enums.QualityType.High ? (int)objectQuality + 2f : (int)objectQuality + 1f); } }
	GameObject approachLightFront;
	GameObject approachLightBack;
	/// <summary>
	/// Set by ActivateNodes so that the child taxiway nodes are switched on only once, even though
	/// both ChangeToPlaced and ChangeToBuilt call it.
	/// </summary>
	bool taxiwayNodesEnabled;

	#endregion

	#region Variations

	//0: Short grass, 1:small asphalt, 2:small concrete, 3: Medium asphalt, 4:Medium concrete, 5: Large asphalt, 6: Large concrete
	public override Variation[] GetVariations()
	{
		// Builds every size and surface combination, then keeps only the ones progression has
		// unlocked for this structure type.
		List<Variation> variations = new List<Variation>()
		{
			new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.grassSprite, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.6")),
			new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 2, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.asphaltSprite, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.2")),
			new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.High, 1, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.concreteSprite, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.3")),
			new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 2, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.asphaltSprite, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.2")),
			new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.High, 1, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.concreteSprite, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.3")),
			new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.Medium, 2, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.asphaltSprite, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.2")),
			new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.High, 1, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.concreteSprite, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.3")),
		};

		// Walks backwards so that RemoveAt does not shift the indices still to be visited.
		for (int i = variations.Count - 1; i >= 0; --i)
		{
			if (!Singleton<ProgressionManager>.Instance.IsStructureUnlocked(structureType, variations[i]))
			{
				variations.RemoveAt(i);
			}
		}

		return variations.ToArray();
	}

	/// <summary>
	/// Stores size, quality and index, then derives the surface from quality alone: Low means
	/// grass, Medium asphalt and High concrete. invokedAtPlacement is not read here.
	/// </summary>
	public override void SetVariation(Enums.ThreeStepScale sizeType, Enums.QualityType qualityType, int variationIndex, bool invokedAtPlacement)
	{
		objectQuality = qualityType;
		objectSize = sizeType;
		this.variationIndex = variationIndex;

		// SetFoundationType also reapplies all sprites, so calling this again after placement
		// redraws the runway.
		switch (objectQuality)
		{
			case Enums.QualityType.Low:
				SetFoundationType(Enums.FoundationType.Grass);
				// The description sprite override only applies while the runway is still a
				// preview, before it is placed.
				if (!isPlaced)
				{
					descriptionSpriteOverrider = SingletonNonDestroy<DataPlaceholderStructures>.Instance.smallGrassRunwayPlaceable;
				}
				break;
			case Enums.QualityType.Medium:
				SetFoundationType(Enums.FoundationType.Asphalt);
				if (!isPlaced)
				{
					switch (objectSize)
					{
						case Enums.ThreeStepScale.Small:
							descriptionSpriteOverrider = SingletonNonDestroy<DataPlaceholderStructures>.Instance.smallAsphaltRunwayPlaceable;
							break;
						case Enums.ThreeStepScale.Medium:
							descriptionSpriteOverrider = SingletonNonDestroy<DataPlaceholderStructures>.Instance.mediumAsphaltRunwayPlaceable;
							break;
						case Enums.ThreeStepScale.Large:
							descriptionSpriteOverrider = SingletonNonDestroy<DataPlaceholderStructures>.Instance.largeAsphaltRunwayPlaceable;
							break;
					}
				}
				break;
			case Enums.QualityType.High:
				SetFoundationType(Enums.FoundationType.Concrete);
				if (!isPlaced)
				{
					switch (objectSize)
					{
						case Enums.ThreeStepScale.Small:
							descriptionSpriteOverrider = SingletonNonDestroy<DataPlaceholderStructures>.Instance.smallConcreteRunwayPlaceable;
							break;
						case Enums.ThreeStepScale.Medium:
							descriptionSpriteOverrider = SingletonNonDestroy<DataPlaceholderStructures>.Instance.mediumConcreteRunwayPlaceable;
							break;
						case Enums.ThreeStepScale.Large:
							descriptionSpriteOverrider = SingletonNonDestroy<DataPlaceholderStructures>.Instance.largeConcreteRunwayPlaceable;
							break;
					}
				}
				break;
		}
	}
	#endregion

	#region MonoBehaviour Functions
	/// <summary>
	/// Runs once per instance before placement, so objectSize here is whatever the prefab or
	/// instantiation set.
	/// </summary>
	private void Awake()
	{
		base.Awake();

		// A new runway starts out accepting only aircraft of its own size; loaded runways
		// overwrite this list in SetObjectFromSerializer.
		acceptedAircraftType = new List<Enums.ThreeStepScale>() { objectSize };

		//NEW - Sprite for runway direction
		directionArrow = spriteTransform.Find("DirectionArrow").GetComponent<SpriteRenderer>();

		// Only medium and large runways have takeoff point markers under the arrow, which is why
		// ToggleDirectionArrows skips them for small runways.
		if (objectSize != Enums.ThreeStepScale.Small)
		{
			takeoffPoints = directionArrow.transform.Find("TakeoffPoints").gameObject;
			takeoffPointCommon = directionArrow.transform.Find("CommonTakeoffPoint").gameObject;
		}

		allLightsFolder = transform.Find("AllLights");
	}

	/// <summary>
	/// Serves at most one queued aircraft per frame, and only when no aircraft currently holds the
	/// runway.
	/// </summary>
	private void Update()
	{
		if (currentAircraft == null)
		{
			if (AircraftQueueLength > 0)
			{
				TryProcessNext();
			}
		}
	}

	/// <summary>
	/// Called when the runway is placed or spawned from a save; spawnFromSerializable separates
	/// fresh placement work from restoring state.
	/// </summary>
	public override void ChangeToPlaced(bool setFolder)
	{
		// Runs before the base call so that the direction and number sprites match the final
		// rotation.
		SetDirection();

		base.ChangeToPlaced(setFolder);

		// For a fresh placement, the taxiway nodes are rebuilt, tiles are marked for merging, and
		// GA traffic is allowed only on small runways.
		if (!spawnFromSerializable)
		{
			Singleton<TaxiwayController>.Instance.UpdateAllTaxiwayNodes();
			TaxiwayController.shouldMergeTaxiwayTiles = true;
			acceptGA = objectSize == Enums.ThreeStepScale.Small;
		}
		else
		{
			// A loaded runway instead re-checks its saved Condition so that a broken runway shows
			// its notification again.
			UpdateObjectFunctionality();
		}

		// Reapplies quality and size so that the sprites and foundation are rebuilt for the placed
		// state (the description sprite is left alone now that isPlaced is set).
		SetVariation(objectSize, objectQuality, variationIndex, true);
		// Every runway entrance in the world re-attaches itself, which lets entrances pick up this
		// new runway.
		DynamicSimpleArray<PlaceableStructure> runwayEntrances = Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificStructureType(Enums.StructureType.RunwayEntrance);

		for (int i = 0; i < runwayEntrances.Length; i++)
		{
			(runwayEntrances.array[i] as RunwayEntrance).AddToRunway();
		}

		// Arrows start hidden; HighlightSelected shows them while the runway is selected.
		ToggleDirectionArrows(false);
		SetArrowDirection();

		// Letters are recalculated only for new placements; during load the saved layout is
		// restored as is.
		if (!spawnFromSerializable)
		{
			Singleton<BuildingController>.Instance.UpdateAllRunwayLetters();
		}

		// A runway that is already built (such as one loaded from a save) gets its taxiway nodes
		// switched on here, since ChangeToBuilt may not run again.
		if (isBuilt)
		{
			ActivateNodes();
		}

		// Subscribes this runway to connection updates through its IConnectionObserver role.
		Singleton<ConnectionManager>.Instance.SubscribeRunway(this);

		// Gives each runway a small random Z between 0.001 and 0.002.
		Position = Utils.SetZ(Position, Utils.RandomRangeF(0.001f, 0.002f));
	}

	/// <summary>
	/// Passes the stored shouldBeActivated field to the base class instead of the activateOnBuild
	/// argument, then switches on the taxiway nodes.
	/// </summary>
	public override void ChangeToBuilt(bool activateOnBuild)
	{
		base.ChangeToBuilt(this.shouldBeActivated);
		ActivateNodes();
	}

	/// <summary>
	/// Checks in order: blocking objects under the footprint, tile compatibility, exact overlap
	/// with existing runways, and a terminal above the border; the first check to fail sets the
	/// helper text and returns false.
	/// </summary>
	public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
	{
		// Runway sizes and reference IDs are gathered so that a runway covering several grid cells
		// is counted only once.
		bool legal = true;
		bool containsRunway = false;
		List<Enums.ThreeStepScale> runwaySizes = new List<Enums.ThreeStepScale>();
		HashSet<string> allIDs = new HashSet<string>();

		// Collects every placeable on the footprint cells; a multi cell object can appear more
		// than once, which the ID set below deals with.
		List<PlaceableObject> placeablesOnPositions = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(positionArray);

		for (int i = 0; i < placeablesOnPositions.Count; i++)
		{
			PlaceableStructure placeable = placeablesOnPositions[i] as PlaceableStructure;

			// Skipped without blocking: this object itself, same type objects when drag on top is
			// allowed, tarmac, vegetation (unless this is vegetation), and the object being
			// relocated.
			if (placeable != null && placeable != this)
			{
				if (!allowDragOnTop || placeable.structureType != this.structureType)
				{
					if (placeable.structureType != Enums.StructureType.Tarmac)
					{
						if (placeable.structureType != Enums.StructureType.Vegetation || structureType == Enums.StructureType.Vegetation)
						{
							if (placeable != Singleton<BuildingController>.Instance.relocatedObject)
							{
								// Other runways may be overlapped and are checked for an exact
								// match later; any other structure blocks placement at once.
								if (placeable.structureType == Enums.StructureType.Runway)
								{
									if (!allIDs.Contains(placeable.ReferenceID))
									{
										runwaySizes.Add(placeable.objectSize);
										allIDs.Add(placeable.ReferenceID);
									}

									containsRunway = true;
								}
								else
								{
									legal = false;
									break;
								}
							}
						}
					}
				}
			}
		}

		if (legal)
		{
			Vector3[] positions = positionArray;

			for (int i = 0; i < positions.Length; i++)
			{
				Vector3 pos = positions[i];
				ITileable tileable;

				// Looks for a tiled object on the cell, trying the tile at the position first and
				// then the centre tile.
				if (Singleton<TiledObjectsManager>.Instance.TryGetTileable(pos, out tileable) || Singleton<TiledObjectsManager>.Instance.TryGetCenterTile(pos, out tileable))
				{
					ITileSource tileSource;

					// The tile source rules apply only if this object is itself a tile source of
					// type pond, flower bed or fence.
					if ((tileSource = this as ITileSource) != null)
					{
						if (tileSource.TileType == Enums.TileType.Pond || tileSource.TileType == Enums.TileType.FlowerBed || tileSource.TileType == Enums.TileType.Fence)
						{
							if (tileSource.TileType == tileable.TileType || tileSource.TileType == Enums.TileType.None || (tileable.TileType == Enums.TileType.Fence && Singleton<BuildingController>.Instance.PlanningMode == tileable.IsPlanned) || tileable.TileType == Enums.TileType.Tarmac || tileable.TileType == Enums.TileType.Pond || tileable.TileType == Enums.TileType.FlowerBed)
							{
								continue;
							}
							else
							{
								legal = false;
								break;
							}
						}
					}

					// Tarmac, pond and flower bed tiles allow placement; a fence allows it only
					// when its planned state matches the current planning mode; any other tile
					// type blocks it.
					switch (tileable.TileType)
					{
						case Enums.TileType.Tarmac:
						case Enums.TileType.Pond:
						case Enums.TileType.FlowerBed:
							break;
						case Enums.TileType.Fence:
							// This break only leaves the switch; the !legal check below stops the
							// outer loop.
							if (tileable.IsPlanned != Singleton<BuildingController>.Instance.PlanningMode)
							{
								legal = false;
								break;
							}
							break;
						default:
							legal = false;
							break;
					}
				}

				if (!legal)
				{
					break;
				}
			}
		}

		// Overlapping runways are allowed only as an exact cover of whole existing runways: the
		// number of footprint cells holding a runway must equal the combined area of the runways
		// found.
		if (legal && containsRunway)
		{
			int totalSquares = 0;
			// Each overlapped runway is assumed to cover height × 28 cells if Large or height × 20
			// otherwise; for example, height 3 over one medium runway expects exactly 60 occupied
			// cells.
			int height = (int)objectGridSize.y;

			for (int i = 0; i < runwaySizes.Count; i++)
			{
				if (runwaySizes[i] == Enums.ThreeStepScale.Large)
				{
					totalSquares += height * 28;
				}
				else
				{
					totalSquares += height * 20;
				}
			}

			int nonNullPositions = 0;

			for (int i = 0; i < positionArray.Length; i++)
			{
				// Counts footprint cells that hold any RunwayModel; more than the expected total
				// fails early, and fewer fails in the equality test below.
				if (GridManager.GetListOfAllObjectsFromVector<RunwayModel>(positionArray[i]).Count > 0)
				{
					nonNullPositions++;
				}

				if (nonNullPositions > totalSquares)
				{
					legal = false;
					break;
				}
			}

			if (nonNullPositions != totalSquares)
			{
				legal = false;
			}
		}

		if (legal)
		{
			// Placement is refused if any border cell on this floor has a terminal above it, and
			// this case has its own helper text.
			if (cannotBuiltBelowTerminal)
			{
				foreach (Vector3 borderPosition in boundary.GetAllBorderPositions(Floor))
				{
					GridReference gridReference;

					if (GridManager.TryGetGridReferenceFromPosition(borderPosition, out gridReference, false) && gridReference.personNode.hasTerminalAbove)
					{
						helperText = LocalizationManager.GetLocalizedValue("PlaceableStructure.cs.key.terminal-above");
						return false;
					}
				}
			}
			// The base world position checks get the final say when everything here passes.
			return base.IsLegalWorldPosition(positionArray, ref helperText);
		}

		// The generic helper text is shown for every failure except the terminal case.
		helperText = LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.11");
		return false;
	}

	/// <summary>
	/// Includes inactive children (the true argument), so nodes on hidden parts are activated as
	/// well.
	/// </summary>
	private void ActivateNodes()
	{
		if (!taxiwayNodesEnabled)
		{
			TaxiwayNodeAttacher[] children = transform.GetComponentsInChildren<TaxiwayNodeAttacher>(true);

			for (int i = 0; i < children.Length; i++)
			{
				children[i].TaxiwayNode.activated = true;
			}

			taxiwayNodesEnabled = true;
		}
	}

	/// <summary>
	/// Condition approximately 0 marks the runway broken, any positive value clears the flag, and a
	/// negative value leaves isBroken unchanged.
	/// </summary>
	public override void UpdateObjectFunctionality()
	{
		if (Mathf.Approximately(Condition, 0))
		{
			isBroken = true;
		}
		else if (Condition > 0)
		{
			isBroken = false;
		}

		// The broken notification is keyed on ReferenceBytes, so showing it again replaces it
		// rather than stacking, and removing it uses the same key.
		if (isBroken)
		{
			Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectBroken, this.FloorPosition, true, this.ReferenceBytes, LocalizationManager.GetLocalizedValueVariables("RunwayModel.cs.key.5", new string[] { ObjectName }), this);
		}
		else
		{
			Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectBroken, this.ReferenceBytes);
		}
	}

	/// <summary>
	/// Switching on needs enough entrances and an ATC; if either is missing, a message is shown and
	/// the base is switched off. Switching off also empties the aircraft queue.
	/// </summary>
	public override void ToggleActivation(bool status, bool invokedFromBuild = false, bool allowDialog = false)
	{
		if (status)
		{
			// The count output is not used; only the boolean result matters.
			if (HasEnoughEntrances(out int entrances))
			{
				if (Singleton<AirportController>.Instance.hasATC)
				{
					base.ToggleActivation(status, invokedFromBuild, allowDialog);
				}
				else
				{
					DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("RunwayModel.cs.key.8"));
					base.ToggleActivation(false, invokedFromBuild, allowDialog);
				}
			}
			else
			{
				// When entrances are missing but the runway is already active, this request is
				// ignored and the runway stays active.
				if (!isActivated)
				{
					DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("RunwayModel.cs.key.9"));
					base.ToggleActivation(false, invokedFromBuild, allowDialog);
				}
			}
		}
		else
		{
			base.ToggleActivation(status, invokedFromBuild, allowDialog);
			// Runs after the base deactivation so that queued aircraft are released while the
			// runway is already closed.
			NotifyAircraftQueueOfClosedRunway();
		}
	}

	/// <summary>
	/// Approach lights and the runway light folder are visible only on floor 0 or above; the light
	/// folder is also hidden on Low quality (grass) runways.
	/// </summary>
	public override void ShowHide(int floor)
	{
		base.ShowHide(floor);
		approachLightFront?.AttemptEnableDisableGameObject(floor >= 0);
		approachLightBack?.AttemptEnableDisableGameObject(floor >= 0);
		// Reads allLightsFolder directly, so it relies on Awake having found the "AllLights"
		// child.
		allLightsFolder.gameObject.AttemptEnableDisableGameObject(floor >= 0 && objectQuality != Enums.QualityType.Low);
	}

	public override void Remove()
	{
		base.Remove();
		// The runway letters are renumbered after removal so the remaining runways stay
		// consistent.
		Singleton<BuildingController>.Instance.UpdateAllRunwayLetters();
	}
	#endregion

	/// <summary>
	/// Maps exact Z rotations of 0, 90 and 180 to E, N and W; any other angle, including 270, falls
	/// through to S.
	/// </summary>
	private void SetDirection()
	{
		//Check the direction of the runway, based on that, display the right letters
		if (transform.eulerAngles.z == 0f)
		{
			direction = Enums.Direction.E;
		}
		else if (transform.eulerAngles.z == 90f)
		{
			direction = Enums.Direction.N;
		}
		else if (transform.eulerAngles.z == 180f)
		{
			direction = Enums.Direction.W;
		}
		else
		{
			direction = Enums.Direction.S;
		}

		// Each heading puts the reverse pair of numbers on the two ends: for example, N shows 36
		// on the left and 18 on the right, and S shows the same pair swapped.
		if (direction == Enums.Direction.N)
		{
			leftNumber.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetter36;
			rightNumber.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetter18;
		}
		else if (direction == Enums.Direction.E)
		{
			leftNumber.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetter09;
			rightNumber.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetter27;
		}
		else if (direction == Enums.Direction.S)
		{
			leftNumber.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetter18;
			rightNumber.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetter36;
		}
		else
		{
			leftNumber.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetter27;
			rightNumber.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.runwayLetter09;
		}
	}

	/// <summary>
	/// Shows or hides the direction arrow, and on medium and large runways exactly one of the two
	/// takeoff point markers, chosen by useSpecificTakeoffPoints.
	/// </summary>
	public void ToggleDirectionArrows(bool value)
	{
		// Guards against the arrow being missing or already destroyed.
		if (directionArrow != null && directionArrow.gameObject != null)
		{
			directionArrow.gameObject.AttemptEnableDisableGameObject(value);

			// Small runways never assign takeoffPoints or takeoffPointCommon in Awake, so touching
			// them here would fail.
			if (objectSize != Enums.ThreeStepScale.Small)
			{
				takeoffPoints.AttemptEnableDisableGameObject(value && useSpecificTakeoffPoints);
				takeoffPointCommon.AttemptEnableDisableGameObject(value && !useSpecificTakeoffPoints);
			}
		}
	}

	/// <summary>
	/// Swaps the active end of the runway; every later spawn, touchdown and takeoff lookup uses the
	/// new index.
	/// </summary>
	public void ToggleDirection()
	{
		//Switch the runway direction
		if (currentDirectionIndex == 0)
		{
			currentDirectionIndex = 1;
		}
		else
		{
			currentDirectionIndex = 0;
		}

		SetArrowDirection();
	}

	/// <summary>
	/// Mirrors the arrow sprite horizontally when the direction index is 1.
	/// </summary>
	void SetArrowDirection()
	{
		//Set the correct direction for the runway indicator
		if (directionArrow != null && directionArrow.gameObject != null)
		{
			directionArrow.GetComponent<SpriteRenderer>().flipX = currentDirectionIndex == 0 ? false : true;
		}
	}

	#region Operation functions
	// Get a runway entry point depanding on position and direction
	public bool GetNearestRunwayEntrance(Vector2 startPosition, Vector2 targetPosition, Enums.Direction landingDirection, Enums.RunwayOperationTypes travelDirection, out Vector2 result)
	{
		// Entrances of the right operation type that lie behind the start along the landing
		// heading are set aside as a fallback rather than used directly.
		List<RunwayEntrance> validEntrances = new List<RunwayEntrance>();
		List<RunwayEntrance> wrongDirection = new List<RunwayEntrance>();
		result = Vector2.zero;

		for (int i = 0; i < this.runwayEntrances.Count; i++)
		{
			RunwayEntrance entrance = this.runwayEntrances[i];

			if (entrance == null)
			{
				continue;
			}

			// Only arrivals are filtered by position; departures consider every entrance of a
			// matching type.
			if (travelDirection == Enums.RunwayOperationTypes.Arrival)
			{
				Vector3 entrancePosition = entrance.Position;

				switch (landingDirection)
				{
					case Enums.Direction.N:
						// For a northbound landing, an entrance whose y is below the start y is
						// behind the aircraft; the E, S and W cases compare x or y the same way.
						if (entrancePosition.y < startPosition.y)
						{
							if (entrance.EntranceOperationType == travelDirection || entrance.EntranceOperationType == Enums.RunwayOperationTypes.Both)
							{
								wrongDirection.Add(entrance);
							}

							continue;
						}
						break;
					case Enums.Direction.E:
						if (entrancePosition.x < startPosition.x)
						{
							if (entrance.EntranceOperationType == travelDirection || entrance.EntranceOperationType == Enums.RunwayOperationTypes.Both)
							{
								wrongDirection.Add(entrance);
							}

							continue;
						}
						break;
					case Enums.Direction.S:
						if (entrancePosition.y > startPosition.y)
						{
							if (entrance.EntranceOperationType == travelDirection || entrance.EntranceOperationType == Enums.RunwayOperationTypes.Both)
							{
								wrongDirection.Add(entrance);
							}

							continue;
						}
						break;
					case Enums.Direction.W:
						if (entrancePosition.x > startPosition.x)
						{
							if (entrance.EntranceOperationType == travelDirection || entrance.EntranceOperationType == Enums.RunwayOperationTypes.Both)
							{
								wrongDirection.Add(entrance);
							}

							continue;
						}
						break;
					default:
						break;
				}
			}

			// An entrance counts as valid if its type matches the requested operation or if it
			// handles both.
			if (entrance.EntranceOperationType == travelDirection || entrance.EntranceOperationType == Enums.RunwayOperationTypes.Both)
			{
				validEntrances.Add(entrance);
			}
		}

		// With no valid entrance, the entrance nearest the start among the ones set aside is used;
		// if there are none at all, the method returns false and result stays Vector2.zero.
		if (validEntrances.Count == 0)
		{
			if(wrongDirection.Count > 0)
			{
				// Sorts by plain 2D distance from the start, so index 0 is the closest.
				wrongDirection.Sort((RunwayEntrance a, RunwayEntrance b) => { return Utils.GetDistance2D(a.Position, startPosition).CompareTo(Utils.GetDistance2D(b.Position, startPosition)); });
				result = travelDirection == Enums.RunwayOperationTypes.Arrival ? wrongDirection[0].nodeAttachedToRunway.Position : wrongDirection[0].aircraftStopNode.Position;
				return true;
			}

			MonoBehaviour.print("Backup");
			return false;
		}
		else if (validEntrances.Count == 1)
		{
			// Arrivals target the entrance's runway side node; departures target its aircraft stop
			// node.
			result = travelDirection == Enums.RunwayOperationTypes.Arrival ? validEntrances[0].nodeAttachedToRunway.Position : validEntrances[0].aircraftStopNode.Position;
			return true;
		}
		else
		{
			// With several candidates, the winner has the lowest weighted score. For arrivals this
			// is runwayEntryMultiplier × distance(start, taxiway node) + distance(target, taxiway
			// node).
			if(travelDirection == Enums.RunwayOperationTypes.Arrival)
			{
				RunwayEntrance nearestEntrance = validEntrances[0];
				// Example with a multiplier of 2: entrance A at distance 10 from the start and 30
				// from the target scores 50, while B at 20 and 5 scores 45, so B wins.
				float distanceToBeat = Utils.GetDistance2D(startPosition, validEntrances[0].nodeAttachedToTaxiway.Position) * AirTrafficController.runwayEntryMultiplier + Utils.GetDistance2D(targetPosition, validEntrances[0].nodeAttachedToTaxiway.Position);

				// The loop also re-scores entry 0; because the test uses a strict less-than, the
				// earliest entrance wins ties.
				for (int i = 0; i < validEntrances.Count; i++)
				{
					Vector3 tile = validEntrances[i].nodeAttachedToTaxiway.Position;
					float startDistance = Utils.GetDistance2D(startPosition, tile)* AirTrafficController.runwayEntryMultiplier;
					float targetDistance = Utils.GetDistance2D(targetPosition, tile);
					float totalDistance = startDistance + targetDistance;

					if (totalDistance < distanceToBeat)
					{
						distanceToBeat = totalDistance;
						nearestEntrance = validEntrances[i];
					}
				}

				result = nearestEntrance.nodeAttachedToRunway.Position;
			}
			else
			{
				RunwayEntrance nearestEntrance = validEntrances[0];
				// For departures the multiplier is applied to the distance from the target instead
				// of the start.
				float distanceToBeat = Utils.GetDistance(targetPosition, validEntrances[0].nodeAttachedToTaxiway.Position) * AirTrafficController.runwayEntryMultiplier + Utils.GetDistance2D(startPosition, validEntrances[0].nodeAttachedToTaxiway.Position);

				for (int i = 0; i < validEntrances.Count; i++)
				{
					Vector3 tile = validEntrances[i].nodeAttachedToTaxiway.Position;
					float startDistance = Utils.GetDistance2D(targetPosition, tile) * AirTrafficController.runwayEntryMultiplier;
					float targetDistance = Utils.GetDistance2D(startPosition, tile);
					float totalDistance = startDistance + targetDistance;

					if (totalDistance < distanceToBeat)
					{
						distanceToBeat = totalDistance;
						nearestEntrance = validEntrances[i];
					}
				}

				// Departures resolve to the stop node where the aircraft waits before entering.
				result = nearestEntrance.aircraftStopNode.Position;
			}

			return true;
		}
	}

	/// <summary>
	/// A runway operating both ways needs at least two entrances; otherwise a single entrance is
	/// enough only if it handles both operations. In all cases, arrival and departure capability
	/// must both be present.
	/// </summary>
	public bool HasEnoughEntrances(out int count)
	{
		bool hasArrivalEntrance = false;
		bool hasDepartureEntrance = false;
		count = runwayEntrances.Count;

		// Example: a Both runway with one entrance returns false here, even if that entrance
		// itself handles both operations.
		if (runwayOperationTypes == Enums.RunwayOperationTypes.Both && count < 2)
		{
			return false;
		}
		else if (count == 1)
		{
			// This branch is only reached for runways not operating both ways, so the Both test
			// here never succeeds.
			if (runwayOperationTypes == Enums.RunwayOperationTypes.Both) return false;
			else
			{
				// With exactly one entrance, its type decides on its own whether the runway has
				// enough entrances.
				return (runwayEntrances[0].EntranceOperationType == Enums.RunwayOperationTypes.Both);
			}
			
		}

		// Zero entrances also reach this loop and end with false. An entrance of type Both sets
		// both flags.
		for (int i = 0; i < count; i++)
		{
			if (runwayEntrances[i].EntranceOperationType == Enums.RunwayOperationTypes.Both)
			{
				hasArrivalEntrance = true;
				hasDepartureEntrance = true;
			}
			else if (runwayEntrances[i].EntranceOperationType == Enums.RunwayOperationTypes.Arrival)
			{
				hasArrivalEntrance = true;
			}
			else if (runwayEntrances[i].EntranceOperationType == Enums.RunwayOperationTypes.Departure)
			{
				hasDepartureEntrance = true;
			}
		}

		// A departure only runway with two departure only entrances therefore still returns false,
		// because no entrance offers arrivals.
		return (hasArrivalEntrance && hasDepartureEntrance);
	}

	/// <summary>
	/// Both lists depend on the accepted aircraft sizes and traffic flags, so callers refresh them
	/// together after changing either.
	/// </summary>
	public void FindHangarsAndDeicingPads()
	{
		FindHangars();
		FindDeicingPads();
	}

	public void FindHangars()
	{
		//Find hangars connected to THIS structure and update the list
		PlaceableStructure[] hangars = Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.AircraftHangar);
		// The list is cleared first, so if no taxiway node is found near the runway, no hangars
		// are connected.
		connectedHangars.Clear();

		if (Singleton<TaxiwayController>.Instance.TryGetNearestNode(Position, out Nodes.TaxiwayNode thisNode))
		{
			for (int i = 0; i < hangars.Length; i++)
			{
				HangarController hangar = hangars[i] as HangarController;

				// A hangar passes if this runway takes commercial traffic and the hangar is not
				// GA, if both take GA, or if the hangar takes commercial traffic and the runway
				// takes either kind.
				if (acceptCommercial && !hangar.AcceptGA || (acceptGA && hangar.AcceptGA || (hangar.AcceptCommercial && (hangar.AcceptCommercial && (acceptCommercial || acceptGA)))))
				{
					// A Large hangar with acceptMediumOnLarge also passes when the runway accepts
					// Medium aircraft.
					if (AcceptAircraftType(hangar.objectSize) || (hangar.objectSize == Enums.ThreeStepScale.Large && hangar.acceptMediumOnLarge && AcceptAircraftType(Enums.ThreeStepScale.Medium)))
					{
						// The path is checked in the direction aircraft would taxi: from the
						// hangar to the runway on departure runways, and from the runway to the
						// hangar otherwise.
						if (runwayOperationTypes == Enums.RunwayOperationTypes.Departure)
						{
							if (Singleton<PathRequestManagerAircraft>.Instance.ValidateThatPathExists(hangar.TaxiwayNode, thisNode, false, OnPathFound))
							{
								connectedHangars.Add(hangar);
							}
						}
						else
						{
							if (Singleton<PathRequestManagerAircraft>.Instance.ValidateThatPathExists(thisNode, hangar.TaxiwayNode, false, OnPathFound))
							{
								connectedHangars.Add(hangar);
							}
						}
					}
				}
			}
		}
	}

	public void FindDeicingPads()
	{
		//Find deicing pads
		PlaceableStructure[] hangars = Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.AircraftDeicingStand);
		// Same filters and path direction rules as FindHangars, applied to de-icing stands.
		connectedDeicingPads.Clear();

		if (Singleton<TaxiwayController>.Instance.TryGetNearestNode(Position, out Nodes.TaxiwayNode thisNode))
		{
			for (int i = 0; i < hangars.Length; i++)
			{
				DeicingPadController hangar = hangars[i] as DeicingPadController;

				if (acceptCommercial && !hangar.AcceptGA || (acceptGA && hangar.AcceptGA || (hangar.AcceptCommercial && (hangar.AcceptCommercial && (acceptCommercial || acceptGA)))))
				{
					if (AcceptAircraftType(hangar.objectSize) || (hangar.objectSize == Enums.ThreeStepScale.Large && hangar.acceptMediumOnLarge && AcceptAircraftType(Enums.ThreeStepScale.Medium)))
					{
						if (runwayOperationTypes == Enums.RunwayOperationTypes.Departure)
						{
							if (Singleton<PathRequestManagerAircraft>.Instance.ValidateThatPathExists(hangar.TaxiwayNode, thisNode, false, OnPathFound))
							{
								connectedDeicingPads.Add(hangar);
							}
						}
						else
						{
							if (Singleton<PathRequestManagerAircraft>.Instance.ValidateThatPathExists(thisNode, hangar.TaxiwayNode, false, OnPathFound))
							{
								connectedDeicingPads.Add(hangar);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Empty callback that the path existence checks above pass in; only their boolean result is
	/// used.
	/// </summary>
	void OnPathFound(Nodes.Node[] path, bool success)
	{

	}

	//Check if a specific hangar is connected to this runway
	public bool HangarIsConnected(HangarController hc)
	{
		// Equality is judged by CompareTo returning 0, not by reference.
		for (int i = 0; i < connectedHangars.Count; i++)
		{
			if (connectedHangars[i].CompareTo(hc) == 0)
			{
				return true;
			}
		}

		return false;
	}

	public bool DeicingPadIsConnected(DeicingPadController dpc)
	{
		for (int i = 0; i < connectedDeicingPads.Count; i++)
		{
			if (connectedDeicingPads[i].CompareTo(dpc) == 0)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Only built runways show or clear the not connected notification, based on
	/// HasEnoughEntrances.
	/// </summary>
	public void CheckConnections()
	{
		if (isBuilt)
		{
			if (HasEnoughEntrances(out int entrances))
			{
				Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectNotConnected, ReferenceBytes);
			}
			else
			{
				Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectNotConnected, FloorPosition, false, ReferenceBytes, LocalizationManager.GetLocalizedValue("RunwayModel.cs.key.1"), this);
			}
		}
	}
	#endregion

	#region Placement functions

	//Set the texture for the structure
	public void SetFoundationType(Enums.FoundationType foundationType)
	{
		// Stores the surface before redrawing, so GetWeightDamageMultiplier and GetUpgradeCost see
		// the new value straight away.
		Foundation = foundationType;

		// The wear overlay is refreshed from the current Condition.
		SetSpriteDamage(Condition);

		bool isGrass = foundationType == Enums.FoundationType.Grass;

		// Piece index 0 is the middle section; the ends, aim A and aim B sections below use
		// indices 1, 2 and 3.
		runwayMiddle.sprite = SingletonNonDestroy<DataPlaceholderStructures>.Instance.GetRunwayPiece(objectSize, foundationType, 0);
		// Large middles are stretched to a height of 28 and medium ones to 20.2; small runways
		// also get a width of 144 on grass or 260 paved.
		if (objectSize == Enums.ThreeStepScale.Large)
		{
			runwayMiddle.size = new Vector2(runwayMiddle.size.x, 28);
		}
		else if (objectSize == Enums.ThreeStepScale.Medium)
		{
			runwayMiddle.size = new Vector2(runwayMiddle.size.x, 20.2f);
		}
		else
		{
			// Small grass runways tile continuously with a shorter height of 13.3, while paved
			// small runways use adaptive tiling.
			runwayMiddle.size = new Vector2((isGrass) ? 144 : 260, (isGrass) ? 13.3f : 20.2f);
			runwayMiddle.tileMode = (isGrass) ? SpriteTileMode.Continuous : SpriteTileMode.Adaptive;
		}
		// Grass pieces are scaled by 1.52 on both axes; paved pieces stay at scale 1.
		runwayMiddle.transform.localScale = new Vector3((isGrass) ? 1.52f : 1,
														(isGrass) ? 1.52f : 1,
														1);
		runwayMiddle.material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetRunwayMaterial(isGrass);

		// End piece 0 sits on the positive x side and end piece 1 on the mirrored negative side.
		for (int i = 0; i < runwayEnds.Length; i++)
		{
			runwayEnds[i].sprite = SingletonNonDestroy<DataPlaceholderStructures>.Instance.GetRunwayPiece(objectSize, foundationType, 1);

			runwayEnds[i].transform.localScale = new Vector3((isGrass) ? 1.52f : 1,
															 (isGrass) ? 1.52f : 1,
															 1);

			runwayEnds[i].material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetRunwayMaterial(isGrass);

			//Set correct distance from middle
			if (objectSize == Enums.ThreeStepScale.Small)
			{
				// Small runway ends sit at ±130 on grass and ±123 when paved; medium ends sit at
				// ±183 and large ends at ±288.
				float x = (isGrass) ? -130 : -123;
				runwayEnds[i].transform.localPosition = new Vector3((i == 0) ? Mathf.Abs(x) : x, 0, 0);
			}
			else if (objectSize == Enums.ThreeStepScale.Medium)
			{
				runwayEnds[i].transform.localPosition = new Vector3((i == 0) ? 183 : -183, 0, 0);
			}
			else
			{
				runwayEnds[i].transform.localPosition = new Vector3((i == 0) ? 288 : -288, 0, 0);
			}
		}

		for (int i = 0; i < runwayAimsA.Length; i++)
		{
			runwayAimsA[i].sprite = SingletonNonDestroy<DataPlaceholderStructures>.Instance.GetRunwayPiece(objectSize, foundationType, 2);
			// Small and medium aim A pieces are resized to 40 × 20.2; large ones keep their own
			// size.
			if (objectSize != Enums.ThreeStepScale.Large)
			{
				runwayAimsA[i].size = new Vector2(40, 20.2f);
			}
		}

		for (int i = 0; i < runwayAimsB.Length; i++)
		{
			runwayAimsB[i].sprite = SingletonNonDestroy<DataPlaceholderStructures>.Instance.GetRunwayPiece(objectSize, foundationType, 3);
		}

		// During loading this is skipped, so taxiway nodes are not rebuilt and no construction
		// effect plays for each runway as it is restored.
		if (SaveLoadGameDataController.loadComplete)
		{
			Singleton<TaxiwayController>.Instance.UpdateAllTaxiwayNodes();
			if (isBuilt)
			{
				Singleton<ConstructionController>.Instance.TriggerConstructionEffect(this, Enums.ConstructionOperation.Construct);
			}
		}
	}

	public void UpgradeRunway(Enums.FoundationType foundationType)
	{
		// With several runways selected, each one is handled and charged on its own; otherwise
		// only this runway is upgraded.
		if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out RunwayModel[] selected))
		{
			for (int i = 0; i < selected.Length; i++)
			{
				RunwayModel runway = (RunwayModel)selected[i];
				// In multi-select, a runway that already has that surface is skipped before it is
				// charged, and the first runway that cannot afford the upgrade stops the loop.
				// Runways earlier in the loop stay upgraded and paid for.
				if (runway.Foundation == foundationType) { continue; }

				if (!runway.CanUpgrade(runway.GetUpgradeCost(foundationType))) { return; }

				// Operations cost is removed before the quality changes and added again
				// afterwards, so the running total swaps OperationsCost at the old quality for its
				// value at the new quality.
				Singleton<EconomyController>.Instance.ReduceOperationsCost(runway.OperationsCost);
				if (foundationType == Enums.FoundationType.Grass) { runway.objectQuality = Enums.QualityType.Low; }
				else if (foundationType == Enums.FoundationType.Asphalt) { runway.objectQuality = Enums.QualityType.Medium; }
				else { runway.objectQuality = Enums.QualityType.High; }

				Singleton<EconomyController>.Instance.AddOperationsCost(runway.OperationsCost);

				runway.SetFoundationType(foundationType);
				// The new surface also starts at full condition, without a repair charge.
				runway.RepairRunway(true);
			}
		}
		else
		{
			// The single runway path has no same surface check, so re-applying the current surface
			// is still charged at the fifth of ObjectCost price from GetUpgradeCost.
			if (!CanUpgrade(GetUpgradeCost(foundationType))) { return; }

			Singleton<EconomyController>.Instance.ReduceOperationsCost(OperationsCost);
			if (foundationType == Enums.FoundationType.Grass) { objectQuality = Enums.QualityType.Low; }
			else if (foundationType == Enums.FoundationType.Asphalt) { objectQuality = Enums.QualityType.Medium; }
			else { objectQuality = Enums.QualityType.High; }

			Singleton<EconomyController>.Instance.AddOperationsCost(OperationsCost);

			SetFoundationType(foundationType);
			RepairRunway(true);
		}

		// The upgrade panel is refreshed with only this runway, even after a multi-select upgrade.
		StructureUpgradeUI.Instance.SetUpgradePanel(new RunwayModel[] { this });
	}

	/// <summary>
	/// Sets the requested quality on every entrance of each selected runway, or of this runway
	/// alone; this method itself charges nothing.
	/// </summary>
	public void UpgradeEntrances(Enums.QualityType entranceQuality)
	{
		if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out RunwayModel[] selected))
		{
			for (int i = 0; i < selected.Length; i++)
			{
				for (int j = selected[i].runwayEntrances.Count - 1; j >= 0; --j)
				{
					selected[i].runwayEntrances[j].UpgradeEntrance(entranceQuality);
				}
			}
		}
		else
		{
			for (int i = runwayEntrances.Count - 1; i >= 0; --i)
			{
				runwayEntrances[i].UpgradeEntrance(entranceQuality);
			}
		}
	}

	/// <summary>
	/// Check and charge in one call: when the price is affordable it is paid straight away, so
	/// calling this twice charges twice.
	/// </summary>
	bool CanUpgrade(float price)
	{
		// If the price cannot be afforded, a red message is shown in the middle of the screen and
		// nothing is charged.
		if (!Singleton<EconomyController>.Instance.CanAffordObject(price))
		{
			GameMessagePanelUI.Instance.ShowTextMiddle(LocalizationManager.GetLocalizedValue("EnvironmentController.cs.key.41"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, true, SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack, 1);
			return false;
		}
		else
		{
			Singleton<EconomyController>.Instance.PayForConstruction<RunwayModel>(price, this);
			return true;
		}
	}

	/// <summary>
	/// Creates only the lights that are missing, puts them 20 units past each end (at ±(length / 2
	/// + 20)) and turns them to face the runway. The cost is paid even when both lights already
	/// existed.
	/// </summary>
	public void AddApproachLights(float cost = 0.0f)
	{
		// Large runways use the large light prefab; small and medium runways use the small one.
		if (approachLightFront == null)
		{
			approachLightFront = Instantiate((objectSize == Enums.ThreeStepScale.Large) ? SingletonNonDestroy<DataPlaceholderStructures>.Instance.runwayApproachLightLarge : SingletonNonDestroy<DataPlaceholderStructures>.Instance.runwayApproachLightSmall, transform);
			approachLightFront.transform.localPosition = new Vector2(-length / 2 - 20, 0);
			approachLightFront.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
		}

		if (approachLightBack == null)
		{
			approachLightBack = Instantiate((objectSize == Enums.ThreeStepScale.Large) ? SingletonNonDestroy<DataPlaceholderStructures>.Instance.runwayApproachLightLarge : SingletonNonDestroy<DataPlaceholderStructures>.Instance.runwayApproachLightSmall, transform);
			approachLightBack.transform.localPosition = new Vector2(length / 2 + 20, 0);
			approachLightBack.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 270));
		}

		// With the default cost of 0, as used when restoring from a save, nothing is charged.
		Singleton<EconomyController>.Instance.PayForConstruction<RunwayModel>(cost, this);
		hasApproachLights = true;
	}

	/// <summary>
	/// Destroys both light objects and pays back the given refund; with the default refund of 0,
	/// nothing is returned.
	/// </summary>
	public void RemoveApproachLights(float refund = 0.0f)
	{
		Destroy(approachLightFront);
		Destroy(approachLightBack);

		Singleton<EconomyController>.Instance.CollectRefund<RunwayModel>(refund, this);
		hasApproachLights = false;
	}

	public void BuildPapiLights()
	{
		Singleton<UIController>.Instance.HideAllObjectPanels();
		// Starts placement of a PAPI structure sized to match this runway, always at Medium
		// quality.
		Singleton<BuildingController>.Instance.SpawnStructure(Enums.StructureType.PAPI, objectSize, Enums.QualityType.Medium);
	}

	public void BuildBirdStrikePreventionSystem()
	{
		Singleton<UIController>.Instance.HideAllObjectPanels();
		Singleton<BuildingController>.Instance.SpawnStructure(Enums.StructureType.BirdStrikePrevention);
	}

	/// <summary>
	/// Adding an accepted size does nothing if it is already listed; removing does nothing if it is
	/// absent. Either way, hangars and pads are searched again because the size filter affects
	/// them.
	/// </summary>
	public void ChangeAcceptedAircraftType(Enums.ThreeStepScale size, bool addToList)
	{
		if (addToList)
		{
			if (!AcceptAircraftType(size)) { acceptedAircraftType.Add(size); }
		}
		else
		{
			if (AcceptAircraftType(size)) { acceptedAircraftType.Remove(size); }
		}

		FindHangarsAndDeicingPads();
	}

	public bool AcceptAircraftType(Enums.ThreeStepScale size)
	{
		return acceptedAircraftType.Contains(size);
	}
	#endregion

	#region Operational functions

	//-----Landings and takeoffs----//
	public Vector2 GetAircraftSpawnPositon()
	{
		// Uses the spawn point for the active end, so the array needs an entry for both index 0
		// and index 1.
		return aircraftSpawnPoints[currentDirectionIndex].position;
	}

	public Quaternion GetAircraftSpawnRotation()
	{
		return aircraftSpawnPoints[currentDirectionIndex].rotation;
	}

	public Vector2 GetTouchDownPosition()
	{
		return touchDownZones[currentDirectionIndex].position;
	}

	/// <summary>
	/// With specific takeoff points on, the first entry matching the aircraft size wins; otherwise,
	/// or when no entry matches, entry 0 is used for every size.
	/// </summary>
	public Vector2 GetTakeoffPositon(Enums.ThreeStepScale aircraftSize, bool getPositionBehind = false, float distance = 20)
	{
		if (useSpecificTakeoffPoints)
		{
			for (int i = 0; i < runwayTakeOffPoints.Length; i++)
			{
				RunwayTakeOffPoint rtop = runwayTakeOffPoints[i];

				if (rtop.aircraftSize == aircraftSize)
				{
					if (getPositionBehind)
					{
						// When getPositionBehind is set, returns the point the given distance
						// behind the takeoff transform (20 units by default) instead of the point
						// itself.
						return Utils.GetPositionBehind(rtop.takeOffPoints[currentDirectionIndex], true, distance);
					}
					else
					{
						return rtop.takeOffPoints[currentDirectionIndex].position;
					}
				}
			}
		}

		if (getPositionBehind)
		{
			return Utils.GetPositionBehind(runwayTakeOffPoints[0].takeOffPoints[currentDirectionIndex], true, distance);
		}
		else
		{
			return runwayTakeOffPoints[0].takeOffPoints[currentDirectionIndex].position;
		}
	}

	//Returns the opposite runway direction based on the toggle input value
	public Quaternion GetTouchDownRotationQuaternion(bool oppositeSide = false)
	{
		// Reads the touchdown zone of the other end, which gives the reverse heading.
		if (oppositeSide)
		{
			//return the opposite way, if toggled
			return touchDownZones[(currentDirectionIndex == 0) ? 1 : 0].rotation;
		}

		return touchDownZones[currentDirectionIndex].rotation;
	}

	//Report an aircraft landing
	public void ReportLanding(Enums.ThreeStepScale weightClass, bool isGA, byte[] flightReference)
	{
		// Landings count double toward wear: UseRunway gets a damage value of 2, against 1 for
		// takeoffs.
		nbrOfLandings++;
		UseRunway(weightClass, 2, isGA, flightReference);

		// The object panel is refreshed whenever it shows any runway, not only this one.
		if (ObjectPanelUI.Instance.isDisplayed && ObjectPanelUI.Instance.panelObject is RunwayModel)
		{
			ObjectPanelUI.Instance.UpdatePanel();
		}
	}

	//Report an aircraft taking off
	public void ReportTakeoff(Enums.ThreeStepScale weightClass, bool isGA, byte[] flightReference)
	{
		nbrOfTakeoffs++;
		UseRunway(weightClass, 1, isGA, flightReference);
	}

	//Use runway is connected to a airplane departure/arrival
	void UseRunway(Enums.ThreeStepScale weightClass, float damage, bool isGA, byte[] flightReference)
	{
		// The damage value cancels out: UseObject receives GetWeightDamageMultiplier / 100. For
		// example, a medium aircraft on asphalt gives 2.0 / 200 × 2 = 0.01 × 2 = 0.02 for a
		// landing, and 2.0 / 100 × 1 = 0.02 for a takeoff.
		float weightMultiplier = GetWeightDamageMultiplier(weightClass) / (100 * damage);
		UseObject(damage * weightMultiplier, true, false);

		bool paidRestrictedTime = false;

		// Until the night flights project is completed, non-GA traffic whose time plus one hour
		// falls inside the restricted window pays the restricted time charge instead of the normal
		// fee.
		if (!Singleton<AirportController>.Instance.AirportData.HasCompleted(Enums.SpecificProjectType.NightFlights))
		{
			if (Singleton<AirportController>.Instance.IsTimeWithinRestrictedOperationTime(Singleton<TimeController>.Instance.GetCurrentContinuousTimeAsTimeSpan().Add(new TimeSpan(1, 0, 0))) && !isGA)
			{
				Singleton<EconomyController>.Instance.PayArrivalDepartureAfterRestrictedTime<RunwayModel>(weightClass, this);
				Singleton<NotificationController>.Instance.SpawnNotification(Enums.NotificationType.AircraftFlightLandedRestrictedTime, this.FloorPosition, false, flightReference, LocalizationManager.GetLocalizedValue("RunwayModel.cs.key.18"), Enums.NotificationOnClickAction.None, true, this);
				paidRestrictedTime = true;
			}
		}

		// The normal usage fee is collected only when the restricted time charge did not apply.
		if (!paidRestrictedTime)
		{
			Singleton<EconomyController>.Instance.CollectRunwayUseageFee<RunwayModel>(weightClass, this);
		}

		// Every use reports cost and quality ratings, as GA or airline ratings, with quality taken
		// from objectQuality and the broken flag.
		Singleton<AirportRatingManager>.Instance.ReportCostRating(isGA ? Enums.RatingType.GAInfraCostRating : Enums.RatingType.AirlineInfraCostRating, Enums.RatingEvaluationType.RunwayUsage, weightClass);
		Singleton<AirportRatingManager>.Instance.ReportQualityRating(isGA ? Enums.RatingType.GAInfraQualityRating : Enums.RatingType.AirlineInfraQualityRating, objectQuality, isBroken);
	}

	public float GetGoAroundProbablity()
	{
		// A random value from 0 to 0.03, multiplied at night by 1.5 with approach lights or by 3
		// without them, giving a night maximum of 0.045 or 0.09.
		return Utils.RandomRangeF(0, 0.03f) * ((Singleton<TimeController>.Instance.GetCurrentDayState() == Enums.DayState.Night) ? ((hasApproachLights) ? 1.5f : 3.0f) : 1);
	}

	/// <summary>
	/// Heavier aircraft and softer surfaces wear more: a large aircraft on grass gives 10, and a
	/// small one on concrete gives 0.25, forty times less.
	/// </summary>
	float GetWeightDamageMultiplier(Enums.ThreeStepScale weightClass)
	{
		if (weightClass == Enums.ThreeStepScale.Small)
		{
			if (Foundation == Enums.FoundationType.Grass) { return 1; }
			else if (Foundation == Enums.FoundationType.Asphalt) { return 0.5f; }
			else { return 0.25f; }
		}
		else if (weightClass == Enums.ThreeStepScale.Medium)
		{
			if (Foundation == Enums.FoundationType.Grass) { return 4.0f; }
			else if (Foundation == Enums.FoundationType.Asphalt) { return 2.0f; }
			else { return 1; }
		}
		else if (weightClass == Enums.ThreeStepScale.Large)
		{
			if (Foundation == Enums.FoundationType.Grass) { return 10; }
			else if (Foundation == Enums.FoundationType.Asphalt) { return 5; }
			else { return 2.5f; }
		}

		// Any size not listed above gets a multiplier of 1.
		return 1;
	}

	private void SetSpriteDamage(float condition)
	{
		// The tear overlay's opacity grows with wear: Condition 0.7 gives 0.3 opacity, and a new
		// runway has none.
		tearBack.color = Utils.Opacity(SingletonNonDestroy<DataPlaceholderColors>.Instance.runwayAsphaltTear, 1 - condition);
		tearFront.color = Utils.Opacity(SingletonNonDestroy<DataPlaceholderColors>.Instance.runwayAsphaltTear, 1 - condition);
	}

	// Repair
	public void RepairRunway(bool freeOfCharge = false)
	{
		// RepairCost is read before Condition is reset, so the charge reflects the damage being
		// repaired.
		if (!freeOfCharge)
		{
			Singleton<EconomyController>.Instance.PayRepairCostForObject<RunwayModel>(RepairCost, this);
		}

		// Resets to full condition, clears the wear overlay, and re-checks the broken state and
		// its notification.
		Condition = 1;
		SetSpriteDamage(Condition);
		UpdateObjectFunctionality();
		Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectBroken, this.ReferenceBytes);
	}

	/// <summary>
	/// Applies base wear, redraws the tear overlay, and once Condition drops below repairAt either
	/// repairs at cost (when the airport has a COO) or shows a broken notification.
	/// </summary>
	public override void UseObject(float multiplier, bool affectCondition, bool affectCleanliness)
	{
		base.UseObject(multiplier, affectCondition, affectCleanliness);
		SetSpriteDamage(Condition);

		// For example, with the default threshold of 0.25, Condition 0.24 triggers this, while
		// 0.25 does not.
		if (Condition < repairAt)
		{
			if (Singleton<AirportController>.Instance.HasCOO())
			{
				RepairRunway();
			}
			else
			{
				// This notification does not set isBroken; only UpdateObjectFunctionality changes
				// that flag.
				Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectBroken, this.FloorPosition, true, this.ReferenceBytes, LocalizationManager.GetLocalizedValue("RunwayModel.cs.key.2"), this);
			}
		}
	}
	#endregion

	#region Operation Managing
	//Requests that the utilize the runway
	public void RequestRunwayEntry(AircraftQueueItem request)
	{
		// A request whose referenceID is already queued is ignored, so repeated requests do not
		// queue the same aircraft twice.
		if (!ReferenceContainsInQueue(request.referenceID))
		{
			aircraftQueue.AddLast(request);
		}
	}

	//Process if first in line
	private void TryProcessNext()
	{
		// Requests for aircraft that no longer exist are dropped before sorting, so they are never
		// served.
		CleanQueue();
		SortQueue();

		if (aircraftQueue.Count == 0)
		{
			return;
		}

		// The chosen item leaves the queue before its callback runs.
		AircraftQueueItem queueItem = aircraftQueue.First.Value;
		aircraftQueue.RemoveFirst();
		// The entry callback runs before currentAircraft is set.
		queueItem.runwayEntryCallback.Invoke();
		// The runway stays occupied until ReportRunwayExit receives this aircraft's reference.
		currentAircraft = queueItem.Aircraft;
	}

	//Clean aircraft queue
	private void CleanQueue()
	{
		// The queue is copied to an array first, so removing items does not disturb the iteration.
		AircraftQueueItem[] queue = aircraftQueue.ToArray();

		for (int i = 0; i < queue.Length; i++)
		{
			if (!queue[i].AircraftExists)
			{
				aircraftQueue.Remove(queue[i]);
			}
		}
	}

	/// <summary>
	/// Fires the runwayEntryDenied callback for the queued items that pass the action test, then
	/// empties the whole queue.
	/// </summary>
	public void NotifyAircraftQueueOfClosedRunway()
	{
		AircraftQueueItem[] queue = aircraftQueue.ToArray();

		for (int i = 0; i < queue.Length; i++)
		{
			if (queue[i].aircraftAction != Enums.AircraftAction.Takeoff || queue[i].aircraftAction != Enums.AircraftAction.Liftoff)
			{
				queue[i].runwayEntryDenied.Invoke();
			}
		}

		// The queue is emptied even for items whose callback was not fired.
		aircraftQueue.Clear();
	}

	/// <summary>
	/// Applies one priority rule per call and stops at the first match: an emergency goes to the
	/// front, otherwise a runway crossing does; failing both, GA is rotated back, the most overdue
	/// scheduled flight moves up, and every second call a departure is pushed ahead.
	/// </summary>
	private void SortQueue()
	{
		// Placeholder that each priority scan below overwrites when it finds a match.
		AircraftQueueItem queueItem = new AircraftQueueItem();
		AircraftQueueItem[] queue = aircraftQueue.ToArray();
		bool hasEmergency = false;

		// Only the first emergency found is moved, so several emergencies are served in their
		// current order, one per call.
		for (int i = 0; i < queue.Length; i++)
		{
			if (queue[i].isEmergency)
			{
				queueItem = queue[i];
				hasEmergency = true;
				break;
			}
		}

		if (hasEmergency)
		{
			aircraftQueue.Remove(queueItem);
			aircraftQueue.AddFirst(queueItem);
			return;
		}

		bool hasCrosser = false;

		// A crossing request goes first when there is no emergency.
		for (int i = 0; i < queue.Length; i++)
		{
			if (queue[i].runwayRequest == Enums.RunwayRequest.Cross)
			{
				queueItem = queue[i];
				hasCrosser = true;
				break;
			}
		}

		if (hasCrosser)
		{
			aircraftQueue.Remove(queueItem);
			aircraftQueue.AddFirst(queueItem);
			return;
		}

		//If we accept GA aircraft, update GA queue position
		if (this.acceptGA)
		{
			// Moves GA items from the front to the back until a non-GA item leads; the bound stops
			// the loop once each item has been moved once. Example: [GA, GA, airline] becomes
			// [airline, GA, GA].
			for (int j = 0, range = AircraftQueueLength; j < range; ++j)
			{
				queueItem = aircraftQueue.First.Value;

				// If every item is GA, a full rotation leaves the queue in its original order.
				if (queueItem.flightType != Enums.FlightType.GeneralAviation)
				{
					break;
				}

				aircraftQueue.Remove(queueItem);
				aircraftQueue.AddLast(queueItem);
			}
		}

		// Among non-GA items that are not departures, the one with the earliest scheduled time
		// that is already past moves to the front; items scheduled for the future are not moved.
		bool hasScheduledFlight = false;
		queue = aircraftQueue.ToArray();
		DateTime minTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
		AircraftQueueItem nextGoingOut = default;

		for (int i = 0; i < queue.Length; i++)
		{
			queueItem = queue[i];
			// Starting minTime at the current time is what excludes items scheduled for the
			// future.
			if (queueItem.flightType != Enums.FlightType.GeneralAviation && queueItem.runwayRequest != Enums.RunwayRequest.Departure && queueItem.scheduled < minTime)
			{
				minTime = queueItem.scheduled;
				nextGoingOut = queueItem;
				hasScheduledFlight = true;
			}
		}

		if (hasScheduledFlight)
		{
			aircraftQueue.Remove(nextGoingOut);
			aircraftQueue.AddFirst(nextGoingOut);
		}

		// The counter grows on every call that gets this far, so departures get the front on
		// alternating calls.
		counter++;

		// Example: queue [airline arrival overdue, departure]. On an odd count the arrival is
		// served first; on an even count the departure moves ahead of it.
		if (counter % 2 == 0)
		{
			bool hasDeparture = false;
			queue = aircraftQueue.ToArray();

			for (int i = 0; i < queue.Length; i++)
			{
				if (queue[i].runwayRequest == Enums.RunwayRequest.Departure)
				{
					queueItem = queue[i];
					hasDeparture = true;
					break;
				}
			}

			if (hasDeparture)
			{
				// The departure is moved only if it is not already at the front.
				if (aircraftQueue.First.Value.CompareTo(queueItem) != 0)
				{
					aircraftQueue.Remove(queueItem);
					aircraftQueue.AddFirst(queueItem);
				}
			}
		}
	}

	//Tell runway that aircraft is no longer using runway
	public void ReportRunwayExit(string currenAicraftRef)
	{
		// A mismatched or stale reference leaves the current aircraft in place, so an aircraft
		// cannot free the runway for another.
		if (currentAircraft != null && currentAircraft.ReferenceID.Equals(currenAicraftRef))
		{
			currentAircraft = null;
		}
	}

	//Check if given reference already exist in queue
	private bool ReferenceContainsInQueue(string reference)
	{
		// Linear scan over a copy of the queue that compares referenceIDs as strings.
		AircraftQueueItem[] queue = aircraftQueue.ToArray();

		for (int i = 0; i < queue.Length; i++)
		{
			if (queue[i].referenceID.Equals(reference))
			{
				return true;
			}
		}

		return false;
	}
	#endregion

	#region EconomyManaging
	/// <summary>
	/// Price depends on the surface change. With ObjectCost 3000: grass to concrete costs 3000,
	/// grass to asphalt 1500, asphalt to concrete 1000.
	/// </summary>
	public float GetUpgradeCost(Enums.FoundationType newFoundationType)
	{
		if (Foundation == Enums.FoundationType.Grass && newFoundationType == Enums.FoundationType.Concrete)
		{
			return ObjectCost;
		}
		else if (Foundation == Enums.FoundationType.Grass && newFoundationType == Enums.FoundationType.Asphalt)
		{
			return ObjectCost / 2f;
		}
		else if (Foundation == Enums.FoundationType.Asphalt && newFoundationType == Enums.FoundationType.Concrete)
		{
			return ObjectCost / 3f;
		}
		else
		{
			// Every other change, including downgrades and keeping the same surface, costs a fifth
			// of ObjectCost (600 in the example above).
			return ObjectCost / 5f;
		}
	}

	/// <summary>
	/// Sums the cost for each entrance whose quality differs from the target; null entrances and
	/// ones already at that quality add nothing.
	/// </summary>
	public float GetEntranceUpgradeCost(Enums.QualityType entranceQuality)
	{
		float cost = 0;

		for (int i = 0; i < runwayEntrances.Count; ++i)
		{
			RunwayEntrance entrance = runwayEntrances[i];
			if (entrance != null && entrance.objectQuality != entranceQuality)
			{
				cost += entrance.GetEntranceCost(entranceQuality);
			}
		}

		return cost;
	}

	#region Multi-Select
	//Check compatibility with other objects

	public bool IsMultiCompatible(IMultiSelectable other)
	{
		// Only runways of the same size can be selected together, so a group upgrade never mixes
		// sizes.
		RunwayModel runway;

		if ((runway = other as RunwayModel) != null)
		{
			return runway.objectSize == this.objectSize;
		}

		return false;
	}

	/// <summary>
	/// Shows or hides this runway's direction arrows; on deselect, each entrance's arrows are
	/// hidden as well.
	/// </summary>
	public void HighlightSelected(bool status)
	{
		ToggleDirectionArrows(status);

		if (!status)
		{
			for (int i = runwayEntrances.Count, j = 0; j < i; ++j)
			{
				runwayEntrances[j].HideArrows();
			}
		}
	}
	#endregion

	#region IO
	/// <summary>
	/// Restores saved runway state after the base fields; rotation based values such as sprites are
	/// rebuilt later in ChangeToPlaced.
	/// </summary>
	public void SetObjectFromSerializer(RunwayModelSerializeable rms)
	{
		base.SetObjectFromSerializer(rms);

		Foundation = rms.runwayFoundation;
		runwayOperationTypes = rms.runwayOperationTypes;
		direction = rms.direction;
		nbrOfLandings = rms.nbrOfLandings;
		nbrOfTakeoffs = rms.nbrOfTakeoffs;
		acceptCommercial = rms.acceptCommercial;
		acceptGA = rms.acceptGA;
		hasApproachLights = rms.hasApproachLights;
		useSpecificTakeoffPoints = rms.useSpecificTakeoffPoints;
		// The saved list is assigned to acceptedAircraftType directly, replacing the single size
		// list that Awake created.
		acceptedAircraftType = rms.acceptedAircraftType;
		currentDirectionIndex = rms.currentDirectionIndex;

		// Approach lights are rebuilt with the default zero cost, so loading a save does not
		// charge for them again.
		if (hasApproachLights)
		{
			AddApproachLights();
		}
	}
	#endregion
	#endregion
}
