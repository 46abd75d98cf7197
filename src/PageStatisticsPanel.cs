/*
 * Base class for paged statistics panels. Page 0 is the all-areas view and every other page
 * selects a TerminalArea. Subclasses call base.UpdatePanel for the page label, then fill in values
 * for CurrentPage. The panel refreshes every five game minutes, but only while isDisplayed is set.
 */
using System;
using TMPro;
using UnityEngine;

public class PageStatisticsPanel : MonoBehaviour, IObserverFiveMinutesTime, IPageShifter
{
	public bool isDisplayed = false;

	public PageShifterComponent<PageStatisticsPanel> pageShifter;

	public int CurrentPage { get; set; }

	public virtual void Initialize()
	{
		Singleton<TimeController>.Instance.Subscribe(this);
		// The page shifter calls UpdatePanel back when the page changes.
		pageShifter = new PageShifterComponent<PageStatisticsPanel>(transform.Find("PageShifter"), UpdatePanel, this);
	}

	public void NotifyFiveMinutesHasPassed()
	{
		if (!isDisplayed)
		{
			return;
		}
		UpdatePanel();
	}

	public virtual void UpdatePanel()
	{
		// Sets the page range from the area count, then labels the page. If no area has the
		// current page's id and the page equals the count, the page moves forward one step.
		// Example: with 3 areas and no area 3, page 3 becomes page 4.
		pageShifter.UpdateCycle(AreaManager<TerminalArea>.AreaCount);

		if (CurrentPage == 0)
		{
			pageShifter.SetText(LocalizationManager.GetLocalizedValue("generic.key.all")); return;
		}
		else if (AreaManager<TerminalArea>.TryGetArea(CurrentPage, out var area))
		{
			pageShifter.SetText(area.ToString()); return;
		}
		else if (CurrentPage == AreaManager<TerminalArea>.AreaCount)
		{
			CurrentPage += 1;
			if (AreaManager<TerminalArea>.TryGetArea(CurrentPage, out var sndArea))
			{
				pageShifter.SetText(sndArea.ToString());
			}
		}
	}
}
