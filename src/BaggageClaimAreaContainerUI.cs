/*
 * Shows one arriving flight's row on a baggage claim board. Initialize caches four child
 * components by name and sets their fixed colours, so it must run before SetContainerValues, which
 * writes the flight number, a short upper-case origin, a time and a status icon.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BaggageClaimAreaContainerUI : MonoBehaviour
{
    private TextMeshProUGUI arrivalFlightNbrText;
    private TextMeshProUGUI fromText;
    private TextMeshProUGUI timeLeftText;
    private Image statusIconImage;

    public void Initialize()
    {
        arrivalFlightNbrText = base.transform.Find("ArrivalFlightNbrText").GetComponent<TextMeshProUGUI>();
        fromText = base.transform.Find("FromText").GetComponent<TextMeshProUGUI>();
        timeLeftText = base.transform.Find("TimeLeftText").GetComponent<TextMeshProUGUI>();
        statusIconImage = base.transform.Find("StatusIcon").GetComponent<Image>();

        arrivalFlightNbrText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.orange;
        fromText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.orange;
        timeLeftText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
    }

    public void SetContainerValues(string flightNbr, string from, Sprite statusIcon, DateTime arrivalTime)
    {
        arrivalFlightNbrText.text = flightNbr.ToUpper();
        // A null or empty origin shows "N/A". Otherwise the text goes through SafeSubstring from
        // index 0 with length 3 and is upper-cased, so "london" would read "LON".
        fromText.text = !string.IsNullOrEmpty(from) ? Utils.SafeSubstring(from, 0, 3).ToUpper() : "N/A";
        // The displayed time is arrival plus 30 minutes, so a 14:10 arrival shows 14:40, formatted
        // with the AmPM setting.
        timeLeftText.text = Utils.GetTimeBasedOnUnitSystem(arrivalTime.AddMinutes(30), GameSettingManager.AmPM, false);
        statusIconImage.sprite = statusIcon;

        base.transform.localScale = Vector3.one;
    }
}
