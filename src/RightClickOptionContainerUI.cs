/*
 * Turns one entry of a right-click option list into either a plain action button or a row with an
 * on/off switch, and runs the chosen action when the row is clicked. InitializeContainer must run
 * first: it caches the title text and its RectTransform, the Button, and an optional
 * "StandardSwitch" child. One of the two SetContainerValues overloads then picks the mode, sets
 * the title width, text color and button colors, and stores the callbacks. Clicks go to
 * ExecuteOptionCallback, which runs the stored option callback and then the reload callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Michsky.UI.ModernUIPack;

public class RightClickOptionContainerUI : MonoBehaviour
{
    private Button button;

    private TextMeshProUGUI optionTitleText;
    private RectTransform optionTitleRect;

    private Action optionExecutionCallback;
    private Action reloadOptionsCallback;

    private SwitchManager mainSwitch;

    public void InitializeContainer()
    {
        // Passing true also finds the title text when it sits on an inactive child.
        optionTitleText = GetComponentInChildren<TextMeshProUGUI>(true);
        optionTitleRect = optionTitleText.GetComponent<RectTransform>();
        button = GetComponent<Button>();
        if (button != null)
        {
            // The listener only calls ExecuteOptionCallback, so a click always uses whatever
            // callback the latest SetContainerValues call stored.
            button.onClick.AddListener(ExecuteOptionCallback);
        }
        // The switch is optional; mainSwitch stays null when no child of that name exists, and
        // both overloads check for that.
        if(transform.Find("StandardSwitch") is Transform switchTransform)
        {
            mainSwitch = switchTransform.GetComponent<SwitchManager>();
        }
    }

    /// <summary>
    /// Plain-action mode: any switch is hidden and the title gets the wider 200 width.
    /// </summary>
    public void SetContainerValues(string optionTitle, Action optionExectuionCallback, Action reloadOptionsCallback, Enums.Colors buttonColor)
    {
        if(mainSwitch != null)
        {
            Utils.AttemptEnableDisableGameObject(mainSwitch.gameObject, false);
        }
        
        optionExecutionCallback = optionExectuionCallback;
        SetContianer(200, optionTitle, reloadOptionsCallback, buttonColor);
    }

    /// <summary>
    /// Switch mode: the bool callback becomes the switch's toggleEvent, and a click on the row
    /// flips mainSwitch.Toggle. The title is 140 wide instead of 200.
    /// </summary>
    public void SetContainerValues(string optionTitle, Action<bool> optionExectuionCallback, Action reloadOptionsCallback, bool switchValue, Enums.Colors buttonColor)
    {
        if(mainSwitch != null)
        {
            Utils.AttemptEnableDisableGameObject(mainSwitch.gameObject, true);
            mainSwitch.toggleEvent = optionExectuionCallback;
            // The initial value is set before the click callback is replaced.
            mainSwitch.Toggle = switchValue;

            optionExecutionCallback = () => 
            {
                mainSwitch.Toggle = !mainSwitch.Toggle;
            };
        }
        SetContianer(140, optionTitle, reloadOptionsCallback, buttonColor);
    }

    private void SetContianer(float width, string optionTitle, Action reloadOptionsCallback, Enums.Colors buttonColor)
    {
        optionTitleRect.sizeDelta = new Vector2(width, 40);
        optionTitleText.text = optionTitle;
        // White and yellow buttons get soft-black text; every other color gets white text.
        if(buttonColor == Enums.Colors.white || buttonColor == Enums.Colors.airportCEOYellow)
        {
            optionTitleText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack;
        } else 
        {
            optionTitleText.color = Color.white;
        }
        SetButtonColor(buttonColor);
        this.reloadOptionsCallback = reloadOptionsCallback;
    }

    private void SetButtonColor(Enums.Colors buttonColor)
    {
        if(button != null)
        {
            button.colors = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockBasedOnEnum(buttonColor, true);
        }
    }

    public void ExecuteOptionCallback()
    {
        // With no option callback the method returns early, so the reload callback is not called
        // either.
        if(optionExecutionCallback == null) {return;}
        optionExecutionCallback();
        reloadOptionsCallback();
    }
}
