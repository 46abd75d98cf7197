using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Action = System.Action;
using Component = UnityEngine.Component;
using DateTime = System.DateTime;
using Enum = System.Enum;
using EventSystem = UnityEngine.EventSystems.EventSystem;
using HideInInspector = UnityEngine.HideInInspector;
using KeyCode = UnityEngine.KeyCode;
using MonoBehaviour = UnityEngine.MonoBehaviour;
using Object = UnityEngine.Object;
using PointerEventData = UnityEngine.EventSystems.PointerEventData;
using Random = UnityEngine.Random;
using Short = System.Int16;
using Slider = UnityEngine.UI.Slider;
using String = System.String;
using StringComparison = System.StringComparison;
using StringSplitOptions = System.StringSplitOptions;
using TimeSpan = System.TimeSpan;
using Type = System.Type;
using UI = UnityEngine.UI;
using UInt16 = System.UInt16;
using WaitForSeconds = UnityEngine.WaitForSeconds;
using WaitForSecondsRealtime = UnityEngine.WaitForSecondsRealtime;


public class TimeController : Singleton<TimeController>
{
	public static bool IsDay
	{
		get
		{
			Enums.DayState currentDayState = Singleton<TimeController>.Instance.GetCurrentDayState();
			return currentDayState == Enums.DayState.Morning || currentDayState == Enums.DayState.Forenoon || currentDayState == Enums.DayState.Noon || currentDayState == Enums.DayState.Afternoon;
		}
	}

	public static bool IsNight
	{
		get
		{
			Enums.DayState currentDayState = Singleton<TimeController>.Instance.GetCurrentDayState();
			return currentDayState == Enums.DayState.Evening || currentDayState == Enums.DayState.Night;
		}
	}

	private void Awake()
	{
		base.Awake();
	}

	public void InitializeTime()
	{
		WorldTime time = new WorldTime(new DateTime(this.yearIndex, this.monthIndex, this.dayIndex, this.hourIndex, this.minuteIndex, 0), 1, 1);
		this.worldTimeData = new WorldTimeData(time);
		this.currentWorldTime = new WorldTime(this.worldTimeData.worldTime.Time, this.worldTimeData.worldTime.Year, this.worldTimeData.worldTime.Day);
		this.currentWorldTimeSpan = new TimeSpan(this.worldTimeData.worldTime.Time.Hour, this.worldTimeData.worldTime.Time.Minute, this.worldTimeData.worldTime.Time.Second);
		this.currentSpeed = 1f;
		this.enableTimeAdvancement = true;
		base.StartCoroutine(this.CountInGameMinutes());
		base.StartCoroutine(this.TimeUpdater());
	}

