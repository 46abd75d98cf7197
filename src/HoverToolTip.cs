using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Enums;

/// <summary>
/// Shows a localized tooltip on hover; with truncatedText set it becomes a full-text reveal that
/// appears only while that text is cut off.
/// </summary>
public class HoverToolTip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private const float OFFSET = .005f; //offset for when position overlaps with button
    public string headerToDisplay;
    [TextArea] public string textToDisplay;
    public Vector2 displayOffset;
    public bool showPanel;
    public PositionInText textPosition;
    public bool doNotHideOnDisable;
    public string headerVariable; //used to pass one value to the header, optional
    public string textVariable; //used to pass one value to the text, optional
    public bool unrestrictedWidth; //by default set to false, to set true means the tool tip's width will not be restricted by the parent's width
    public bool instantShowDescription; //by default set to false, to set true means the description will be shown defaultly
    public bool useDelay;
    public Color textColor = Color.white;
    public Color panelColor = Color.clear;
    public TMPro.TextMeshProUGUI truncatedText;

    public void DisplayToolTip()
    {
        //check if there is a truncated text, if so then check if the text displayed is truncated and only display the tool tip if so
        if (truncatedText != null)
        {
            // Truncated text is shown as is, without localization, header or key lookup.
            if (truncatedText.isTextTruncated)
            {
                HoverPanel.Instance.DisplayPanel(truncatedText.text, GetPosition(), textPosition, textColor, showPanel, "", panelColor, unrestrictedWidth, instantShowDescription);
            }
        }
        else
        {
            string headerText, descriptionText;
            //set main text
            if (string.IsNullOrEmpty(textVariable))
            {
                descriptionText = LocalizationManager.GetLocalizedValue(textToDisplay);
            }
            else
            {
                string keyString;
                // Known variable names are swapped for the current key binding, so the tooltip
                // follows rebinding; any other value is passed through as literal text.
                switch (textVariable)
                {
                    case "tutorial_shortcut":
                        keyString = GameSettingManager.ToggleFrontTutorialPanel.ToString();
                        break;
                    case "flight_process":
                        keyString = GameSettingManager.ToggleFlightProcess.ToString();
                        break;
                    case "flight_planner":
                        keyString = GameSettingManager.ToggleFlightPlanner.ToString();
                        break;
                    case "toggle_zones":
                        keyString = GameSettingManager.ToggleZones.ToString();
                        break;
                    case "toggle_baggage":
                        keyString = GameSettingManager.ToggleBaggage.ToString();
                        break;
                    case "toggle_nodes":
                        keyString = GameSettingManager.ToggleTaxiways.ToString();
                        break;
                    case "toggle_queues":
                        keyString = GameSettingManager.ToggleQueues.ToString();
                        break;
                    case "toggle_rooms":
                        keyString = GameSettingManager.ToggleRooms.ToString();
                        break;
                    case "toggle_terminals":
                        keyString = GameSettingManager.ToggleTerminals.ToString();
                        break;
                    case "toggle_management":
                        keyString = GameSettingManager.ToggleManagementPanel.ToString();
                        break;
                    case "floorUp":
                        keyString = GameSettingManager.FloorUp.ToString();
                        break;
                    case "floorDown":
                        keyString = GameSettingManager.FloorDown.ToString();
                        break;
                    default:
                        keyString = textVariable;
                        break;
                }

                // Bolding happens before the replacements below, so "None" and "Alpha" are
                // searched for inside the bolded string.
                keyString = keyString.ToBold();

                // An unbound key prints as "None" and is shown as the localized unassigned label
                // in italics; "Alpha" is stripped so a number-row key reads as its digit alone.
                descriptionText = LocalizationManager.GetLocalizedValueVariables(textToDisplay, keyString.Replace("None", LocalizationManager.GetLocalizedValue("input.key.unassigned").ToItalic()).Replace("Alpha", ""));
            }

            //set header text
            if (string.IsNullOrEmpty(headerVariable))
            {
                headerText = LocalizationManager.GetLocalizedValue(headerToDisplay);
            }
            else
            {
                string headerVar;
                var headerStr = headerVariable;
                // "unlock_area" is replaced by the current unlock cost in whole-currency format;
                // anything else goes into the header unchanged.
                headerVar = headerStr switch
                {
                    "unlock_area" => EconomyController.Instance.UnlockAreaCost.GetCurrencyFormat("C0"),
                    _ => headerVariable
                };
                headerText = LocalizationManager.GetLocalizedValueVariables(headerToDisplay, headerVar);
            }

            HoverPanel.Instance.DisplayPanel(descriptionText, GetPosition(), textPosition, textColor, showPanel, headerText, panelColor, unrestrictedWidth, instantShowDescription);
        }
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        //only display tool tip if the text is truncated
        if (truncatedText != null)
        {
            if (!truncatedText.isTextTruncated)
            {
                return;
            }
        }
        DisplayToolTip();
        // Called after DisplayToolTip so the panel has its content and position before it
        // animates.
        HoverPanel.Instance.AnimateIn(useDelay);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        HoverPanel.Instance.HidePanel();
    }

    //This is a bit complicated because we want the tool tip to display from the button along the direction it is facing, with a small offset
    private Vector2 GetPosition()
    {
        //first, grab the current mouse position
        Vector2 tempPosition = Input.mousePosition;

        //calculate position from mouse position
        Vector2 position;

        // The offset is a fraction of the screen, so on a 1920x1080 screen OFFSET moves the point
        // about 9.6 px horizontally and 5.4 px vertically, away from the button on the side set by
        // textPosition.
        switch (textPosition)
        {
            case PositionInText.Top:
                position = new Vector3(tempPosition.x + Screen.width * OFFSET, tempPosition.y + Screen.height * OFFSET, 0f);
                break;
            case PositionInText.Right:
                position = new Vector3(tempPosition.x - Screen.width * OFFSET, tempPosition.y + Screen.height * OFFSET, 0f);
                break;
            case PositionInText.Left:
                position = new Vector3(tempPosition.x - Screen.width * OFFSET, tempPosition.y - Screen.height * OFFSET, 0f);
                break;
            default:
                //bottom is the default (PositionInText.Bottom)
                position = new Vector3(tempPosition.x + Screen.width * OFFSET, tempPosition.y - Screen.height * OFFSET, 0f);
                break;
        }

        //check if there is a custom offset, if so then apply it
        if (displayOffset != default)
        {
            // A zero displayOffset counts as unset, so an exact (0,0) custom offset cannot be told
            // apart from none.
            position = new Vector2(position.x + displayOffset.x, position.y + displayOffset.y);
        }

        return position;
    }
}
