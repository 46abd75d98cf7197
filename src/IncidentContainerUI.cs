/*
 * Shows one incident as a clickable tile with an icon, a status-colored background and a duration,
 * and clicking it opens the investigation panel. SetContainerValues binds an incident and shows
 * the tile. UpdateContainerValues is called again with the current time to refresh it, and
 * ResetContainerValues hides and clears it. IsAvailable tells a caller whether the tile may be
 * rebound.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class IncidentContainerUI : MonoBehaviour
{
  public bool isDisplayed;
  private Incident currentIncident;
  private CanvasGroup canvasGroup;
  private Image background;
  private Image icon;
  private TextMeshProUGUI durationText;
  private Button button;

  public void Initialize()
  {
    this.canvasGroup = this.transform.GetComponent<CanvasGroup>();
    this.background = this.transform.GetComponent<Image>();
    this.icon = this.transform.Find("Icon").GetComponent<Image>();
    this.durationText = this.transform.Find("DurationText").GetComponent<TextMeshProUGUI>();
    this.button = this.transform.GetComponent<Button>();
    // The lambda reads currentIncident at click time, so it opens whichever incident is bound
    // then.
    this.button.onClick.AddListener((UnityAction) (() => Singleton<InvestigationPanelUI>.Instance.TryLoadPanel(this.currentIncident)));
    this.ResetContainerValues();
  }

  public void ShowHide(bool status)
  {
    this.isDisplayed = status;
    this.gameObject.SetActive(status);
  }

  public void UpdateContainerValues(DateTime currentContinuousTime)
  {
    if (this.currentIncident == null)
    {
      this.ResetContainerValues();
    }
    else
    {
      bool isResolved = this.currentIncident.IsResolved;
      // Resolved incidents are drawn at half opacity. The background is green when completed,
      // orange while resolution is in progress, and light red otherwise.
      this.canvasGroup.alpha = isResolved ? 0.5f : 1f;
      this.background.color = this.currentIncident.IsCompleted ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : (this.currentIncident.ResolvementInProgress ? SingletonNonDestroy<DataPlaceholderColors>.Instance.orange : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
      // This replaces the icon set in SetContainerValues, so the IncidentController icon is the
      // one that ends up shown.
      this.icon.sprite = Singleton<IncidentController>.Instance.GetIncidentIcon(this.currentIncident.type);
      // Once resolved, the stored Duration is shown. Otherwise the elapsed time since the start is
      // shown, so an incident that started at 10:00 shows 45 minutes at 10:45.
      this.durationText.text = Singleton<TimeController>.Instance.GetTimeSpanAsWorldTimeSpanString(isResolved ? this.currentIncident.Duration : currentContinuousTime - this.currentIncident.StartTime.Time);
    }
  }

  /// <summary>
  /// This is a reference comparison, not a value comparison.
  /// </summary>
  public bool IncidentsMatch(Incident incident) => (object) this.currentIncident == (object) incident;

  public bool IsAvailable()
  {
    // A tile counts as free when it is hidden, empty, or holds a resolved incident. A visible
    // resolved tile can therefore be taken over.
    return !this.isDisplayed || this.currentIncident == null || this.currentIncident.IsResolved;
  }

  public void SetContainerValues(Incident incident)
  {
    this.currentIncident = incident;
    this.icon.sprite = SingletonNonDestroy<DataPlaceholderUI>.Instance.GetIncidentTypeIcon(incident.type);
    this.UpdateContainerValues(Singleton<TimeController>.Instance.GetCurrentContinuousTime());
    this.ShowHide(true);
  }

  public void ResetContainerValues()
  {
    this.ShowHide(false);
    this.currentIncident = null;
    this.icon.sprite = null;
    this.durationText.text = "";
  }
}
