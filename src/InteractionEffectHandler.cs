/*
 * Wraps the ParticleSystem on this object as a pooled interaction effect. Awake caches the system.
 * SimulateEffect picks a material, tints the start color, enables the object and plays.
 * StopSimulation stops the particles and then hides the object. The three pool interface methods
 * are empty, so all state changes go through these calls.
 */
using UnityEngine;

public class InteractionEffectHandler : MonoBehaviour, IPoolableObject
{
    protected ParticleSystem interactionEffect;

    public Enums.ObjectPoolType ObjectPoolType
    {
        get { return Enums.ObjectPoolType.InteractionEffect; }
    }

    public void Awake()
    {
        interactionEffect = GetComponent<ParticleSystem>();
    }

    public void Initialize() { }
    public void Launch() { }
    public void Reset() { }

    public void SimulateEffect(bool isInside, Color color)
    {
        // When inside, the non-lit particle material is used; otherwise the general diffuse one is
        // used. Both come from the persistent data singleton.
        interactionEffect.GetComponent<ParticleSystemRenderer>().material = isInside ? SingletonNonDestroy<DataPlaceholder>.Instance.paricleNonLitMateral : SingletonNonDestroy<DataPlaceholder>.Instance.particleGeneralDiffuseMaterial;
        interactionEffect.SetStartColor(color);
        ToggleInteraction(true);
        interactionEffect.Play();
    }

    public void StopSimulation()
    {
        interactionEffect.Stop();
        ToggleInteraction(false);
    }

    public void ToggleInteraction(bool value)
    {
        Utils.AttemptEnableDisableGameObject(interactionEffect.gameObject, value);
    }
}