	public void Update()
	{
		// The counts are copied into public fields every frame, even while paused, so list sizes
		// can be watched in the inspector.
		this.observerMinutesInstantCount = this.observerMinutesInstant.Count;
		this.observerMinutesCount = this.observerMinutes.Count;
		this.observerFiveMinutesCount = this.observerFiveMinutes.Count;
		this.observerQuarterCount = this.observerQuarters.Count;
		this.observerHalfHourCount = this.observerHalfHours.Count;
		this.observerHoursCount = this.observerHours.Count;
		this.observerDaysCount = this.observerDays.Count;
		this.observerYearsCount = this.observerYears.Count;
		this.queuedTimedObserversCount = this.queuedTimedObservers.Count;
		if (!this.enableTimeAdvancement)
		{
			return;
		}
		this.timeHasChanged = false;
		this.gameTimeCounter += Time.deltaTime;
		// One in-game minute passes once more than 2.1 seconds of scaled frame time have built up,
		// so the clock rate follows Time.timeScale: at speed 3 a minute takes about 0.7 real
		// seconds, at 100 about 0.02. The counter is reset to zero, not reduced by 2.1, so any
		// overshoot in that frame is dropped.
		if (this.gameTimeCounter > 2.1f)
		{
			this.minuteIndex++;
			this.gameTimeCounter = 0f;
			this.timeHasChanged = true;
			this.UpdateMinutesInstant();
			this.UpdateTimeObservers(Enums.TimeUnit.Minute);
			// At minute 15 or 45 the five-minute observers are queued from the quarter branch, and
			// at minute 30 from the half-hour branch, so each of those minutes queues five-minute
			// observers exactly once alongside the larger units.
			bool isQuarter = this.minuteIndex == 15 || this.minuteIndex == 45;
			bool isHalfHour = this.minuteIndex == 30;
			bool isFiveMinutes = this.minuteIndex == 5 || this.minuteIndex == 10 || this.minuteIndex == 20 || this.minuteIndex == 25 || this.minuteIndex == 35 || this.minuteIndex == 40 || this.minuteIndex == 50 || this.minuteIndex == 55;
			if (isFiveMinutes)
			{
				this.UpdateTimeObservers(Enums.TimeUnit.FiveMinute);
			}
			if (isQuarter)
			{
				this.UpdateTimeObservers(Enums.TimeUnit.FiveMinute);
				this.UpdateTimeObservers(Enums.TimeUnit.Quarter);
			}
			if (isHalfHour)
			{
				this.UpdateTimeObservers(Enums.TimeUnit.FiveMinute);
				this.UpdateTimeObservers(Enums.TimeUnit.Quarter);
				this.UpdateTimeObservers(Enums.TimeUnit.HalfHour);
			}
		}
		// This runs outside the minute branch, so the rollover is caught in the same frame the
		// sixtieth minute is counted. On the hour the quarter, half-hour and five-minute observers
		// are queued from here, since minute 0 is never matched by the checks above.
		if (this.minuteIndex > 59)
		{
			this.hourIndex++;
			this.minuteIndex = 0;
			this.UpdateHoursInstant();
			this.UpdateTimeObservers(Enums.TimeUnit.Hour);
			this.UpdateTimeObservers(Enums.TimeUnit.Quarter);
			this.UpdateTimeObservers(Enums.TimeUnit.HalfHour);
			this.UpdateTimeObservers(Enums.TimeUnit.FiveMinute);
		}
		// Day, month and year carry in turn; DaysInMonth covers leap years, so 28 February of a
		// leap year moves on to 29 February, not 1 March. Only Day observers are queued here; Year
		// observers are never queued by this method.
		if (this.hourIndex > 23)
		{
			this.dayIndex++;
			this.hourIndex = 0;
			this.worldTimeData.AdvanceTimeByOneDay();
			if (this.dayIndex > DateTime.DaysInMonth(this.yearIndex, this.monthIndex))
			{
				this.monthIndex++;
				this.dayIndex = 1;
				if (this.monthIndex > 12)
				{
					this.yearIndex++;
					this.monthIndex = 1;
				}
			}
			// The date changes without the minute branch running again, so the stored DateTime has
			// to be rebuilt here as well as below.
			this.SetWorldTime(this.yearIndex, this.monthIndex, this.dayIndex, this.hourIndex, this.minuteIndex, 0);
			this.UpdateTimeObservers(Enums.TimeUnit.Day);
		}
		// Only the index fields moved in the minute branch; this copies them into worldTimeData
		// and the cached WorldTime and TimeSpan that the getters return.
		if (this.timeHasChanged)
		{
			this.SetWorldTime(this.yearIndex, this.monthIndex, this.dayIndex, this.hourIndex, this.minuteIndex, 0);
			this.timeHasChanged = false;
		}
	}

	public void InvokeSkipToNextDay()
	{
		// Cleared before starting so a break request left over from an earlier speed change does
		// not end the new skip in its first frame.
		this.shouldBreakAdvance = false;
		base.StartCoroutine(this.SkipToNextDay());
	}

	public void BreakAdvancement()
	{
		this.shouldBreakAdvance = true;
	}

	/// <summary>
	/// Skips to 06:00 by running at speed 100 until the hour reads 6. It is refused in daytime,
	/// while any flight is being handled or while passengers are in the airport. Player input and
	/// camera movement are locked for the duration and always restored after the loop, including
	/// when the skip is cancelled.
	/// </summary>
	private IEnumerator SkipToNextDay()
	{
		Enums.DayState currentDayState = this.GetCurrentDayState();
        switch (currentDayState)
        {
            case Enums.DayState.Morning:
            case Enums.DayState.Forenoon:
            case Enums.DayState.Noon:
            case Enums.DayState.Afternoon:
                GameMessagePanelUI.Instance.ShowTextMiddle(LocalizationManager.GetLocalizedValue("TimeController.cs.key.0"), Color.white, true, 2f);
                yield break;
        }

        if (Singleton<StatisticsRepository>.Instance.nbrOfGAFlightsHandling > 0 || Singleton<StatisticsRepository>.Instance.nbrOfCommercialFlightsHandling > 0)
		{
			GameMessagePanelUI.Instance.ShowTextMiddle(LocalizationManager.GetLocalizedValue("TimeController.cs.key.1"), Color.white, true, 2f);
			yield break;
		}
		if (Singleton<StatisticsRepository>.Instance.nbrOfPassengersInAirport > 0)
		{
			GameMessagePanelUI.Instance.ShowTextMiddle(LocalizationManager.GetLocalizedValue("TimeController.cs.key.2"), Color.white, true, 2f);
			yield break;
		}
		bool startAdvancement = false;
		PlayerInputController.SetPlayerControlAllowed(false);
		Singleton<CameraController>.Instance.canMoveCamera = false;
		int hourToSkipTo = 6;
		// Only the hour of this DateTime matters; it formats the target time in the player's
		// chosen clock style for the message.
		string time = Utils.GetTimeBasedOnUnitSystem(new DateTime(1000, 10, 10, hourToSkipTo, 0, 0), GameSettingManager.AmPM, false);
		while (this.GetCurrentContinuousTime().Hour != hourToSkipTo)
		{
			GameMessagePanelUI.Instance.ShowTextMiddle(LocalizationManager.GetLocalizedValueVariables("TimeController.cs.key.3", new string[]
			{
				time
			}), Color.white, true, Color.black);
			this.isAdvancingTime = true;
			// The speed is set only on the first pass, so the loop does not reapply it every
			// frame.
			if (!startAdvancement)
			{
				this.currentSpeed = 100f;
				this.ChangeTime(this.currentSpeed);
				startAdvancement = true;
			}
			// Cancelled by Escape or by BreakAdvancement. The speed methods also set
			// shouldBreakAdvance, so picking another speed mid-skip ends the loop; the exit then
			// forces normal speed.
			if (Input.GetKeyDown(KeyCode.Escape) || this.shouldBreakAdvance)
			{
				this.shouldBreakAdvance = false;
				break;
			}
			yield return null;
		}
		GameMessagePanelUI.Instance.HidePanel();
		this.isAdvancingTime = false;
		PlayerInputController.SetPlayerControlAllowed(true);
		Singleton<CameraController>.Instance.canMoveCamera = true;
		this.NormalTime();
		yield break;
	}

