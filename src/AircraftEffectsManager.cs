/*
 * Drives the particle and audio effects of one aircraft. Initialize must run first: it sorts the
 * direct children by name into engine exhaust and touchdown effects, and on macOS it can add one
 * heat haze per engine. An engine-state effect (afterburner, smoke or fire) is one spawned prefab
 * placed at a chosen engine. It is tracked by engineStateEffectObject, engineStateEffects,
 * audioSource and aircraftEngineSmokeSpanwed. That effect is created by StartStopEngineExhaust,
 * InvokeAnimalStrikeEffect or EnableAfterBurners, switched by ConvertAircraftEngineEffect and
 * removed when the state is no longer broken. After TakeOff, FixedUpdate raises exhaust intensity
 * along a shared curve.
 */
using System;
using UnityEngine;

public class AircraftEffectsManager : MonoBehaviour
{
    public bool spawnHeatHaze;
    /// <summary>
    /// Index into engineExhaustEffects of the engine carrying the state effect; -1 means none has
    /// been chosen.
    /// </summary>
    private int brokenEngineIndex = -1;
    private int engineCount;
    private CustomParticleEffect[] engineExhaustEffects;
    /// <summary>
    /// Starts empty so the haze loops do nothing when no haze was created.
    /// </summary>
    private CustomParticleEffect[] engineHeatHazeEffects = new CustomParticleEffect[0];
    private UnityEngine.ParticleSystem[] engineStateEffects;
    private AudioSource audioSource;
    private GameObject engineStateEffectObject;

    /// <summary>
    /// True while a spawned engine-state object exists; DestroyAircraftEngineEffect resets it.
    /// </summary>
    private bool aircraftEngineSmokeSpanwed;
    private int wheelCount;
    private CustomParticleEffect[] wheelEffects;
    /// <summary>
    /// Given an exhaust transform, returns the transform whose position the state effect is moved
    /// to.
    /// </summary>
    private Func<Transform, Transform> effectPositionAdjustmentCallback;
    private bool takeOffInitiated;
    /// <summary>
    /// Number of fixed steps since TakeOff, used as input to the acceleration curve.
    /// </summary>
    private float counter;

    public void Initialize(Func<Transform, Transform> effectPositionAdjustmentCallback, Enums.ThreeStepScale size)
    {
        this.effectPositionAdjustmentCallback = effectPositionAdjustmentCallback;
        // Both arrays have four slots, so the hierarchy may hold at most four engine children and
        // four touchdown children; engineCount and wheelCount count the filled slots.
        engineExhaustEffects = new CustomParticleEffect[4];
        wheelEffects = new CustomParticleEffect[4];
        // Only direct children are checked, without regard to case; a name containing both words
        // counts as an engine.
        for (var i = 0; i < transform.childCount; i++)
            if (transform.GetChild(i).name.ToLower().Contains("engine"))
            {
                var exhaustTransform = transform.GetChild(i);
                engineExhaustEffects[engineCount] = new CustomParticleEffect();
                engineExhaustEffects[engineCount].Set(exhaustTransform.GetComponent<ParticleSystem>(),
                    exhaustTransform);
                engineExhaustEffects[engineCount].particleSystem.TogglePrewarm(true);
                engineExhaustEffects[engineCount].mainModule.startLifetime = 1.25f;
                engineCount++;
            }
            else if (transform.GetChild(i).name.ToLower().Contains("touchdown"))
            {
                var touchdownTransform = transform.GetChild(i);
                wheelEffects[wheelCount] = new CustomParticleEffect();
                wheelEffects[wheelCount].Set(touchdownTransform.GetComponent<ParticleSystem>(), touchdownTransform);
                wheelEffects[wheelCount].particleSystem.TogglePrewarm(true);
                wheelEffects[wheelCount].mainModule.startLifetime = 0.5f;
                wheelCount++;
            }

        // Heat haze is created only on macOS and only when enabled, one per engine, placed on its
        // exhaust.
        if (spawnHeatHaze && Utils.GetOperatingSystem() == Enums.OperatingSystem.MacOS)
        {
            // Index i of the haze array matches index i of the exhaust array, so each haze is
            // placed on its engine.
            engineHeatHazeEffects = new CustomParticleEffect[engineCount];
            for (var i = 0; i < engineCount; i++)
            {
                var component = Instantiate(DataPlaceholder.Instance.heatHazeEffect, transform).GetComponent<ParticleSystem>();
                engineHeatHazeEffects[i] = new CustomParticleEffect();
                engineHeatHazeEffects[i].Set(component, component.transform);
                engineHeatHazeEffects[i].transform.position = engineExhaustEffects[i].transform.position;
                // Large aircraft get haze with start speed 13 and size 1.5; others get 10 and 1.
                engineHeatHazeEffects[i].mainModule.startSpeed = size == Enums.ThreeStepScale.Large ? 13 : 10;
                engineHeatHazeEffects[i].mainModule.startSize = size == Enums.ThreeStepScale.Large ? 1.5f : 1f;
            }
        }
    }

