/*
 * Drives a placeable conveyor belt piece, which can be a plain belt, a tilt tray, a high-speed
 * belt or an escalator. The variation index chooses the node type and, for escalators, the
 * direction. The type is written to the attached ConveyorBeltNode through NodeType. An escalator
 * spans two floors: EscalatorFloor is one above or below Floor. Placement checks, grid
 * registration, removal, visibility and builder refreshes all handle that second floor as well.
 * Rotation is snapped to 90 degrees and written to the node. Tilt trays offer right-click sorting
 * settings. Loading from a save or a template restores the type, speed, rotation and sorting.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConveyorBeltModel : InteractionItemModel, IVariation, IPlaceableObjectBuilderUpdate
{
	/// <summary>
	/// Assigned in Awake. ConveyorBeltNode and NodeType read through it, so they can't be used
	/// before Awake runs.
	/// </summary>
	private ConveyorBeltNodeAttacher nodeAttacher;

	private SpriteRenderer frameSprite;

	public SpriteRenderer baseRenderer;

	/// <summary>
	/// Kept beside the node's own type. SetVariation and both loading paths set the two together.
	/// Remove and UpdateBuilders read this field rather than NodeType.
	/// </summary>
	public Enums.ConveyorBeltNodeType conveyorBeltNodeType;

	/// <summary>
	/// Only meaningful for escalators. Up or Down decides whether EscalatorFloor is Floor + 1 or
	/// Floor - 1.
	/// </summary>
	public Enums.EscalatorDirection escalatorDirection;

	private MeshFlipAnimator meshFlipBeltAnimator;

	public SpriteRenderer escalatorArrowUpper;

	public SpriteRenderer escalatorArrowLower;

	public SpriteRenderer escalatorUp;

	public SpriteRenderer escalatorDown;

	public Nodes.ConveyorBeltNode ConveyorBeltNode => nodeAttacher.node;

	public Enums.ConveyorBeltNodeType NodeType
	{
		get
		{
			return ConveyorBeltNode.conveyorBeltNodeType;
		}
		set
		{
			ConveyorBeltNode.conveyorBeltNodeType = value;
		}
	}

	public override float ConditionReductionRate
	{
		get
		{
			// The value is decided again on each read: 0.001 when Utils.ChanceOccured(0.33f) is
			// true, otherwise 0. Two reads in a row can therefore differ.
			if (!Utils.ChanceOccured(0.33f))
			{
				return 0f;
			}
			return 0.001f;
		}
	}

	public override Enums.PlacementType PlacementType
	{
		get
		{
			// Indices 1, 2, 4, 5 and 6 are the escalator and tilt tray variations, which can't be
			// dragged. Indices 0 and 3 are plain and high-speed belts, which keep the base
			// placement type.
			switch (VariationsHandler.currentVariationIndex)
			{
			default:
				return base.PlacementType;
			case 1:
			case 2:
			case 4:
			case 5:
			case 6:
				return Enums.PlacementType.NonDragable;
			}
		}
	}

	private int EscalatorFloor
	{
		get
		{
			// For example, Floor 0 with direction Down gives -1, and Floor 1 with Up gives 2. Any
			// other direction leaves it equal to Floor.
			if (escalatorDirection == Enums.EscalatorDirection.Up)
			{
				return Floor + 1;
			}
			if (escalatorDirection == Enums.EscalatorDirection.Down)
			{
				return Floor - 1;
			}
			return Floor;
		}
	}

	/// <summary>
	/// Same x and y as Position, with z replaced by the escalator's other floor number.
	/// </summary>
	public Vector3 EscalatorPosition => Position.SetZ(EscalatorFloor);

	/// <summary>
	/// Inside, the floor number is used as z; outside, z is 0 whatever the floor.
	/// </summary>
	public override Vector3 ConstructionPosition => Position.SetZ(isInside ? Floor : 0);

	public override bool DisplayPriceText => false;

	public override bool DisplayRawVariationsText => true;

	public override string GetVariationsText(Enums.ThreeStepScale size)
	{
		switch (size)
		{
		default:
			return base.GetVariationsText(size);
		case Enums.ThreeStepScale.Small:
			return "ConveyorBelt";
		case Enums.ThreeStepScale.Medium:
			return "TiltTray";
		case Enums.ThreeStepScale.Large:
			return "HighSpeed";
		}
	}

	public override Variation[] GetVariations()
	{
		// The variation indices don't follow list order; the tilt tray, index 2, comes fifth. Each
		// entry's index is the value that SetVariation and PlacementType switch on.
		List<Variation> list = new List<Variation>
		{
			new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.conveyorBeltColored, LocalizationManager.GetLocalizedValue("generic.key.conveyor-belt")),
			new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 1, SingletonNonDestroy<DataPlaceholderItems>.Instance.conveyorBeltEscalatorDown, LocalizationManager.GetLocalizedValue("object-name.key.escalator-down")),
			new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 5, SingletonNonDestroy<DataPlaceholderItems>.Instance.conveyorBeltEscalatorUp, LocalizationManager.GetLocalizedValue("object-name.key.escalator-up")),
			new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.High, 3, SingletonNonDestroy<DataPlaceholderItems>.Instance.conveyorBeltHighSpeed, LocalizationManager.GetLocalizedValue("object-name.key.high-speed-conveyor-belt")),
			new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 2, SingletonNonDestroy<DataPlaceholderItems>.Instance.conveyorBeltTiltTray, LocalizationManager.GetLocalizedValue("object-name.key.tilt-tray")),
			new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.High, 4, SingletonNonDestroy<DataPlaceholderItems>.Instance.conveyorBeltHighSpeedEscalatorDown, LocalizationManager.GetLocalizedValue("object-name.key.high-speed-escalator-down")),
			new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.High, 6, SingletonNonDestroy<DataPlaceholderItems>.Instance.conveyorBeltHighSpeedEscalatorUp, LocalizationManager.GetLocalizedValue("object-name.key.high-speed-escalator-up"))
		};
		// Iterating backwards means RemoveAt doesn't shift entries that haven't been checked yet.
		for (int num = list.Count - 1; num >= 0; num--)
		{
			if (!Singleton<ProgressionManager>.Instance.IsItemUnlocked(itemType, list[num]))
			{
				list.RemoveAt(num);
			}
		}
		return list.ToArray();
	}

	private void Awake()
	{
		base.Awake();
		nodeAttacher = GetComponent<ConveyorBeltNodeAttacher>();
		frameSprite = spriteTransform.Find("Frame").GetComponent<SpriteRenderer>();
		// BeltQuad is optional. Without it meshFlipBeltAnimator stays null, which ChangeToPlaced
		// checks before use.
		if (base.transform.Find("BeltQuad") != null)
		{
			meshFlipBeltAnimator = base.transform.Find("BeltQuad").GetComponent<MeshFlipAnimator>();
		}
	}

	/// <summary>
	/// Objects, tiles and the world position are checked in turn. Any PlaceableItem or
	/// PlaceableRoad under the piece, or under an escalator's other-floor border, fails at once.
	/// Walls on either floor also fail. The floor flag starts true only below ground.
	/// </summary>
	public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
	{
		bool result = true;
		bool hasFloorOrIsBelowGround = Floor < 0;
		List<PlaceableObject> listOfAllObjectsFromVectors = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(positionArray);
		if (NodeType == Enums.ConveyorBeltNodeType.Escalator)
		{
			// When the escalator's other floor is at ground level or above, a floor tile must
			// exist at EscalatorPosition; if none is found, only the helper text is set here.
			if (EscalatorFloor >= 0 && !Singleton<TiledObjectsManager>.Instance.ContainsTileable(EscalatorPosition, Enums.TileType.Floor))
			{
				helperText = LocalizationManager.GetLocalizedValue("Escalator.cs.key.under-terminal");
			}
			// Objects on the other floor's border are added too, so anything occupying that floor
			// also blocks the escalator.
			listOfAllObjectsFromVectors.AddRange(SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(boundary.GetAllBorderPositions(EscalatorFloor)));
		}
		for (int i = 0; i < listOfAllObjectsFromVectors.Count; i++)
		{
			if (listOfAllObjectsFromVectors[i] is PlaceableItem || listOfAllObjectsFromVectors[i] is PlaceableRoad)
			{
				helperText = LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.10");
				return false;
			}
		}
		int errorCount;
		// At ground level or above, the floor flag becomes true only when this IsLegalTiles call
		// reports the positions as not legal.
		if (result && Floor >= 0)
		{
			nonLegalTiles = new Enums.TileType[1];
			if (!IsLegalTiles(positionArray, out errorCount, false, 0))
			{
				hasFloorOrIsBelowGround = true;
			}
		}
		if (result)
		{
			nonLegalTiles = new Enums.TileType[1] { Enums.TileType.Wall };
			if (!IsLegalTiles(positionArray, out errorCount, true, 1))
			{
				helperText = LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.10");
				result = false;
			}
			// For escalators the same wall check is repeated with every position moved to
			// EscalatorFloor.
			if (result && NodeType == Enums.ConveyorBeltNodeType.Escalator && !IsLegalTiles(positionArray.SetZ(EscalatorFloor), out errorCount, true, 1))
			{
				helperText = LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.10");
				result = false;
			}
		}
		if (!hasFloorOrIsBelowGround)
		{
			// May overwrite an earlier helper text, since this runs whenever hasFloorOrIsBelowGround is false.
			helperText = LocalizationManager.GetLocalizedValueVariables("PlaceableItem.cs.key.27", new string[1] { "" });
		}
		// All three must hold. The && stops early, so IsLegalWorldPosition, and any helper text it
		// sets, runs only when the earlier checks passed.
		return result && hasFloorOrIsBelowGround && IsLegalWorldPosition(positionArray, ref helperText);
	}

	public override void SetVariation(Enums.ThreeStepScale sizeType, Enums.QualityType qualityType, int variationIndex, bool invokedAtPlacement)
	{
		this.variationIndex = variationIndex;
		objectSize = sizeType;
		objectQuality = qualityType;
		// This check runs before the switch below changes NodeType, so it sees the type from the
		// previous variation. The 90 degree turn applies only before placement; ChangeToPlaced
		// sets non-escalators back to zero.
		if (!isPlaced && ConveyorBeltNode.isHighSpeed && NodeType != Enums.ConveyorBeltNodeType.Escalator && baseRenderer != null)
		{
			baseRenderer.transform.eulerAngles = Vector3.zero.SetZ(90f);
		}
		// Any index not listed here leaves the node type unchanged.
		switch (variationIndex)
		{
		case 0:
		case 3:
			NodeType = Enums.ConveyorBeltNodeType.OvergroundBelt;
			conveyorBeltNodeType = Enums.ConveyorBeltNodeType.OvergroundBelt;
			break;
		case 1:
		case 4:
		case 5:
		case 6:
			NodeType = Enums.ConveyorBeltNodeType.Escalator;
			conveyorBeltNodeType = Enums.ConveyorBeltNodeType.Escalator;
			// The direction is set first because SetEscalatorCover reads escalatorDirection and
			// EscalatorFloor.
			SetEscalatorDirection();
			SetEscalatorCover();
			break;
		case 2:
			NodeType = Enums.ConveyorBeltNodeType.TiltTray;
			conveyorBeltNodeType = Enums.ConveyorBeltNodeType.TiltTray;
			// Choosing the tilt tray triggers an update of ConveyorBeltNode connections through
			// the ConnectionManager.
			Singleton<ConnectionManager>.Instance.TriggerUpdate(Enums.ConnectionTriggerType.ConveyorBeltNode);
			break;
		}
	}

	public override void ChangeToPlaced(bool setFolder)
	{
		// The direction is refreshed from variationIndex first, so EscalatorFloor is right when
		// the second floor is registered below.
		SetEscalatorDirection();
		base.ChangeToPlaced(setFolder);
		// Remove sets this penalty back to 0.
		GridManager.SetPenalty(FloorPosition, 100);
		if (NodeType == Enums.ConveyorBeltNodeType.Escalator)
		{
			// The escalator's border is also registered on its other floor under the same
			// reference bytes, and Remove takes them out again.
			GridManager.AddObjectToMainGrid(boundary.GetAllBorderPositions(EscalatorFloor), boundary.penalty, reference.referenceBytes);
		}
		else if (baseRenderer != null)
		{
			baseRenderer.transform.eulerAngles = Vector3.zero;
		}
		if (meshFlipBeltAnimator != null)
		{
			meshFlipBeltAnimator.NotifyOnShowHide(ShouldShowOnFloor(FloorManager.currentFloor));
		}
	}

	public override void Remove()
	{
		// Undoes ChangeToPlaced: the second-floor grid entries are removed and the penalty is
		// reset. Then neighbouring nodes are refreshed on this floor and, for escalators, on the
		// other floor.
		base.Remove();
		if (NodeType == Enums.ConveyorBeltNodeType.Escalator)
		{
			SingletonNonDestroy<GridController>.Instance.RemoveReferenceFromMainGrid(boundary.GetAllBorderPositions(EscalatorFloor), reference.referenceBytes);
		}
		GridManager.SetPenalty(FloorPosition, 0);
		Singleton<ConveyorBeltSystemController>.Instance.UpdateSurroundingNodes(FloorPosition, snapSize);
		if (conveyorBeltNodeType == Enums.ConveyorBeltNodeType.Escalator)
		{
			Singleton<ConveyorBeltSystemController>.Instance.UpdateSurroundingNodes(EscalatorPosition, snapSize);
		}
	}

	private void SetEscalatorDirection()
	{
		if (NodeType == Enums.ConveyorBeltNodeType.Escalator)
		{
			// Indices 5 and 6 go up. Every other escalator index, 1 or 4, goes down.
			escalatorDirection = ((variationIndex == 5 || variationIndex == 6) ? Enums.EscalatorDirection.Up : Enums.EscalatorDirection.Down);
		}
	}

	public void SetPlacementValues(int rotation)
	{
		// Applies the variation currently chosen in VariationsHandler before setting the rotation,
		// since SetRotation checks NodeType for the escalator node.
		SetVariation(VariationsHandler.CurrentVariationSizeType, VariationsHandler.CurrentVariationQualityType, VariationsHandler.currentVariationIndex, invokedAtPlacement: true);
		// A newly placed piece starts with the ToDestination sorting setting.
		rotation = Utils.CorrectNegativeAngleValue(rotation);
		ConveyorBeltNode.rotation = rotation;
		ConveyorBeltNode.conveyorBeltSortingSetting = Enums.ConveyorBeltSortingSetting.ToDestination;
		nodeAttacher.node.rotation = ConveyorBeltNode.rotation;
		SetRotation(rotation);
	}

	public void SetRotation(int rotation)
	{
		// Snaps to the nearest multiple of 90, so e.g. 179 gives 180 and -100 gives -90 before
		// the negative-angle correction.
		rotation = (int)Mathf.Round(rotation / 90f) * 90;
		rotation = Utils.CorrectNegativeAngleValue(rotation);
		ConveyorBeltNode.rotation = rotation;
		// An escalator has a second node on its EscalatorNode child, which gets the same snapped
		// rotation.
		if (NodeType == Enums.ConveyorBeltNodeType.Escalator)
		{
			ConveyorBeltNodeAttacher component = base.transform.Find("EscalatorNode").GetComponent<ConveyorBeltNodeAttacher>();
			component.node.rotation = rotation;
		}
	}

	public override bool CanBuildOnFloor(int floor)
	{
		// A downward escalator needs floor above MIN_FLOOR, so floor - 1, where its lower end
		// goes, is not below MIN_FLOOR.
		if (NodeType == Enums.ConveyorBeltNodeType.Escalator && escalatorDirection == Enums.EscalatorDirection.Down)
		{
			return floor > FloorManager.MIN_FLOOR;
		}
		return base.CanBuildOnFloor(floor);
	}

	public override bool CannotBuildOnMultipleFloor()
	{
		// Until the FloorConstructionPermit project is complete, building is blocked on any floor
		// above 0.
		if (!Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.FloorConstructionPermit))
		{
			return FloorManager.currentFloor > 0;
		}
		return base.CannotBuildOnMultipleFloor();
	}

	public override bool ShouldShowOnFloor(int floor)
	{
		// An escalator shows on both its own floor and EscalatorFloor. Other pieces show only on
		// their own floor.
		if (NodeType == Enums.ConveyorBeltNodeType.Escalator)
		{
			if (Floor != floor)
			{
				return floor == EscalatorFloor;
			}
			return true;
		}
		return Floor == floor;
	}

	public override void ToggleSprite(bool value)
	{
		base.ToggleSprite(value);
		// For escalators the cover is refreshed for the current floor, and the sprite root is
		// shown only on either of its two floors.
		if (NodeType == Enums.ConveyorBeltNodeType.Escalator)
		{
			SetEscalatorCover();
			spriteTransform.gameObject.AttemptEnableDisableGameObject(FloorManager.currentFloor == EscalatorFloor || FloorManager.currentFloor == Floor);
		}
	}

	private void SetEscalatorCover()
	{
		if (NodeType != Enums.ConveyorBeltNodeType.Escalator)
		{
			return;
		}
		escalatorArrowLower.enabled = false;
		escalatorArrowUpper.enabled = false;
		escalatorDown.enabled = false;
		escalatorUp.enabled = false;
		// On the upper floor of the pair the upper arrow and escalatorUp show; on the lower floor
		// the lower arrow and escalatorDown show. The arrow is flipped on y only for downward
		// escalators.
		if (escalatorDirection == Enums.EscalatorDirection.Up)
		{
			if (FloorManager.currentFloor == EscalatorFloor)
			{
				escalatorArrowUpper.flipY = false;
				escalatorArrowUpper.enabled = true;
				escalatorUp.enabled = true;
			}
			else
			{
				escalatorArrowLower.flipY = false;
				escalatorArrowLower.enabled = true;
				escalatorDown.enabled = true;
			}
		}
		else if (FloorManager.currentFloor == EscalatorFloor)
		{
			escalatorArrowLower.flipY = true;
			escalatorArrowLower.enabled = true;
			escalatorDown.enabled = true;
		}
		else
		{
			escalatorArrowUpper.flipY = true;
			escalatorArrowUpper.enabled = true;
			escalatorUp.enabled = true;
		}
		// The lower floor of the pair shows the up sprite and the upper floor the down sprite. For
		// example, Up on Floor 0 viewed from floor 0 gives the up sprite. The cover is flipped on
		// x when viewed from EscalatorFloor.
		SpriteRenderer component = spriteTransform.Find("EscalatorCover").GetComponent<SpriteRenderer>();
		if (component != null)
		{
			if (FloorManager.currentFloor == EscalatorFloor)
			{
				component.sprite = ((escalatorDirection == Enums.EscalatorDirection.Down) ? SingletonNonDestroy<DataPlaceholderItems>.Instance.conveyorBeltEscalatorUpSprite : SingletonNonDestroy<DataPlaceholderItems>.Instance.conveyorBeltEscalatorDownSprite);
			}
			else
			{
				component.sprite = ((escalatorDirection == Enums.EscalatorDirection.Up) ? SingletonNonDestroy<DataPlaceholderItems>.Instance.conveyorBeltEscalatorUpSprite : SingletonNonDestroy<DataPlaceholderItems>.Instance.conveyorBeltEscalatorDownSprite);
			}
			component.enabled = FloorManager.currentFloor == EscalatorFloor || FloorManager.currentFloor == Floor;
			component.flipX = FloorManager.currentFloor == EscalatorFloor;
		}
		// By default the sprites sit at z 0 on the below-objects layer. Viewing an upper floor
		// moves them to the terminal floor shift and that floor's items layer.
		Position = Position.SetZ(0f);
		frameSprite.sortingLayerName = Utils.belowObjectsLayer;
		component.sortingLayerName = Utils.belowObjectsLayer;
		if (baseRenderer != null)
		{
			baseRenderer.sortingLayerName = Utils.belowObjectsLayer;
		}
		if (FloorManager.currentFloor > 0 && Floor >= 0)
		{
			Position = Position.SetZ(FloorManager.TERMINAL_FLOOR_SHIFT - 0.01f);
			frameSprite.sortingLayerName = Utils.GetItemsLayer(FloorManager.currentFloor);
			component.sortingLayerName = Utils.GetItemsLayer(FloorManager.currentFloor);
			if (baseRenderer != null)
			{
				baseRenderer.sortingLayerName = Utils.GetItemsLayer(FloorManager.currentFloor);
			}
		}
	}

	public override void SetZOnFloor()
	{
		// Only pieces above floor 0 are moved. They get the same z as SetEscalatorCover uses, and
		// every child sprite gets the layer from GetSpriteLayer.
		if (Floor <= 0)
		{
			return;
		}
		string spriteLayer = GetSpriteLayer();
		Position = Position.SetZ(FloorManager.TERMINAL_FLOOR_SHIFT - 0.01f);
		SpriteRenderer[] componentsInChildren = spriteTransform.GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			componentsInChildren[i].sortingLayerName = spriteLayer;
		}
	}

	public override void ToggleActivation(bool status, bool invokedFromBuild = false, bool allowDialog = false)
	{
		base.ToggleActivation(status, invokedFromBuild, allowDialog);
		// The node's operational flag and every child belt animation follow isActivated as the
		// base call leaves it, not the requested status.
		ConveyorBeltNode.isOperational = isActivated;
		BeltAnimator[] componentsInChildren = base.transform.GetComponentsInChildren<BeltAnimator>();
		for (int num = 0; num < componentsInChildren.Length; num++)
		{
			componentsInChildren[num].ToggleBelt(isActivated);
		}
	}

	public void UpdateBuilders(Vector2 startPos, Vector2 endPos)
	{
		// Every node and belt connection is refreshed before the builders in the dragged area are
		// updated. Escalators repeat the builder update on EscalatorFloor.
		Singleton<ConveyorBeltSystemController>.Instance.UpdateAllConveyorBeltNodes();
		Singleton<ConveyorBeltSystemController>.Instance.UpdateAllBeltConnections();
		Singleton<BuildingController>.Instance.UpdateBuildersByTypeAndPos<ConveyorBeltBuilder, PlaceableItem>(startPos, endPos, snapSize, Floor, GridManager.GetItemByTypeFromPosition<PlaceableItem>);
		if (conveyorBeltNodeType == Enums.ConveyorBeltNodeType.Escalator)
		{
			Singleton<BuildingController>.Instance.UpdateBuildersByTypeAndPos<ConveyorBeltBuilder, PlaceableItem>(startPos, endPos, snapSize, EscalatorFloor, GridManager.GetItemByTypeFromPosition<PlaceableItem>);
		}
	}

	public override bool CanBeRelocated(out string reason)
	{
		// Conveyor pieces can never be relocated, and the reason is left empty.
		reason = "";
		return false;
	}

	public override bool HasOptions()
	{
		// Only tilt trays offer right-click options.
		return NodeType == Enums.ConveyorBeltNodeType.TiltTray;
	}

	public override List<RightClickOption> GetObjectOptions()
	{
		// The first entry shows the current setting and has no action. One entry follows for each
		// of the other four known settings, so selecting one switches the node to that setting.
		List<RightClickOption> list = new List<RightClickOption>
		{
			new RightClickOption(GetSortingSetting(), null)
		};
		if (ConveyorBeltNode.conveyorBeltSortingSetting != Enums.ConveyorBeltSortingSetting.ToDestination)
		{
			list.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("ConveyorBeltModel.cs.key.8"), delegate
			{
				SetSortingSetting(Enums.ConveyorBeltSortingSetting.ToDestination);
			}));
		}
		if (ConveyorBeltNode.conveyorBeltSortingSetting != Enums.ConveyorBeltSortingSetting.ForwardAndLeft)
		{
			list.Add(new RightClickOption(LocalizationManager.GetLocalizedValueVariables("generic.key.x-and-y", new string[] { LocalizationManager.GetLocalizedValue("generic.key.forward"), LocalizationManager.GetLocalizedValue("generic.key.left") }), delegate
			{
				SetSortingSetting(Enums.ConveyorBeltSortingSetting.ForwardAndLeft);
			}));
		}
		if (ConveyorBeltNode.conveyorBeltSortingSetting != Enums.ConveyorBeltSortingSetting.ForwardAndRight)
		{
			list.Add(new RightClickOption(LocalizationManager.GetLocalizedValueVariables("generic.key.x-and-y", new string[] { LocalizationManager.GetLocalizedValue("generic.key.forward"), LocalizationManager.GetLocalizedValue("generic.key.right") }), delegate
			{
				SetSortingSetting(Enums.ConveyorBeltSortingSetting.ForwardAndRight);
			}));
		}
		if (ConveyorBeltNode.conveyorBeltSortingSetting != Enums.ConveyorBeltSortingSetting.LeftAndRight)
		{
			list.Add(new RightClickOption(LocalizationManager.GetLocalizedValueVariables("generic.key.x-and-y", new string[] { LocalizationManager.GetLocalizedValue("generic.key.left"), LocalizationManager.GetLocalizedValue("generic.key.right") }), delegate
			{
				SetSortingSetting(Enums.ConveyorBeltSortingSetting.LeftAndRight);
			}));
		}
		if (ConveyorBeltNode.conveyorBeltSortingSetting != Enums.ConveyorBeltSortingSetting.None)
		{
			list.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("generic.key.forward"), delegate
			{
				SetSortingSetting(Enums.ConveyorBeltSortingSetting.None);
			}));
		}
		return list;
	}

	private string GetSortingSetting()
	{
		// None is shown as "forward". Any setting not listed gives an empty string.
		switch (ConveyorBeltNode.conveyorBeltSortingSetting)
		{
		case Enums.ConveyorBeltSortingSetting.None:
			return LocalizationManager.GetLocalizedValue("generic.key.forward");
		case Enums.ConveyorBeltSortingSetting.ToDestination:
			return LocalizationManager.GetLocalizedValue("ConveyorBeltModel.cs.key.8");
		case Enums.ConveyorBeltSortingSetting.ForwardAndLeft:
			return LocalizationManager.GetLocalizedValueVariables("generic.key.x-and-y", new string[] { LocalizationManager.GetLocalizedValue("generic.key.forward"), LocalizationManager.GetLocalizedValue("generic.key.left") });
		case Enums.ConveyorBeltSortingSetting.ForwardAndRight:
			return LocalizationManager.GetLocalizedValueVariables("generic.key.x-and-y", new string[] { LocalizationManager.GetLocalizedValue("generic.key.forward"), LocalizationManager.GetLocalizedValue("generic.key.right") });
		case Enums.ConveyorBeltSortingSetting.LeftAndRight:
			return LocalizationManager.GetLocalizedValueVariables("generic.key.x-and-y", new string[] { LocalizationManager.GetLocalizedValue("generic.key.left"), LocalizationManager.GetLocalizedValue("generic.key.right") });
		default:
			return "";
		}
	}

	private void SetSortingSetting(Enums.ConveyorBeltSortingSetting sortingSetting)
	{
		ConveyorBeltNode.conveyorBeltSortingSetting = sortingSetting;
	}

	public void SetObjectFromSerializer(ConveyorBeltModelSerializable conveyorBeltModelSerializeable)
	{
		// The base state loads first. The node is then marked operational and rotated from the
		// saved beltRotation z.
		base.SetObjectFromSerializer(conveyorBeltModelSerializeable);
		ConveyorBeltNode.isOperational = true;
		SetRotation((int)conveyorBeltModelSerializeable.beltRotation.z);
		ConveyorBeltNode.conveyorBeltNodeType = conveyorBeltModelSerializeable.conveyorBeltNodeType;
		ConveyorBeltNode.isHighSpeed = conveyorBeltModelSerializeable.isHighSpeed;
		conveyorBeltNodeType = conveyorBeltModelSerializeable.conveyorBeltNodeType;
		NodeType = conveyorBeltNodeType;
		// A saved UndergroundBelt on floor 0 becomes an OvergroundBelt on floor -1.
		if (conveyorBeltModelSerializeable.conveyorBeltNodeType == Enums.ConveyorBeltNodeType.UndergroundBelt && Floor == 0)
		{
			NodeType = Enums.ConveyorBeltNodeType.OvergroundBelt;
			Floor = -1;
		}
		// Escalators and tilt trays take their rotation from the transform's z instead, replacing
		// the saved beltRotation.
		if (conveyorBeltModelSerializeable.conveyorBeltNodeType == Enums.ConveyorBeltNodeType.Escalator || conveyorBeltModelSerializeable.conveyorBeltNodeType == Enums.ConveyorBeltNodeType.TiltTray)
		{
			SetRotation((int)base.transform.eulerAngles.z);
		}
		ConveyorBeltNode.conveyorBeltSortingSetting = conveyorBeltModelSerializeable.conveyorBeltSortingSetting;
	}

	public void SetConveyorBeltFromTemplateObject(TemplateObject templateObject)
	{
		SetRotation((int)templateObject.secondaryRotation);
		ConveyorBeltNode.conveyorBeltNodeType = templateObject.conveyorBeltNodeType;
		// The template's isUniqueVariation flag decides whether the node is high-speed.
		ConveyorBeltNode.isHighSpeed = templateObject.isUniqueVariation;
		conveyorBeltNodeType = templateObject.conveyorBeltNodeType;
		NodeType = conveyorBeltNodeType;
		// As when loading from a save, escalators and tilt trays take their final rotation from
		// the transform's z, not from secondaryRotation.
		if (templateObject.conveyorBeltNodeType == Enums.ConveyorBeltNodeType.Escalator || templateObject.conveyorBeltNodeType == Enums.ConveyorBeltNodeType.TiltTray)
		{
			SetRotation((int)base.transform.eulerAngles.z);
		}
	}
}
