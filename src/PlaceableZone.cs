/*
 * Base for placeable zones. Awake takes a folder and marks the object as a zone, and PrePlacement
 * turns on the placement overlays. IsLegalPosition lets positions covered by crosswalks and
 * shuttle or service stops count toward a legal footprint.
 */
using System;
using System.Collections.Generic;
using static Enums;


public abstract class PlaceableZone : PlaceableObject, IComparable<PlaceableZone>
{
	protected void Awake()
	{
		base.Awake();
		this.objectFolder = FolderController.Instance.GetFolder();
		this.objectType = ObjectType.Zone;
	}

	public override void PrePlacement(TemplateObject t = null)
	{
		base.PrePlacement(null);

		this.overlay.TogglePlacementOverlay(true, false);
		Singleton<UIController>.Instance.SetupOverlays(true, true, true, true, false);
	}

	public override bool IsLegalPosition(UnityEngine.Vector3[] positionArray, ref string helperText)
	{
		// Counts the objects at these positions that are crosswalk, airside shuttle bus stop or
		// service car stop structures.
		int minigolfCounter = 0;
		List<PlaceableObject> objectsAtPosition = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(positionArray);
		for (int i = 0; i < objectsAtPosition.Count; i++)
		{
			PlaceableStructure placeableStructure;
			if ((placeableStructure = (objectsAtPosition[i] as PlaceableStructure)) != null)
			{
				StructureType structureType = placeableStructure.structureType;
				if (structureType == StructureType.Crosswalk || structureType == StructureType.AirsideShuttleBusStop || structureType == StructureType.ServiceCarStop)
				{
					minigolfCounter++;
				}
			}
		}

		// When this count equals the number of positions, tile checks are skipped and only the
		// base rules apply.
		if (minigolfCounter == positionArray.Length)
		{
			return base.IsLegalPosition(positionArray, ref helperText);
		}

		int _;
		bool flag = !this.IsLegalTiles(positionArray, out _, false, 0);

		// Legal tiles plus stop structures must cover the footprint. For example, 4 positions with
		// 1 stop and 2 legal tiles give 3 < 4, so the position is refused.
		if(_+minigolfCounter < positionArray.Length)
			flag = false;

		return flag && base.IsLegalPosition(positionArray, ref helperText);
	}

	public int CompareTo(PlaceableZone other)
	{
		return base.CompareTo(other);
	}
}
