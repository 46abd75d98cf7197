/*
 * Plays a one-off sound with a given volume, spatial blend and optional delay. It then hands
 * TimedDestroy the IsPlaying check, the OnStopPlaying callback and the delay; OnStopPlaying
 * destroys the whole GameObject.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(TimedDestroy))]
public class TakeoffAmbience : MonoBehaviour
{
    AudioSource audioSource;
    TimedDestroy timedDestroy;

    public void Play(float delay, float volume, float blend)
    {
        // Components are looked up on the first call and cached for later ones.
        if(audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }

        if(timedDestroy == null)
        {
            timedDestroy = GetComponent<TimedDestroy>();
        }

        audioSource.volume = volume;
        audioSource.spatialBlend = blend;

        // A delay of 0 or less plays at once.
        if (delay > 0)
        {
            audioSource.PlayDelayed(delay);
        }
        else
        {
            audioSource.Play();
        }

        timedDestroy.SetTimedDestroy(IsPlaying, OnStopPlaying, delay);
    }

    public bool IsPlaying()
    {
        return audioSource.isPlaying;
    }

    public void OnStopPlaying()
    {
        Destroy(gameObject);
    }
}