    private void FixedUpdate()
    {
        if (takeOffInitiated)
        {
            // The curve input is counter/150: after 75 fixed steps it is 0.5 and after 150 it is
            // 1. The counter keeps growing, so later inputs go past 1.
            SetIntensity(AirTrafficController.Instance.aircraftEngineAccelerationCurve.Evaluate(counter / 150f));
            counter++;
        }
    }

    public void TakeOff()
    {
        takeOffInitiated = true;
        counter = 0;
    }

    public void EnableAfterBurners()
    {
        // Each spawn replaces engineStateEffects and engineStateEffectObject. The second loop
        // therefore plays the effect on engine 1, and only that object stays referenced; at least
        // two engines are needed.
        SpawnAircraftEngineEffect(Enums.EngineState.Afterburner, false, 0);
        for (var j = 0; j < engineStateEffects.Length; j++) 
            engineStateEffects[j].Play();
        SpawnAircraftEngineEffect(Enums.EngineState.Afterburner, false, 1);
        for (var j = 0; j < engineStateEffects.Length; j++) 
            engineStateEffects[j].Play();
    }

    /// <summary>
    /// Passing -1 as brokenEngineIndex picks a random engine. The returned index lets the caller
    /// reuse the same engine on later calls.
    /// </summary>
    public int StartStopEngineExhaust(bool value, Enums.EngineState engineState, bool isFlying, int brokenEngineIndex)
    {
        // A state effect is spawned only if the state is broken and none exists, and destroyed
        // only if the state is not broken and one exists. A switch between OnFire and Broken
        // leaves the existing effect as it is.
        if (IsEngineBroken(engineState) && !aircraftEngineSmokeSpanwed) 
            brokenEngineIndex = SpawnAircraftEngineEffect(engineState, isFlying, brokenEngineIndex);
        else if (!IsEngineBroken(engineState) && aircraftEngineSmokeSpanwed) 
            DestroyAircraftEngineEffect();

        // Null when no engine-state effect has been spawned or after one was destroyed.
        if (engineStateEffects != null)
            for (var i = 0; i < engineStateEffects.Length; i++)
            {
                Utils.AttemptEnableDisableGameObject(engineStateEffects[i].gameObject, value);
                if (value) 
                    engineStateEffects[i].Play();
                else 
                    engineStateEffects[i].Stop();
            }

        for (var i = 0; i < engineCount; i++)
            if (value) 
                engineExhaustEffects[i].particleSystem.Play();
            else 
                engineExhaustEffects[i].particleSystem.Stop();

        for (var i = 0; i < engineHeatHazeEffects.Length; i++)
            if (value) 
                engineHeatHazeEffects[i].particleSystem.Play();
            else 
                engineHeatHazeEffects[i].particleSystem.Stop();

        return brokenEngineIndex;
    }

