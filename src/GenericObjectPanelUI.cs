/*
 * Base behaviour for a panel that tracks a world object on the UI canvas. With positionUpdated and
 * highlighter set, ShowPanel activates the panel, marks a window open and highlights interactors.
 * It then either starts a refresh loop plus a per-frame follow loop, or places the panel once at a
 * fixed offset. The follow loop converts the tracked world position to screen space each frame and
 * clamps the panel inside the parent canvas. HidePanel unhighlights, clears the tracked object and
 * offsets, stops the loops unless a connection attempt is pending, and deactivates the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GenericObjectPanelUI : MonoBehaviour, IObjectPanel<GameObject>
{
    protected float offsetX = 150;
    protected float offsetY = 0;
    public Vector2 offsetFromPivot = new Vector2(20, -20);

    private float width = 0;
    /// <summary>
    /// Reports the rect's current width plus any extra given to the setter; setting 40 on a
    /// 300-wide panel reads back 340.
    /// </summary>
    public float Width
    {
        get
        {
            return rect.sizeDelta.x + width;
        }
        set
        {
            width = value;
        }
    }

    IEnumerator updatePanelPosition;
    protected float updateTextFrequency;
    
    protected bool lockPanel = false;
    protected IMultipleHighlightInvoker highlighter;
    protected IPosition positionUpdated;

    public bool isDisplayed = false;
    protected RectTransform rect;

    protected virtual void Awake()
    {
        rect = GetComponent<RectTransform>();
        // Starts at 3 seconds, while HidePanel sets 5 for later showings.
        updateTextFrequency = 3f;
    }

    public virtual void Initialize()
    {
    }

    public void LoadPanel(GameObject obj)
    {
    }

    public void LoadButtonsAndMessages() 
    { 
    }

    /// <summary>
    /// When UIController.showUI is false only isDisplayed changes. enableUpdate expects
    /// positionUpdated to be set, as the follow enumerator is only created in that case.
    /// </summary>
    protected void ShowPanel(bool enableUpdate)
    {
        isDisplayed = true;
        if (UIController.showUI)
        {
            lockPanel = false;
            if (positionUpdated != null)
            {
                updatePanelPosition = UpdatePanelPositionTransform();
            }
            if (highlighter != null)
            {
                highlighter.HighlightInteractors();
            }
            Utils.AttemptEnableDisableGameObject(gameObject, true);
            UIController.windowOpen = true;
            if (enableUpdate)
            {
                StartCoroutine(UpdatePanelText());
                StartCoroutine(updatePanelPosition);
            }
            else if(positionUpdated != null)
            {
                // Placed once at the tracked position plus the offsets, with no screen conversion;
                // with the defaults 150 and 0, a position of (100, 50) gives (250, 50).
                transform.position = new Vector3(positionUpdated.Position.x + offsetX, positionUpdated.Position.y + offsetY, 0);
            }
        }
    }

    public virtual void HidePanel()
    {
        isDisplayed = false;

        if (positionUpdated != null && highlighter != null)
        {
            highlighter.UnhighlightInteractors();
        }
        SelectionHighlightController.Instance.HideSelectionHighlight();

        positionUpdated = null;
        highlighter = null;
        // Offsets reset to zero, so after the first hide the default 150 no longer applies unless
        // SetOffset runs before the next ShowPanel.
        updateTextFrequency = 5f;
        offsetX = 0f;
        offsetY = 0f;

        // While a connection attempt is pending, the loops and windowOpen are left as they are and
        // only the attempt is reset.
        if (!ConnectionLineController.Instance.ConnectionAttempted)
        {
            StopCoroutine(UpdatePanelText());
            UIController.windowOpen = false;
            if (updatePanelPosition != null)
            {
                StopCoroutine(updatePanelPosition);
            }
        }
        else
        {
            ConnectionLineController.Instance.ResetConnectionAttempt();
        }

        gameObject.SetActive(false);
    }

    public virtual void UpdatePanel() 
    {
        // Unhighlights and re-highlights so the highlight set is rebuilt on each refresh; the
        // method is virtual so subclasses can add content updates.
        if (highlighter != null)
        {
            highlighter.UnhighlightInteractors();
        }
        if (highlighter != null)
        {
            highlighter.HighlightInteractors();
        }
    }

    /// <summary>
    /// Runs until stopped, refreshing every updateTextFrequency seconds of unscaled time; a change
    /// to the field applies after the current wait.
    /// </summary>
    private IEnumerator UpdatePanelText()
    {
        while (true)
        {
            UpdatePanel();
            yield return new WaitForSecondsRealtime(updateTextFrequency);
        }
    }

    IEnumerator UpdatePanelPositionTransform()
    {
        // Canvas size is read once when the loop starts.
        Vector2 canvasSize = transform.parent.GetComponent<RectTransform>().sizeDelta;
        Vector4 padding = new Vector4(0.01f, 0.07f, 0.01f, 0.01f); //left, top, right, bottom

        while (true)
        {
            if (positionUpdated != null && !lockPanel)
            {
                try
                {
                    Vector3 newPosition = Utils.ConvertWorldPointToScreen(positionUpdated.Position);

                    rect.position = newPosition;
                    Vector2 clampRange = canvasSize - rect.sizeDelta;
                    Vector2 pivot = rect.pivot;
                    Vector2 rawPos = rect.anchoredPosition + offsetFromPivot;

                    // All padding fractions scale by canvas height. With a 1920x1080 canvas, a
                    // 300x200 panel and pivot (0,1), clampRange is (1620, 880), so x stays within
                    // 10.8..1609.2 and y within -804.4..-10.8.
                    rawPos.x = Mathf.Clamp(rawPos.x, -clampRange.x * pivot.x + canvasSize.y * padding.x, clampRange.x * (1 - pivot.x) - canvasSize.y * padding.z);
                    rawPos.y = Mathf.Clamp(rawPos.y, -clampRange.y * pivot.y + canvasSize.y * padding.y, clampRange.y * (1 - pivot.y) - canvasSize.y * padding.w);
                    rect.anchoredPosition = rawPos;
                }
                catch (System.Exception)
                {
                    // Any exception ends this loop; only a new ShowPanel creates another.
                    break;
                }
            }
            // Runs once per frame; with nothing tracked or lockPanel set it keeps looping without
            // moving the panel.
            yield return null;
        }
    }

    public void SetOffset(Vector2 offset)
    {
        offsetX = offset.x;
        offsetY = offset.y;
    }

    public bool ObjectExistsInWorld()
    {
        // Unity's overloaded equality makes this false once the component is destroyed, even while
        // the C# reference is still held.
        return this != null && gameObject != null;
    }

}
