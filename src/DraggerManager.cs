/*
 * Positions and scales a selection-rectangle sprite with a world-space text label while the player
 * drags. Awake caches the label, rect and sprite, and OnEnable caches the camera transform.
 * SetDragger activates the object, each UpdateDragger overload lays out one kind of drag, and
 * ResetDragger collapses the rectangle and deactivates it. Depth comes from GetZ, which depends on
 * the current floor and the forceFloorMultiplier flag.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DraggerManager : MonoBehaviour
{
    Text draggerText;
    RectTransform rectTransform;
    SpriteRenderer draggerSprite;

    Transform cameraTransform;

    public bool forceFloorMultiplier;

    /// <summary>
    /// Above the ground floor the depth is TERMINAL_FLOOR_SHIFT - 0.02. With forceFloorMultiplier,
    /// the shift is first multiplied by the floor number, so floor 2 gives 2*TERMINAL_FLOOR_SHIFT -
    /// 0.02. On the ground floor the depth is -0.031.
    /// </summary>
    public float GetZ
    {
        get
        {
            if (FloorManager.currentFloor > 0) {
                if (forceFloorMultiplier == true) {
                    return FloorManager.TERMINAL_FLOOR_SHIFT * FloorManager.currentFloor - 0.02f;
                }

                return FloorManager.TERMINAL_FLOOR_SHIFT - 0.02f;
            }

            return -0.031f;
        }
    }

    private void Awake()
    {
        draggerText = GetComponentInChildren<Text>();
        rectTransform = GetComponentInChildren<RectTransform>();
        draggerSprite = GetComponent<SpriteRenderer>();

        // The label's canvas needs the main camera as its world camera, so
        // CameraController.Instance must already exist when Awake runs.
        rectTransform.GetComponent<Canvas>().worldCamera = CameraController.Instance.mainCamera;
    }

    void OnEnable()
    {
        // The camera transform is cached once and reused on later enables.
        if (cameraTransform == null) {
            cameraTransform = CameraController.Instance.transform;
        }
    }

    public void UpdateDragger(Vector2 mousePosition, Vector2 steps, Vector2 snapOffset, float snapSize, bool enableText, bool hideArea)
    {
        transform.localEulerAngles = Vector3.zero;
        // The rectangle is centred halfway along the drag. For example, mouse (10,4) and steps
        // (6,-2) give centre (13,3); with snapSize 1 and no offset, the scale is (7,3,1).
        transform.position = new Vector3(mousePosition.x + (steps.x * 0.5f), mousePosition.y + (steps.y * 0.5f), GetZ);
        transform.localScale = new Vector3(snapSize - snapOffset.x + Math.Abs(steps.x), snapSize - snapOffset.y + Math.Abs(steps.y), 1);

        if (enableText == true) {
            // Tile counts include the starting tile and truncate: steps.x 6 with snapSize 1 gives
            // 7.
            int widthInTiles = (int)(Math.Abs(steps.x / snapSize) + 1);
            int heightInTiles = (int)(Math.Abs(steps.y / snapSize) + 1);

            draggerText.text = widthInTiles.ToString() + "X" + heightInTiles.ToString();

            // The area is shown only for drags at least two tiles in each direction. For example,
            // 7x3 tiles at snapSize 1 gives 21 square metres, which is multiplied by
            // squareMeterConversion when the unit system is Imperial.
            if (widthInTiles > 1 && heightInTiles > 1 && hideArea == false) {
                int tileTotalSize = Utils.RoundToIntLikeANormalPerson((widthInTiles * heightInTiles) * snapSize * snapSize);
                draggerText.text += "\n";

                if (GameSettingManager.UnitSystem == Enums.UnitSystem.Imperial) {
                    draggerText.text += (tileTotalSize * Utils.squareMeterConversion).ToString("N0") + LocalizationManager.GetLocalizedValue(Utils.squareFeetTextKey);
                } else {
                    draggerText.text += tileTotalSize.ToString("N0") + LocalizationManager.GetLocalizedValue(Utils.squareMeterTextKey);
                }
            }
        } else {
            draggerText.text = "";
        }

        // Despite the variable name, this reads the camera's z angle, and the label is turned to
        // match it.
        float cameraYRotation = cameraTransform.eulerAngles.z;
        rectTransform.eulerAngles = new Vector3(0, 0, cameraYRotation);
        rectTransform.localScale = Utils.SetRectTransformToAspectRatio(steps, cameraYRotation);
        // The label's depth is reset to GetZ after it is rotated and scaled.
        rectTransform.transform.position = Utils.SetZ(rectTransform.transform.position, GetZ);
    }

    /// <summary>
    /// Variant that shows caller-supplied text and does not reset the euler angles.
    /// </summary>
    public void UpdatePlannedDragger(Vector2 mousePosition, Vector2 steps, Vector2 snapOffset, float snapSize, string text)
    {
        transform.position = new Vector3(mousePosition.x + (steps.x * 0.5f), mousePosition.y + (steps.y * 0.5f), GetZ);
        transform.localScale = new Vector3(snapSize - snapOffset.x + Math.Abs(steps.x), snapSize - snapOffset.y + Math.Abs(steps.y), 1);

        draggerText.text = text;

        float cameraYRotation = cameraTransform.eulerAngles.z;
        rectTransform.eulerAngles = new Vector3(0, 0, cameraYRotation);
        rectTransform.localScale = Utils.SetRectTransformToAspectRatio(steps, cameraYRotation);
        rectTransform.transform.position = Utils.SetZ(rectTransform.transform.position, GetZ);
    }

    /// <summary>
    /// Axis-locked drag: one start coordinate stays fixed and only the chosen axis grows, with the
    /// step count truncated to an int. On the y axis, the grid size's components are swapped in the
    /// scale.
    /// </summary>
    public void UpdateDragger(Vector2 mousePosition, Vector2 steps, Vector2 objectGridSize, bool Xaxis, Vector2 startPos)
    {
        draggerText.text = "";

        if (Xaxis) {
            transform.position = new Vector3(mousePosition.x + (steps.x * 0.5f), startPos.y, GetZ);
            transform.localScale = new Vector3(objectGridSize.x + (int)Math.Abs(steps.x), objectGridSize.y, 1);
        } else {
            transform.position = new Vector3(startPos.x, mousePosition.y + (steps.y * 0.5f), GetZ);
            transform.localScale = new Vector3(objectGridSize.y, objectGridSize.x + (int)Math.Abs(steps.y), 1);
        }

        float cameraYRotation = cameraTransform.eulerAngles.z;
        rectTransform.eulerAngles = new Vector3(0, 0, cameraYRotation);
        rectTransform.localScale = Utils.SetRectTransformToAspectRatio(steps, cameraYRotation);
        rectTransform.transform.position = Utils.SetZ(rectTransform.transform.position, GetZ);
    }

    /// <summary>
    /// Single-cell placement: the label is cleared, and the rotation and label layout are left
    /// untouched.
    /// </summary>
    public void UpdateDragger(Vector2 position, Vector2 objectGridSize)
    {
        draggerText.text = "";
        transform.position = new Vector3(position.x, position.y, GetZ);

        transform.localScale = Vector3.one * objectGridSize;
    }

    public void SetDraggerSpriteColor(Color32 color)
    {
        draggerSprite.color = color;
    }

    /// <summary>
    /// Clears forceFloorMultiplier so the next SetDragger call starts from the default depth rule.
    /// </summary>
    public void ResetDragger()
    {
        transform.localScale = Vector3.zero;
        transform.position = Vector3.zero;
        draggerText.text = "";
        forceFloorMultiplier = false;

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns itself so a caller can chain an UpdateDragger call.
    /// </summary>
    public DraggerManager SetDragger(bool forceFloorMultiplier = false)
    {
        this.forceFloorMultiplier = forceFloorMultiplier;
        gameObject.SetActive(true);

        return this;
    }
}
