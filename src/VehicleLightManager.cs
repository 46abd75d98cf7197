/*
 * Drives a vehicle's head, rear, warning, emergency and decoration lights, all found by child name
 * in Awake, which then darkens everything through DisableLights. Two flags work separately:
 * lightActivated, set by ActivateDeactivateLights, enables or disables the components and
 * decoration objects, while lightsEnabled records whether EnableLights or DisableLights ran last.
 * Warning and emergency flashing each run in a coroutine guarded by a should-flash flag and an
 * is-flashing flag, so a start request while one is running is ignored. Clearing the should-flash
 * flag makes the running coroutine zero its lights and exit. rearIntensityHasChanged pairs
 * FlashBreakLights with ResetBreakLights so each acts once per change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VehicleLightManager : MonoBehaviour
{
    /// <summary>
    /// Steady intensities: head 3 and rear 2, raised to 4 while FlashBreakLights is in effect. At
    /// night warning lights flash at 5 and emergency lights at 10; in daytime they use 1 and 5.
    /// </summary>
    private readonly float headLightIntensity = 3;
    public bool lightActivated;
    public bool lightsEnabled;
    private readonly float rearLightIntensity = 2;
    private readonly float warningLightIntensity = 5;
    private readonly float emergencyLightIntensity = 10;
    /// <summary>
    /// Starts as an empty array, so HasWarningLights is false and the loops do nothing when no
    /// WarningLights child exists.
    /// </summary>
    private Light[] warningLights = new Light[0];
    /// <summary>
    /// Appended after the WarningLights children in Awake, so these lights are indexed and flashed
    /// along with them.
    /// </summary>
    public Light[] specialWarningLights;
    /// <summary>
    /// Empty by default for the same reason as warningLights, so HasEmergencyLights is false
    /// without an EmergencyLights child.
    /// </summary>
    private Light[] emergencyLights = new Light[0];
    private Light headLightRight;
    private Light headLightLeft;
    private Light rearLightRight;
    private Light rearLightLeft;
    /// <summary>
    /// Holds every child of DecorationLights. The four corner fields below point at named children
    /// and are null when a name is missing.
    /// </summary>
    private SpriteRenderer[] decorationLights;
    private SpriteRenderer frontRightDecorationLight;
    private SpriteRenderer frontLeftDecorationLight;
    private SpriteRenderer rearRightDecorationLight;
    private SpriteRenderer rearLeftDecorationLight;

    /// <summary>
    /// Requested state of the warning flash, which the running coroutine polls every frame.
    /// </summary>
    private bool shouldFlashWarningLights;
    /// <summary>
    /// True while a FlashWarningLights coroutine owns the lights. It is cleared only by that
    /// coroutine when it stops.
    /// </summary>
    private bool warningLightsFlashing;

    private bool shouldFlashEmergencyLights;
    private bool emergencyLightsFlashing;

    /// <summary>
    /// Used to keep track of whether the back break lights have changed.
    /// </summary>
    [HideInInspector] public bool rearIntensityHasChanged;

    public bool HasWarningLights { get { return warningLights.Length > 0; } }
    public bool HasEmergencyLights { get { return emergencyLights.Length > 0; } }

    private void Awake()
    {
        // Find returns null for a missing child, so these four named children are required before
        // anything else can be set up.
        headLightRight = transform.Find("HeadLightRight").GetComponent<Light>();
        headLightLeft = transform.Find("HeadLightLeft").GetComponent<Light>();

        rearLightRight = transform.Find("RearLightRight").GetComponent<Light>();
        rearLightLeft = transform.Find("RearLightLeft").GetComponent<Light>();

        // Warning Lights.
        Transform warningLightsParent = transform.Find("WarningLights");
        if (warningLightsParent != null)
        {
            warningLightsParent.localPosition = Vector3.zero + (Vector3.forward / 1.5f); // Ensure WarningLights are visible above VehicleDecals.
            // Sized for the children plus the special lights. For example, 4 children and 2
            // special lights give slots 0-3 from the children and slots 4-5 filled from
            // specialWarningLights in order.
            warningLights = new Light[warningLightsParent.childCount + specialWarningLights.Length];
            for (int i = 0; i < warningLightsParent.childCount; i++)
            {
                warningLights[i] = warningLightsParent.GetChild(i).GetComponent<Light>();
            }
            // Assign some special lights.
            if (specialWarningLights != null && specialWarningLights.Length > 0)
            {
                int j = 0;
                for (int i = warningLightsParent.childCount; i < warningLights.Length; i++)
                {
                    warningLights[i] = specialWarningLights[j];
                    j++;
                }
            }

            // Every warning light starts dark with range 1 until FlashWarningLights drives its
            // intensity.
            for (int i = 0; i < warningLights.Length; i++)
            {
                warningLights[i].intensity = 0;
                warningLights[i].range = 1;
            }
        }

        // Emergency Lights.
        Transform emergencyLightsParent = transform.Find("EmergencyLights");
        if (emergencyLightsParent != null)
        {
            emergencyLightsParent.localPosition = Vector3.zero + (Vector3.forward / 1.5f); // Ensure EmergencyLights are visible above VehicleDecals.
            // Emergency lights get range 10, wider than the warning lights.
            emergencyLights = new Light[emergencyLightsParent.childCount];
            for (int i = 0; i < emergencyLightsParent.childCount; i++)
            {
                emergencyLights[i] = emergencyLightsParent.GetChild(i).GetComponent<Light>();
            }
            for (int i = 0; i < emergencyLights.Length; i++)
            {
                emergencyLights[i].intensity = 0;
                emergencyLights[i].range = 10;
            }
        }

        // The Find result is used directly, so unlike the warning and emergency parents, a
        // DecorationLights child must exist.
        Transform decorationLightsParent = transform.Find("DecorationLights").transform;
        decorationLights = new SpriteRenderer[decorationLightsParent.childCount];
        for (int i = 0; i < decorationLightsParent.childCount; i++)
        {
            decorationLights[i] = decorationLightsParent.GetChild(i).GetComponent<SpriteRenderer>();
        }
        // The ?. operator leaves a corner field null when its child is missing;
        // SetFrontAndRearDecorationLights checks for that.
        frontRightDecorationLight = decorationLightsParent.Find("FrontRightDecorationLight")?.GetComponent<SpriteRenderer>();
        frontLeftDecorationLight = decorationLightsParent.Find("FrontLeftDecorationLight")?.GetComponent<SpriteRenderer>();
        rearRightDecorationLight = decorationLightsParent.Find("RearRightDecorationLight")?.GetComponent<SpriteRenderer>();
        rearLeftDecorationLight = decorationLightsParent.Find("RearLeftDecorationLight")?.GetComponent<SpriteRenderer>();

        // Spawned vehicles start with zero intensity and no flashing until EnableLights is called.
        DisableLights();
    }

    /// <summary>
    /// When spawned, turn the lights off.
    /// </summary>
    public void ActivateDeactivateLights(bool status)
    {
        // EnableLights reads this to decide whether the decoration sprites are shown.
        lightActivated = status;

        // These set only the enabled flags; the intensities stay as SetRearLight and SetHeadLight
        // last left them.
        ToggleRearLights(status);
        ToggleHeadLights(status);

        if (HasWarningLights)
        {
            for (int i = 0; i < warningLights.Length; i++)
            {
                warningLights[i].enabled = status;
            }
        }

        if (HasEmergencyLights)
        {
            for (int i = 0; i < emergencyLights.Length; i++)
            {
                emergencyLights[i].enabled = status;
            }
        }

        // Here the decoration GameObjects are toggled, while EnableDisableDecorationLights toggles
        // only the renderers.
        for (int i = 0; i < decorationLights.Length; i++)
        {
            Utils.AttemptEnableDisableGameObject(decorationLights[i].gameObject, status);
        }
    }

    public void EnableLights()
    {
        lightsEnabled = true;

        SetRearLight(rearLightIntensity);
        SetHeadLight(headLightIntensity);
        // Decoration sprites follow lightActivated, so after ActivateDeactivateLights(false) they
        // stay hidden even when the lights are enabled.
        EnableDisableDecorationLights(lightActivated);
    }

    public void DisableLights()
    {
        lightsEnabled = false;

        SetRearLight(0);
        SetHeadLight(0);
        // Passing false only clears the should-flash flags. Any running coroutine notices on its
        // next check, zeroes its lights and exits.
        EnableDisableWarningLights(false);
        EnableDisableEmergencyLights(false);
        EnableDisableDecorationLights(false);
    }

    /// <summary>
    /// Used when gamespeed is above 1.
    /// </summary>
    public void FlashBreakLights()
    {
        // The guard stops the boost from stacking on repeated calls: the rear lights go to 2 + 2 =
        // 4 once.
        if (!rearIntensityHasChanged)
        {
            SetRearLight(rearLightIntensity + 2);
            rearIntensityHasChanged = true;
        }        
    }

    /// <summary>
    /// Used when gamespeed is back at normal.
    /// </summary>
    public void ResetBreakLights()
    {
        if (rearIntensityHasChanged)
        {
            // Restores the rear lights to 2 or 0 depending on the outside-lights state at that
            // moment, not to whatever value was set before the boost.
            if (Singleton<LightController>.Instance.OutsideLightsShouldBeTurnedOn) { SetRearLight(rearLightIntensity); }
            else { SetRearLight(0); }
            rearIntensityHasChanged = false;
        }
    }

    private void SetRearLight(float intensity)
    {
        // An intensity of 0 also disables the Light components, so any positive value both enables
        // them and sets them.
        ToggleRearLights(intensity > 0);
        rearLightRight.intensity = intensity;
        rearLightLeft.intensity = intensity;
    }

    private void SetHeadLight(float intensity)
    {
        ToggleHeadLights(intensity > 0);
        headLightRight.intensity = intensity;
        headLightLeft.intensity = intensity;
    }

    private void ToggleRearLights(bool value)
    {
        rearLightRight.enabled = value;
        rearLightLeft.enabled = value;
    }

    private void ToggleHeadLights(bool value)
    {
        headLightRight.enabled = value;
        headLightLeft.enabled = value;
    }

    #region Warning
    #region Deactivation
    /// <summary>
    /// Switches the light's GameObject on or off, independently of flashing. Indices at or beyond
    /// the array length are ignored.
    /// </summary>
    public void ActivateDeactivateWarningLights(int index, bool value)
    {
        if (!HasWarningLights) { return; }
        if (index >= warningLights.Length) { return; }
        warningLights[index].gameObject.SetActive(value);
    }

    #endregion

    #region Flashing
    public void EnableDisableWarningLights(bool value)
    {
        if (!HasWarningLights) { return; }

        // Setting false does not stop the coroutine directly; it exits on its next frame check.
        shouldFlashWarningLights = value;
        if (value && !warningLightsFlashing)
        {
            InitiateFlashWarningLights();
        }
    }

    /// <summary>
    /// Call this function when you wish to make the warning lights flash.
    /// </summary>
    private void InitiateFlashWarningLights()
    {
        // Repeats the guard from EnableDisableWarningLights, so this method on its own can never
        // start a second coroutine.
        if (shouldFlashWarningLights && !warningLightsFlashing) { StartCoroutine(FlashWarningLights()); }
    }


    IEnumerator FlashWarningLights()
    {
        // Set before the first yield, because StartCoroutine runs the body synchronously up to
        // that point. A second request in the same frame therefore sees the flag and is ignored.
        warningLightsFlashing = true;

        // If not warning lights, skip!.
        if (warningLights.Length <= 0) { yield break; }

        // The infamous: every vehicle for themselves.
        yield return new WaitForSeconds(Utils.RandomRangeF(0, 1));

        // counter is the phase from 0 to 1 along the lightsFlash curve, advanced once per frame.
        float counter = 0;
        AnimationCurve curve = Singleton<TrafficController>.Instance.lightsFlash;
               
        while (true)
        {
            Enums.TimeState timeState = Singleton<TimeController>.Instance.GetCurrentTimeState();
            switch (timeState)
            {
                // While the game is paused the phase is frozen and the lights keep their last
                // intensity.
                case Enums.TimeState.Pause: yield return null; continue;
                // Steps of 0.025, 0.05 and 0.075 complete a cycle in about 40, 20 and 14 frames,
                // so flash speed follows the game speed and the frame rate.
                case Enums.TimeState.Normal: counter += 0.025f; break;
                case Enums.TimeState.Double: counter += 0.05f; break;
                case Enums.TimeState.Triple: counter += 0.075f; break;
                default: counter += 0.025f; break;
            }              
            
            // Let length be determined by counter.
            if (counter >= 1) { counter = 0; }

            // Daytime uses intensity 1; at night it is 1 × 5 = 5.
            float intensity = Singleton<LightController>.Instance.IsDayTime ? 1 : (1 * warningLightIntensity);
            for (int i = 0; i < warningLights.Length; i++)
            {
                float value = curve.Evaluate(counter);
                // Even and odd indices run in opposite phase. With a curve value of 0.25 and
                // intensity 5, even lights get 1.25 and odd lights 3.75.
                warningLights[i].intensity = i % 2 == 0 ? Mathf.Lerp(0, intensity, value) : Mathf.Lerp(intensity, 0, value);
            }

            // Checked after this frame's intensities are written, so they are overwritten with 0.
            // Clearing warningLightsFlashing then lets a later request start a new coroutine.
            if (!shouldFlashWarningLights)
            {
                for (int i = 0; i < warningLights.Length; i++)
                {
                    warningLights[i].intensity = 0;
                }
                warningLightsFlashing = false;
                yield break;
            }
            yield return null;
        }
    }
    #endregion

    #region Utility 
    /// <summary>
    /// Used for rotating warning lights for rotary warning lights on ambulances and police cars.
    /// </summary>
    /// <param name="index"></param>
    /// <param name="localPosition"></param>
    public void SetWarningLightPosition(int index, Vector2 localPosition)
    {
        // Only the upper bound is checked before moving the light.
        if (index >= warningLights.Length) { return; }
        warningLights[index].transform.localPosition = localPosition;
    }
    #endregion
    #endregion

    #region Emergency
    #region Deactivation
    public void ActivateDeactivateEmergencyLights(int index, bool value)
    {
        if (!HasEmergencyLights) { return; }
        if (index >= emergencyLights.Length) { return; }
        emergencyLights[index].gameObject.SetActive(value);
    }
    #endregion

    #region Flashing
    public void EnableDisableEmergencyLights(bool value)
    {
        if (!HasEmergencyLights) { return; }

        shouldFlashEmergencyLights = value;
        if (value && !emergencyLightsFlashing)
        {
            InitiateFlashEmergencyLights();
        }
    }

    public void InitiateFlashEmergencyLights()
    {
        if (shouldFlashEmergencyLights && !emergencyLightsFlashing) { StartCoroutine(FlashEmergencyLights()); }
    }

    IEnumerator FlashEmergencyLights()
    {
        emergencyLightsFlashing = true;

        // If not emergency lights, skip!.
        if (emergencyLights.Length <= 0) { yield break; }

        // Passed to SetEmergencyLightPattern along with indices 2 and 3 for vehicles with fewer
        // lights.
        int maxEmergencyLightIndex = emergencyLights.Length - 1;

        // The infamous: every vehicle for themselves.
        yield return new WaitForSeconds(Utils.RandomRangeF(0, 1));

        while (true)
        {
            // Pick a flash pattern.
            int patternIndex = Utils.RandomRangeI(0, 2);

            // A pattern index of 0 maps to 0.5 s, 1 maps to 0.25 s, and any other value maps to
            // 0.1 s between steps.
            float waitDur = patternIndex == 0 ? 0.5f : (patternIndex == 1 ? 0.25f : 0.1f);
            // Gives 10, 20 or 50 revolutions, each with two waits, so every pattern lasts about 10
            // s before a new one is picked.
            int patternRevolutions = (int)(5 / waitDur);
            WaitForSeconds patternWait = new WaitForSeconds(waitDur);
            for (int rev = 0; rev < patternRevolutions; rev++)
            {
                // Read on every revolution, so a change between day and night takes effect
                // mid-pattern.
                float intensity = Singleton<LightController>.Instance.IsDayTime ? 5 : (1 * emergencyLightIntensity);
                yield return patternWait;
                SetEmergencyLightPattern(patternIndex, true, intensity, maxEmergencyLightIndex);
                yield return patternWait;
                SetEmergencyLightPattern(patternIndex, false, intensity, maxEmergencyLightIndex);

                // Checked once per revolution, after both waits, so stopping can lag by up to two
                // wait periods.
                if (!shouldFlashEmergencyLights)
                {
                    for (int i = 0; i < emergencyLights.Length; i++)
                    {
                        emergencyLights[i].intensity = 0;
                    }
                    emergencyLightsFlashing = false;
                    yield break;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Each pattern lights one pair of lights and darkens the other, and status false swaps the
    /// pairs. Patterns 0 and 2 set lights 0 and 1 against 2 and 3; pattern 1 sets lights 0 and 2
    /// against 1 and 3.
    /// </summary>
    private void SetEmergencyLightPattern(int patternIndex, bool status, float intensity, int maxEmergencyLightIndex)
    {
        switch (patternIndex)
        {
            case 0:
                if (status)
                {
                    // Turn On.
                    SetEmergencyLight(0, intensity);
                    SetEmergencyLight(Utils.ClampMax(3, maxEmergencyLightIndex), 0);
                    SetEmergencyLight(1, intensity);
                    SetEmergencyLight(Utils.ClampMax(2, maxEmergencyLightIndex), 0);
                }
                else
                {
                    // Turn Off.
                    SetEmergencyLight(0, 0);
                    SetEmergencyLight(Utils.ClampMax(3, maxEmergencyLightIndex), intensity);
                    SetEmergencyLight(1, 0);
                    SetEmergencyLight(Utils.ClampMax(2, maxEmergencyLightIndex), intensity);
                }
                break;
            case 1:
                if (status)
                {
                    // Turn On.
                    SetEmergencyLight(0, intensity);
                    SetEmergencyLight(1, 0);
                    SetEmergencyLight(Utils.ClampMax(2, maxEmergencyLightIndex), intensity);
                    SetEmergencyLight(Utils.ClampMax(3, maxEmergencyLightIndex), 0);
                }
                else
                {
                    // Turn Off.
                    SetEmergencyLight(0, 0);
                    SetEmergencyLight(1, intensity);
                    SetEmergencyLight(Utils.ClampMax(2, maxEmergencyLightIndex), 0);
                    SetEmergencyLight(Utils.ClampMax(3, maxEmergencyLightIndex), intensity);
                }
                break;
            case 2:
                if (status)
                {
                    // Turn On.
                    SetEmergencyLight(0, intensity);
                    SetEmergencyLight(Utils.ClampMax(2, maxEmergencyLightIndex), 0);
                    SetEmergencyLight(1, intensity);
                    SetEmergencyLight(Utils.ClampMax(3, maxEmergencyLightIndex), 0);
                }
                else
                {
                    // Turn Off.
                    SetEmergencyLight(0, 0);
                    SetEmergencyLight(Utils.ClampMax(2, maxEmergencyLightIndex), intensity);
                    SetEmergencyLight(1, 0);
                    SetEmergencyLight(Utils.ClampMax(3, maxEmergencyLightIndex), intensity);
                }
                break;
            default: break;
        }
    }

    private void SetEmergencyLight(int index, float intensity)
    {
        // Indices at or beyond the length are skipped, so vehicles with fewer than two emergency
        // lights simply drop the missing ones.
        if (index < emergencyLights.Length)
        {
            emergencyLights[index].intensity = intensity;
        }
    }
    #endregion
    #endregion

    #region Decoration

    /// <summary>
    /// Toggles only the renderers. The GameObjects, switched by ActivateDeactivateLights and
    /// DisableDecorationLights, keep their state.
    /// </summary>
    public void EnableDisableDecorationLights(bool status)
    {
        for (int i = 0; i < decorationLights.Length; i++)
        {
            decorationLights[i].enabled = status;
        }
    }

    /// <summary>
    /// Deactivates every decoration object, then sets the two front ones active to match the
    /// argument, so true leaves the front lights shown while the rear stay off. The four corner
    /// fields are used here without null checks.
    /// </summary>
    public void DisableDecorationLights(bool omitFrontDecorationLights)
    {
        for (int i = 0; i < decorationLights.Length; i++)
        {
            decorationLights[i].gameObject.SetActive(false);
        }

        frontLeftDecorationLight.gameObject.SetActive(omitFrontDecorationLights);
        frontRightDecorationLight.gameObject.SetActive(omitFrontDecorationLights);
        rearRightDecorationLight.gameObject.SetActive(false);
        rearLeftDecorationLight.gameObject.SetActive(false);
    }

    /// <summary>
    /// The array is read as front left, front right, rear left, rear right at indices 0 to 3, so it
    /// needs at least four entries. Missing corner lights are skipped.
    /// </summary>
    public void SetFrontAndRearDecorationLights(Vector2[] decorationLightPositions)
    {
        if (frontLeftDecorationLight != null) { frontLeftDecorationLight.transform.localPosition = decorationLightPositions[0]; }
        if (frontRightDecorationLight != null) { frontRightDecorationLight.transform.localPosition = decorationLightPositions[1]; }
        if (rearLeftDecorationLight != null) { rearLeftDecorationLight.transform.localPosition = decorationLightPositions[2]; }
        if (rearRightDecorationLight != null) { rearRightDecorationLight.transform.localPosition = decorationLightPositions[3]; }
    }
    #endregion
}
