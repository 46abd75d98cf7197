using UnityEngine;
using UnityEngine.UI;

public class FPSManager : MonoBehaviour
{
    // Shows the FPS in the corner used for OPTIMIZATION PURPOSES ONLY //

    public Text text;

    void Update()
    {
        // N0 rounds to a whole number with group separators.
        text.text = GameController.FPS.ToString("N0") + " FPS";
    }
}
