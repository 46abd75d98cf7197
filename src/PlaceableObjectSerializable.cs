/*
 * Save data for placeable objects, filled from a live PlaceableObject. It first runs the base copy
 * of reference, position, rotation and floor. It then copies name, variation, size, quality,
 * activation, build, construction, condition, repair and cleanliness state, and finally the sprite
 * colors.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public abstract class PlaceableObjectSerializable : PlaceableObjectBaseSerializable
{
    public string objectName;
    public int variationIndex;
    public Enums.ThreeStepScale objectSize;
    public Enums.QualityType objectQuality;
    public List<Color> colors = new List<Color>();
    public bool isActivated;
    public bool shouldBeActivated;
    public bool isInside;
    public bool isBuilt;
    public bool isMarkedForDemolish;
    public bool constructionInProgress;
    public bool deconstructionInProgress;
    public float constructionEnergyAdded;
    public bool isPlanned;
    public float condition;
    public bool isBroken;
    public bool isBeingRepaired;
    public float cleanliness;

    public void SetObjectForSerializer(PlaceableObject plo)
	{
		// Runs first so the shared base fields are filled before the object-specific ones.
		SetObjectForBaseSerializer(plo);
		
		objectName = plo.ObjectName;
		variationIndex = plo.variationIndex;
		objectSize = plo.objectSize;
		objectQuality = plo.objectQuality;
        isActivated = plo.isActivated;
        shouldBeActivated = plo.shouldBeActivated;
        isInside = plo.isInside;
        isBuilt = plo.isBuilt;
        isMarkedForDemolish = plo.isMarkedForDemolish;
        isPlanned = plo.IsPlanned;

        constructionInProgress = plo.constructionInProgress;
        deconstructionInProgress = plo.deconstructionInProgress;
        constructionEnergyAdded = plo.constructionEnergyAdded;

        condition = plo.Condition;
		isBroken = plo.isBroken;
		isBeingRepaired = plo.isBeingRepaired;

        cleanliness = plo.Cleanliness;

        if (plo.colorableSprites != null)
        {
            for (int i = 0; i < plo.colorableSprites.Length; i++)
            {
                SpriteRenderer sprite = plo.colorableSprites[i];
                // Colors are appended without clearing the list, one per non-null sprite, so
                // indices can shift: sprites A, null, B give two colors, A's then B's.
                if (sprite != null)
                {
                    colors.Add(sprite.color);
                }
            }
        }
    }
}
