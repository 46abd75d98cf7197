using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// Handles all the functionalities regarding hovering over objects within the game
/// </summary>
public class HoverPanel : MonoBehaviour
{
    /// <summary>
    /// Instance of the Class. Use this for all the references in the code.
    /// </summary>
    public static HoverPanel Instance;
    /// <summary>
    /// Captured in Awake so that DisplayPanel can fall back to the prefab's panel colour when a
    /// caller passes Color.clear.
    /// </summary>
    private Color defaultPanelColor;
    private Color defaultHeaderTextColor;

    public bool IsDisplayed { get; set; }
    public bool IsDisplayedInWorld { get; set; }
    private Canvas canvas;
    private RectTransform rect;
    private Image panel;
    private TextMeshProUGUI headerText;
    private TextMeshProUGUI mainText;
    private LayoutElement[] textLayouts;
    private Animator tooltipAnimator;
    private Transform customTransform;
    private bool useCustomTransform;
    private void Awake() {
        // Initalize class
        Instance = this;

        // Get component reference
        canvas = GetComponent<Canvas>();
        rect = GetComponent<RectTransform>();
        panel = GetComponent<Image>();
        mainText = transform.Find("DescriptionText").GetComponent<TextMeshProUGUI>();
        headerText = transform.Find("HeaderText").GetComponent<TextMeshProUGUI>();
        // This overwrites the prefab header colour before it is cached below, so
        // defaultHeaderTextColor is this yellow and not the prefab colour.
        headerText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow;
        textLayouts = GetComponentsInChildren<LayoutElement>(true);

        // Initialize variables
        defaultPanelColor = panel.GetComponent<Image>().color;
        defaultHeaderTextColor = headerText.color;
        tooltipAnimator = gameObject.GetComponent<Animator>();
    }

    /// <summary>
    /// SmoothDamp state; it must persist between frames or the damping restarts every frame.
    /// </summary>
    private Vector3 tooltipVelocity = Vector3.zero;
    [Range(0f, 1f)] public float movementSmoothness = 0.1f;
    private void Start() {
        StartCoroutine(UpdatePanelPosition());
    }

    private IEnumerator UpdatePanelPosition() {
        // Cached once so the paused loop does not allocate a new wait object every iteration.
        WaitForSecondsRealtime wait = new WaitForSecondsRealtime(0.01f);

        // If main menu
        if (SceneManager.GetActiveScene().name.Equals("MainMenuWorld") || Singleton<TimeController>.Instance == null) {
            while (true) {
                transform.position = Input.mousePosition;
                if (!IsDisplayedInWorld && !Utils.IsMouseOverGameObject(false)) {
                    HidePanel();
                }
                yield return null;
            }
            
        }

        // Paused time snaps the panel to its target with no smoothing; running time damps toward
        // it with movementSmoothness as the approximate time to reach it.
        while (true) {
            // If the game is paused
            if (Singleton<TimeController>.Instance.GetCurrentTimeState() == Enums.TimeState.Pause) {
                // Only a world-anchored panel follows customTransform; screen tooltips follow the
                // mouse.
                transform.position = (useCustomTransform) ? Utils.ConvertWorldPointToScreen(customTransform.position) : (Vector3)Input.mousePosition;
            } else {
                // Move panel to the mouse position
                transform.position = Vector3.SmoothDamp(transform.position, ((useCustomTransform) ? Utils.ConvertWorldPointToScreen(customTransform.position) : (Vector3)Input.mousePosition), ref tooltipVelocity, movementSmoothness);
            }

            // If the mouse is no longer over a game object
            if (!IsDisplayedInWorld && !Utils.IsMouseOverGameObject(false)) {
                HidePanel();
            }
            
            // Yield depending on whether the game is pause or not
            if (Singleton<TimeController>.Instance.GetCurrentTimeState() == Enums.TimeState.Pause) {
                yield return wait;
            } else {
                yield return null;
            }   
        }
    }

    /// <summary>
    /// Display the panel. This method is called by most functionalities in the game that require
    /// showing the hoverpanel.
    /// </summary>
    public void DisplayPanel(string message, Vector2 position, Enums.PositionInText textPosition, Color textColor, bool showPanel, string header, Color panelColor, bool unrestrictedWidth = false, bool instantShowDescription = false) {
        // Color.clear acts as the "use default" sentinel for panelColor.
        if (panelColor == Color.clear) {
            panelColor = defaultPanelColor;
        }

        // Screen tooltips draw above everything, while world panels use -1000 so other UI covers
        // them.
        canvas.sortingOrder = 1000;
        SetRectPivotByTextPosition(textPosition, header, message, unrestrictedWidth);
        SetPanel(position, header, message, textColor, defaultHeaderTextColor, showPanel, panelColor, instantShowDescription);
    }

    /// <summary>
    /// Display the panel on the gameworld. This method is called by most functionalities in the game that require
    /// showing the hoverpanel.
    /// </summary>
    public void DisplayPanelInWorld(string header, string text, Color headerTextColor, Color panelColor, bool useDelay = false) {
        // A screen tooltip already showing takes priority, and world panels never replace it.
        if (IsDisplayed && !IsDisplayedInWorld) return;

        SetRectPivotByTextPosition(Enums.PositionInText.Top, header, text, true);
        // The header colour is also passed as the body text colour, and the panel is drawn at half
        // opacity.
        SetPanel(Input.mousePosition, header, text, headerTextColor, headerTextColor, true, Utils.Opacity(panelColor, 0.5f), false);
        canvas.sortingOrder = -1000;
        AnimateIn(useDelay);
        IsDisplayedInWorld = true;
    }

