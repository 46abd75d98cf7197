using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel for choosing the colour of a placeable object, a vehicle or a set of build items. The
/// colour is set with the red, green and blue sliders or a preset swatch, and is applied to the
/// loaded object at once.
/// </summary>
public class ColorPickerPanelUI : MonoBehaviour
{
    public static ColorPickerPanelUI Instance;
    public bool isDisplayed;

    /// <summary>
    /// Called after each colour change. Cleared when the panel hides, so it only applies to the
    /// object the panel was opened for.
    /// </summary>
    public Action onColor;

    private IColorable colorableObject;
    private IColorable[] additionalColorableObjects;
    private Color currentColor = Color.white;
    private bool updatingSliders;

    private Slider redSlider;
    private Slider greenSlider;
    private Slider blueSlider;
    private Image colorPreviewImage;
    private RectTransform rect;
    private Vector3 canvasPosition;

    public Color CurrentColor => currentColor;

    private void Awake()
    {
        Instance = this;
        rect = GetComponent<RectTransform>();
        canvasPosition = rect.position;

        colorPreviewImage = transform.Find("ColorPreview").GetComponent<Image>();
        redSlider = transform.Find("RedSlider").GetComponent<Slider>();
        greenSlider = transform.Find("GreenSlider").GetComponent<Slider>();
        blueSlider = transform.Find("BlueSlider").GetComponent<Slider>();
        redSlider.onValueChanged.AddListener((float value) => SetColorFromSliders());
        greenSlider.onValueChanged.AddListener((float value) => SetColorFromSliders());
        blueSlider.onValueChanged.AddListener((float value) => SetColorFromSliders());

        transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(HidePanel);

        Utils.AttemptEnableDisableGameObject(gameObject, false);
    }

    /// <summary>
    /// Opens the panel for colorableObject. Opened in the world, the panel is placed at the object's
    /// position on screen; otherwise it keeps its place on the canvas. additionalColorableObjects,
    /// e.g. the variations of a build item, are coloured along with it.
    /// </summary>
    public void ShowPanel(IColorable colorableObject, bool loadPanelInWorld, IColorable[] additionalColorableObjects = null)
    {
        this.colorableObject = colorableObject;
        this.additionalColorableObjects = additionalColorableObjects;
        onColor = null;

        rect.position = loadPanelInWorld && colorableObject != null ? Utils.ConvertWorldPointToScreen(colorableObject.Position) : canvasPosition;

        isDisplayed = true;
        Utils.AttemptEnableDisableGameObject(gameObject, true);

        // The picker starts from the object's own colour.
        SetDisplayedColor(colorableObject != null ? colorableObject.GetFirstColorableSpriteColor() : currentColor);
    }

    public void HidePanel()
    {
        isDisplayed = false;
        colorableObject = null;
        additionalColorableObjects = null;
        onColor = null;
        Utils.AttemptEnableDisableGameObject(gameObject, false);
    }

    /// <summary>
    /// Sets the chosen colour and applies it to the loaded objects.
    /// </summary>
    public void SetColor(Color color)
    {
        SetDisplayedColor(color);
        ApplyColor();
    }

    /// <summary>
    /// Paints a clicked vehicle with the chosen colour.
    /// </summary>
    public void ColorVehicle(VehicleController vehicle)
    {
        vehicle.ColorObject(currentColor);
        onColor?.Invoke();
    }

    private void SetColorFromSliders()
    {
        // Moving the sliders from code must not apply the colour again.
        if (updatingSliders)
        {
            return;
        }

        currentColor = new Color(redSlider.value, greenSlider.value, blueSlider.value, 1f);
        colorPreviewImage.color = currentColor;
        ApplyColor();
    }

    private void SetDisplayedColor(Color color)
    {
        // Colours are always opaque, as the preset swatches are.
        currentColor = new Color(color.r, color.g, color.b, 1f);
        colorPreviewImage.color = currentColor;

        updatingSliders = true;
        redSlider.value = currentColor.r;
        greenSlider.value = currentColor.g;
        blueSlider.value = currentColor.b;
        updatingSliders = false;
    }

    private void ApplyColor()
    {
        if (colorableObject == null)
        {
            return;
        }

        colorableObject.ColorObject(currentColor);
        if (additionalColorableObjects != null)
        {
            for (int i = 0; i < additionalColorableObjects.Length; i++)
            {
                additionalColorableObjects[i].ColorObject(currentColor);
            }
        }
        onColor?.Invoke();
    }
}
