/*
 * Configures a pooled particle effect from the target object's scale, position and rotation, then
 * plays it. Once no particles remain alive, it stops the effect and hands itself back through the
 * stored pool callback. Initialize must run before SetParticleEffect because that method uses the
 * cached components. SetParticleEffect must run before Launch so the callback is set by the time
 * Timed finishes.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem)), RequireComponent(typeof(ParticleSystemRenderer))]
public class ConstructionEffect : MonoBehaviour, IPoolableObject
{
    ParticleSystem particleSystem;
    ParticleSystemRenderer particleSystemRenderer;
    /// <summary>
    /// Pool callback stored by SetParticleEffect and invoked once the effect has finished.
    /// </summary>
    Action<ConstructionEffect> resetToPool;
    public Enums.ObjectPoolType ObjectPoolType => Enums.ObjectPoolType.Unspecified;

    public void SetParticleEffect(Vector3 size, Vector3 position, Quaternion rotation, bool isInside, Action<ConstructionEffect> resetToPool,
                                  Color particleColor, float particleAlpha, float speedModifier = 1, float lengthModifier = 1, float emissionMultiplier = 1)
    {
        transform.localScale = size;
        transform.position = position;
        transform.rotation = rotation;

        var main = particleSystem.main;
        // Particle cap grows with the x scale and truncates toward zero. For example, size.x 1.5
        // and emissionMultiplier 2 give 1.5*50*2 = 150 particles.
        main.maxParticles = (int)(size.x * 50 * emissionMultiplier);
        main.startSize = Utils.Clamp(size.x, 0.5f, 10);

        particleSystem.SetStartSpeed(Utils.Clamp(size.x, 1, 7) * speedModifier);
        particleSystem.SetEmissionRate(size.x * 50);
        particleSystem.SetStartLifetime(0.5f * lengthModifier);

        particleColor.a = particleAlpha;
        particleSystem.SetStartColor(particleColor);

        // An inside placement picks the material named paricleNonLitMateral; any other placement
        // gets particleGeneralDiffuseMaterial.
        particleSystemRenderer.material = isInside == true ? DataPlaceholder.Instance.paricleNonLitMateral : DataPlaceholder.Instance.particleGeneralDiffuseMaterial;

        this.resetToPool = resetToPool;
    }

    IEnumerator Timed()
    {
        // Polls once per frame until IsAlive reports that no particles remain.
        while (particleSystem.IsAlive()) {
            yield return null;
        }

        Reset();
        resetToPool(this);
    }

    public void Initialize()
    {
        particleSystem = GetComponent<ParticleSystem>();
        particleSystemRenderer = particleSystem.GetComponent<ParticleSystemRenderer>();
    }

    public void Launch()
    {
        particleSystem.Play();
        StartCoroutine(Timed());
    }

    public void Reset()
    {
        particleSystem.Stop();
    }
}
