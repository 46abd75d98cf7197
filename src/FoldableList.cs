using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A list whose content can be folded away. Clicking the header button opens or closes it, and
/// State tells whether it is open.
/// </summary>
public class FoldableList : MonoBehaviour
{
    public Button toggleButton;
    public GameObject content;
    public RectTransform foldIndicator;
    public bool startOpen = true;

    private bool state;
    private bool initialized;

    public bool State
    {
        get
        {
            Initialize();
            return state;
        }
    }

    private void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// ToggleAllFoldableList may ask before this object's Awake has run, so setup runs on demand.
    /// </summary>
    private void Initialize()
    {
        if (initialized)
        {
            return;
        }
        initialized = true;

        if (toggleButton != null)
        {
            toggleButton.onClick.AddListener(() => ForceToggle(!state));
        }

        ForceToggle(startOpen);
    }

    /// <summary>
    /// Opens the list on true and folds it on false.
    /// </summary>
    public void ForceToggle(bool value)
    {
        Initialize();
        state = value;

        if (content != null)
        {
            Utils.AttemptEnableDisableGameObject(content, value);
        }

        // Same angles as ToggleAllFoldableList's indicator: 180 degrees open, 0 folded.
        if (foldIndicator != null)
        {
            foldIndicator.localRotation = Quaternion.Euler(0, 0, value ? 180 : 0);
        }
    }
}
