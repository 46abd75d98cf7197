/*
 * Fills one row of a check-in schedule from a flight: departure flight number, destination IATA
 * code, the check-in opening time and a coloured status. It finds its child text fields by name on
 * every call rather than caching them.
 */
using System;
using TMPro;
using UnityEngine;

public class CheckInScheduleContainerUI : MonoBehaviour
{

    public void SetContainer(CommercialFlightModel flight)
    {
        base.transform.Find("FlightNbrText").GetComponent<TextMeshProUGUI>().text = flight.departureFlightNbr;
        base.transform.Find("DestinationText").GetComponent<TextMeshProUGUI>().text = flight.departureRoute.ToAirport.airportIATACode;
        // "HH:mm" is a fixed 24-hour format; the AmPM setting used elsewhere is not applied here.
        base.transform.Find("TimeText").GetComponent<TextMeshProUGUI>().text = flight.CheckInOpenTime.ToString("HH:mm");
        
        TextMeshProUGUI checkInStatus = base.transform.Find("StatusText").GetComponent<TextMeshProUGUI>();

        // This is negative once the close time has passed: a close at 10:00 with the current time
        // at 10:05 gives -5 minutes.
        TimeSpan timeLeftToClose = flight.CheckInCloseTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime();

        if (!flight.isCheckingIn)
        {
            checkInStatus.text = LocalizationManager.GetLocalizedValue("RunwayUI.cs.key.29");
            checkInStatus.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
        }
        else if (flight.isCheckingIn)
        {
            checkInStatus.text = LocalizationManager.GetLocalizedValue("RunwayUI.cs.key.28");
            checkInStatus.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;

        }

        // A flight that is still flagged as checking in after its close time gets a third status
        // in yellow, which replaces the green one set above.
        if(timeLeftToClose.TotalMinutes < 0 && flight.isCheckingIn)
        {
            checkInStatus.text = LocalizationManager.GetLocalizedValue("AirTrafficController.cs.key.44");
            checkInStatus.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow;
        }

        this.transform.localScale = Vector3.one;
    }
}
