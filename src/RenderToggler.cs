/*
 * Shows or hides a group of renderers as one toggle, and registers itself with the conveyor belt
 * controller so it is switched together with the belt arrows. A request to show is narrowed by the
 * parent object's floor check once that object is placed.
 */
using UnityEngine;

public class RenderToggler : MonoBehaviour, IToggleable
{
    public Renderer[] renderers;

    public PlaceableObject parentObject;

    void Awake()
    {
        if (parentObject == null)
            Debug.LogError("Parent object must be assinged for Render Toggler!");

        if (renderers.Length == 0)
        {
            Debug.LogError("No renders assigned for Render Toggler!");
        }
        else
        {

            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i] == null)
                {
                    Debug.LogError("A render is null on Render Toggler!");
                }
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        Singleton<ConveyorBeltSystemController>.Instance.AddToBeltArrowToggleList(this);
    }

    public void Toggle(bool value)
    {
        // Only a show request is filtered, so a hide request always hides every renderer.
        if (value == true)
        {
            // An unplaced parent shows unconditionally; a placed one shows only if it belongs on
            // the current floor.
            if (parentObject.isPlaced)
                value = parentObject.ShouldShowOnFloor(FloorManager.currentFloor);
        }

        for (int i = 0; i < renderers.Length; i++)
        {
            // Null entries are skipped here because Awake only logs them and does not remove them.
            if (renderers[i] != null)
            {
                renderers[i].enabled = value;
            }
        }
    }


}
