using UnityEngine;


public class SpecificZone : PlaceableZone
{
	/// <summary>
	/// International zones must lie wholly inside the secure zone and must not cover a checkpoint
	/// or secure-area exit.
	/// </summary>
	public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
	{
		if (this.specificZoneType == Enums.SpecificZoneType.InternationalZone)
		{
			int num = 0;
			int num2 = 0;
			for (int i = 0; i < positionArray.Length; i++)
			{
				if (GridManager.GetGenericZoneTypeFromPosition(positionArray[i]) == Enums.GenericZoneType.SecureZone)
				{
					num++;
					if (SingletonNonDestroy<GridController>.Instance.CheckIfItemTypeExistOnPos(positionArray[i], Enums.ItemType.SecurityCheckpoint) || SingletonNonDestroy<GridController>.Instance.CheckIfItemTypeExistOnPos(positionArray[i], Enums.ItemType.SecureAreaExit))
					{
						num2++;
					}
				}
				else if (Singleton<TiledObjectsManager>.Instance.ContainsTileable(Utils.SetW(positionArray[i], 1f), Enums.TileType.Wall))
				{
					num++;
				}
				else if (SingletonNonDestroy<GridController>.Instance.CheckIfItemTypeExistOnPos(positionArray[i], Enums.ItemType.Window))
				{
					num++;
				}
			}
			// The checkpoint error wins over the coverage error when both apply.
			if (num2 > 0)
			{
				helperText = LocalizationManager.GetLocalizedValue("SpecificZone.cs.key.cannot-cross-checkpoint");
				return false;
			}
			if (num != positionArray.Length)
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
