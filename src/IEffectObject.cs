/// <summary>
/// Switches an object's effects on or off, either all at once or per kind: particles, animators,
/// lights and audio.
/// </summary>
public interface IEffectObject
{
    void AttemptEnableEffects();
    void EnableDisableAllEffects(bool status);
    void EnableDisableParticles(bool status);
    void EnableDisableAnimators(bool status);
    void EnableDisableLights(bool status);
    void EnableDisableAudio(bool status);
}
