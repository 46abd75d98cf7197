/*
 * Models a runway entrance: a piece that joins a taxiway to a runway, with its sprites, foundation
 * mesh, taxiway nodes and holding-point display. Awake builds four connection validators: the
 * runway connector group, one taxiway connector, and a left and a right corner connector. During
 * placement, the runway validator decides whether the position is legal, the corner validators
 * choose the foundation mesh, and the taxiway validator drives the not-connected warning. Once
 * built, the entrance links itself to the runway found at its first runway connector and keeps
 * that runway's reference ID. The operation type sets the arrows, holding-point sprite, guard
 * light colour and the one-way state of both stop nodes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class RunwayEntrance : PlaceableStructure, IVariation, IPlaceableObjectBuilderUpdate, IObserverOnRemove, IConnectionObserver
{
	private new void Awake()
	{
		base.Awake();
		// Every child under "RunwayConnectors" feeds this validator, and AddToRunway uses its
		// first connector position. Each of the other three validators wraps one named child. The
		// left and right corner validators look for Runway structures, as does this one.
		this.runwayTaxiwayConnection = new TaxiwayConnectionValidator(Enums.StructureType.Runway, new Func<int>(this.GetFloor), base.transform.Find("RunwayConnectors"));
		this.taxiwayConnectionValidator = new TaxiwayConnectionValidator(Enums.StructureType.Taxiway, new Func<int>(this.GetFloor), new GameObject[]
		{
			base.transform.Find("TaxiwayConnector").gameObject
		});
		this.rightTaxiwayConnection = new TaxiwayConnectionValidator(Enums.StructureType.Runway, new Func<int>(this.GetFloor), new GameObject[]
		{
			base.transform.Find("ConnectorRight").gameObject
		});
		this.leftTaxiwayConnection = new TaxiwayConnectionValidator(Enums.StructureType.Runway, new Func<int>(this.GetFloor), new GameObject[]
		{
			base.transform.Find("ConnectorLeft").gameObject
		});
		// Relies on the inherited spriteTransform already pointing at the sprite child.
		// UpgradeEntrance later repoints it and calls SetSprites again.
		this.SetSprites();
	}

	/// <summary>
	/// Caches the renderers under spriteTransform. Mesh fields are only fetched when
	/// useMeshFoundation is true. The three arrows start hidden and tinted with the shared yellow.
	/// Only the "Base" child is optional, so baseRenderer may be null; any other missing child
	/// makes GetComponent throw.
	/// </summary>
	private void SetSprites()
	{
		if (this.useMeshFoundation)
		{
			this.meshFilter = this.spriteTransform.Find("Foundation").GetComponent<MeshFilter>();
			this.meshRenderer = this.spriteTransform.Find("Foundation").GetComponent<MeshRenderer>();
			this.meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
			this.meshRenderer.receiveShadows = false;
		}
		Color color = SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow;
		this.doubleArrow = this.spriteTransform.Find("DoubleArrow").GetComponent<SpriteRenderer>();
		this.doubleArrow.enabled = false;
		this.doubleArrow.color = color;
		this.arrowEntrance = this.spriteTransform.Find("ArrowEntrance").GetComponent<SpriteRenderer>();
		this.arrowEntrance.enabled = false;
		this.arrowEntrance.color = color;
		this.arrowExit = this.spriteTransform.Find("ArrowExit").GetComponent<SpriteRenderer>();
		this.arrowExit.enabled = false;
		this.arrowExit.color = color;
		Transform transform = this.spriteTransform.Find("Base");
		this.baseRenderer = ((transform != null) ? transform.GetComponent<SpriteRenderer>() : null);
		this.holdingPointIndicator = this.spriteTransform.Find("HoldingPoint").GetComponent<SpriteRenderer>();
	}

	public override void PrePlacement(TemplateObject t = null)
	{
		base.PrePlacement(null);
		Singleton<UIController>.Instance.SetupOverlays(false, false, false, false, true);
	}

	public override void ChangeToPlaced(bool setFolder)
	{
		base.ChangeToPlaced(setFolder);
		base.SubscribeToShowHide(this.taxiwayConnectionValidator.SubscribeToObserver());
		// Reapplies the stored size, quality and variation with invokedAtPlacement true, so the
		// foundation material is set before the corners are matched to their neighbours.
		this.SetVariation(this.objectSize, base.objectQuality, this.variationIndex, true);
		this.SetCorrectCorners();
		// Only an entrance loaded as already built joins its runway here; a newly built one joins
		// in ChangeToBuilt.
		if (this.spawnFromSerializable && this.isBuilt)
		{
			this.AddToRunway();
		}
		// Low quality entrances keep their lights off.
		if (base.objectQuality == Enums.QualityType.Low)
		{
			Utils.AttemptEnableDisableGameObject(base.transform.Find("Lights").gameObject, false);
		}
		// Remove unsubscribes this registration before anything else is torn down.
		Singleton<ConnectionManager>.Instance.SubscribeGenericConnectableObject(this);
	}

	public override void ChangeToBuilt(bool activateOnBuild)
	{
		base.ChangeToBuilt(activateOnBuild);
		// AddToRunway runs first so runwayReference is set, and the nodes are activated before the
		// global taxiway node refresh so that the refresh sees them.
		this.AddToRunway();
		this.ActivateNodes();
		Singleton<TaxiwayController>.Instance.UpdateAllTaxiwayNodes();
	}

	/// <summary>
	/// Runs on every candidate position: it refreshes the runway connection and the corner mesh,
	/// fails with helper text when no runway connector touches a runway, and otherwise defers to
	/// the base checks.
	/// </summary>
	public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
	{
		this.runwayTaxiwayConnection.CheckIfConnected(true);
		this.SetCorrectCorners();
		if (!this.runwayTaxiwayConnection.IsConnected)
		{
			helperText = LocalizationManager.GetLocalizedValue("RunwayEntrance.cs.key.12");
			return false;
		}
		return base.IsLegalPosition(positionArray, ref helperText);
	}

	/// <summary>
	/// Runs at most once per entrance because of taxiwayNodesEnabled. The true argument also
	/// reaches attachers on inactive children.
	/// </summary>
	private void ActivateNodes()
	{
		if (this.taxiwayNodesEnabled)
		{
			return;
		}
		TaxiwayNodeAttacher[] componentsInChildren = base.transform.GetComponentsInChildren<TaxiwayNodeAttacher>(true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			componentsInChildren[i].TaxiwayNode.activated = true;
		}
		this.taxiwayNodesEnabled = true;
	}

	public override void Remove()
	{
		Singleton<ConnectionManager>.Instance.Unsubscribe(this);
		base.Remove();
		Singleton<UIController>.Instance.ShowHideTaxiwayOverlay();
		// The zero vectors are ignored; the call only triggers a rebuild of all runway
		// connections.
		this.UpdateBuilders(Vector2.zero, Vector2.zero);
		RunwayModel runwayModel;
		// If the stored reference no longer resolves to a runway, its entrance list is left
		// untouched.
		if (Singleton<BuildingController>.Instance.TryGetObjectByReferenceID<RunwayModel>(this.runwayReference, out runwayModel))
		{
			runwayModel.runwayEntrances.Remove(this);
		}
		Singleton<TaxiwayController>.Instance.UpdateAllTaxiwayNodes();
	}

	/// <summary>
	/// The holding point is refreshed even before placement. A placed entrance gets a world warning
	/// when its taxiway connector is unconnected or no runway is linked, and any existing warning
	/// is removed otherwise.
	/// </summary>
	public void CheckConnections()
	{
		this.SetHoldingPointSettings();
		if (this.isPlaced)
		{
			this.taxiwayConnectionValidator.CheckIfConnected(this.shouldBeVisible);
			if (!this.taxiwayConnectionValidator.IsConnected || string.IsNullOrEmpty(this.runwayReference))
			{
				Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectNotConnected, this.FloorPosition, false, this.ReferenceBytes, LocalizationManager.GetLocalizedValue("RunwayEntrance.cs.key.0"), this, null, false, false, "");
				return;
			}
			Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectNotConnected, this.ReferenceBytes);
		}
	}

	/// <summary>
	/// Guards: the entrance must be built, the quality must actually change, and only variation 0
	/// may drop to Low, matching the single Low entry in GetVariations. When the old and new
	/// qualities are both non-Low on variation 1 or 2, only the material and base sprite are
	/// swapped. Every other case replaces the Sprite child with the grass or tarmac prefab.
	/// Operations cost is subtracted under the old values and re-added under the new ones.
	/// Exceptions are logged with the current state and not rethrown.
	/// </summary>
	public void UpgradeEntrance(Enums.QualityType quality)
	{
		if (this == null)
		{
			return;
		}
		if (!base.isBuilt)
		{
			return;
		}
		if (quality == base.objectQuality)
		{
			return;
		}
		if (quality == Enums.QualityType.Low && this.variationIndex != 0)
		{
			return;
		}
		try
		{
			if (quality != Enums.QualityType.Low && base.objectQuality != Enums.QualityType.Low && this.variationIndex != 0)
			{
				Singleton<EconomyController>.Instance.ReduceOperationsCost(this.OperationsCost);
				// This branch has a nonzero variation, so the result is true for Medium and false
				// for Large; for example, Large variation 2 gives false.
				this.useMeshFoundation = (this.objectSize != Enums.ThreeStepScale.Large || this.variationIndex < 1);
				base.objectQuality = quality;
				this.SetSpecialVariationSprites(true);
				Singleton<EconomyController>.Instance.AddOperationsCost(this.OperationsCost);
			}
			else
			{
				UnityEngine.Object.Destroy(base.transform.Find("Sprite").gameObject);
				Singleton<EconomyController>.Instance.ReduceOperationsCost(this.OperationsCost);
				GameObject gameObject;
				if (quality == Enums.QualityType.Low)
				{
					this.useMeshFoundation = false;
					// Grass entrances turn off corner checks, which makes SetCorrectCorners a
					// no-op; the tarmac path turns them back on.
					this.shouldCheckForConnections = false;
					gameObject = UnityEngine.Object.Instantiate<GameObject>(SingletonNonDestroy<DataPlaceholderStructures>.Instance.mediumGrassEntranceSpritesNormal, base.transform);
					Utils.AttemptEnableDisableGameObject(base.transform.Find("Lights").gameObject, false);
				}
				else
				{
					this.useMeshFoundation = true;
					this.shouldCheckForConnections = true;
					gameObject = UnityEngine.Object.Instantiate<GameObject>(SingletonNonDestroy<DataPlaceholderStructures>.Instance.mediumTarmacEntranceSpritesNormal, base.transform);
					Utils.AttemptEnableDisableGameObject(base.transform.Find("Lights").gameObject, true);
				}
				// The new instance takes the "Sprite" name and the first sibling slot, and
				// spriteTransform is repointed before SetSprites caches renderers from it.
				gameObject.name = "Sprite";
				this.spriteTransform = gameObject.transform;
				gameObject.transform.SetAsFirstSibling();
				base.objectQuality = quality;
				this.SetSprites();
				this.SetSpecialVariationSprites(true);
				// Corners are recomputed after SetSprites, because the mesh fields are only cached
				// when useMeshFoundation is true.
				this.SetCorrectCorners();
				Singleton<EconomyController>.Instance.AddOperationsCost(this.OperationsCost);
			}
		}
		catch (Exception ex)
		{
			Debug.Log(string.Concat(new object[]
			{
				"PRAISE MORGAN :'): ",
				ex,
				"\n. Stack: ",
				ex.StackTrace,
				"\n ------------------- \n"
			}));
			Debug.Log("New quality: " + quality);
			Debug.Log("Old quality: " + base.objectQuality);
			Debug.Log("Size: " + this.objectSize);
			Debug.Log("Variation index: " + this.variationIndex);
			Debug.Log("Mesh null: " + (this.meshRenderer == null));
			Debug.Log("Base renderer null: " + (this.baseRenderer == null));
		}
	}

	/// <summary>
	/// Arrival shows only the exit arrow, Departure only the entrance arrow and Both the double
	/// arrow. Any other value leaves the arrows unchanged.
	/// </summary>
	public void DisplayArrows()
	{
		switch (this.entranceOperationType)
		{
		case Enums.RunwayOperationTypes.Arrival:
			this.SetArrows(false, false, true);
			break;
		case Enums.RunwayOperationTypes.Departure:
			this.SetArrows(false, true, false);
			break;
		case Enums.RunwayOperationTypes.Both:
			this.SetArrows(true, false, false);
			break;
		}
		this.SetHoldingPointSettings();
	}

	/// <summary>
	/// The null checks let this run before SetSprites has cached the arrows.
	/// </summary>
	private void SetArrows(bool doubleValue, bool entranceValue, bool exitValue)
	{
		if (this.doubleArrow != null)
		{
			this.doubleArrow.enabled = doubleValue;
		}
		if (this.arrowEntrance != null)
		{
			this.arrowEntrance.enabled = entranceValue;
		}
		if (this.arrowExit != null)
		{
			this.arrowExit.enabled = exitValue;
		}
	}

	public void HideArrows()
	{
		this.SetArrows(false, false, false);
	}

	/// <summary>
	/// Looks up runways at the first runway connector and uses only the first result. Sizes must
	/// match, except that a Medium entrance may join a Small runway; a Large entrance next to a
	/// Medium runway stays unlinked. The entrance is added once, stores the reference and
	/// subscribes so that NotifyOnRemove clears the reference when the runway goes.
	/// </summary>
	public void AddToRunway()
	{
		List<RunwayModel> listOfAllObjectsFromVector = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVector<RunwayModel>(this.runwayTaxiwayConnection.GetFirstConnectorPosition());
		if (listOfAllObjectsFromVector.Count <= 0)
		{
			return;
		}
		if (!(listOfAllObjectsFromVector[0].objectSize == Enums.ThreeStepScale.Small && this.objectSize == Enums.ThreeStepScale.Medium) && listOfAllObjectsFromVector[0].objectSize != this.objectSize)
		{
			return;
		}
		if (!listOfAllObjectsFromVector[0].runwayEntrances.Contains(this))
		{
			listOfAllObjectsFromVector[0].runwayEntrances.Add(this);
		}
		this.runwayReference = listOfAllObjectsFromVector[0].ReferenceID;
		listOfAllObjectsFromVector[0].SubscribeToRemove(this);
	}

	/// <summary>
	/// Arrival shows the no-entry sprite with red lights and makes only the rear stop node one-way.
	/// Departure uses orange and makes only the front node one-way. Both clears one-way on the two
	/// nodes. The indicator, both stop nodes and guardLights must be assigned.
	/// </summary>
	public void SetHoldingPointSettings()
	{
		switch (this.entranceOperationType)
		{
		case Enums.RunwayOperationTypes.Arrival:
			this.holdingPointIndicator.sprite = SingletonNonDestroy<DataPlaceholderStructures>.Instance.holdingPointNoEntry;
			this.SetGuardLightColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.red);
			this.aircraftStopNode.UpdateOneWayStatus(false);
			this.aircraftStopNodeBehind.UpdateOneWayStatus(true);
			return;
		case Enums.RunwayOperationTypes.Departure:
			this.holdingPointIndicator.sprite = SingletonNonDestroy<DataPlaceholderStructures>.Instance.holdingPointAsphalt;
			this.SetGuardLightColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.orange);
			this.aircraftStopNode.UpdateOneWayStatus(true);
			this.aircraftStopNodeBehind.UpdateOneWayStatus(false);
			return;
		case Enums.RunwayOperationTypes.Both:
			this.holdingPointIndicator.sprite = SingletonNonDestroy<DataPlaceholderStructures>.Instance.holdingPointAsphalt;
			this.SetGuardLightColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.orange);
			this.aircraftStopNode.UpdateOneWayStatus(false);
			this.aircraftStopNodeBehind.UpdateOneWayStatus(false);
			return;
		default:
			return;
		}
	}

	private void SetGuardLightColor(Color color)
	{
		for (int i = 0; i < this.guardLights.Length; i++)
		{
			this.guardLights[i].color = color;
		}
	}

	/// <summary>
	/// Chooses the foundation mesh from the corner connections. Both corners connected gives the
	/// centred two-edge mesh. Right only gives the one-edge mesh shifted right. Left only or
	/// neither gives the same mesh shifted left and mirrored by a negative Y scale. For example, a
	/// Large entrance connected only on the right gets position (2.8, 0, 0.201) and scale (1.5,
	/// 1.4, 1).
	/// </summary>
	private void SetCorrectCorners()
	{
		if (this.shouldCheckForConnections)
		{
			this.leftTaxiwayConnection.CheckIfConnected(true);
			this.rightTaxiwayConnection.CheckIfConnected(true);
			if (this.useMeshFoundation)
			{
				// Scale applied only to Large entrances; Medium ones use unit scale.
				Vector3 one = new Vector3(1.5f, 1.4f, 1f);
				if (this.rightTaxiwayConnection.IsConnected && this.leftTaxiwayConnection.IsConnected)
				{
					this.meshFilter.mesh = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.RunwayExitTwoEdgeMedium;
					this.meshFilter.transform.localPosition = new Vector3(0f, 0f, 0.009f);
					this.meshFilter.transform.localScale = ((this.objectSize == Enums.ThreeStepScale.Large) ? one : Vector3.one);
					return;
				}
				if (this.rightTaxiwayConnection.IsConnected)
				{
					this.meshFilter.mesh = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.RunwayExitOneEdgeMedium;
					this.meshFilter.transform.localPosition = new Vector3((this.objectSize == Enums.ThreeStepScale.Large) ? 2.8f : 2f, 0f, 0.201f);
					this.meshFilter.transform.localScale = ((this.objectSize == Enums.ThreeStepScale.Large) ? one : Vector3.one);
					return;
				}
				this.meshFilter.mesh = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.RunwayExitOneEdgeMedium;
				this.meshFilter.transform.localPosition = new Vector3((this.objectSize == Enums.ThreeStepScale.Large) ? -2.8f : -2f, 0f, 0.201f);
				this.meshFilter.transform.localScale = ((this.objectSize == Enums.ThreeStepScale.Large) ? new Vector3(one.x, -one.y, 1f) : new Vector3(1f, -1f, 1f));
			}
		}
	}

	/// <summary>
	/// Thirteen candidates: Medium Low exists only as variation 0, and Medium and Large each have
	/// Medium and High quality with variations 0 to 2. There is no Large Low entry. Iterating
	/// backwards keeps RemoveAt from skipping entries while locked ones are dropped.
	/// </summary>
	public override Variation[] GetVariations()
	{
		List<Variation> list = new List<Variation>
		{
			new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.grassSprite, LocalizationManager.GetLocalizedValue("object-name.key.runway-entrance")),
			new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.asphaltSprite, LocalizationManager.GetLocalizedValue("object-name.key.runway-entrance")),
			new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 1, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.asphaltSprite, LocalizationManager.GetLocalizedValue("object-name.key.runway-entrance")),
			new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 2, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.asphaltSprite, LocalizationManager.GetLocalizedValue("object-name.key.runway-entrance")),
			new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.High, 0, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.concreteSprite, LocalizationManager.GetLocalizedValue("object-name.key.runway-entrance")),
			new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.High, 1, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.concreteSprite, LocalizationManager.GetLocalizedValue("object-name.key.runway-entrance")),
			new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.High, 2, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.concreteSprite, LocalizationManager.GetLocalizedValue("object-name.key.runway-entrance")),
			new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.asphaltSprite, LocalizationManager.GetLocalizedValue("object-name.key.runway-entrance")),
			new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.Medium, 1, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.asphaltSprite, LocalizationManager.GetLocalizedValue("object-name.key.runway-entrance")),
			new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.Medium, 2, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.asphaltSprite, LocalizationManager.GetLocalizedValue("object-name.key.runway-entrance")),
			new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.High, 0, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.concreteSprite, LocalizationManager.GetLocalizedValue("object-name.key.runway-entrance")),
			new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.High, 1, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.concreteSprite, LocalizationManager.GetLocalizedValue("object-name.key.runway-entrance")),
			new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.High, 2, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.concreteSprite, LocalizationManager.GetLocalizedValue("object-name.key.runway-entrance"))
		};
		for (int i = list.Count - 1; i >= 0; i--)
		{
			if (!Singleton<ProgressionManager>.Instance.IsStructureUnlocked(this.structureType, list[i]))
			{
				list.RemoveAt(i);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Price depends on size, quality and whether the variation is 0. Small is free. For Medium,
	/// Low costs 2000, Medium 6000 or 7500, and any other quality 8000 or 10000. For Large, Medium
	/// costs 7500 or 9000 and any other quality, Low included, 10000 or 12000. For example, Large
	/// High variation 2 returns 12000.
	/// </summary>
	public float GetEntranceCost(Enums.QualityType quality)
	{
		switch (this.objectSize)
		{
		case Enums.ThreeStepScale.Small:
			return 0f;
		case Enums.ThreeStepScale.Medium:
			if (quality == Enums.QualityType.Low)
			{
				return 2000f;
			}
			if (quality == Enums.QualityType.Medium)
			{
				if (this.variationIndex == 0)
				{
					return 6000f;
				}
				return 7500f;
			}
			else
			{
				if (this.variationIndex == 0)
				{
					return 8000f;
				}
				return 10000f;
			}
		case Enums.ThreeStepScale.Large:
			if (quality == Enums.QualityType.Medium)
			{
				if (this.variationIndex == 0)
				{
					return 7500f;
				}
				return 9000f;
			}
			else
			{
				if (this.variationIndex == 0)
				{
					return 10000f;
				}
				return 12000f;
			}
		}
		return 0f;
	}

	/// <summary>
	/// Only quality and the description sprite come from the parameters. SetSpecialVariationSprites
	/// reads the stored variationIndex and objectSize fields.
	/// </summary>
	public override void SetVariation(Enums.ThreeStepScale sizeType, Enums.QualityType quality, int variationIndex, bool invokedAtPlacement)
	{
		base.objectQuality = quality;
		switch (quality)
		{
		case Enums.QualityType.Low:
			this.descriptionSpriteOverrider = SingletonNonDestroy<DataPlaceholderUI>.Instance.runwayExitGrass;
			break;
		case Enums.QualityType.Medium:
			if (variationIndex == 0)
			{
				this.descriptionSpriteOverrider = SingletonNonDestroy<DataPlaceholderUI>.Instance.runwayExitAsphalt;
			}
			else if (variationIndex == 1)
			{
				this.descriptionSpriteOverrider = SingletonNonDestroy<DataPlaceholderUI>.Instance.runwayFastExitAsphalt;
			}
			else if (variationIndex == 2)
			{
				this.descriptionSpriteOverrider = SingletonNonDestroy<DataPlaceholderUI>.Instance.runwayFastExitReversedAsphalt;
			}
			break;
		case Enums.QualityType.High:
			if (variationIndex == 0)
			{
				this.descriptionSpriteOverrider = SingletonNonDestroy<DataPlaceholderUI>.Instance.runwayExitConcrete;
			}
			else if (variationIndex == 1)
			{
				this.descriptionSpriteOverrider = SingletonNonDestroy<DataPlaceholderUI>.Instance.runwayFastExitConcrete;
			}
			else if (variationIndex == 2)
			{
				this.descriptionSpriteOverrider = SingletonNonDestroy<DataPlaceholderUI>.Instance.runwayFastExitReversedConcrete;
			}
			break;
		}
		this.SetSpecialVariationSprites(invokedAtPlacement);
	}

	/// <summary>
	/// The material is replaced only at placement time and only with a mesh foundation. Variation 1
	/// shows the base sprite flipped horizontally.
	/// </summary>
	private void SetSpecialVariationSprites(bool invokedAtPlacement)
	{
		if (invokedAtPlacement && this.useMeshFoundation)
		{
			this.meshRenderer.material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetRunwayExitMaterial(base.objectQuality, this.variationIndex);
		}
		if (this.baseRenderer != null)
		{
			this.baseRenderer.sprite = SingletonNonDestroy<DataPlaceholderStructures>.Instance.GetRunwayExitSprite(base.objectQuality, this.objectSize, this.variationIndex);
			this.baseRenderer.flipX = (this.variationIndex == 1);
		}
	}

	/// <summary>
	/// Both positions are ignored; the call raises the static tile-merge flag and then rebuilds
	/// every runway connection.
	/// </summary>
	public void UpdateBuilders(Vector2 startPos, Vector2 endPos)
	{
		TaxiwayController.shouldMergeTaxiwayTiles = true;
		Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();
	}

	/// <summary>
	/// Called by the linked runway when it is removed; an empty reference makes CheckConnections
	/// raise the not-connected warning.
	/// </summary>
	public void NotifyOnRemove()
	{
		this.runwayReference = "";
	}

	/// <summary>
	/// A saved floor above 0 is logged and forced to 0 before the base applies it.
	/// </summary>
	public void SetObjectFromSerializer(RunwayEntranceSerializable entrance)
	{
		if (entrance.floor > 0)
		{
			Debug.Log("Exception: Runway entrance floor above 0");
			entrance.floor = 0;
		}
		base.SetObjectFromSerializer(entrance);
		// Writing the field directly skips the connection rebuild that the property setter
		// triggers.
		this.entranceOperationType = entrance.entranceOperationType;
	}

	public Enums.RunwayOperationTypes EntranceOperationType
	{
		get
		{
			return this.entranceOperationType;
		}
		// Every assignment rebuilds all runway connections.
		set
		{
			this.entranceOperationType = value;
			Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();
		}
	}

	public override float ObjectCost
	{
		get
		{
			// Price follows the current quality and the stored size and variation.
			return this.GetEntranceCost(base.objectQuality);
		}
	}

	public override float VariationPivotX
	{
		get
		{
			// The pivot is 0.4 only when both projects are complete, otherwise 0.5.
			if (Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.StructuralEngineering) && Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.LargeAircraft))
			{
				return 0.4f;
			}
			return 0.5f;
		}
	}

	private TaxiwayConnectionValidator runwayTaxiwayConnection;

	/// <summary>
	/// When false, SetCorrectCorners does nothing; UpgradeEntrance sets it per surface.
	/// </summary>
	public bool shouldCheckForConnections;

	private TaxiwayConnectionValidator taxiwayConnectionValidator;

	private TaxiwayConnectionValidator rightTaxiwayConnection;

	private TaxiwayConnectionValidator leftTaxiwayConnection;

	public TaxiwayNodeAttacher nodeAttachedToRunway;

	public TaxiwayNodeAttacher nodeAttachedToTaxiway;

	/// <summary>
	/// This node and the one behind it switch one-way status by operation type in
	/// SetHoldingPointSettings.
	/// </summary>
	public TaxiwayNodeAttacher aircraftStopNode;

	public TaxiwayNodeAttacher aircraftStopNodeBehind;

	private MeshFilter meshFilter;

	private MeshRenderer meshRenderer;

	private SpriteRenderer baseRenderer;

	private SpriteRenderer doubleArrow;

	private SpriteRenderer arrowEntrance;

	private SpriteRenderer arrowExit;

	private SpriteRenderer holdingPointIndicator;

	public SpriteRenderer[] guardLights;

	private Enums.RunwayOperationTypes entranceOperationType;

	public float arrowRotation;

	/// <summary>
	/// Empty means no runway is linked.
	/// </summary>
	public string runwayReference = "";

	public bool useMeshFoundation = true;

	/// <summary>
	/// Set once ActivateNodes has run, so later calls return at once.
	/// </summary>
	private bool taxiwayNodesEnabled;
}
