/*
 * Draws one pooled patch of dirt, fluid, trash, snow, oil or damage on a given floor. The pool
 * calls Initialize to cache the sprite renderer, Launch to subscribe to FloorManager, and Reset to
 * unsubscribe and hide the patch. SetFilthTileValues then styles and places the patch and shows it
 * only on the current floor. Most kinds fade by opacity as cleanliness rises, while trash steps
 * through sprite stages in UpdateSprite. SwapIndex keeps the stored FloorManager index valid when
 * that manager moves entries.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[RequireComponent(typeof(SpriteRenderer))]
public class FilthTile : MonoBehaviour, IMultipleFloorObject, IFloor, IMultipleFloorToggler, IIndexable, IShowOnFloor, IPoolableObject
{
    SpriteRenderer spriteRenderer;
    public IndexWrapper floorManagerIndex;
    /// <summary>
    /// Trash stage, where 0 means clean and any other value is a 1-based index into the trash
    /// sprites. The sprites come in groups of three, and level % 3 gives the stage within a group:
    /// 1, 2, then 0 for the third. For example, levels 4, 5 and 6 show trash[3], trash[4] and
    /// trash[5].
    /// </summary>
    private int currentTrashLevel = 0;

    public int Floor
    {
        get;
        set;
    }

    public Enums.ObjectPoolType ObjectPoolType
    {
        get { return Enums.ObjectPoolType.GenericSpriteObject; }
    }

    public void Initialize()
    {
        this.spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void Launch()
    {
        // The returned index is needed by UnSubscribe and is kept current through SwapIndex.
        floorManagerIndex = FloorManager.Subscribe(this, true);
    }

    public void Reset()
    {
        FloorManager.UnSubscribe(floorManagerIndex);
        this.currentTrashLevel = 0;
        // Restores full opacity so that a reused patch does not keep an earlier fade.
        this.spriteRenderer.color = Utils.Opacity(this.spriteRenderer.color, 1f);
        this.ToggleSprite(false);
    }

    public void SetFilthTileValues(Enums.FilthTileType filthTileType, Vector3 position, int floor, float cleanliness, bool fromSerialization = false, bool below = false)
    {
        // Every kind starts from a random generic filth sprite; water, damage and trash then
        // replace it.
        this.spriteRenderer.sprite = Utils.RandomItemInCollection(SingletonNonDestroy<DataPlaceholder>.Instance.filthTiles);
        switch (filthTileType)
        {
            case Enums.FilthTileType.HumanBodyFluids:
                this.spriteRenderer.color = Utils.RandomItemInCollection(SingletonNonDestroy<DataPlaceholderColors>.Instance.humanBodyFluidsfilthTileColors);
                break;
            case Enums.FilthTileType.Trash:
                // Trash skips UpdateTransparency below, because the stage logic controls its
                // visibility.
                UpdateSprite(cleanliness, fromSerialization);
                break;
            case Enums.FilthTileType.Water:
                this.spriteRenderer.sprite = Utils.RandomItemInCollection(SingletonNonDestroy<DataPlaceholder>.Instance.waterTiles);
                this.spriteRenderer.color = Utils.RandomItemInCollection(SingletonNonDestroy<DataPlaceholderColors>.Instance.dustFilthTileColors);
                break;
            case Enums.FilthTileType.Dust:
                this.spriteRenderer.color = Utils.RandomItemInCollection(SingletonNonDestroy<DataPlaceholderColors>.Instance.dustFilthTileColors);
                break;
            case Enums.FilthTileType.Snow:
                this.spriteRenderer.color = Color.white;
                break;
            case Enums.FilthTileType.Oil:
                this.spriteRenderer.color = Utils.RandomItemInCollection(SingletonNonDestroy<DataPlaceholderColors>.Instance.oilFilthTileColors);
                break;
            case Enums.FilthTileType.Damage:
                this.spriteRenderer.sprite = Utils.RandomItemInCollection(SingletonNonDestroy<DataPlaceholder>.Instance.damageTiles);
                this.spriteRenderer.color = Color.white;
                break;
        }

        Floor = floor;

        if (Floor > 0)
        {
            // Floors above 0 use that floor's item layer; floor 0 and below share the
            // SeatingObjects layer.
            this.spriteRenderer.sortingLayerName = Utils.GetItemsLayer(Floor);
        }
        else
        {
            this.spriteRenderer.sortingLayerName = "SeatingObjects";
        }

        // below puts the patch at sorting order -50, under sprites with higher orders on the
        // layer; otherwise it uses 50.
        this.spriteRenderer.sortingOrder = below ? -50 : 50;

        // Z is zeroed, and a random spin around z varies how patches look.
        this.transform.position = position.SetZ(0);
        this.transform.eulerAngles = new Vector3(0f, 0f, Utils.RandomRangeI(0f, 359f));

        if (filthTileType != Enums.FilthTileType.Trash)
        {
            // Opacity becomes 1 - cleanliness: cleanliness 0.3 gives alpha 0.7, and 1.0 makes the
            // patch invisible.
            UpdateTransparency(cleanliness);
        }

        ShowHide(FloorManager.currentFloor);
    }

    public void UpdateTransparency(float transparency)
    {
        this.spriteRenderer.color = Utils.Opacity(this.spriteRenderer.color, (1 - transparency));
    }

    public void UpdateSprite(float cleanliness, bool fromSerialization = false)
    {
        if (fromSerialization)
        {
            // Picks a random group at its first stage: with 9 trash sprites, RandomRangeI draws a
            // group index between 0 and 2, which gives level 1, 4 or 7.
            currentTrashLevel = Utils.RandomRangeI(0, Utils.RoundToIntLikeANormalPerson(DataPlaceholder.Instance.trash.Length / 3f) - 1) * 3 + 1;
            spriteRenderer.sprite = DataPlaceholder.Instance.trash[(currentTrashLevel) - 1];
            // Then jumps straight to the stage for the saved cleanliness: (0.4, 0.6] keeps the
            // first stage, (0.2, 0.4] adds 1 and 0.2 or less adds 2. For example, level 4 at
            // cleanliness 0.1 becomes level 6 and shows trash[5].
            if (cleanliness <= 0.6f && cleanliness > 0.4f)
            {
                currentTrashLevel = currentTrashLevel;
            }
            else if (cleanliness <= 0.4f && cleanliness > 0.2f)
            {
                currentTrashLevel += 1;
                spriteRenderer.sprite = DataPlaceholder.Instance.trash[currentTrashLevel - 1];
            }
            else if (cleanliness <= 0.2f)
            {
                currentTrashLevel += 2;
                spriteRenderer.sprite = DataPlaceholder.Instance.trash[currentTrashLevel - 1];
            }
            else
            {
                // Above 0.6 the patch is clean. Level -1 and cleanliness 1 send the call below
                // into its clean branch, which sets level 0 and makes the sprite transparent.
                cleanliness = 1;
                currentTrashLevel = -1;
            }
            // Runs the live rules once; for a level that already fits its band, none of those
            // branches fire.
            UpdateSprite(cleanliness, false);
        }
        else
        {
            // Entering (0.4, 0.6] from any other stage starts a fresh random group at full
            // opacity.
            if (cleanliness <= 0.6f && cleanliness > 0.4f && currentTrashLevel % 3 != 1)
            {
                currentTrashLevel = Utils.RandomRangeI(0, Utils.RoundToIntLikeANormalPerson(DataPlaceholder.Instance.trash.Length / 3f) - 1) * 3 + 1;

                spriteRenderer.color = Utils.Opacity(spriteRenderer.color, 1f);
                spriteRenderer.sprite = DataPlaceholder.Instance.trash[currentTrashLevel - 1];
            }
            else if (cleanliness <= 0.4f && cleanliness > 0.2f && currentTrashLevel % 3 != 2)
            {
                // In (0.2, 0.4] the level advances by one, moving a first-stage patch to its
                // second stage.
                currentTrashLevel += 1;
                spriteRenderer.sprite = DataPlaceholder.Instance.trash[currentTrashLevel - 1];
            }
            else if (cleanliness <= 0.2f && currentTrashLevel % 3 != 0)
            {
                // Live updates move at most one stage per call. A drop from level 4 straight to
                // 0.1 reaches level 5 on this call and level 6 on the next.
                currentTrashLevel += 1;
                spriteRenderer.sprite = DataPlaceholder.Instance.trash[currentTrashLevel - 1];
            }
            else if (cleanliness > 0.6f && currentTrashLevel != 0)
            {
                // Above 0.6 the level resets to clean and the sprite becomes fully transparent
                // rather than disabled.
                currentTrashLevel = 0;
                spriteRenderer.sprite = DataPlaceholder.Instance.trash[0];
                spriteRenderer.color = Utils.Opacity(spriteRenderer.color, 0);
            }
        }
    }

    public void ShowHide(int floor)
    {
        ToggleSprite(ShouldShowOnFloor(floor));
    }

    public bool ShouldShowOnFloor(int floor)
    {
        // A patch shows only on its own floor; on other floors its renderer is disabled.
        return Floor == floor;
    }

    void ToggleSprite(bool value)
    {
        this.spriteRenderer.enabled = value;
    }

    public void SwapIndex(Guid arrayHashCode, int newIndex)
    {
        // Swaps from other FloorManager arrays, told apart by Guid, are ignored.
        if (floorManagerIndex.ArrayID == arrayHashCode)
        {
            floorManagerIndex.Index = newIndex;
        }
    }

}
