using UnityEngine;

// Used to color sprites exactly like they would be in the data placeholder
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteColorSetter : MonoBehaviour
{
    // --- Enums ---
    public Enums.Colors color;

    // --- Parameters ---
    public float alpha = 1;

    // --- Functions ---
    void Start()
    {
        // Applied once at Start. Changing color or alpha afterwards has no effect because the
        // component removes itself.
        GetComponent<SpriteRenderer>().color = Utils.Opacity(DataPlaceholderColors.Instance.GetColorBasedOnEnum(color), alpha);

        // No longer needed
        Destroy(this);
    }
}
