/*
 * Runs the object panel for a bird strike prevention controller. Initialize caches the radius
 * slider, six radar bars and two value texts from the panel hierarchy, so it must run before
 * LoadPanel or any slider callback. LoadPanel stores the controller behind a closure, shows its
 * radius, and syncs the slider and readouts to it. Slider moves go through ApplyRadius, which sets
 * the radius on every multi-selected controller, or else on the stored one, and then refreshes the
 * bars and texts. HidePanel and SetMultipleSelectionUI clear connection lines and stop or show
 * radius animations.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BirdStrikePreventionUI : MonoBehaviour, IObjectPanel<BirdStrikePreventionController>
{
    /// <summary>
    /// LoadPanel sets this. HidePanel, ObjectExistsInWorld, SetMultipleSelectionUI and the slider
    /// callback all invoke it, so they need LoadPanel to have run first.
    /// </summary>
    Func<BirdStrikePreventionController> getBirdStrikeController;

    GenericSlider radiusSlider;
    TextMeshProUGUI powerValueText;
    TextMeshProUGUI operationCostValueText;
    Image[] bars;

    public void Initialize()
    {
        Transform dataDisplay = transform.Find("DataDisplay");
        radiusSlider = dataDisplay.GetComponentInChildren<GenericSlider>(true);
        // The lambda calls getBirdStrikeController only when the slider moves, so it acts on
        // whichever controller LoadPanel stored last, not on one captured at Initialize time.
        radiusSlider.SetSlider(0.5f, value => ApplyRadius(value, getBirdStrikeController()), 20, 0, 1);

        Transform radarDisplay = dataDisplay.Find("RadarDisplay");

        // Bars are stored in left/right pairs from small to large, so SetColorBars lighting the
        // first N entries lights whole pairs from the smallest outward.
        bars = new Image[6];
        bars[0] = radarDisplay.Find("Bars Left/Small Bar").GetComponent<Image>();
        bars[1] = radarDisplay.Find("Bars Right/Small Bar").GetComponent<Image>();

        bars[2] = radarDisplay.Find("Bars Left/Medium Bar").GetComponent<Image>();
        bars[3] = radarDisplay.Find("Bars Right/Medium Bar").GetComponent<Image>();

        bars[4] = radarDisplay.Find("Bars Left/Large Bar").GetComponent<Image>();
        bars[5] = radarDisplay.Find("Bars Right/Large Bar").GetComponent<Image>();

        powerValueText = dataDisplay.Find("PowerRow/PowerValueText").GetComponent<TextMeshProUGUI>();
        operationCostValueText = dataDisplay.Find("OperationCost/OperationCostValueText").GetComponent<TextMeshProUGUI>();
    }

    public void LoadPanel(BirdStrikePreventionController birdStrikeController)
    {
        getBirdStrikeController = () => birdStrikeController;

        birdStrikeController.ShowRadius();

        radiusSlider.SetSliderValue(birdStrikeController.NormalizedRadius, true);

        LoadButtonsAndMessages(birdStrikeController);

        Utils.AttemptEnableDisableGameObject(gameObject, true);
    }

    public void HidePanel()
    {
        Singleton<ConnectionLineController>.Instance.DestroyAllConnectionLines();

        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out BirdStrikePreventionController[] birdStrikeControllers))
        {
            for (int i = 0; i < birdStrikeControllers.Length; i++)
            {
                birdStrikeControllers[i].StopAnimation();
            }
        }
        else
        {
            getBirdStrikeController().StopAnimation();
        }
    }

    public void LoadButtonsAndMessages(BirdStrikePreventionController birdStrikeController)
    {
        // The "0" format drops decimals, so a power of 12.6 shows as "13 W".
        powerValueText.text = birdStrikeController.Power.ToString("0") + " W";
        operationCostValueText.text = Utils.GetCurrencyFormat(birdStrikeController.OperationsCost, "C0");

        SetColorBars(birdStrikeController.NormalizedRadius);
    }

    public bool ObjectExistsInWorld()
    {
        // The null check short-circuits, so the lookup by ReferenceID runs only for an existing
        // controller.
        return getBirdStrikeController() != null && Singleton<BuildingController>.Instance.DoesObjectExistByReferenceID(getBirdStrikeController().ReferenceID, false, false);
    }

    public void UpdatePanel()
    {
        //Not required. Updates automatically when value changed.
    }

    private void ApplyRadius(float value, BirdStrikePreventionController birdStrikeController)
    {
        Singleton<ConnectionLineController>.Instance.DestroyAllConnectionLines();

        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out BirdStrikePreventionController[] birdStrikeControllers))
        {
            for (int i = 0; i < birdStrikeControllers.Length; i++)
            {
                birdStrikeControllers[i].SetRadius(value);
                birdStrikeControllers[i].ShowRadius();
            }
        }
        else
        {
            birdStrikeController.SetRadius(value);
            birdStrikeController.ShowRadius();
        }

        // Colours follow the slider value just applied, not a value read back from a controller.
        SetColorBars(value);

        // The texts reflect only the panel's own controller, even when several are selected.
        LoadButtonsAndMessages(birdStrikeController);
    }

    public void SetMultipleSelectionUI()
    {
        Singleton<ConnectionLineController>.Instance.DestroyAllConnectionLines();
        getBirdStrikeController().StopAnimation();

        if(Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out BirdStrikePreventionController[] birdStrikeControllers))
        {
            for (int i = 0; i < birdStrikeControllers.Length; i++)
            {
                birdStrikeControllers[i].ShowRadius();
            }
        }
    }

    /// <summary>
    /// The value maps to lit bars in steps: 0.8 or more lights all 6, 0.4 or more lights 4, 0.01 or
    /// more lights 2, and anything lower lights none. For example, 0.5 gives 4, so bars 0 to 3
    /// (small and medium pairs) turn light green and bars 4 and 5 turn dark gray.
    /// </summary>
    private void SetColorBars(float value)
    {
        int difference;

        if (value >= 0.8f) difference = 6;
        else if (value >= 0.4f) difference = 4;
        else if (value >= 0.01f) difference = 2;
        else difference = 0;

        for (int i = 0; i < difference; i++)
        {
            bars[i].color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
        }

        for (int i = difference; i < bars.Length; i++)
        {
            bars[i].color = SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGray;
        }
    }
}
