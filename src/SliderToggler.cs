/*
 * Sets the attached Slider's interactable state, fetching the Slider on first use so Toggle works
 * even before Awake has run.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
public class SliderToggler : MonoBehaviour, IToggleable
{
    Slider currentSlider;
    bool initialized = false;

    // initialize independently to call Toggle before any Awake/Init cycle
    private void Awake()
    {
        currentSlider = GetComponent<Slider>();
        initialized = true;
    }

    public void Toggle(bool value)
    {
        if(!initialized)
            Awake();

        currentSlider.interactable = value;
    }
}
