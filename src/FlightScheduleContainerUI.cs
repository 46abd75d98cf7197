/*
 * Fills one row of a flight schedule board with a flight's number, destination, gate, time and
 * status. Initialize caches the five named child labels and must run before SetText, which writes
 * to them. Every field except status uses one fixed palette color, while status takes the color
 * the caller passes in.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FlightScheduleContainerUI : MonoBehaviour
{
  public Enums.TravelDirection flightDirection;
  private TextMeshProUGUI flightNbrText;
  private TextMeshProUGUI destinationText;
  private TextMeshProUGUI gateText;
  private TextMeshProUGUI timeText;
  private TextMeshProUGUI statusText;
  public string flightRef;

  public void Initialize()
  {
    this.flightNbrText = this.transform.Find("FlightNbrText").GetComponent<TextMeshProUGUI>();
    this.destinationText = this.transform.Find("DestinationText").GetComponent<TextMeshProUGUI>();
    this.gateText = this.transform.Find("GateText").GetComponent<TextMeshProUGUI>();
    this.timeText = this.transform.Find("TimeText").GetComponent<TextMeshProUGUI>();
    this.statusText = this.transform.Find("StatusText").GetComponent<TextMeshProUGUI>();
  }

  public void SetText(
    string flightNbr,
    string destination,
    string gate,
    System.DateTime dateTime,
    string status,
    Color statusColor)
  {
    Color color = SingletonNonDestroy<DataPlaceholderColors>.Instance.orange;
    this.flightNbrText.text = flightNbr;
    this.flightNbrText.color = color;
    this.destinationText.text = destination;
    this.destinationText.color = color;
    this.gateText.text = gate;
    this.gateText.color = color;
    // The time string is built with the AM/PM game setting as it stands when SetText runs, so a
    // later change to that setting needs another SetText call to show.
    this.timeText.text = Utils.GetTimeBasedOnUnitSystem(dateTime, GameSettingManager.AmPM, false);
    this.timeText.color = color;
    this.statusText.text = status;
    this.statusText.color = statusColor;
  }
}
