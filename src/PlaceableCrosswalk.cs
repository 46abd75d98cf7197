/*
 * Restricts a crosswalk structure to tiles that already hold roads, and offers small and medium
 * variations that share one crosswalk sprite and name.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlaceableCrosswalk : PlaceableStructure {
    public override Variation[] GetVariations() {
        return new Variation[] {
            new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderStructures>.Instance.crosswalk, LocalizationManager.GetLocalizedValue("object-name.key.crosswalk")),
            new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Low, 1, SingletonNonDestroy<DataPlaceholderStructures>.Instance.crosswalk, LocalizationManager.GetLocalizedValue("object-name.key.crosswalk")),
        };
    }

	/// <summary>
	/// Legal only if the generic tile check passes and the road count reaches the number of
	/// positions. Example: three positions with two roads gives 2 &lt; 3, so placement fails with
	/// the crosswalk helper text. If the tile check fails, the count stays at 0, so any non-empty
	/// selection gets the same text.
	/// </summary>
	public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText) {
        int roadTiles = 0;
        bool legal = IsLegalTiles(positionArray, out int _);

        if (legal) {
            List<PlaceableObject> objs = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(positionArray);
            for (int i = 0; i < objs.Count; i++) {
                if (objs[i] is PlaceableRoad) {
                    roadTiles++;
                }
            }
        }

        if (roadTiles < positionArray.Length) {
            legal = false;
            helperText = LocalizationManager.GetLocalizedValue("PlaceableCrosswalk.cs.key.0");
        }

        return legal;
	}
}
