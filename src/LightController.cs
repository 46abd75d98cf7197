/*
 * Drives day and night lighting from the game clock. InitializeLightController looks up the sun
 * lights and builds two hour-keyed curves; after that, a per-frame coroutine sets the sun's
 * intensity and colour from the current time and switches the registered structure lights when the
 * lit-hours window is entered or left. Non-timed lights switch all at once, then show/hide
 * observers are told, then Timed lights switch one at a time with a short wait between each. The
 * class also eases changes to peak daylight, swaps to a dim underground sun on floors below zero,
 * and plays lightning flashes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightController : Singleton<LightController>, IObserverMinutesTime, ISubjectOnShowHide {
    private readonly List<LightingObject> lightList = new List<LightingObject>();
    /// <summary>
    /// timedLights and lightsToRemove are scratch lists filled by SimulateLightActivation and
    /// cleared when it finishes.
    /// </summary>
    private readonly List<LightingObject> lightsToRemove = new List<LightingObject>();
    private readonly List<LightingObject> timedLights = new List<LightingObject>();

    private readonly AnimationCurve sunLightCurve = new AnimationCurve();
    private readonly AnimationCurve sunColorCurve = new AnimationCurve();

    [Header("Light times")]
    public const float SUNRISE_START = 6.0f;
    public const float SUNRISE_END = 7.0f;

    public const float SUNSET_START = 19.0f;
    public const float SUNSET_END = 20.0f;

    private Light sun, undergroundSun, lightning;
    public float dayLightIntensity = 0.8f;
    public Color daySunColor, duskDawnSunColor;

    /// <summary>
    /// Static so other code can read the sun curve value, between 0 and 1, without a reference.
    /// NotifyMinuteHasPassed refreshes it.
    /// </summary>
    public static float lightCurveValue;
    public bool lightsActivated;
    private readonly List<IObserverOnShowHide> observersOnShowHide = new List<IObserverOnShowHide>();
    /// <summary>
    /// Reads the sun's live intensity, so the result depends on LightMonitor having run and on the
    /// current dayLightIntensity peak.
    /// </summary>
    public bool OutsideLightsShouldBeTurnedOn => sun.intensity < 0.4f;
    /// <summary>
    /// Day here means the structure lights are off, which follows the tarmac light hours rather
    /// than the sun curve.
    /// </summary>
    public bool IsDayTime => !lightsActivated;
    public float SunIntensity => sun.intensity;


    /// <summary>
    /// Must run before any other member touches sun, undergroundSun or lightning. The child paths
    /// are fixed, and a missing child makes GetComponent throw.
    /// </summary>
    public void InitializeLightController() {
        sun = transform.Find("Lightning/Sun").GetComponent<Light>();
        undergroundSun = transform.Find("Lightning/UndergroundSun").GetComponent<Light>();
        undergroundSun.enabled = false;
        lightning = transform.Find("Lightning/Lightning").GetComponent<Light>();
        // Intensity curve: 0 until 06:00, rises to 1 by 07:00, stays at 1 until 19:00, and falls
        // back to 0 by 20:00.
        AddToCurve(sunLightCurve, 0, 0);
        AddToCurve(sunLightCurve, SUNRISE_START, 0);
        AddToCurve(sunLightCurve, SUNRISE_END, 1);
        AddToCurve(sunLightCurve, SUNSET_START, 1);
        AddToCurve(sunLightCurve, SUNSET_END, 0);
        AddToCurve(sunLightCurve, 24, 0);

        // Colour blend from duskDawnSunColor (0) to daySunColor (1): it starts warming at 05:00,
        // is full day colour from 07:00 to 18:00, and is back to dusk colour by 20:00.
        AddToCurve(sunColorCurve, 0, 0);
        AddToCurve(sunColorCurve, 5, 0);
        AddToCurve(sunColorCurve, 7, 1);
        AddToCurve(sunColorCurve, 18, 1);
        AddToCurve(sunColorCurve, SUNSET_END, 0);
        AddToCurve(sunColorCurve, 24, 0);

        Singleton<TimeController>.Instance.Subscribe(this);
        StartCoroutine(LightMonitor());
    }

    public void SetSunLightByFloor(int floorLevel) {
        undergroundSun.enabled = floorLevel < 0;
        // Floor -1 gets 0.5 and deeper floors get 0.2. On floor 0 and above, only the main sun is
        // enabled.
        undergroundSun.intensity = floorLevel == -1 ? 0.5f : 0.2f;
        sun.enabled = floorLevel >= 0;
    }

    public void SetMaxSunLightIntensity(float value) {
        StartCoroutine(AlterMaxSunLightIntensity(value));
    }
    /// <summary>
    /// Moves dayLightIntensity in steps of 1/500 of the starting gap, one step per frame, so it
    /// reaches the target after 500 frames. For example, going from 0.8 to 0.3 changes it by 0.001
    /// each frame.
    /// </summary>
    private IEnumerator AlterMaxSunLightIntensity(float tagetValue) {
        float startValue = dayLightIntensity;
        float counter = 0;
        float lerpTime = 500;
        float currentValue = startValue;
        while (!Mathf.Approximately(currentValue, tagetValue)) {
            counter++;
            float t = counter / lerpTime;
            currentValue = Mathf.Lerp(startValue, tagetValue, t);
            dayLightIntensity = currentValue;
            yield return null;
        }
    }

    /// <summary>
    /// Runs every frame for the controller's lifetime. The lightsActivated flag means the structure
    /// lights are only switched when the state changes, not on every frame.
    /// </summary>
    private IEnumerator LightMonitor() {
        while (true) {
            int currentHour = Singleton<TimeController>.Instance.GetCurrentContinuousTime().Hour;
            // Hour plus minutes as a fraction. For example, 18:30 gives 18.5, which the intensity
            // curve maps to 1 and the colour curve to partway toward dusk.
            float currentHourFloat = currentHour + Singleton<TimeController>.Instance.GetCurrentContinuousTime().Minute / 60f; ;

            sun.intensity = Mathf.Lerp(0, dayLightIntensity, sunLightCurve.Evaluate(currentHourFloat));
            sun.color = Color.Lerp(duskDawnSunColor, daySunColor, sunColorCurve.Evaluate(currentHourFloat));

            if (AirportStructureLightsShouldBeTurnedOn(currentHour)) {
                if (!lightsActivated) {
                    lightsActivated = true;
                    StartCoroutine(SimulateLightActivation(true));
                }
            } else {
                if (lightsActivated) {
                    lightsActivated = false;
                    StartCoroutine(SimulateLightActivation(false));
                }
            }
            yield return null;
        }
    }

    public void UpdateLerpFromLightCurve() {
        int currentHour = Singleton<TimeController>.Instance.GetCurrentContinuousTime().Hour, currentMinutes = Singleton<TimeController>.Instance.GetCurrentContinuousTime().Minute;
        float currentHourFloat = currentHour + currentMinutes / 60f;
        lightCurveValue = sunLightCurve.Evaluate(currentHourFloat);
    }

    /// <summary>
    /// A full switch spans several frames, because each Timed light waits a short time after
    /// switching. The scratch lists are only cleared once the last timed light is done.
    /// </summary>
    private IEnumerator SimulateLightActivation(bool status) {
        // Process light sources, putting timed lights aside
        for (int i = 0; i < lightList.Count; i++) {
            if (lightList[i] == null) {
                lightsToRemove.Add(lightList[i]);
            } else if (lightList[i].lightingMode == Enums.LightingMode.Timed) {
                timedLights.Add(lightList[i]);
            } else {
                lightList[i].ActivateLight(status);
            }
        }

        // Observers hear of the change after the instant lights have switched but before any timed
        // light has.
        NotifyObserversOnShowHide(status);

        // Process delayed lights at the end
        for (int i = 0; i < timedLights.Count; i++) {
            if (timedLights[i] == null) {
                lightsToRemove.Add(timedLights[i]);
            } else {
                timedLights[i].ActivateLight(status);
                yield return Utils.veryShortWait;
            }
        }

        // Remove null entries
        for (int i = 0; i < lightsToRemove.Count; i++) {
            lightList.Remove(lightsToRemove[i]);
        }

        timedLights.Clear();
        lightsToRemove.Clear();
    }

    /// <summary>
    /// The default of -1 means the current hour is used. The on test and the off test are joined by
    /// OR, so the window wraps past midnight: with on at 19 and off at 6, hours 19 to 23 and 0 to 5
    /// return true, and 6 returns false.
    /// </summary>
    public bool AirportStructureLightsShouldBeTurnedOn(int currentWorldHour = -1) {
        if (currentWorldHour == -1) currentWorldHour = Singleton<TimeController>.Instance.GetCurrentContinuousTime().Hour;
        return (currentWorldHour <= 24 && currentWorldHour >= Singleton<AirportController>.Instance.AirportData.tarmacLightsOnTimeHour)
            || (currentWorldHour >= 0 && currentWorldHour < Singleton<AirportController>.Instance.AirportData.tarmacLightsOffTimeHour);
    }

    public void TriggerLightningStrke(Action onLightningStruck) {
        StartCoroutine(SimulateLightningStrike(onLightningStruck));
    }

    /// <summary>
    /// WaitForSecondsRealtime keeps the flash timing independent of game speed and pause. The
    /// callback fires after a further random wait of 0 to 2 seconds.
    /// </summary>
    private IEnumerator SimulateLightningStrike(Action onLightningStruck) {
        // Chance of delayed lightning two flashes instead of one flash
        if (Utils.ChanceOccured(0.5f)) {
            lightning.enabled = true;
            yield return new WaitForSecondsRealtime(Utils.RandomRangeF(0.01f, 0.1f));
            lightning.enabled = false;
        } else {
            lightning.enabled = true;
            yield return new WaitForSecondsRealtime(Utils.RandomRangeF(0.01f, 0.1f));
            lightning.enabled = false;
            yield return new WaitForSecondsRealtime(Utils.RandomRangeF(0.05f, 0.2f));
            lightning.enabled = true;
            yield return new WaitForSecondsRealtime(Utils.RandomRangeF(0.01f, 0.1f));
            lightning.enabled = false;
        }
        yield return new WaitForSecondsRealtime(Utils.RandomRangeF(0f, 2f));
        onLightningStruck();
    }

    /// <summary>
    /// A new light immediately matches the current day or night state, so a light added at night
    /// comes on without waiting for the next switch.
    /// </summary>
    public void AddLightToList(GameObject light, Enums.LightingMode lightingMode) {
        LightingObject lightingObject = new LightingObject(light, lightingMode);
        lightList.Add(lightingObject);
        lightingObject.ActivateLight(lightsActivated);
    }

    private void AddToCurve(AnimationCurve curve, float time, float value) {
        curve.AddKey(new Keyframe(time, value));
    }

    public void NotifyMinuteHasPassed() {
        UpdateLerpFromLightCurve();
    }

    public void NotifyObserversOnShowHide(bool value) {
        for (int i = 0; i < observersOnShowHide.Count; i++) {
            observersOnShowHide[i].NotifyOnShowHide(value);
        }
    }

    public void SubscribeToShowHide(IObserverOnShowHide observer) {
        observersOnShowHide.AddIfNotContains(observer);
    }

    public void UnsubscribeFromShowHide(IObserverOnShowHide observer) {
        observersOnShowHide.Remove(observer);
    }
}

/// <summary>
/// Pairs a light GameObject with its switching mode. ActivateLight logs and swallows any exception,
/// so one failing light does not stop a bulk switch.
/// </summary>
public class LightingObject {
    public GameObject light;
    public Enums.LightingMode lightingMode;

    public LightingObject(GameObject light, Enums.LightingMode lightingMode) {
        this.light = light;
        this.lightingMode = lightingMode;
    }

    public void ActivateLight(bool status) {
        try {
            light.AttemptEnableDisableGameObject(status);
        } catch (Exception ex) {
            Debug.Log(ex + ex.StackTrace);
        }
    }
}