    public void PlayTouchDownFX(float speed)
    {
        for (var i = 0; i < wheelCount; i++)
        {
            // Each burst lasts 0.5 and its particle start speed is taken from the caller's speed.
            wheelEffects[i].mainModule.duration = 0.5f;
            wheelEffects[i].mainModule.startSpeed = speed;
            wheelEffects[i].particleSystem.Play();
        }
    }

    private void SetIntensity(float value)
    {
        for (var i = 0; i < engineCount; i++)
        {
            // For example, value 0.5 gives exhaust alpha 0.2 and emission 20, and haze emission
            // 14.
            engineExhaustEffects[i].mainModule.startColor = new Color(1, 1, 1, value * 0.4f);
            engineExhaustEffects[i].particleSystem.emissionRate = 10 + value * 20f;
        }

        for (var i = 0; i < engineHeatHazeEffects.Length; i++)
            engineHeatHazeEffects[i].particleSystem.emissionRate = 7 + value * 14f;
    }

    private int SpawnAircraftEngineEffect(Enums.EngineState engineState, bool isFlying, int inputBrokenEngineIndex)
    {
        // With -1, an engine is drawn through Utils.RandomRangeI between 0 and engineCount - 1;
        // otherwise the given index is kept.
        if (inputBrokenEngineIndex == -1)
            brokenEngineIndex = Utils.RandomRangeI(0, engineCount - 1);
        else
            brokenEngineIndex = inputBrokenEngineIndex;

        CustomParticleEffect engineEffect = engineExhaustEffects[brokenEngineIndex];

        // The chosen engine's normal exhaust is stopped so that the state effect takes its place.
        engineEffect.particleSystem.TogglePrewarm(true);
        engineEffect.particleSystem.Stop();
        engineStateEffectObject =
            Instantiate(DataPlaceholderVehicles.Instance.aircraftEngineSmoke, transform);
        // Selects the prefab child for the state: Afterburner, MovingFire or StaticFire for OnFire
        // depending on isFlying, and Smoke for Broken.
        var effect = engineStateEffectObject.transform.Find(engineState == Enums.EngineState.Afterburner
            ? "Afterburner"
            : engineState == Enums.EngineState.OnFire
                ? isFlying
                    ? "MovingFire"
                    : "StaticFire"
                : engineState == Enums.EngineState.Broken
                    ? "Smoke"
                    : "");
        // The spawned systems are not played here; callers play them or enable them through
        // StartStopEngineExhaust.
        engineStateEffects = effect.GetComponentsInChildren<ParticleSystem>(true);

        // Takes the world position of the adjusted engine point, then sets local z to 0 relative
        // to the aircraft and keeps local x and y.
        var enginePosition = effectPositionAdjustmentCallback(engineEffect.transform);
        engineStateEffectObject.transform.position = enginePosition.position;
        engineStateEffectObject.transform.localPosition = new Vector3(engineStateEffectObject.transform.localPosition.x,
            engineStateEffectObject.transform.localPosition.y, 0);
        aircraftEngineSmokeSpanwed = true;
        SetEngineStateAudio(engineState);

        return brokenEngineIndex;
    }

    public void ConvertAircraftEngineEffect(Enums.EngineState engineState, bool isFlying = false)
    {
        // With nothing spawned, an effect is first created on a random engine so there is an
        // object to convert.
        if (engineStateEffects == null) 
            SpawnAircraftEngineEffect(engineState, isFlying, -1);

        // The old variant is stopped, but the same prefab instance is kept; only the active child
        // group changes, and any state other than OnFire maps to Smoke.
        for (var i = 0; i < engineStateEffects.Length; i++) 
            engineStateEffects[i].Stop();

        var effect = engineStateEffectObject.transform.Find(engineState == Enums.EngineState.OnFire
            ? isFlying ? "MovingFire" : "StaticFire"
            : "Smoke");
        engineStateEffects = effect.GetComponentsInChildren<ParticleSystem>(true);

        var enginePosition = effectPositionAdjustmentCallback(engineExhaustEffects[brokenEngineIndex].transform);
        engineStateEffectObject.transform.position = enginePosition.position;

        engineStateEffectObject.transform.localPosition = new Vector3(engineStateEffectObject.transform.localPosition.x,
            engineStateEffectObject.transform.localPosition.y, 0);

        for (var i = 0; i < engineStateEffects.Length; i++)
        {
            // Prewarm makes the new variant start with particles already present.
            engineStateEffects[i].TogglePrewarm(true);
            engineStateEffects[i].Play();
        }

        SetEngineStateAudio(engineState);
    }

