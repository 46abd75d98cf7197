/*
 * Runs a placeable queue point. Awake caches its sprite, overlay and arrow renderers, and the
 * point keeps a rotation and two scales as plain fields. Those fields reach the transforms only in
 * UpdateSprites, which SetRotation, SetLocalScale and SetQueuePointDetails call. Placing the point
 * sets a grid penalty of 100 at its floor position, and removing it sets that penalty back to 0.
 * After loading, ReattachSelfToParentDeskQueue hands the point to the desk that owns its queue, or
 * demolishes it if no such desk is found.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class QueuePointModel : InteractionItemModel
{
    public Vector3 queuePointRotation;
    public Vector2 queuePointLocalScale;
    public Vector2 directionArrowLocalScale;
    public SpriteRenderer spriteRenderer;

    private Transform spriteRendererTransform;
    private Transform directionArrowTransform;
    private SpriteRenderer directionArrow;
    private SpriteRenderer queueOverlay;
    
    public int assignedQueuePointIndex = -1;

    private void Awake()
    {
        base.Awake();

        // The prefab must have children named Sprite and QueueOverlay, and QueueOverlay must have
        // a DirectionArrow child. Otherwise Find returns null and the GetComponent call throws.
        spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        spriteRendererTransform = spriteRenderer.transform;
        queueOverlay = transform.Find("QueueOverlay").GetComponent<SpriteRenderer>();
        directionArrow = queueOverlay.transform.Find("DirectionArrow").GetComponent<SpriteRenderer>();
        directionArrowTransform = directionArrow.transform;
        queuePointRotation = new Vector3(0, 0, 0);
        // The scales start as the prefab's own scales, so the first UpdateSprites call leaves the
        // sizes as authored.
        queuePointLocalScale = spriteRenderer.transform.localScale;
        directionArrowLocalScale = directionArrow.transform.localScale;
    }
    public override void PrePlacement(TemplateObject t = null)
    {
        base.PrePlacement();
        // Floor switching stays blocked while the point is being positioned, and the overlay is
        // hidden during placement.
        FloorManager.allowFloorChange = false;
        Utils.AttemptEnableDisableGameObject(queueOverlay.gameObject, false);
    }
    public override void ChangeToPlaced(bool setFolder)
    {
        // 0.4 matches what SetLocalScale gives for a size of 1 (1 / 2.5). It lands on the arrow
        // only at the next UpdateSprites call.
        directionArrowLocalScale = new Vector3(0.4f, 0.4f);
        // The penalty makes grid paths cost more through this cell. Remove sets it back to 0.
        GridManager.SetPenalty(FloorPosition, 100);
        base.ChangeToPlaced(setFolder);
    }
    public void SetRotation(int rotation)
    {
        queuePointRotation = new Vector3(0, 0, Utils.CorrectNegativeAngleValue(rotation));
        UpdateSprites();
    }
    public void SetLocalScale(float x, float y)
    {
        queuePointLocalScale = new Vector2(x, y);
        // The arrow is kept at 2.5 times smaller than the point. For example, a size of (1, 1.5)
        // gives an arrow of (0.4, 0.6).
        directionArrowLocalScale = new Vector2(x, y) / 2.5f;
        UpdateSprites();
    }
    public override void Remove()
    {
        // The penalty is cleared before the base removal, so it is gone even if that removal
        // throws and only the stack trace is logged.
        GridManager.SetPenalty(FloorPosition, 0);
        try
        {
            base.Remove();
        }
        catch (Exception e)
        {
            Debug.Log("Error was thrown queue removal: " + e.StackTrace);
        }
     }

    public override void CheckIfPlacedInside()
    {
        // Queue points always count as inside, whatever their position.
        isInside = true;
    }
    public Vector3 GetRotation()
    {
        return queuePointRotation;
    }

    public void ReattachSelfToParentDeskQueue(string parentDeskQueueReferenceID, int queuePointIndex, float queuePointRotation)
    {
        this.queuePointRotation = new Vector3(0, 0, queuePointRotation);

        // The stored rotation is set before the lookup, so a desk that takes the point back sees
        // the restored angle.
        var desk = TemplateController.Instance.GetDeskWithStaticQueueByQueueReference(parentDeskQueueReferenceID);
        if (desk != null)
        {
            assignedQueuePointIndex = queuePointIndex;
            desk.ReattachQueuePointToStaticQueue(this);
        }
        else
        {
            DemolitionController.Instance.DemolishSinglePlaceableObject(this);
        }
    }

    public void UpdateSprites()
    {
        spriteRendererTransform.eulerAngles = queuePointRotation;
        directionArrowTransform.eulerAngles = queuePointRotation;
        spriteRendererTransform.localScale = queuePointLocalScale;
        directionArrowTransform.localScale = directionArrowLocalScale;
    }

    public void ToggleQueueOverlay(bool value)
    {
        if (queueOverlay == null)
        {    
            return;
        }

        if (value)
        {
            // When the overlay is already showing it is left alone. When it is hidden it is shown
            // only if ShouldShowOnFloor allows it for the current floor.
            if (!IsQueueOverlayActivated())
            {
                queueOverlay.gameObject.SetActive(ShouldShowOnFloor(FloorManager.currentFloor));
            }
        }
        else
        {
            if (IsQueueOverlayActivated())
            {
                queueOverlay.gameObject.SetActive(false);
            }
        }
    }

    public override void ToggleSprite(bool value) 
    {
        // The overlay follows the sprite only when queues are toggled on in the UI. Hiding the
        // sprite always hides the overlay.
        ToggleQueueOverlay(value && UIController.Instance.toggledQueues);
        base.ToggleSprite(value);
    }

    public override void SetZOnFloor()
    {
        base.SetZOnFloor();

        // On floor 0 and below, the arrow and overlay are drawn on the PersonBelow layer. Above
        // floor 0 they share the item's own sprite layer.
        string spriteLayer = Floor > 0 ? GetSpriteLayer() : "PersonBelow";

        directionArrow.sortingLayerName = spriteLayer;
        queueOverlay.sortingLayerName = spriteLayer;
    }
    
    public bool IsQueueOverlayActivated()
    {
        if (queueOverlay == null)
            return false;

        return queueOverlay.gameObject.activeInHierarchy;
    }

    public void SetQueuePointDetails(Sprite queueSprite, Sprite arrowSprite, float sizeX, float sizeY)
    {
        this.spriteRenderer.sprite = queueSprite;
        this.directionArrow.sprite = arrowSprite;
        this.SetLocalScale(sizeX, sizeY);
    }

    public void SetObjectFromSerializer(QueuePointModelSerializeable qpms)
    {
        base.SetObjectFromSerializer(qpms);

        // The restored values reach the sprites only once UpdateSprites runs.
        queuePointRotation = qpms.queuePointRotation;
        queuePointLocalScale = qpms.queuePointLocalScale;
        directionArrowLocalScale = qpms.directionArrowLocalScale;
    }
}
