using System;
using UnityEngine;

/// <summary>
/// Shows its sprite only while the floor it lies on is the floor being viewed. Subscribe hands it
/// to the FloorManager; it leaves again when the object is disabled, as on return to the pool.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class FloorSpriteRenderToggler : MonoBehaviour, IMultipleFloorToggler, IIndexable, IShowOnFloor
{
    private SpriteRenderer currentRenderer;
    private IndexWrapper floorManagerIndex;
    private bool isSubscribed;

    public int Floor
    {
        get;
        set;
    }

    void Awake()
    {
        currentRenderer = GetComponent<SpriteRenderer>();
    }

    public void Subscribe()
    {
        // A reused object is taken out first so it is never listed twice.
        if (isSubscribed)
        {
            FloorManager.UnSubscribe(floorManagerIndex);
        }

        floorManagerIndex = FloorManager.Subscribe(this, true);
        isSubscribed = true;
        ShowHide(FloorManager.currentFloor);
    }

    void OnDisable()
    {
        if (isSubscribed)
        {
            FloorManager.UnSubscribe(floorManagerIndex);
            isSubscribed = false;
        }
    }

    public void ShowHide(int floor)
    {
        currentRenderer.enabled = ShouldShowOnFloor(floor);
    }

    public bool ShouldShowOnFloor(int floor)
    {
        return Floor == floor;
    }

    public void SwapIndex(Guid arrayHashCode, int newIndex)
    {
        // The index is updated only for the array that moved this entry.
        if (floorManagerIndex.ArrayID == arrayHashCode)
        {
            floorManagerIndex.Index = newIndex;
        }
    }
}
