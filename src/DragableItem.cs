/*
 * Places drag-built items that strip secure and international status from the walkable nodes
 * beneath them. UpdateBuilders handles a dragged span in order: it downgrades each node, resets
 * and revalidates the generic, zone and international areas, merges only the zone kinds that
 * changed, and then refreshes the builders of placed items in the span. ChangeToPlaced repeats the
 * node downgrade for items restored from a save and gives hedges a lit or unlit material.
 */
using UnityEngine;
[System.Serializable]
public class DragableItem : PlaceableItem, IPlaceableObjectBuilderUpdate
{
    public override bool DisplayPriceText
    {
        get
        {
            return false;
        }
    }

    public override void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);

        // Items loaded from a save reapply the zone downgrade at their own floor position; if no
        // node exists there, this step is skipped.
        if (spawnFromSerializable)
        {
            Nodes.PersonNode node = SingletonNonDestroy<GridController>.Instance.GetPersonNodeFromPosition(this.FloorPosition);
            if (node != null)
            {
                if (node.GenericZoneType == Enums.GenericZoneType.SecureZone)
                {
                    node.GenericZoneType = Enums.GenericZoneType.OpenZone;
                }
                if (node.SpecificZoneType == Enums.SpecificZoneType.InternationalZone)
                {
                    node.SpecificZoneType = Enums.SpecificZoneType.None;
                }
            }
        }
        // CheckIfPlacedInside runs first so that isInside is current; hedges then get the lit
        // material only when they are outside.
        if (itemType == Enums.ItemType.Hedge)
        {
            CheckIfPlacedInside();
            spriteTransform.GetComponent<SpriteRenderer>().material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetLitNonLitMateral(!isInside, true, true);
        }
    }

    public void UpdateBuilders(Vector2 startPos, Vector2 endPos)
    {
        // Every grid position between the drag start and end on this item's floor.
        Vector3[] allTiles = Utils.GetAllPositionsBetweenPositions(startPos, endPos, this.Floor);
        // These flags record whether any node lost its zone, so the matching merge below runs only
        // in that case.
        bool updateInternational = false;
        bool updateSecureZones = false;

        for (int i = 0; i < allTiles.Length; i++)
        {
            var node = SingletonNonDestroy<GridController>.Instance.GetPersonNodeFromPosition(allTiles[i]);
            if (node.GenericZoneType == Enums.GenericZoneType.SecureZone)
            {
                node.GenericZoneType = Enums.GenericZoneType.OpenZone;
                updateSecureZones = true;
            }
            if (node.SpecificZoneType == Enums.SpecificZoneType.InternationalZone)
            {
                node.SpecificZoneType = Enums.SpecificZoneType.None;
                updateInternational = true;
            }
        }

        // Areas are reset for all covered tiles before any validation runs, and then all three
        // area kinds are validated.
        AreaManager<GenericArea>.ResetArea(allTiles, true);
        AreaManager<ZoneArea>.ResetArea(allTiles, true);
        AreaManager<InternationalArea>.ResetArea(allTiles, true);

        AreaManager<GenericArea>.ValidateAreas();
        AreaManager<InternationalArea>.ValidateAreas();
        AreaManager<ZoneArea>.ValidateAreas();

        if (updateInternational)
        {
            // International zones are merged at once, while secure zones are only flagged for a
            // scheduled merge.
            TileMerger.MergeSpecificZones(Enums.SpecificZoneType.InternationalZone);
        }

        if (updateSecureZones)
        {
            TileMerger.SetSchedueledMergeStatus(Enums.TileType.SecureZone, true);
        }

        // Lastly refreshes the generic builders of placed items across the dragged span, looking
        // each one up by position.
        BuildingController.Instance.UpdateBuildersByTypeAndPos<GenericBuilder, PlaceableItem>(startPos, endPos, this.snapSize, this.Floor, GridManager.GetItemByTypeFromPosition<PlaceableItem>);
    }
}