    public void DisplayPanelInWorldAtTransform(Transform transform, string header, string text, Color headerTextColor, Color panelColor, bool useDelay = false) {
        if (IsDisplayed && !IsDisplayedInWorld) return;

        SetRectPivotByTextPosition(Enums.PositionInText.Center, header, text, true);
        SetPanel(Utils.ConvertWorldPointToScreen(transform.position), header, text, headerTextColor, headerTextColor, true, panelColor, false);
        useCustomTransform = true;
        customTransform = transform;
        canvas.sortingOrder = -1000;
        AnimateIn(useDelay);
        IsDisplayedInWorld = true;
    }

    /// <summary>
    /// Hide the panel
    /// </summary>
    public void HidePanel() {
        // AnimateOut runs only when something is shown, but the custom transform is cleared on
        // every call.
        if (IsDisplayed) {
            AnimateOut();
        }
        useCustomTransform = false;
        customTransform = null;
    }

    /// <summary>
    /// Sets the anchor of the panel based on where the TMP components should be and relative to the container
    /// </summary>
    private void SetRectPivotByTextPosition(Enums.PositionInText textPosition, string header, string message, bool unrestrictedWidth) {
        if (rect == null) return;

        // Set anchor according to text position
        if (textPosition == Enums.PositionInText.Bottom) {
            // Pivot picks which corner sits at the target point; for example Vector2.right (1,0)
            // puts the bottom-right corner at the mouse.
            rect.pivot = Vector2.right;
        }
        else if (textPosition == Enums.PositionInText.Left) {
            rect.pivot = Vector2.one;
        }
        else if (textPosition == Enums.PositionInText.Right) {
            rect.pivot = Vector2.zero;
        }
        else if (textPosition == Enums.PositionInText.Center) {
            rect.pivot = Vector2.one / 2;
        }
        else {
            rect.pivot = Vector2.up;
        }

        // Modify all tmp components by the text container position
        for (int i = 0; i < textLayouts.Length; i++)
        {
            // Skip if the component is null
            if (textLayouts[i] == null) continue;
            
            // Otherwise enable the layout restriction unless the width is unrestricted
            textLayouts[i].enabled = !unrestrictedWidth;

            // Expand width modifications here
            if (message.Length > 36 || header.Length > 36) {
                textLayouts[i].preferredWidth = 170f;
                mainText.alignment = TextAlignmentOptions.MidlineLeft;
            }
        }
    }

    /// <summary>
    /// Sets the whole panel
    /// </summary>
    private void SetPanel(Vector2 position, string header, string message, Color textColor, Color headerTextColor, bool showPanel, Color panelColor, bool instantShowDescription = false) {
        // When both texts are empty, the previous content and IsDisplayed stay unchanged.
        if (header.Equals("") && message.Equals("")) return;
        
        // Set panel attributes
        panel.enabled = showPanel;
        panel.color = panelColor;
        gameObject.transform.position = position;

        if (header.Equals("")) {
            headerText.text = "";
            Utils.AttemptEnableDisableGameObject(headerText.gameObject, false);
            // With no header, the description is shown at once instead of after the delay.
            instantShowDescription = true;
        } else {
            Utils.AttemptEnableDisableGameObject(headerText.gameObject, true);
            headerText.text = header;
        }

        if (message.Equals("")) {
            mainText.text = "";
            Utils.AttemptEnableDisableGameObject(mainText.gameObject, false);
        } else {
            mainText.text = message;
            mainText.color = textColor;
            // The description is enabled here even on the delayed path; the coroutine later
            // re-enables it only if the text is still non-empty.
            Utils.AttemptEnableDisableGameObject(mainText.gameObject, true);
            if (instantShowDescription) {
                Utils.AttemptEnableDisableGameObject(mainText.gameObject, true);
            } else {
                // StartCoroutine fails on an inactive object, so the delayed toggle is skipped
                // then.
                if (gameObject.activeInHierarchy)
                    StartCoroutine(ToggleDescriptionWithDelay());
            }
        }

        headerText.color = headerTextColor;

        IsDisplayed = true;
    }

    // Waits for 1 second before enabling description
    private IEnumerator ToggleDescriptionWithDelay(float delay = 1f) {
        // Waits a set delay before finally opening
        yield return new WaitForSecondsRealtime(delay);
        Utils.AttemptEnableDisableGameObject(mainText.gameObject, !mainText.text.Equals(""));
    }

    public void AbortDescriptionShow() {
        // Stopping by string name only affects coroutines started by name;
        // ToggleDescriptionWithDelay is started by IEnumerator, so this call does not stop it.
        StopCoroutine("ToggleDescriptionWithDelay");
    }

    #region Hover Animation

    public void AnimateIn(bool useDelay) {
        tooltipAnimator.SetBool("display", true);

        if (useDelay) {
            tooltipAnimator.Play("Delay");
        } else {
            tooltipAnimator.Play("In");
        }
    }

    public void AnimateOut() {
        // If the panel is still in the delay state, it jumps to "Wait" so it never appears after
        // the hover has ended.
        if (tooltipAnimator.GetCurrentAnimatorStateInfo(0).IsName("Delay")) {
            tooltipAnimator.Play("Wait");
        }
        AbortDescriptionShow();
        tooltipAnimator.SetBool("display", false);

        IsDisplayed = false;
        IsDisplayedInWorld = false;
    }

    #endregion
}
