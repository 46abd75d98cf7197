/*
 * Drives a panel of need bars and an optional productivity bar. Awake finds each enabled part by
 * child name and wraps it, giving every bar background the configured color. The use flags must be
 * set before Awake, and the named children must exist. SetNeeds shows the panel and pushes each
 * value. Hunger and fun bars fill only once their franchise project is complete; otherwise they
 * are greyed out. SetProductivity scales both productivity values into their sliders and colors
 * the bar by thresholds.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PersonNeedsUI : MonoBehaviour
{
    public bool useBladder = true;
    public bool useHunger = true;
    public bool useEnergy = true;
    public bool useFun = true;
    public bool useTextOnBladder = true;
    public bool useTextOnHunger = true;
    public bool useTextOnEnergy = true;
    public bool useTextOnFun = true;
    public bool useProductivity = false;
    public Enums.Colors backgroundColor;

    /// <summary>
    /// Null for any need whose use flag was false at Awake. SetNeeds checks the same flags before
    /// using them.
    /// </summary>
    private NeedSlider bladder, hunger, energy, fun;
    private Slider productivitySlider, modifiedProductivitySlider;
    private Image productivityFillImage, productivityIcon;

    private void Awake()
    {
        var color = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBasedOnEnum(backgroundColor);

        if (useBladder)
            bladder = new NeedSlider(transform.Find("Bladder"), color, useTextOnBladder);
        if (useHunger)
            hunger = new NeedSlider(transform.Find("Hunger"), color, useTextOnHunger);
        if (useEnergy)
            energy = new NeedSlider(transform.Find("Energy"), color, useTextOnEnergy);
        if (useFun)
            fun = new NeedSlider(transform.Find("Fun"), color, useTextOnFun);

        if (useProductivity)
        {
            var productivityT = transform.Find("Productivity");

            productivitySlider = productivityT.Find("Slider").Find("ProductivitySlider").GetComponent<Slider>();
            productivityFillImage = productivityT.Find("Slider").Find("LeftFillArea/LeftFill").GetComponent<Image>();
            productivityIcon = productivityT.Find("Icon").GetComponent<Image>();
            modifiedProductivitySlider = productivityT.Find("Slider").Find("ModProductivitySlider").GetComponent<Slider>();

            productivityT.Find("Slider").Find("Background").GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBasedOnEnum(backgroundColor);
        }
    }

    public void SetNeeds(Needs needs)
    {
        // A null needs object leaves the panel shown or hidden as it was.
        if (needs == null) return;

        Utils.AttemptEnableDisableGameObject(transform, true);

        if (useBladder) bladder.SetValue(needs.Bladder);
        if (useEnergy) energy.SetValue(needs.Energy);
        if (useHunger)
        {
            // The hunger bar stays greyed out until the franchise restaurants project is complete,
            // whatever the hunger value.
            if (Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.FranchiseRestaurants))
                hunger.SetValue(needs.Hunger);
            else hunger.DisableSlider();
        }
        if (useFun)
        {
            // The fun bar is gated the same way, by the franchise shops project.
            if (Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.FranchiseShops))
                fun.SetValue(needs.Fun);
            else fun.DisableSlider();
        }
    }

    public void DisableNeeds()
    {
        Utils.AttemptEnableDisableGameObject(transform, false);
    }

    public void SetProductivity(float productivity, float modifiedProductivity)
    {
        // Both raw values are divided by 3 before clamping. For example, productivity 1.5 becomes
        // 0.5 and 0.6 becomes 0.2.
        productivitySlider.value = Utils.ClampMin(productivity / 3f, 0.1f);
        modifiedProductivitySlider.value = Utils.ClampMin(modifiedProductivity / 3f, 0.1f);

        Color color;

        // The color depends only on unmodified productivity. Up to 1.05 is light red, above that
        // up to 1.5 is orange, and above 1.5 is light green. For example, 1.2 is orange.
        if (productivity <= 1.05f) color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
        else if (productivity > 1.05f && productivity <= 1.5f) color = SingletonNonDestroy<DataPlaceholderColors>.Instance.orange;
        else color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;

        productivityFillImage.color = color;
        productivityIcon.color = productivityFillImage.color;
    }

    /// <summary>
    /// Wraps one need's child object: its Slider, the image under Fill Area, its Icon, and the
    /// first text in the subtree.
    /// </summary>
    internal class NeedSlider
    {
        private readonly Slider slider;
        private readonly Image fillImage;
        private readonly Image icon;
        private readonly TextMeshProUGUI valueText;
        private readonly bool useText;

        public NeedSlider(Transform root, Color backgroundColor, bool useText)
        {
            this.useText = useText;

            slider = root.Find("Slider").GetComponent<Slider>();
            fillImage = root.Find("Slider").Find("Fill Area").GetComponentInChildren<Image>();
            icon = root.Find("Icon").GetComponent<Image>();
            // Includes inactive objects, so a hidden text component is still found.
            valueText = root.GetComponentInChildren<TextMeshProUGUI>(true);

            slider.transform.Find("Background").GetComponent<Image>().color = backgroundColor;

            if (slider == null || fillImage == null || icon == null || valueText == null)
                Debug.Log("Missing connections in needs slider!");
        }

        public void SetValue(float value)
        {
            slider.value = Utils.ClampMin(value, 0.1f);

            // The color comes from the unclamped value, and the icon copies it so both always
            // match.
            fillImage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetLightColorBasedOnSatisfactionValue(value);
            icon.color = fillImage.color;
            // P0 shows a whole-number percentage, so 0.456 becomes 46 percent.
            valueText.text = useText ? value.ToString("P0") : "";
        }

        public void DisableSlider()
        {
            // The disabled look is grey at 0.75 opacity with a full bar and no text, so the bar
            // reads as unavailable rather than empty.
            icon.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGray.Opacity(0.75f);
            fillImage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGray.Opacity(0.75f);
            slider.value = 1f;
            valueText.text = "";
        }
    }
}