	/// <summary>
	/// Counts real minutes with WaitForSecondsRealtime, so autosave timing ignores pause and game
	/// speed. Counting starts only after loading is complete. The interval is read on every check,
	/// so a changed setting takes effect without a restart; an interval of zero would make the
	/// modulo throw.
	/// </summary>
	private IEnumerator CountInGameMinutes()
	{
		int minutes = 0;
		while (!SaveLoadGameDataController.loadComplete)
		{
			yield return null;
		}
		for (;;)
		{
			yield return new WaitForSecondsRealtime(60f);
			minutes++;
			if (minutes % GameSettingManager.AutoSaveIntervalMinutes == 0)
			{
				Singleton<SaveLoadGameDataController>.Instance.AttemptAutoSave();
			}
		}
	}

	private void ChangeTime(float time)
	{
		Time.timeScale = time;
	}

	/// <summary>
	/// Remembers the running state when pausing and restores it when resuming. If the remembered
	/// state is itself Pause, for example before anything was recorded, resuming falls back to
	/// normal speed.
	/// </summary>
	public void TogglePauseTime()
	{
		if (this.GetCurrentTimeState() != Enums.TimeState.Pause)
		{
			this.pausedTimeState = this.GetCurrentTimeState();
			this.StopTime();
			return;
		}
		if (this.pausedTimeState == Enums.TimeState.Pause)
		{
			this.pausedTimeState = Enums.TimeState.Normal;
		}
		this.SetTimeState(this.pausedTimeState);
	}

	private void SetTimeState(Enums.TimeState timeState)
	{
		switch (timeState)
		{
		default:
			return;
		case Enums.TimeState.Pause:
			this.StopTime();
			return;
		case Enums.TimeState.Normal:
			this.NormalTime();
			return;
		case Enums.TimeState.Double:
			this.DoubleTime();
			return;
		case Enums.TimeState.Triple:
			this.TripleTime();
			return;
		}
	}

