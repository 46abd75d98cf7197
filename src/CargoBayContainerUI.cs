/*
 * Shows one flight row on a cargo bay board. Initialize colours the container dark blue, caches
 * three text fields by child name and gives them fixed colours. It must run before
 * SetContainerValues, which writes the upper-cased flight number, the direction and the status as
 * given, then resets the scale to one.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// RequireComponent keeps an Image on this object, so the GetComponent&lt;Image&gt; call in
/// Initialize has one to colour.
/// </summary>
[RequireComponent(typeof(Image))]
public class CargoBayContainerUI : MonoBehaviour
{

    TextMeshProUGUI flightNbrText;
    TextMeshProUGUI directionText;
    TextMeshProUGUI statusText;

    public void Initialize()
    {
        // set color
        this.GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.darkBlue;

        flightNbrText = base.transform.Find("FlightNbrText").GetComponent<TextMeshProUGUI>();
        flightNbrText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.orange;
        directionText = base.transform.Find("DirectionText").GetComponent<TextMeshProUGUI>();
        directionText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.orange;
        statusText = base.transform.Find("StatusText").GetComponent<TextMeshProUGUI>();
        statusText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.green;
    }

    public void SetContainerValues(string flightNbr, string direction, string status)
    {
        flightNbrText.text = flightNbr.ToUpper();
        directionText.text = direction;
        statusText.text = status;

        this.transform.localScale = Vector3.one;

    }
}
