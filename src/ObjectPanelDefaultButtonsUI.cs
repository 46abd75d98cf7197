using UnityEngine;
using UnityEngine.UI;

public class ObjectPanelDefaultButtonsUI : MonoBehaviour
{
    public GameObject buttonPrefab;

    /// <summary>
    /// This function spawns a button with the specified color, icon, hover text, and action, and returns the button
    /// component.
    /// </summary>
    /// <param name="buttonColor">color of the button</param>
    /// <param name="iconSprite">iconSprite is the image displayed on the button.</param>
    /// <param name="hoverText">hoverText is the text that will be displayed when the player hovers over the button.</param>
    /// <param name="action">An Action is a callback function that will be executed when the button is clicked.</param>
    /// <param name="headerVariable">A string value that represents a variable to be used in the header of the tooltip.</param>
    /// <param name="textVariable">A string value that represents a variable to be used in the text of the tooltip.</param>
    /// <returns>
    /// A Button component is being returned.
    /// </returns>
    public Button SpawnButton(Color buttonColor, Sprite iconSprite, string hoverText, System.Action action, string headerVariable = "", string textVariable = "")
    {
        // The panel is switched on by spawning any button, since Reset hides it.
        Utils.AttemptEnableDisableGameObject(this.gameObject, true);
        GameObject buttonGo = GameObject.Instantiate(buttonPrefab, transform);
        // Newer buttons go first, so the last spawned shows at the top of the list.
        buttonGo.transform.SetAsFirstSibling();

        Button button = buttonGo.GetComponent<Button>();
        button.targetGraphic.color = buttonColor;
        button.transform.Find("Icon").GetComponent<Image>().sprite = iconSprite;
        // The action is wrapped in a lambda, so a null action fails only when the button is
        // clicked.
        button.onClick.AddListener(() => { action.Invoke(); });

        var toolTip = button.GetComponent<HoverToolTip>();
        toolTip.headerToDisplay = hoverText;
        toolTip.headerVariable = headerVariable;
        toolTip.textVariable = textVariable;

        return button;
    }

    /// <summary>
    /// This function spawns a button with specified color, icon, hover text, and action, and adds a listener to invoke the
    /// action when the button is clicked.
    /// </summary>
    /// <param name="buttonColor">color of the button</param>
    /// <param name="iconSprite">iconSprite is the image displayed on the button.</param>
    /// <param name="hoverText">hoverText is a string that will be displayed as the tooltip header when the player hovers over the button.</param>
    /// <param name="hoverMainText">hoverMainText is the text that will be displayed when the cursor hovers over the
    /// button.</param>
    /// <param name="action">An Action is a callback function that will be executed when the button is clicked. In this
    /// case, the button's onClick event has been assigned an anonymous function that invokes the Action parameter when the
    /// button is clicked.</param>
    /// <param name="headerVariable">A string value that represents a variable to be used in the header of the tooltip.</param>
    /// <param name="textVariable">textVariable is a string parameter that is used to display additional text in the button's
    /// tooltip. It allows the caller to pass in a custom text to be displayed in the tooltip, which can be useful for
    /// providing more information or context about the button's functionality.</param>
    /// <returns>
    /// A Button component is being returned.
    /// </returns>
    public Button SpawnButton(Color buttonColor, Sprite iconSprite, string hoverText, string hoverMainText, System.Action action, string headerVariable = "", string textVariable = "")
    {
        // Same as the other overload but also sets the tooltip body text.
        Utils.AttemptEnableDisableGameObject(this.gameObject, true);
        GameObject buttonGo = GameObject.Instantiate(buttonPrefab, transform);
        buttonGo.transform.SetAsFirstSibling();

        Button button = buttonGo.GetComponent<Button>();
        button.targetGraphic.color = buttonColor;
        button.transform.Find("Icon").GetComponent<Image>().sprite = iconSprite;
        button.onClick.AddListener(() => { action.Invoke(); });

        var toolTip = button.GetComponent<HoverToolTip>();
        toolTip.headerToDisplay = hoverText;
        toolTip.textToDisplay = hoverMainText;
        toolTip.headerVariable = headerVariable;
        toolTip.textVariable = textVariable;
        

        return button;
    }

    /// This function destroys all spawned buttons and hides the panel.
    public void Reset()
    {
        // Destroy is deferred to the end of the frame, so childCount stays the same and counting
        // up reaches every button.
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }

        // Hidden until the next SpawnButton turns it back on.
        Utils.AttemptEnableDisableGameObject(this.gameObject, false);
    }
}