	public void StopTime()
	{
		this.currentSpeed = 0f;
		this.ChangeTime(this.currentSpeed);
		this.worldTimeData.timeState = Enums.TimeState.Pause;
		// The panel may not exist yet when this runs during setup, so UI calls are guarded here
		// and in NormalTime; the other speed methods call it unguarded.
		if (UIController.UIInitialized)
		{
			Singleton<InteractionPanelUI>.Instance.EnableDisableTimeTextZoomEffect(false);
			Singleton<InteractionPanelUI>.Instance.UpdateTimeButtonColors();
		}
		Singleton<WeatherController>.Instance.ResumePausePrecipitationEmission(false);
		Singleton<BeltAnimatorManager>.Instance.SetAnimationSpeedByTimeState(Enums.TimeState.Pause);
		PersonNeedUpdateSystem.ToggleUpdateNeeds(false);
		Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.PauseTime, false, 1f, 1f, false);
		Singleton<AudioController>.Instance.PauseUnpauseAudioSources(false);
	}

	/// <summary>
	/// HalfTime records the state as Normal, so a pause and resume from half speed comes back at
	/// full normal speed.
	/// </summary>
	public void HalfTime()
	{
		this.shouldBreakAdvance = true;
		this.currentSpeed = 0.5f;
		this.ChangeTime(this.currentSpeed);
		this.worldTimeData.timeState = Enums.TimeState.Normal;
		Singleton<InteractionPanelUI>.Instance.EnableDisableTimeTextZoomEffect(false);
		Singleton<InteractionPanelUI>.Instance.UpdateTimeButtonColors();
		Singleton<WeatherController>.Instance.ResumePausePrecipitationEmission(true);
		Singleton<BeltAnimatorManager>.Instance.SetAnimationSpeedByTimeState(Enums.TimeState.Normal);
		PersonNeedUpdateSystem.ToggleUpdateNeeds(true);
		Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.PauseTime, false, 1f, 1f, false);
		Singleton<AudioController>.Instance.PauseUnpauseAudioSources(false);
	}

	public void NormalTime()
	{
		this.shouldBreakAdvance = true;
		this.currentSpeed = 1f;
		this.ChangeTime(this.currentSpeed);
		this.worldTimeData.timeState = Enums.TimeState.Normal;
		if (UIController.UIInitialized)
		{
			Singleton<InteractionPanelUI>.Instance.EnableDisableTimeTextZoomEffect(false);
			Singleton<InteractionPanelUI>.Instance.UpdateTimeButtonColors();
		}
		Singleton<WeatherController>.Instance.ResumePausePrecipitationEmission(true);
		Singleton<BeltAnimatorManager>.Instance.SetAnimationSpeedByTimeState(Enums.TimeState.Normal);
		PersonNeedUpdateSystem.ToggleUpdateNeeds(true);
		Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.NormalTime, false, 1f, 1f, false);
		Singleton<AudioController>.Instance.PauseUnpauseAudioSources(true);
	}

	/// <summary>
	/// Despite the name, Double sets timeScale to 3, and TripleTime below sets 6.
	/// </summary>
	public void DoubleTime()
	{
		this.shouldBreakAdvance = true;
		this.currentSpeed = 3f;
		this.ChangeTime(this.currentSpeed);
		this.worldTimeData.timeState = Enums.TimeState.Double;
		Singleton<InteractionPanelUI>.Instance.EnableDisableTimeTextZoomEffect(true);
		Singleton<InteractionPanelUI>.Instance.UpdateTimeButtonColors();
		Singleton<WeatherController>.Instance.ResumePausePrecipitationEmission(true);
		Singleton<BeltAnimatorManager>.Instance.SetAnimationSpeedByTimeState(Enums.TimeState.Double);
		PersonNeedUpdateSystem.ToggleUpdateNeeds(true);
		Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.DoubleTime, false, 1f, 1f, false);
		Singleton<AudioController>.Instance.PauseUnpauseAudioSources(true);
	}

	public void TripleTime()
	{
		this.shouldBreakAdvance = true;
		this.currentSpeed = 6f;
		this.ChangeTime(this.currentSpeed);
		this.worldTimeData.timeState = Enums.TimeState.Triple;
		Singleton<InteractionPanelUI>.Instance.EnableDisableTimeTextZoomEffect(true);
		Singleton<InteractionPanelUI>.Instance.UpdateTimeButtonColors();
		Singleton<WeatherController>.Instance.ResumePausePrecipitationEmission(true);
		Singleton<BeltAnimatorManager>.Instance.SetAnimationSpeedByTimeState(Enums.TimeState.Triple);
		PersonNeedUpdateSystem.ToggleUpdateNeeds(true);
		Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.TripleTime, false, 1f, 1f, false);
		Singleton<AudioController>.Instance.PauseUnpauseAudioSources(true);
	}

	/// <summary>
	/// The secondIndex argument is ignored; seconds are always stored as 0. The DateTime
	/// constructor throws on out-of-range parts, for example hour 24 or day 31 in a 30-day month.
	/// </summary>
	private void SetWorldTime(int yearIndex, int monthIndex, int dayIndex, int hourIndex, int minuteIndex, int secondIndex)
	{
		this.yearIndex = yearIndex;
		this.monthIndex = monthIndex;
		this.dayIndex = dayIndex;
		this.hourIndex = hourIndex;
		this.minuteIndex = minuteIndex;
		this.worldTimeData.worldTime.Time = new DateTime(yearIndex, monthIndex, dayIndex, hourIndex, minuteIndex, 0);
		this.currentWorldTime = new WorldTime(this.worldTimeData.worldTime.Time, this.worldTimeData.worldTime.Year, this.worldTimeData.worldTime.Day);
		this.currentWorldTimeSpan = new TimeSpan(this.worldTimeData.worldTime.Time.Hour, this.worldTimeData.worldTime.Time.Minute, this.worldTimeData.worldTime.Time.Second);
	}

	/// <summary>
	/// Year and Day here are separate counters in WorldTime, not the calendar parts of Time.
	/// </summary>
	private void SetWorldDate(int year, int day)
	{
		this.worldTimeData.worldTime.Year = year;
		this.worldTimeData.worldTime.Day = day;
	}

	/// <summary>
	/// Keeps the current date and rebuilds weather and continuous job tasks so they match the
	/// jumped time.
	/// </summary>
	public void SetTime(int hourIndex, int minuteIndex)
	{
		this.SetWorldTime(this.yearIndex, this.monthIndex, this.dayIndex, hourIndex, minuteIndex, 0);
		this.ResetTimeDependencies();
	}

	public void SetDate(int yearIndex, int dayIndex)
	{
		this.worldTimeData.worldTime.Year = yearIndex;
		this.worldTimeData.worldTime.Day = dayIndex;
		this.ResetTimeDependencies();
	}

	/// <summary>
	/// Used when loading: adopts the saved data object itself, then syncs the index fields and
	/// cached copies to it so Update continues from the saved time.
	/// </summary>
	public void SetWorldTimeData(WorldTimeData worldTimeData)
	{
		this.worldTimeData = worldTimeData;
		this.SetWorldTime(worldTimeData.worldTime.Time.Year, worldTimeData.worldTime.Time.Month, worldTimeData.worldTime.Time.Day, worldTimeData.worldTime.Time.Hour, worldTimeData.worldTime.Time.Minute, 0);
		this.SetWorldDate(worldTimeData.worldTime.Year, worldTimeData.worldTime.Day);
	}

	public void SetDayState(Enums.DayState state)
	{
		this.timeWasManuallyChanged = true;
		switch (state)
		{
		default:
			return;
		case Enums.DayState.Morning:
			this.SetTime(6, 0);
			return;
		case Enums.DayState.Forenoon:
			this.SetTime(10, 0);
			return;
		case Enums.DayState.Noon:
			this.SetTime(12, 0);
			return;
		case Enums.DayState.Afternoon:
			this.SetTime(14, 0);
			return;
		case Enums.DayState.Evening:
			this.SetTime(18, 0);
			return;
		case Enums.DayState.Night:
			this.SetTime(22, 0);
			return;
		}
	}

	public DateTime GetCurrentContinuousTime()
	{
		return this.worldTimeData.worldTime.Time;
	}

	public TimeSpan GetCurrentContinuousTimeAsTimeSpan()
	{
		return this.currentWorldTimeSpan;
	}

	public DateTime GetTodaysContinuousTimeAtHourMinute(int inputHour, int inputMinute)
	{
		return new DateTime(this.yearIndex, this.monthIndex, this.dayIndex, inputHour, inputMinute, 0);
	}

	public WorldTime GetCurrentWorldTime()
	{
		return this.currentWorldTime;
	}

	/// <summary>
	/// Searches today and the next six days, so when today already matches it returns now, not a
	/// week ahead. Unspecified never matches and yields the current time.
	/// </summary>
	public DateTime GetNextPossibleDateBaseOnWeekday(Enums.Weekday day)
	{
		for (int i = 0; i < 7; i++)
		{
			if (this.GetWeekdayByDateTime(this.GetCurrentContinuousTime().AddDays((double)i)) == day)
			{
				return this.GetCurrentContinuousTime().AddDays((double)i);
			}
		}
		return this.GetCurrentContinuousTime();
	}

	public WorldTimeData GetWorldTimeData()
	{
		return this.worldTimeData;
	}

	public Enums.TimeState GetCurrentTimeState()
	{
		return this.worldTimeData.timeState;
	}

	public Enums.DayState GetCurrentDayState()
	{
		return Utils.GetDayStateFromDateTime(this.GetCurrentContinuousTime());
	}

	public Enums.DayState GetDayStateAtTime(DateTime time)
	{
		return Utils.GetDayStateFromDateTime(time);
	}

	public Enums.Season GetCurrentSeason()
	{
		return this.worldTimeData.season;
	}

	public bool CheckIfTimeIsSunrise(TimeSpan time)
	{
		return time.Hours >= 6 && time.Hours <= 8;
	}

	public bool CheckIfTimeIsDayTime(TimeSpan time)
	{
		// The day window runs from morning hour up to but not including night hour. The checks for
		// hours of 24 or more or below 0 never hold for the Hours of a TimeSpan under one day.
		return (time.Hours < Utils.nightTime.Hours || time.Hours >= 24) && (time.Hours < 0 || time.Hours >= Utils.morningTime.Hours);
	}

	public Enums.Weekday GetTodaysWeekday()
	{
		return this.GetWeekdayByDateTime(this.GetCurrentContinuousTime());
	}

	public Enums.Weekday GetWeekdayByDateTime(DateTime currentDay)
	{
		switch (currentDay.DayOfWeek)
		{
		case DayOfWeek.Sunday:
			return Enums.Weekday.Sunday;
		case DayOfWeek.Monday:
			return Enums.Weekday.Monday;
		case DayOfWeek.Tuesday:
			return Enums.Weekday.Tuesday;
		case DayOfWeek.Wednesday:
			return Enums.Weekday.Wednesday;
		case DayOfWeek.Thursday:
			return Enums.Weekday.Thursday;
		case DayOfWeek.Friday:
			return Enums.Weekday.Friday;
		case DayOfWeek.Saturday:
			return Enums.Weekday.Saturday;
		default:
			return Enums.Weekday.Unspecified;
		}
	}

	/// <summary>
	/// This index counts from Monday at 0, unlike DayOfWeek, which starts at Sunday.
	/// </summary>
	public Enums.Weekday GetWeekdayByDayIndex(int dayIndex)
	{
		switch (dayIndex)
		{
		case 0:
			return Enums.Weekday.Monday;
		case 1:
			return Enums.Weekday.Tuesday;
		case 2:
			return Enums.Weekday.Wednesday;
		case 3:
			return Enums.Weekday.Thursday;
		case 4:
			return Enums.Weekday.Friday;
		case 5:
			return Enums.Weekday.Saturday;
		case 6:
			return Enums.Weekday.Sunday;
		default:
			return Enums.Weekday.Unspecified;
		}
	}

	public int GetDayIndexByWeekdayType(Enums.Weekday weekday)
	{
		switch (weekday)
		{
		case Enums.Weekday.Monday:
			return 0;
		case Enums.Weekday.Tuesday:
			return 1;
		case Enums.Weekday.Wednesday:
			return 2;
		case Enums.Weekday.Thursday:
			return 3;
		case Enums.Weekday.Friday:
			return 4;
		case Enums.Weekday.Saturday:
			return 5;
		case Enums.Weekday.Sunday:
			return 6;
		default:
			return -1;
		}
	}

	public int GetTodaysIndex()
	{
		return this.GetDayIndexByWeekdayType(this.GetTodaysWeekday());
	}

	/// <summary>
	/// Builds up to length entries stepping from the given time; the entry for i = 0 is never
	/// added, so at most length - 1 strings come back. A step that throws, such as going past the
	/// DateTime range, ends the list early. The list is reversed, so when subtracting the earliest
	/// time comes first.
	/// </summary>
	public List<string> GetTimeStringsFromTimeWithInterval(WorldTime timeToProcess, Enums.TimeUnit timeUnit, int timeUnitInterval, Enums.OperatorType operatorType, int length)
	{
		bool breakLoop = false;
		WorldTime newWorldTime = new WorldTime(timeToProcess.Time, timeToProcess.year, timeToProcess.day);
		List<string> list = new List<string>();
		for (int i = 0; i < length; i++)
		{
			if (i > 0)
			{
				try
				{
					switch (timeUnit)
					{
					case Enums.TimeUnit.Second:
						switch (operatorType)
						{
						case Enums.OperatorType.Add:
							newWorldTime = newWorldTime.Add(new TimeSpan(0, 0, timeUnitInterval));
							break;
						case Enums.OperatorType.Subtract:
							newWorldTime = newWorldTime.Subtract(new TimeSpan(0, 0, timeUnitInterval));
							break;
						}
						break;
					case Enums.TimeUnit.Minute:
						switch (operatorType)
						{
						case Enums.OperatorType.Add:
							newWorldTime = newWorldTime.Add(new TimeSpan(0, timeUnitInterval, 0));
							break;
						case Enums.OperatorType.Subtract:
							newWorldTime = newWorldTime.Subtract(new TimeSpan(0, timeUnitInterval, 0));
							// After each minute step back, the time is rounded up to a multiple of
							// the interval, so labels land on whole steps.
							newWorldTime.Time = Utils.RoundUp(newWorldTime.Time, TimeSpan.FromMinutes((double)timeUnitInterval));
							break;
						}
						break;
					case Enums.TimeUnit.Hour:
						switch (operatorType)
						{
						case Enums.OperatorType.Add:
							newWorldTime = newWorldTime.Add(new TimeSpan(timeUnitInterval, 0, 0));
							break;
						case Enums.OperatorType.Subtract:
							newWorldTime = newWorldTime.Subtract(new TimeSpan(timeUnitInterval, 0, 0));
							break;
						}
						break;
					case Enums.TimeUnit.Day:
						switch (operatorType)
						{
						case Enums.OperatorType.Add:
							newWorldTime = newWorldTime.AddDays(timeUnitInterval);
							break;
						case Enums.OperatorType.Subtract:
							newWorldTime = newWorldTime.SubtractDays(timeUnitInterval);
							break;
						}
						break;
					case Enums.TimeUnit.Year:
						switch (operatorType)
						{
						case Enums.OperatorType.Add:
							newWorldTime = newWorldTime.AddYears(timeUnitInterval);
							break;
						case Enums.OperatorType.Subtract:
							newWorldTime = newWorldTime.SubtractYears(timeUnitInterval);
							break;
						}
						break;
					}
				}
				catch
				{
					breakLoop = true;
				}
				if (breakLoop)
				{
					break;
				}
				if (timeUnit == Enums.TimeUnit.Hour || timeUnit == Enums.TimeUnit.Minute || timeUnit == Enums.TimeUnit.Second)
				{
					list.Add(newWorldTime.FormattedTime);
				}
				else if (timeUnit == Enums.TimeUnit.Day || timeUnit == Enums.TimeUnit.Year)
				{
					list.Add(newWorldTime.ToShortDateString());
				}
			}
		}
		list.Reverse();
		return list;
	}

	public string GetTimeSpanAsWorldTimeSpanString(TimeSpan timeSpan)
	{
		// Days are floored from TotalDays, so 1 day 23 hours gives 01:23:00 rather than 02.
		return Math.Floor(timeSpan.TotalDays).ToString().PadLeft(2, '0') + ":" + timeSpan.Hours.ToString().PadLeft(2, '0') + ":" + timeSpan.Minutes.ToString().PadLeft(2, '0');
	}

	public string GetTimeSpanAsWorldTimeSpanLongString(TimeSpan timeSpan)
	{
		return Math.Floor(timeSpan.TotalDays) + LocalizationManager.GetLocalizedValue("TimeController.cs.key.4") + timeSpan.Hours + LocalizationManager.GetLocalizedValue("TimeController.cs.key.5") + timeSpan.Minutes + LocalizationManager.GetLocalizedValue("TimeController.cs.key.6");
	}

	/// <summary>
	/// Subscribing is idempotent: an observer already in a list is not added twice, so it is
	/// notified once per step.
	/// </summary>
	public void Subscribe(IObserverMinutesTimeInstant observer)
	{
		Utils.AddIfNotContains<IObserverMinutesTimeInstant>(this.observerMinutesInstant, observer);
	}

	public void Subscribe(IObserverMinutesTime observer)
	{
		Utils.AddIfNotContains<IObserverMinutesTime>(this.observerMinutes, observer);
	}

	public void Subscribe(IObserverFiveMinutesTime observer)
	{
		Utils.AddIfNotContains<IObserverFiveMinutesTime>(this.observerFiveMinutes, observer);
	}

	public void Subscribe(IObserverQuartersTime observer)
	{
		Utils.AddIfNotContains<IObserverQuartersTime>(this.observerQuarters, observer);
	}

	public void Subscribe(IObserverHalfHourTime observer)
	{
		Utils.AddIfNotContains<IObserverHalfHourTime>(this.observerHalfHours, observer);
	}

	public void Subscribe(IObserverHoursTime observer)
	{
		Utils.AddIfNotContains<IObserverHoursTime>(this.observerHours, observer);
	}

	public void Subscribe(IObserverHoursTimeInstant observer)
	{
		Utils.AddIfNotContains<IObserverHoursTimeInstant>(this.observerHoursInstant, observer);
	}

	public void Subscribe(IObserverDaysTime observer)
	{
		Utils.AddIfNotContains<IObserverDaysTime>(this.observerDays, observer);
	}

	public void Subscribe(IObserverYearsTime observer)
	{
		Utils.AddIfNotContains<IObserverYearsTime>(this.observerYears, observer);
	}

	public void Unsubscribe(IObserverMinutesTimeInstant observer)
	{
		this.observerMinutesInstant.Remove(observer);
	}

	public void Unsubscribe(IObserverMinutesTime observer)
	{
		this.observerMinutes.Remove(observer);
	}

	public void Unsubscribe(IObserverFiveMinutesTime observer)
	{
		this.observerFiveMinutes.Remove(observer);
	}

	public void Unsubscribe(IObserverQuartersTime observer)
	{
		this.observerQuarters.Remove(observer);
	}

	public void Unsubscribe(IObserverHalfHourTime observer)
	{
		this.observerHalfHours.Remove(observer);
	}

	public void Unsubscribe(IObserverHoursTime observer)
	{
		this.observerHours.Remove(observer);
	}

	public void Unsubscribe(IObserverDaysTime observer)
	{
		this.observerDays.Remove(observer);
	}

	public void Unsubscribe(IObserverYearsTime observer)
	{
		this.observerYears.Remove(observer);
	}

	public void Unsubscribe(IObserverHoursTimeInstant observer)
	{
		this.observerHoursInstant.Remove(observer);
	}

	/// <summary>
	/// Drains the notification queue over frames, running at most as many callbacks per frame as
	/// CheckCounter allows with a limit of 10. One failing observer is logged and skipped so the
	/// rest still run.
	/// </summary>
	private IEnumerator TimeUpdater()
	{
		// This is an if, not a loop: it waits at most one frame for loading, then one more frame
		// below, before draining starts whether or not loading has finished.
		if (!SaveLoadGameDataController.loadComplete)
		{
			yield return null;
		}
		yield return null;
		int counter = 0;
		int actionsBeforeWait = 10;
		for (;;)
		{
			if (this.queuedTimedObservers.Count > 0)
			{
				try
				{
					Action action = this.queuedTimedObservers.Dequeue();
					if (action != null)
					{
						action();
					}
				}
				catch (Exception ex)
				{
					MonoBehaviour.print("ERROR: An exception was thrown when trying to update observers. " + string.Concat(new string[]
					{
						"Exception: ",
						ex.Message,
						" Stack: ",
						ex.StackTrace
					}));
				}
			}
			if (Utils.CheckCounter(ref counter, actionsBeforeWait))
			{
				yield return null;
			}
		}
	}

	private void UpdateMinutesInstant()
	{
		for (int i = 0; i < this.observerMinutesInstant.Count; i++)
		{
			try
			{
				this.observerMinutesInstant[i].NotifyMinuteHasPassedInstant();
			}
			catch (Exception ex)
			{
				MonoBehaviour.print("ERROR: An exception was thrown when trying to update half minute observers. " + string.Concat(new string[]
				{
					"Exception: ",
					ex.Message,
					" Stack: ",
					ex.StackTrace
				}));
			}
		}
	}

	private void UpdateHoursInstant()
	{
		for (int i = 0; i < this.observerHoursInstant.Count; i++)
		{
			try
			{
				this.observerHoursInstant[i].NotifyHourHasPassedInstant();
			}
			catch (Exception ex)
			{
				MonoBehaviour.print("ERROR: An exception was thrown when trying to update half minute observers. " + string.Concat(new string[]
				{
					"Exception: ",
					ex.Message,
					" Stack: ",
					ex.StackTrace
				}));
			}
		}
	}

	public void UpdateTimeObservers(Enums.TimeUnit timeUnit)
	{
		switch (timeUnit)
		{
		case Enums.TimeUnit.Minute:
			// Minute observers are queued only when the queue has emptied. If earlier
			// notifications are still pending, this minute's minute notifications are dropped
			// rather than piling up, so a minute observer can miss minutes under load or at high
			// speed.
			if (this.queuedTimedObservers.Count == 0)
			{
				for (int i = 0; i < this.observerMinutes.Count; i++)
				{
					this.queuedTimedObservers.Enqueue(new Action(this.observerMinutes[i].NotifyMinuteHasPassed));
				}
				return;
			}
			break;
		case Enums.TimeUnit.FiveMinute:
			for (int j = 0; j < this.observerFiveMinutes.Count; j++)
			{
				this.queuedTimedObservers.Enqueue(new Action(this.observerFiveMinutes[j].NotifyFiveMinutesHasPassed));
			}
			return;
		case Enums.TimeUnit.Quarter:
			for (int k = 0; k < this.observerQuarters.Count; k++)
			{
				this.queuedTimedObservers.Enqueue(new Action(this.observerQuarters[k].NotifyQuarterHasPassed));
			}
			return;
		case Enums.TimeUnit.HalfHour:
			for (int l = 0; l < this.observerHalfHours.Count; l++)
			{
				this.queuedTimedObservers.Enqueue(new Action(this.observerHalfHours[l].NotifyHalfHourHasPassed));
			}
			return;
		case Enums.TimeUnit.Hour:
			for (int m = 0; m < this.observerHours.Count; m++)
			{
				this.queuedTimedObservers.Enqueue(new Action(this.observerHours[m].NotifyHourHasPassed));
			}
			return;
		case Enums.TimeUnit.Day:
			for (int n = 0; n < this.observerDays.Count; n++)
			{
				this.queuedTimedObservers.Enqueue(new Action(this.observerDays[n].NotifyDayHasPassed));
			}
			return;
		case Enums.TimeUnit.Year:
			for (int num = 0; num < this.observerYears.Count; num++)
			{
				this.queuedTimedObservers.Enqueue(new Action(this.observerYears[num].NotifyYearHasPassed));
			}
			break;
		default:
			return;
		}
	}

	public void ForceSetWorldTime(int yearIndex, int monthIndex, int dayIndex, int hourIndex, int minuteIndex, int secondIndex)
	{
		this.SetWorldTime(yearIndex, monthIndex, dayIndex, hourIndex, minuteIndex, secondIndex);
	}

	public void ResetTimeDependencies()
	{
		Singleton<WeatherController>.Instance.RegenerateWeather();
		Singleton<JobTaskController>.Instance.RegenerateAllContinuousJobTasks();
	}

	public WorldTimeData worldTimeData;

	private int yearIndex = 1;

	private int monthIndex = 1;

	private int dayIndex = 1;

	private int hourIndex = 8;

	private int minuteIndex;

	private bool enableTimeAdvancement;

	private bool timeHasChanged;

	private float gameTimeCounter;

	public float currentSpeed;

	public int queuedTimedObserversCount;

	[Space]
	public int observerMinutesInstantCount;

	[Space]
	public int observerMinutesCount;

	public int observerFiveMinutesCount;

	public int observerQuarterCount;

	public int observerHalfHourCount;

	public int observerHoursCount;

	public int observerDaysCount;

	public int observerYearsCount;

	private readonly List<IObserverMinutesTimeInstant> observerMinutesInstant = new List<IObserverMinutesTimeInstant>();

	private readonly List<IObserverHoursTimeInstant> observerHoursInstant = new List<IObserverHoursTimeInstant>();

	private readonly List<IObserverMinutesTime> observerMinutes = new List<IObserverMinutesTime>();

	private readonly List<IObserverFiveMinutesTime> observerFiveMinutes = new List<IObserverFiveMinutesTime>();

	private readonly List<IObserverQuartersTime> observerQuarters = new List<IObserverQuartersTime>();

	private readonly List<IObserverHalfHourTime> observerHalfHours = new List<IObserverHalfHourTime>();

	private readonly List<IObserverHoursTime> observerHours = new List<IObserverHoursTime>();

	private readonly List<IObserverDaysTime> observerDays = new List<IObserverDaysTime>();

	private readonly List<IObserverYearsTime> observerYears = new List<IObserverYearsTime>();

	public bool timeWasManuallyChanged;

	private readonly Queue<Action> queuedTimedObservers = new Queue<Action>(64);

	public bool shouldBreakAdvance;

	public bool isAdvancingTime;

	private WorldTime currentWorldTime = new WorldTime(default(DateTime), 0, 0);

	private Enums.TimeState pausedTimeState;

	private TimeSpan currentWorldTimeSpan;
}
