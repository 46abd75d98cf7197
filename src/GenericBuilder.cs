/*
 * Gives a structure or item its generic piece sprite and rotation, based on which neighbouring
 * cells hold objects of the listed types. Awake finds the sprite and optional shadow renderers,
 * Start runs a first UpdatePiece, and UpdatePiece hands GetConnectors and SetBuilderPiece to the
 * base DefaultBuilder. UpdateNeighborBuilders lets a changed piece ask its connected neighbours of
 * one item type to recompute themselves.
 */
using static Enums;
using Nodes;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class GenericBuilder : Builder, IBuilderObject
{
    /// <summary>
    /// When true, Awake skips the renderer lookups and spriteRenderer stays unset.
    /// </summary>
    public bool cannotGetSpriteRenderer;
    /// <summary>
    /// Types of neighbouring structures that count as connections; the first entry also chooses the
    /// sprite.
    /// </summary>
    public StructureType[] structureType;
    public ItemType[] ItemTypes;
    public PlaceableObject plo;
    private SpriteRenderer spriteRenderer;
    private SpriteRenderer spriteShadowRenderer;

    void Awake()
    {
        base.Awake();

        if (cannotGetSpriteRenderer == false)
        {
            spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
            spriteShadowRenderer = spriteRenderer.transform.Find("Shadow")?.GetComponent<SpriteRenderer>();
        }

        if (plo == null) Debug.LogError("Parent object null!");

    }

    void Start()
    {
        base.Start();
        
        UpdatePiece();
    }

    public void UpdatePiece()
    {
        // Unity's overloaded equality reports a destroyed component as null, so a call that
        // arrives after destruction returns here.
        if (this == null) return;
        DefaultBuilder(GetConnectors, SetBuilderPiece);
    }

    public void UpdateNeighborBuilders(ItemType itemTypeToChange)
    {
        GetConnectors();

        for (int i = 0; i < 4; i++)
        {
            if (connectors[i])
            {
                // Looks in that side's cell, on this object's floor, for an item of the given type
                // and makes it recompute; empty cells are skipped.
                var item = SingletonNonDestroy<GridController>.Instance.GetItemByTypeFromPosition<PlaceableItem>(vectorArray[i].ToVector3(plo.Floor), itemTypeToChange);
                if (item == null) continue;
                item.GetComponent<GenericBuilder>().UpdatePiece();
            }
        }
    }

    public void SetBuilderPiece(BuilderPieceType builderPieceType, int rotation)
    {
        pieceType = builderPieceType;

        // Structure types take precedence over item types when choosing the sprite; with both
        // lists empty the sprite is left unchanged.
        if (structureType.Length > 0)
        {
            spriteRenderer.sprite = SingletonNonDestroy<DataPlaceholderStructures>.Instance.GetGenericPieceTypeByStructure(pieceType, structureType[0]);
        }
        else if (ItemTypes.Length > 0)
        {
            spriteRenderer.sprite = SingletonNonDestroy<DataPlaceholderItems>.Instance.GetGenericPieceTypeByItem(pieceType, ItemTypes[0]);
        }
        
        // Rotates the whole object, unlike ConveyorBeltBuilder, which rotates only its sprite
        // child.
        transform.eulerAngles = new Vector3(0, 0, rotation);

        if (spriteShadowRenderer != null)
        {
            // The shadow takes the new sprite and is reset so it matches the change.
            spriteShadowRenderer.sprite = spriteRenderer.sprite;
            spriteShadowRenderer.transform.GetComponent<ShadowHandler>().ResetShadow();
        }
    }

    /// <summary>
    /// Recomputes each side's flag by checking every listed structure type, then every item type,
    /// at that cell. Each one found overwrites the flag, so the last type present decides. A
    /// connectable object answers through CanConnectAt, any other object counts as connected, and
    /// types absent from the cell leave the flag alone. Example: a structure whose CanConnectAt
    /// returns false, followed by a plain item of a listed type, ends as true.
    /// </summary>
    public void GetConnectors()
    {
        for (int i = 0; i < vectorArray.Length; i++)
        {
            connectors[i] = false;
            Vector3 vector = vectorArray[i].SetZ(plo.Floor);

            for (int j = 0; j < structureType.Length; j++)
            {
                PlaceableStructure structurePlaceableObject = SingletonNonDestroy<GridController>.Instance.GetStructureByTypeFromPosition<PlaceableStructure>(vector, structureType[j]);
                if (structurePlaceableObject is IBuilderConnectable structureIBuilderConnectable)
                {
                    connectors[i] = structureIBuilderConnectable.CanConnectAt(vector);
                }
                else if(structurePlaceableObject != null)
                {
                    connectors[i] = true;
                }
            }


            for(int j = 0; j < ItemTypes.Length; j++)
            {
                PlaceableItem itemPlaceableObject = SingletonNonDestroy<GridController>.Instance.GetItemByTypeFromPosition<PlaceableItem>(vector, ItemTypes[j]);
                if (itemPlaceableObject is IBuilderConnectable itemIBuilderConnectable)
                {
                    connectors[i] = itemIBuilderConnectable.CanConnectAt(vector);
                }
                else if (itemPlaceableObject != null)
                {
                    connectors[i] = true;
                }



            }
        }
    }
}
