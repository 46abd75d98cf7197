/*
 * Caches a vehicle's optional child AudioSources by name and exposes play, stop, mute and
 * activation calls for them. Awake fills the fields, and a child that is missing leaves its field
 * null. Every later call checks for null, so a vehicle without a given sound stays silent for it.
 * Most calls also require the source to be enabled and active in the hierarchy, so after
 * EnableDisableAllAudioSources(false) they do nothing. The siren runs a coroutine of random horn
 * honks, which StopSirenSound ends through the shared honkSirenHorn flag.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class VehicleAudioManager : MonoBehaviour {
    [HideInInspector] public AudioSource persistentEngineAudioSource;
    
    AudioSource startAudioSource;
    AudioSource breakAudioSource;
    AudioSource hornAudioSource;
    AudioSource sirenAudioSource;
    AudioSource stopAudioSource;
    AudioSource reverseAudioSource;

    AudioSource liftAudioSource;
    AudioSource levelLoaderAudioSource;
    AudioSource superSoakerAudioSource;

    /// <summary>
    /// This is the stop signal shared by every running SirenHornHonk loop; it is set true when a
    /// loop starts and cleared by StopSirenSound.
    /// </summary>
    private bool honkSirenHorn;

    void Awake() {
        // transform.Find matches a direct child by name or a slash path, so deeper-nested sources
        // are not found; the second Find fetches the component once the child is known to exist.
        if (transform.Find("StartAudioSource") != null) {
            startAudioSource = transform.Find("StartAudioSource").GetComponent<AudioSource>();
        }

        if (transform.Find("PersistentEngineAudioSource") != null) {
            persistentEngineAudioSource = transform.Find("PersistentEngineAudioSource").GetComponent<AudioSource>();
        }

        if (transform.Find("BreakAudioSource") != null) {
            breakAudioSource = transform.Find("BreakAudioSource").GetComponent<AudioSource>();
        }

        if (transform.Find("HornAudioSource") != null) {
            hornAudioSource = transform.Find("HornAudioSource").GetComponent<AudioSource>();
        }

        if (transform.Find("StopAudioSource") != null) {
            stopAudioSource = transform.Find("StopAudioSource").GetComponent<AudioSource>();
        }

        if (transform.Find("ReverseAudioSource") != null) {
            reverseAudioSource = transform.Find("ReverseAudioSource").GetComponent<AudioSource>();
        }

        if (transform.Find("LiftAudioSource") != null) {
            liftAudioSource = transform.Find("LiftAudioSource").GetComponent<AudioSource>();
        }
        
        if (transform.Find("LevelLoaderAudioSource") != null) {
            levelLoaderAudioSource = transform.Find("LevelLoaderAudioSource").GetComponent<AudioSource>();
        }
        
        if (transform.Find("SuperSoakerAudioSource") != null) {
            superSoakerAudioSource = transform.Find("SuperSoakerAudioSource").GetComponent<AudioSource>();
        }

        if (transform.Find("SirenAudioSource") != null) {
            sirenAudioSource = transform.Find("SirenAudioSource").GetComponent<AudioSource>();
        }
    }

    #region Audio Source Controls

    // Mute and Unmute vehicle audio sources 
    public void ToggleAudioSources(bool value) {
        // true unmutes and false mutes; only the mute flag changes, so sources keep playing
        // silently.
        if (startAudioSource != null) {
            startAudioSource.mute = !value;
        }

        if (persistentEngineAudioSource != null) {
            persistentEngineAudioSource.mute = !value;
        }

        if (breakAudioSource != null) {
            breakAudioSource.mute = !value;
        }

        if (hornAudioSource != null) {
            hornAudioSource.mute = !value;
        }

        if (stopAudioSource != null) {
            stopAudioSource.mute = !value;
        }

        if (reverseAudioSource != null) {
            reverseAudioSource.mute = !value;
        }

        if (liftAudioSource != null) {
            liftAudioSource.mute = !value;
        }

        if (levelLoaderAudioSource != null) {
            levelLoaderAudioSource.mute = !value;
        }

        if (superSoakerAudioSource != null) {
            superSoakerAudioSource.mute = !value;
        }
        
        if (sirenAudioSource != null) {
            sirenAudioSource.mute = !value;
        }
    }

    /// <summary>
    /// Unlike ToggleAudioSources, this switches each source's GameObject, which stops its playback;
    /// while it is inactive, the activeInHierarchy guards make the matching play calls do nothing.
    /// </summary>
    public void EnableDisableAllAudioSources(bool status) {
        startAudioSource?.gameObject.SetActive(status);
        persistentEngineAudioSource?.gameObject.SetActive(status);
        breakAudioSource?.gameObject.SetActive(status);
        hornAudioSource?.gameObject.SetActive(status);
        reverseAudioSource?.gameObject.SetActive(status);
        liftAudioSource?.gameObject.SetActive(status);
        levelLoaderAudioSource?.gameObject.SetActive(status);
        superSoakerAudioSource?.gameObject.SetActive(status);
        sirenAudioSource?.gameObject.SetActive(status);
    }

    #endregion


    #region Audio Sources Play and Stop

    /// <summary>
    /// Skips the start sound while the engine loop is already playing; a missing engine source
    /// does not block it.
    /// </summary>
    public void PlayStartSound() {
        // The enabled and activeInHierarchy checks keep Play from being called on a source Unity
        // will not play.
        if (startAudioSource != null && startAudioSource.enabled &&
            startAudioSource.gameObject.activeInHierarchy &&
            (persistentEngineAudioSource == null || !persistentEngineAudioSource.isPlaying)) {
            startAudioSource.Play();
        }
    }

    /// <summary>
    /// Only the play branch checks for an active object; stopping is attempted whenever the
    /// engine source exists.
    /// </summary>
    public void PlayStopPersistentEngineSound(bool status) {
        if (status) {
            if (persistentEngineAudioSource != null && persistentEngineAudioSource.enabled &&
                persistentEngineAudioSource.gameObject.activeInHierarchy) {
                persistentEngineAudioSource.Play();
            }
        }
        else if (persistentEngineAudioSource != null) {
            persistentEngineAudioSource.Stop();
        }
    }

    public void PlayBreakSound() {
        // Play restarts the clip from its beginning, so repeated calls retrigger the brake sound
        // instead of layering it.
        if (breakAudioSource != null && breakAudioSource.enabled && breakAudioSource.gameObject.activeInHierarchy) {
            breakAudioSource.Play();
        }
    }

    public void PlayHornSound() {
        // The isPlaying check lets a honk finish before another can start; the siren loop's second
        // honk is dropped when the clip outlasts its 0.5 to 2 second gap.
        if (hornAudioSource != null && hornAudioSource.enabled && hornAudioSource.gameObject.activeInHierarchy &&
            !hornAudioSource.isPlaying) {
            hornAudioSource.Play();
        }
    }

    public void PlayStopSound() {
        if (stopAudioSource != null && stopAudioSource.enabled && stopAudioSource.gameObject.activeInHierarchy &&
            !stopAudioSource.isPlaying) {
            stopAudioSource.Play();
        }
    }

    public void SetEnginePitch(float pitch) {
        // The pitch is not stored, so a value set while the engine source is inactive is lost.
        if (persistentEngineAudioSource != null && persistentEngineAudioSource.enabled &&
            persistentEngineAudioSource.gameObject.activeInHierarchy) {
            persistentEngineAudioSource.pitch = pitch;
        }
    }

    public void PlayReverseSound() {
        if (reverseAudioSource != null && reverseAudioSource.enabled &&
            reverseAudioSource.gameObject.activeInHierarchy) {
            reverseAudioSource.Play();
        }
    }

    public void StopReverseSound() {
        if (reverseAudioSource != null && reverseAudioSource.enabled &&
            reverseAudioSource.gameObject.activeInHierarchy) {
            reverseAudioSource.Stop();
        }
    }

    public void PlayLiftDeploySound() {
        // Deploy and retract share one source and swap its clip before playing, so starting one
        // cuts off the other.
        if (liftAudioSource != null && liftAudioSource.enabled && liftAudioSource.gameObject.activeInHierarchy) {
            // DataPlaceholderAudio.Instance is dereferenced without a check, so it must exist when
            // this runs.
            liftAudioSource.clip = DataPlaceholderAudio.Instance.GetAudioClip(Enums.AudioClip.CateringLiftDeploy);
            liftAudioSource.Play();
        }
    }

    public void PlayLiftRetractSound() {
        if (liftAudioSource != null && liftAudioSource.enabled && liftAudioSource.gameObject.activeInHierarchy) {
            liftAudioSource.clip = DataPlaceholderAudio.Instance.GetAudioClip(Enums.AudioClip.CateringLiftRetract);
            liftAudioSource.Play();
        }
    }

    public void PlayLevelLoaderSound() {
        if (levelLoaderAudioSource != null && levelLoaderAudioSource.enabled &&
            levelLoaderAudioSource.gameObject.activeInHierarchy) {
            levelLoaderAudioSource.Play();
        }
    }

    public void PlaySuperSoakerSound() {
        if (superSoakerAudioSource != null && superSoakerAudioSource.enabled &&
            superSoakerAudioSource.gameObject.activeInHierarchy) {
            // DOKill cancels any fade from StopSuperSoakerSound that is still running, and the
            // volume reset undoes what that fade already lowered; without both, the new sound
            // could keep fading or start quiet.
            superSoakerAudioSource.DOKill();
            superSoakerAudioSource.volume = 1f;
            superSoakerAudioSource.Play();
        }
    }

    public void StopSuperSoakerSound() {
        if (superSoakerAudioSource != null && superSoakerAudioSource.enabled &&
            superSoakerAudioSource.gameObject.activeInHierarchy) {
            // This fades the volume to 0 over 2 seconds without calling Stop, so the source is not
            // stopped; PlaySuperSoakerSound later restores volume 1.
            superSoakerAudioSource.DOFade(0, 2);
        }
    }

    public void PlaySirenSound() {
        if (sirenAudioSource != null && sirenAudioSource.enabled && sirenAudioSource.gameObject.activeInHierarchy) {
            // Each call starts another SirenHornHonk coroutine; they all share honkSirenHorn, so
            // one StopSirenSound ends them all.
            sirenAudioSource.Play();
            StartCoroutine(SirenHornHonk());
        }
    }

    public void StopSirenSound() {
        if (sirenAudioSource != null && sirenAudioSource.enabled && sirenAudioSource.gameObject.activeInHierarchy) {
            // Clearing the flag does not end the loop at once; it exits at its next check, after
            // its current wait.
            sirenAudioSource.Stop();
            honkSirenHorn = false;
        }
    }

    /// <summary>
    /// The loop waits Utils.RandomRangeI(5, 15) seconds, honks, waits 0.5 to 2 seconds, and honks
    /// again when Utils.ChanceOccured(0.5f) is true. Because the flag is set true on entry, a loop
    /// still waiting after StopSirenSound keeps running if a new loop starts before that wait ends.
    /// </summary>
    public IEnumerator SirenHornHonk() {
        honkSirenHorn = true;
        while (true) {
            yield return new WaitForSeconds(Utils.RandomRangeI(5, 15));
            if (!honkSirenHorn) {
                yield break;
            }

            PlayHornSound();
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2f));
            // The flag is not rechecked after the short wait, so a second honk can still come just
            // after StopSirenSound.
            if (Utils.ChanceOccured(0.5f)) {
                PlayHornSound();
            }
        }
    }

    #endregion
}
