/*
 * Extension helpers that adjust a ParticleSystem's emission and main modules. Unity's module
 * properties return struct handles that write through to the system, so setting a field on a local
 * copy changes the particle system itself, as each helper does.
 */
using UnityEngine;

public static class ParticleSystemExtension
{
    public static void ToggleEmission(this ParticleSystem particleSystem, bool enabled)
    {
        // The local is a handle, so enabling it here changes the system's emission.
        var _particleEmissionModule = particleSystem.emission;
        _particleEmissionModule.enabled = enabled;

        // Besides toggling emission, starts or stops playback so particles appear or stop right
        // away.
        if (enabled)
            particleSystem.Play();
        else particleSystem.Stop();
    }

    public static float GetEmissionRate(this ParticleSystem particleSystem)
    {
        ParticleSystem.EmissionModule _particleEmissionModule = particleSystem.emission;
        // Reads constantMax, which is the upper bound when the rate uses two constants.
        return _particleEmissionModule.rateOverTime.constantMax;
    }

    public static void SetEmissionRate(this ParticleSystem particleSystem, float emissionRate)
    {
        ParticleSystem.EmissionModule _particleEmissionModule = particleSystem.emission;
        // MinMaxCurve is a plain struct, so it is copied, edited and assigned back to rateOverTime
        // for the change to take effect.
        ParticleSystem.MinMaxCurve _hack = _particleEmissionModule.rateOverTime;
        _hack.constantMax = emissionRate;
        _particleEmissionModule.rateOverTime = _hack;
    }

    public static void SetStartLifetime(this ParticleSystem particleSystem, float startLifetime)
    {
        var _main = particleSystem.main;
        // The float converts implicitly to a constant MinMaxCurve, replacing any curve or random
        // range.
        _main.startLifetime = startLifetime;
    }

    public static void SetStartColor(this ParticleSystem particleSystem, Color startColor)
    {
        var _main = particleSystem.main;
        _main.startColor = startColor;
    }

    public static void SetStartSpeed(this ParticleSystem particleSystem, float startSpeed)
    {
        var _main = particleSystem.main;
        _main.startSpeed = startSpeed;
    }

    public static void TogglePrewarm(this ParticleSystem particleSystem, bool value)
    {
        var _main = particleSystem.main;
        _main.prewarm = value;
    }

    public static float GetStartConstant(this ParticleSystem particleSystem)
    {
        // Reads the start lifetime as a single constant, not the start speed or size.
        return particleSystem.main.startLifetime.constant;
    }

    public static void TogglePlayOnAwake(this ParticleSystem particleSystem, bool value)
    {
        var _main = particleSystem.main;
        _main.playOnAwake = value;
    }

    public static void ToggleSimulationSpace(this ParticleSystem particleSystem, bool value)
    {
        var _main = particleSystem.main;
        // true selects world simulation space and false selects local space.
        _main.simulationSpace = value ? ParticleSystemSimulationSpace.World : ParticleSystemSimulationSpace.Local;
    }
}
