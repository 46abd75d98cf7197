/*
 * Acts as a single pooled marker sprite. Initialize caches the background renderer, Launch shows
 * the object, and Reset hides it and clears its reference, activation and icon. The data overload
 * of SetSelectionHighlighterValues sets a transform to follow and marks the marker active, so that
 * Update moves it each frame. The position overload only places it once. Both overloads set layer,
 * shape, optional icon, scale and tint.
 */
using static Enums;
using System;
using UnityEngine;

/// <summary>
/// The background renderer comes from GetComponent in Initialize, so the required SpriteRenderer
/// must be on this same object.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(BubbleEffectHandler))]
public class MultipleSelectionHighlighterUI : MonoBehaviour, IPoolableObject
{
    public SpriteRenderer backgroundSpriteRenderer;
    public SpriteRenderer iconSpriteRenderer;
    public Reference reference;
    public ITransform referenceTransform;
    /// <summary>
    /// Stored only by the data overload. Update reads it to keep a top-sorted follower at the fixed
    /// z.
    /// </summary>
    private bool overrideAllSorting;
    public bool activated = false;


    public Enums.ObjectPoolType ObjectPoolType
    {
        get
        {
            return Enums.ObjectPoolType.UI;
        }
    }

    public void Initialize()
    {
        backgroundSpriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void Launch()
    {
        Utils.AttemptEnableDisableGameObject(gameObject, true);
    }

    public void Reset()
    {
        Utils.AttemptEnableDisableGameObject(gameObject, false);
        reference = null;
        activated = false;

        if(iconSpriteRenderer != null)
        {
            iconSpriteRenderer.enabled = false;
        }
    }

    private void Update()
    {
        // Follows the target only after the data overload has activated the marker. Markers placed
        // by position keep their spot.
        if(activated && referenceTransform != null)
            {
            try
            {
                transform.position = overrideAllSorting ? new Vector3(referenceTransform.Position.x, referenceTransform.Position.y,-0.2f) : referenceTransform.Position;
                transform.rotation = referenceTransform.Rotation;
            }
            catch (Exception)
            {
                // Any failure while reading the target, such as a destroyed object, drops it. The
                // marker then stays at its last position instead of throwing every frame.
                referenceTransform = null;
                return;
            }
        }
    }

    /// <summary>
    /// Shorter version of SetSelectionHighlighter since only 1 transform will be displayed in updates
    /// </summary>
    public void SetSelectionHighlighterValues(SelectionHighlighterData data,string layerName,int layerOrder, Color color, SelectionImage selectionImage,Sprite iconSprite = null,bool overrideAllSorting = false)
    {
        reference = data.reference;
        referenceTransform = data.transformObject;
        activated = true;
        this.overrideAllSorting = overrideAllSorting;
        // Places the marker on the target at once, so it does not sit at a stale position until
        // the next Update.
        SetSelectionHighlighterValues(data.transformObject.Position, data.transformObject.Rotation, data.objectSize, layerName, layerOrder, color,selectionImage,iconSprite,overrideAllSorting);
    }

    /// <summary>
    /// Overload of previous, made specifically for static position to display path for example
    /// </summary>
    public void SetSelectionHighlighterValues(Vector3 position, Quaternion rotation, Vector2 objectSize, string layerName, int layerOrder, Color color, SelectionImage selectionImage, Sprite iconSprite = null,bool overrideAllSorting = false)
    {
        transform.rotation = rotation;
        // Top-sorted markers use z -0.21 here, while Update later keeps followed ones at -0.2.
        transform.position = overrideAllSorting? new Vector3(position.x,position.y,-0.21f) : position;

        backgroundSpriteRenderer.sortingLayerName = layerName;
        backgroundSpriteRenderer.sortingOrder = layerOrder;

        if (selectionImage == SelectionImage.Square)
        {
            backgroundSpriteRenderer.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.genericSquare;
        }
        else if(selectionImage == SelectionImage.Circle)
        {
            backgroundSpriteRenderer.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.genericCircle;
        }

        if (iconSprite != null)
        {
            // Looked up by child name on each call that has an icon. Without an icon, a renderer
            // hidden by Reset stays hidden.
            iconSpriteRenderer = backgroundSpriteRenderer.transform.Find("Icon").GetComponent<SpriteRenderer>();
            iconSpriteRenderer.enabled = true;
            iconSpriteRenderer.sortingLayerName = layerName;
            // Sorted one step above the background on the same layer, so the icon draws over it.
            iconSpriteRenderer.sortingOrder = layerOrder +1;
            iconSpriteRenderer.sprite = iconSprite;
        }

        // The Vector2 becomes a Vector3 with z set to 0. For example, a size of (0.5, 0.5) gives a
        // scale of (1.015, 1.015, 0).
        transform.localScale = objectSize* 2.03f;  //objectSize gives 0.5 for x and y, a perfect circle, multiply with a bit of extra for perfect results
        backgroundSpriteRenderer.color = Utils.Opacity(color,0.2f);
    }
}
