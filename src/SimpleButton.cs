/*
 * Wraps a Button and Image, tinting the image in Awake with the color mapped to buttonColor and
 * exposing write-only setters for visibility, interactability and the click action.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
[RequireComponent(typeof(Image))]
public class SimpleButton : MonoBehaviour
{
    public Enums.Colors buttonColor;

    public bool Toggle
    {
        set => Utils.AttemptEnableDisableGameObject(gameObject, value);
    }

    public bool Interactable
    {
        set => Button.interactable = value;
    }

    public System.Action OnClick
    {
        set
        {
            Button b = Button;
            // Clears all earlier listeners, so only the latest action runs on click.
            b.onClick.RemoveAllListeners();
            b.onClick.AddListener(() => value());
        }
    }

    public Image Image => GetComponent<Image>();
    public Button Button => GetComponent<Button>();

    private void Awake()
    {
        Image.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBasedOnEnum(buttonColor);
    }
}
