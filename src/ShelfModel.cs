/*
 * Models a shop shelf item whose size, quality and variation index decide both a layout tweak and
 * a fixed table of product points. GetVariations lists the six buildable combinations. When one is
 * set at placement, GenerateInteractionPoints reads the matching coordinate table from
 * GetShelfInteractionPoints and builds one child object and one occupancy entry per point.
 * PerformSpecialShelfAlignments runs again after the base variation and appearance calls and after
 * point generation. Once built inside an operated franchise shop room, the shelf is stocked with
 * one random product.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShelfModel : InteractionItemModel, IVariation
{
    /// <summary>
    /// Each entry is size, quality, variation index, icon and localized name. The two Small Medium
    /// entries differ only by index 0 and 1, and the Medium Low and Large Low entries reuse the
    /// Small Low name key.
    /// </summary>
    public override Variation[] GetVariations()
    {
        return new Variation[]
        {
                new Variation (Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.smallShelfIcon, LocalizationManager.GetLocalizedValue("InteractionItemModel.cs.key.15")),
                new Variation (Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.smallShelfIcon, LocalizationManager.GetLocalizedValue("InteractionItemModel.cs.key.16")),
                new Variation (Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 1, SingletonNonDestroy<DataPlaceholderItems>.Instance.smallShelfIcon, LocalizationManager.GetLocalizedValue("InteractionItemModel.cs.key.17")),
                new Variation (Enums.ThreeStepScale.Small, Enums.QualityType.High, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.smallShelfIcon, LocalizationManager.GetLocalizedValue("InteractionItemModel.cs.key.18")),
                new Variation (Enums.ThreeStepScale.Medium, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.mediumShelfIcon, LocalizationManager.GetLocalizedValue("InteractionItemModel.cs.key.15")),
                new Variation (Enums.ThreeStepScale.Large, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.largeShelfIcon, LocalizationManager.GetLocalizedValue("InteractionItemModel.cs.key.15"))
        };
    }

    public override void SetVariation(Enums.ThreeStepScale sizeType, Enums.QualityType qualityType, int variationIndex, bool invokedAtPlacement)
    {
        base.SetVariation(sizeType, qualityType, variationIndex, invokedAtPlacement);
        // Runs after the base call so the special alignment is applied on top of whatever the base
        // variation set.
        PerformSpecialShelfAlignments();

        if (!spawnFromSerializable && invokedAtPlacement) //generating interaction points upon placement
        {
            // Passing false leaves interactionPointTransforms unchanged; only interactionPoints is
            // filled.
            GenerateInteractionPoints(false);
        }
    }

    public override void SetObjectAppearance()
    {
        base.SetObjectAppearance();
        // Reapplied after the base appearance so the Small Medium index 1 offset and sorting are
        // set last.
        PerformSpecialShelfAlignments();
    }

    /// <summary>
    /// Acts only on Small size, Medium quality, variation index 1; every other combination returns
    /// with nothing changed.
    /// </summary>
    private void PerformSpecialShelfAlignments()
    {
        if (objectSize == Enums.ThreeStepScale.Small && objectQuality == Enums.QualityType.Medium && variationIndex == 1)
        {
            // Raises the sprite 0.3 units in local space.
            spriteTransform.localPosition = new Vector3(0, .3f, 0);
            SpriteRenderer[] spriteRenderers = GetObjectSpriteRenderers();
            for (int i = 0; i < spriteRenderers.Length; i++)
            {
                spriteRenderers[i].sortingLayerName = Utils.wallsLayer;
                // A renderer whose name starts with Shadow gets order 10, and any other gets 10
                // plus its array index. For example, [Frame, Top, Shadow] gives 10, 11, 10, so the
                // shadow never sorts above the other parts.
                spriteRenderers[i].sortingOrder = 10 + (spriteRenderers[i].name.StartsWith("Shadow") == true ? 0 : i);
            }
        }
    }

    public override void ChangeToBuilt(bool activateOnBuild)
    {
        base.ChangeToBuilt(activateOnBuild);
		// Stocking needs a parent room reference and a ShopRoom type; the room must also be found,
		// be operated and hold a FranchiseModel business.
		if (!string.IsNullOrEmpty(parentRoomReferenceID) && currentRoomType == Enums.RoomType.ShopRoom)
        {
            var parentRoom = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableRoom> (parentRoomReferenceID);
            if (parentRoom != null && parentRoom.CurrentBusiness is FranchiseModel franchise && parentRoom.isOperated)
            {
                var productsToDisplay = ProductListManager.GetListOfPossibleProducts(franchise.products, franchise.businessClass);
                // If the franchise's products and class yield no possible products, the shelf is
                // left unstocked.
                if (productsToDisplay.Count > 0)
                {
                    var product = Utils.RandomItemInCollection(productsToDisplay);
                    parentRoom.PopulateSingleRoomShelf(this, product, true);
                }
            }
        }
    }

    public override void ShowHide(int floor)
    {
        // Product point children are active only when the shelf's own floor is the one being
        // shown; the base class then handles the rest.
        Utils.AttemptEnableDisableGameObject(interactionPointFolder.gameObject, Floor == floor);
        base.ShowHide(floor);
    }

    /// <summary>
    /// Creates one child GameObject per entry from GetShelfInteractionPoints under
    /// interactionPointFolder, named ProductPoint0, ProductPoint1 and so on. interactionPoints is
    /// replaced with a new array of occupancy entries in the same order. On an empty list the loop
    /// does not run and interactionPoints becomes an empty array.
    /// </summary>
    public void GenerateInteractionPoints(bool addToTransformList)
    {
        List<Vector3[]> interactionPointsList = GetShelfInteractionPoints();
        GameObject pointObj;
        InteractionOccupancyData interactionOccupancyData;
        List<InteractionOccupancyData> allInteractionData = new List<InteractionOccupancyData>();
        for (int i = 0; i < interactionPointsList.Count; i++)
        {
            pointObj = new GameObject("ProductPoint" + i);
            pointObj.transform.SetParent(interactionPointFolder);
            // Each point gets a SpriteRenderer with no sprite, on the below-objects layer at order
            // 2, so any sprite given to the point later draws on that layer.
            pointObj.AddComponent<SpriteRenderer>();
            SpriteRenderer sr = pointObj.GetComponent<SpriteRenderer>();
            sr.sortingLayerName = Utils.belowObjectsLayer;
            sr.sortingOrder = 2;
            // Index 0 of each pair is the local position and index 1 the rotation. eulerAngles
            // sets world rotation, so a rotated parent does not change the point's facing.
            pointObj.transform.localPosition = interactionPointsList[i][0];
            pointObj.transform.eulerAngles = interactionPointsList[i][1];

            // Every point is open to any person type.
            interactionOccupancyData = new InteractionOccupancyData()
            {
                allowedPersonType = Enums.PersonType.Any,
                transform = pointObj.transform
            };
            if (addToTransformList)
            {
                interactionPointTransforms.Add(pointObj.transform);
            }
            allInteractionData.Add(interactionOccupancyData);
        }
        interactionPoints = allInteractionData.ToArray();
        // Reapplied after the points exist, in the same order used by SetVariation and
        // SetObjectAppearance.
        PerformSpecialShelfAlignments();
    }

    /// <summary>
    /// Returns a hard-coded table of [local position, euler rotation] pairs chosen by objectSize
    /// and objectQuality, and by variationIndex for Small Medium. A combination that matches no
    /// populated case adds nothing and returns an empty list.
    /// </summary>
    private List<Vector3[]> GetShelfInteractionPoints()
    {
        List<Vector3[]> interactionPointsList = new List<Vector3[]>();
        switch (objectSize)
        {
            case Enums.ThreeStepScale.Small:
                switch (objectQuality)
                {
                    case Enums.QualityType.Low:
                        // Small Low gives three points in one row, 0.55 apart, all rotated 270
                        // degrees.
                        interactionPointsList.Add(new Vector3[] { new Vector3(-0.55f, 0f, 0), new Vector3(0, 0, 270) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(0, 0f, 0), new Vector3(0, 0, 270) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(0.55f, 0f, 0), new Vector3(0, 0, 270) });
                        break;
                    case Enums.QualityType.Medium:
                        switch (variationIndex)
                        {
                            case 0:
                                // Variation 0 gives two staggered rows: the upper at y 0.2 with x
                                // -0.75 and 0.25, the lower at y -0.2 with x -0.25 and 0.75.
                                interactionPointsList.Add(new Vector3[] { new Vector3(-0.75f, 0.2f, 0), new Vector3(0, 0, 270) });
                                interactionPointsList.Add(new Vector3[] { new Vector3(0.25f, 0.2f, 0), new Vector3(0, 0, 270) });
                                interactionPointsList.Add(new Vector3[] { new Vector3(-0.25f, -0.2f, 0), new Vector3(0, 0, 270) });
                                interactionPointsList.Add(new Vector3[] { new Vector3(0.75f, -0.2f, 0), new Vector3(0, 0, 270) });
                                break;
                            case 1:
                                // Variation 1 gives four points in a single row at y 0.25.
                                interactionPointsList.Add(new Vector3[] { new Vector3(-0.65f, 0.25f, 0), new Vector3(0, 0, 270) });
                                interactionPointsList.Add(new Vector3[] { new Vector3(-0.25f, 0.25f, 0), new Vector3(0, 0, 270) });
                                interactionPointsList.Add(new Vector3[] { new Vector3(0.25f, 0.25f, 0), new Vector3(0, 0, 270) });
                                interactionPointsList.Add(new Vector3[] { new Vector3(0.65f, 0.25f, 0), new Vector3(0, 0, 270) });
                                break;
                        }
                        break;
                    case Enums.QualityType.High:
                        // High gives four points at the corners of a 0.5 square, each turned 90
                        // degrees more than the last, from 0 to 270.
                        interactionPointsList.Add(new Vector3[] { new Vector3(0.25f, .25f, 0), new Vector3(0, 0, 0) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(-0.25f, .25f, 0), new Vector3(0, 0, 90) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(-0.25f, -.25f, 0), new Vector3(0, 0, 180) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(0.25f, -.25f, 0), new Vector3(0, 0, 270) });
                        break;
                }
                break;
            case Enums.ThreeStepScale.Medium:
                switch (objectQuality)
                {
                    case Enums.QualityType.Medium:
                        break;
                    case Enums.QualityType.High:
                        break;
                    case Enums.QualityType.Low:
                        // Medium Low has a centre point and four points 0.55 out, each rotated to
                        // its direction (0 right, 90 up, 180 left, 270 down). Three more points
                        // sit on each side at x ±1.1 to ±1.2.
                        interactionPointsList.Add(new Vector3[] { new Vector3(0f, 0f, 0), new Vector3(0, 0, 0) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(0, -.55f, 0), new Vector3(0, 0, 270) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(-.55f, 0, 0), new Vector3(0, 0, 180) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(0, .55f, 0), new Vector3(0, 0, 90) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(.55f, 0, 0), new Vector3(0, 0, 0) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(-1.1f, .6f, 0), new Vector3(0, 0, 180) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(-1.2f, 0, 0), new Vector3(0, 0, 180) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(-1.1f, -.6f, 0), new Vector3(0, 0, 180) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(1.1f, .6f, 0), new Vector3(0, 0, 0) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(1.2f, 0, 0), new Vector3(0, 0, 0) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(1.1f, -.6f, 0), new Vector3(0, 0, 0) });
                        break;
                }
                break;
            case Enums.ThreeStepScale.Large:
                switch (objectQuality)
                {
                    case Enums.QualityType.Low:
                        // Large Low has twenty points: four along y 0 in the middle, seven each
                        // along y -0.7 and y 0.7, and one at each end at x ±1.75.
                        interactionPointsList.Add(new Vector3[] { new Vector3(-1f, 0f, 0), new Vector3(0, 0, 270) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(-.35f, 0f, 0), new Vector3(0, 0, 270) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(.35f, 0f, 0), new Vector3(0, 0, 0) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(1f, 0f, 0), new Vector3(0, 0, 270) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(1.7f, -.7f, 0), new Vector3(0, 0, 270) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(1.125f, -.7f, 0), new Vector3(0, 0, 270) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(.55f, -.7f, 0), new Vector3(0, 0, 270) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(0, -.7f, 0), new Vector3(0, 0, 270) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(-.55f, -.7f, 0), new Vector3(0, 0, 270) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(-1.125f, -.7f, 0), new Vector3(0, 0, 180) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(-1.7f, -.7f, 0), new Vector3(0, 0, 180) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(-1.75f, 0, 0), new Vector3(0, 0, 180) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(-1.7f, .7f, 0), new Vector3(0, 0, 90) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(-1.125f, .7f, 0), new Vector3(0, 0, 90) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(-.55f, .7f, 0), new Vector3(0, 0, 90) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(0f, .7f, 0), new Vector3(0, 0, 90) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(.55f, .7f, 0), new Vector3(0, 0, 0) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(1.125f, .7f, 0), new Vector3(0, 0, 0) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(1.7f, .7f, 0), new Vector3(0, 0, 0) });
                        interactionPointsList.Add(new Vector3[] { new Vector3(1.75f, 0, 0), new Vector3(0, 0, 0) });
                        break;
                    case Enums.QualityType.Medium:

                        break;
                    case Enums.QualityType.High:
                        break;
                }
                break;
        }
        return interactionPointsList;
    }
}
