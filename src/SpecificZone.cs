/*
 * Adds international-zone rules to zone placement: each cell must be secure ground, a wall or a
 * window, and no secure cell may hold a security checkpoint or secure-area exit. Other zone types
 * go straight to the base checks.
 */
using UnityEngine;


public class SpecificZone : PlaceableZone
{
	public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
	{
		if (this.specificZoneType == Enums.SpecificZoneType.InternationalZone)
		{
			// A cell counts as covered when it is secure ground, a wall tile looked up with W set
			// to 1, or a window. Checkpoints are only counted on secure cells.
			int coveredCount = 0;
			int checkpointCount = 0;
			for (int i = 0; i < positionArray.Length; i++)
			{
				if (GridManager.GetGenericZoneTypeFromPosition(positionArray[i]) == Enums.GenericZoneType.SecureZone)
				{
					coveredCount++;
					if (SingletonNonDestroy<GridController>.Instance.CheckIfItemTypeExistOnPos(positionArray[i], Enums.ItemType.SecurityCheckpoint) || SingletonNonDestroy<GridController>.Instance.CheckIfItemTypeExistOnPos(positionArray[i], Enums.ItemType.SecureAreaExit))
					{
						checkpointCount++;
					}
				}
				else if (Singleton<TiledObjectsManager>.Instance.ContainsTileable(Utils.SetW(positionArray[i], 1f), Enums.TileType.Wall))
				{
					coveredCount++;
				}
				else if (SingletonNonDestroy<GridController>.Instance.CheckIfItemTypeExistOnPos(positionArray[i], Enums.ItemType.Window))
				{
					coveredCount++;
				}
			}
			// The checkpoint test comes first, so it wins even when cells are also uncovered. For
			// example, 10 cells with 9 covered and no checkpoint fails the coverage test.
			if (checkpointCount > 0)
			{
				helperText = LocalizationManager.GetLocalizedValue("SpecificZone.cs.key.cannot-cross-checkpoint");
				return false;
			}
			if (coveredCount != positionArray.Length)
			{
				helperText = LocalizationManager.GetLocalizedValueVariables("PlaceableItem.cs.key.27", new string[]
				{
					LocalizationManager.GetGenericKeyFromEnum<Enums.GenericZoneType>(Enums.GenericZoneType.SecureZone, true)
				});
				return false;
			}
		}
		return base.IsLegalPosition(positionArray, ref helperText);
	}

	public Enums.SpecificZoneType specificZoneType;
}