    public int InvokeAnimalStrikeEffect(bool isNonAvian, int animalIndex)
    {
        // The fire is spawned on a random engine when no state effect exists; otherwise the
        // existing one is turned into moving fire.
        if (!aircraftEngineSmokeSpanwed)
        {
            brokenEngineIndex = SpawnAircraftEngineEffect(Enums.EngineState.OnFire, true, -1);
            for (var i = 0; i < engineStateEffects.Length; i++) 
                engineStateEffects[i].Play();
        }
        else
        {
            ConvertAircraftEngineEffect(Enums.EngineState.OnFire, true);
        }

        var impact = engineStateEffectObject.transform.Find("Impact");
        string result;

        // Picks the impact child: Feathers for birds; for other animals index 0 gives Fox, 1 gives
        // Cow and any other value gives Camel.
        if (!isNonAvian)
            result = "Feathers";
        else
            switch (animalIndex)
            {
                case 1:
                    result = "Cow";
                    break;
                case 0:
                    result = "Fox";
                    break;
                default:
                    result = "Camel";
                    break;
            }

        impact.Find(result).GetComponentInChildren<ParticleSystem>(true).Play();

        return brokenEngineIndex;
    }

    /// <summary>
    /// Reached from StartStopEngineExhaust only while the flag is set, so engineStateEffects is
    /// filled. Clearing every reference lets the next broken state spawn a fresh object and look up
    /// its audio again.
    /// </summary>
    private void DestroyAircraftEngineEffect()
    {
        // The particle objects of the current variant and the spawned parent object are destroyed.
        for (var i = 0; i < engineStateEffects.Length; i++) 
            Destroy(engineStateEffects[i].gameObject);
        if (audioSource != null)
            audioSource.Stop();
        if (engineStateEffectObject != null)
            Destroy(engineStateEffectObject);
        engineStateEffects = null;
        engineStateEffectObject = null;
        aircraftEngineSmokeSpanwed = false;
        audioSource = null;
    }

    public void SetEngineStateAudio(Enums.EngineState engineState)
    {
        // On first use the source is looked up under the spawned object's AudioSource child, so an
        // engine-state object must exist. It is cached until the effect is destroyed.
        if (audioSource == null) 
            audioSource = engineStateEffectObject.transform.Find("AudioSource").GetComponent<AudioSource>();
        
        // Only the OnFire state has sound; every other state stops it.
        if (engineState == Enums.EngineState.OnFire) 
            audioSource?.Play();
        else 
            audioSource?.Stop();
    }

    private bool IsEngineBroken(Enums.EngineState state)
    {
        return state == Enums.EngineState.OnFire || state == Enums.EngineState.Broken;
    }

    /// <summary>
    /// Needs a spawned engine-state object; returns its world position.
    /// </summary>
    public Vector3 GetBrokenEnginePosition()
    {
        return engineStateEffectObject.transform.position;
    }
}

/// <summary>
/// Keeps a particle system together with its main module and transform. Writing fields of
/// mainModule changes the system itself, because Unity's MainModule passes writes through to the
/// particle system.
/// </summary>
[Serializable]
public struct CustomParticleEffect
{
    public ParticleSystem particleSystem;
    public ParticleSystem.MainModule mainModule;
    public Transform transform;

    /// <summary>
    /// Must be called before the other fields are used; it caches particleSystem.main.
    /// </summary>
    public void Set(ParticleSystem particleSystem, Transform transform)
    {
        this.particleSystem = particleSystem;
        this.mainModule = particleSystem.main;
        this.transform = transform;
    }
}
