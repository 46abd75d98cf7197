/*
 * Fills a context panel with a header and a row of icon-and-text entries, or empties and hides it.
 * InitializePanel must run first, since it looks up the header text that ShowHidePanel writes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Pairs a sprite with the tint its Image should use; the one-argument constructor tints white,
/// which leaves the sprite's own colours.
/// </summary>
public class SpriteIcon
{
    public Sprite sprite;
    public Color color;

    public SpriteIcon(Sprite sprite)
    {
        this.sprite = sprite;
        this.color = Color.white;
    }

    public SpriteIcon(Sprite sprite, Color color)
    {
        this.sprite = sprite;
        this.color = color;
    }
}

public class ContextPanelUI : MonoBehaviour
{
    TextMeshProUGUI headerText;
    public List<Transform> contextContainers;
    public Enums.ContextType currentlyDisplayedContext;

    public void InitializePanel()
    {
        headerText = this.transform.Find("HeaderText").GetComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// When showing, entry i fills container i, so containerContent must not be null and no longer
    /// than contextContainers; containers past its count are left as they were. Hiding clears the
    /// header and disables every container. The context type is stored in both cases.
    /// </summary>
    public void ShowHidePanel(bool status, string headerText = "", List<System.Tuple<SpriteIcon, string>> containerContent = null, Enums.ContextType contextType = Enums.ContextType.None)
    {
        this.currentlyDisplayedContext = contextType;
        if (status)
        {
            this.headerText.text = headerText;
            for (int i = 0; i < containerContent.Count; i++)
            {
                Image container = contextContainers[i].transform.Find("Icon").GetComponent<Image>();

                container.sprite = containerContent[i].Item1.sprite;
                container.color = containerContent[i].Item1.color;
                contextContainers[i].transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Utils.FirstToUpper(containerContent[i].Item2);
                Utils.AttemptEnableDisableGameObject(contextContainers[i].gameObject, true);
            }
        }
        else
        {
            this.headerText.text = "";
            for (int i = 0; i < contextContainers.Count; i++)
            {
                Utils.AttemptEnableDisableGameObject(contextContainers[i], false);
            }
        }
        this.gameObject.SetActive(status);
    }
}
