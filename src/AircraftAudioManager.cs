/*
 * Plays an aircraft's engine, startup, shutdown, touchdown, reverser, takeoff, parked and
 * wing-flap sounds from an audio package chosen by aircraftSoundPack. Initialize must run first:
 * it builds the engine effect sources, assigns clips, and finds or instantiates the child sources
 * the other methods use. TakeOff starts a spool-up in FixedUpdate that feeds SetEnginePower a
 * rising throttle read from a controller curve. SetEngineSound starts the engine sources, or fades
 * them out through a per-frame coroutine.
 */
using UnityEngine;
using System.Collections;

public class AircraftAudioManager : MonoBehaviour
{
    public AudioSource genericAudio;
    public bool StartIsPlaying => genericAudio.isPlaying;
    public AudioSource[] engines;
    public AudioSource touchDown;
    public AudioSource reverserEngines;
    private AudioSource takeOffSound;

    private AudioSource ambiance;
    /// <summary>
    /// Only set when Initialize finds an "Ambiance" child, so the ambiance methods return early on
    /// an aircraft without one.
    /// </summary>
    private bool HasAmbiance => ambiance != null;
    private AudioSource wingflapAudioSource;

    public AircraftAudio audioPackage;
    public AudioSource[] engineAudioEffects;
    public bool playWingFlapSound = true;

    private bool takeOffInitiated;
    /// <summary>
    /// Counts FixedUpdate steps since TakeOff; divided by spoolUpSpeed it becomes the spool-up
    /// curve input.
    /// </summary>
    private float counter;

    private const float engineVolume = 1f;
    private float spoolUpSpeed;

    public Enums.AircraftEngineType engineType;
    public Enums.AircraftSoundPack aircraftSoundPack;

    public void Initialize(Enums.ThreeStepScale size, Enums.AircraftEngineType engineType)
    {
        // Stopping sounds and discarding audio clips
        for (int i = 0; i < engines.Length; i++)
        {
            engines[i].clip = null;
            engines[i].Stop();
        }

        // INITIALIZING AUDIO PACKAGES
        if (!SingletonNonDestroy<DataPlaceholderAudio>.Instance.TryGetAircraftAudioPackage(aircraftSoundPack, out audioPackage))
        {
            // A failed lookup is only printed; the method carries on with whatever audioPackage
            // then holds.
            print($"Cannot set aircraft audio package!");
        }

        // Created once per component, so its clip comes from the package in use on the first call
        // only.
        if (takeOffSound == null)
        {
            GameObject tos = Instantiate(SingletonNonDestroy<DataPlaceholderAudio>.Instance.takeoffSFXObject, transform);
            tos.transform.localPosition = Vector3.zero;
            takeOffSound = tos.GetComponent<AudioSource>();
            takeOffSound.mute = false;
            takeOffSound.Stop();
            takeOffSound.clip = audioPackage.takeOffDistance;
        }

        int engineCount = 2;

        // Either whine clip adds a pair of sources for 4 in total; otherwise only the idle and
        // full-power sources exist.
        if (audioPackage.lowRev != null || audioPackage.highRev != null) engineCount += 2;

        // Sources made by a previous call are removed before new ones are instantiated.
        if (engineAudioEffects != null)
        {
            foreach (var oldSource in engineAudioEffects)
            {
                if (oldSource != null) Destroy(oldSource.gameObject);
            }
        }
        engineAudioEffects = new AudioSource[engineCount];
        for (int i = 0; i < engineCount; i++)
        {
            // adding engineeffect source
            var go = Instantiate(SingletonNonDestroy<DataPlaceholderAudio>.Instance.engineSoundPrefab, transform);

            // Other settings are now set ONLY through inspector
            go.transform.localPosition = Vector3.zero;
            AudioSource source = go.GetComponent<AudioSource>();
            source.dopplerLevel = 0;
            // Fully 3D with no Doppler shift; the max distance is one of three values picked by
            // size.
            source.spatialBlend = 1;
            Utils.SetValueBasedOnSize(size, value => source.maxDistance = value, 150, 175, 200);

            source.outputAudioMixerGroup = SingletonNonDestroy<DataPlaceholderAudio>.Instance.GetAircraftMixerGroup(engineType, size);
            engineAudioEffects[i] = source;
        }

        engineAudioEffects[0].clip = audioPackage.idle;
        engineAudioEffects[1].clip = audioPackage.fullPower;
        // Indices 2 and 3 are created together when either lowRev or highRev is present; a missing
        // clip leaves its source empty.
        if (engineCount > 2)
        {
            engineAudioEffects[2].clip = audioPackage.lowRev;
            engineAudioEffects[3].clip = audioPackage.highRev;
        }

        // Touchdown
        reverserEngines.volume = engineVolume;
        reverserEngines.clip = audioPackage.reverser;
        reverserEngines.Stop();
        // Parking
        if (transform.Find("Ambiance") != null)
        {
            Destroy(transform.Find("Ambiance").gameObject);
            // The existing child is destroyed and an APU prefab instance takes its place at local
            // (-10, 0), with its volume set by size.
            ambiance = Instantiate(SingletonNonDestroy<DataPlaceholderAudio>.Instance.apuPrefab, transform).GetComponent<AudioSource>();
            ambiance.clip = audioPackage.apu;
            ambiance.mute = false;
            ambiance.transform.localPosition = new Vector2(-10, 0);
            Utils.SetValueBasedOnSize(size, value => ambiance.volume = value, 0.8f, 0.9f, 1f);
        }
        // TouchDown
        touchDown.volume = 0.8f;
        touchDown.Stop();

        if (transform.Find("WingflapAudioSource") == null)
        {
            wingflapAudioSource = Instantiate(SingletonNonDestroy<DataPlaceholderAudio>.Instance.flapsSoundPrefab, transform).GetComponent<AudioSource>();
        }
        else
        {
            wingflapAudioSource = transform.Find("WingflapAudioSource").GetComponent<AudioSource>();
        }

        // TouchDown pitch
        Utils.SetValueBasedOnSize(size, value => touchDown.pitch = value, 1f, 0.65f, 0.45f);

        // Spool speed
        Utils.SetValueBasedOnSize(size, value => spoolUpSpeed = value, 100f, 150, 200);

        Utils.SetValueBasedOnSize(size, value => wingflapAudioSource.volume = value, 0.5f, 0.75f, 0.8f);

        // The child named Shutdown plays both the startup and shutdown clips, through the same
        // mixer group as the engine sources.
        genericAudio = transform.Find("Shutdown").GetComponent<AudioSource>();
        genericAudio.mute = false;
        genericAudio.outputAudioMixerGroup = SingletonNonDestroy<DataPlaceholderAudio>.Instance.GetAircraftMixerGroup(engineType, size);
        genericAudio.reverbZoneMix = 0;

        genericAudio.volume = engineVolume;
        genericAudio.Stop();

        // Stored last: code above uses the parameter, while later methods such as
        // PlayStopBrokenEngineSound read this field.
        this.engineType = engineType;
    }

    private void FixedUpdate()
    {
        if (takeOffInitiated)
        {
            // Example: with spoolUpSpeed 150 the curve is read at 0.5 after 75 fixed steps.
            // Nothing in this class clears the flag, so the input keeps growing past 1.
            SetEnginePower(Singleton<AirTrafficController>.Instance.aircraftEngineAccelerationCurve.Evaluate(counter / (spoolUpSpeed)));
            counter++;
        }
    }

    // Ambience Related
    public void PlayStopParkedAmbiance(bool value)
    {
        if (!HasAmbiance) return;
        // Starts the APU clip only when asked to play and it is not already playing; any other
        // call stops the source.
        if (value && !ambiance.isPlaying)
        {
            ambiance.clip = audioPackage.apu;
            ambiance.Play();
            return;
        }

        ambiance.Stop();
    }
    public void PlayStopBrokenEngineSound(bool status)
    {
        if (!HasAmbiance) return;

        if (status)
        {
            // Reuses the ambiance source, swapping in a broken prop or jet clip by the stored
            // engine type; PlayStopParkedAmbiance puts the APU clip back before playing.
            ambiance.clip = SingletonNonDestroy<DataPlaceholderAudio>.Instance.GetAudioClip(engineType == Enums.AircraftEngineType.Prop ? Enums.AudioClip.BrokenPropEngine : Enums.AudioClip.BrokenJetEngine);
            ambiance.Play();
        }
        else
        {
            ambiance.Stop();
        }
    }

    // Takeoff
    public float StartUp()
    {
        if (!audioPackage.startUp)
        {
            Debug.LogError($"Missing startup sound for {aircraftSoundPack} soundpack!");
            return 0.0f;
        }

        genericAudio.clip = audioPackage.startUp;
        genericAudio.Play();

        // Returns how long the caller can wait, ending 0.1 s before the clip does: a 4 s clip
        // returns 3.9. A missing clip logs an error and returns 0.
        return genericAudio.clip.length - 0.1f;
    }

    public void ShutDown()
    {
        if (!audioPackage.shutDown)
        {
            Debug.LogError($"Missing shutdown sound for {aircraftSoundPack} soundpack!");
            return;
        }

        genericAudio.clip = audioPackage.shutDown;
        genericAudio.Play();
    }

    public void TouchDown(Enums.ThreeStepScale size, Enums.FoundationType runwayFoundation)
    {
        // Initialize never assigns this clip, so the sound only plays if the source already has
        // one.
        if (!touchDown.clip) return;

        // On grass, Small picks the soft small clip and any other size the hard small one; on any
        // other foundation, Medium picks the medium clip and any other size the large one.
        if (runwayFoundation == Enums.FoundationType.Grass) touchDown.clip = (size == Enums.ThreeStepScale.Small) ? SingletonNonDestroy<DataPlaceholderAudio>.Instance.smallTouchDownSoft : SingletonNonDestroy<DataPlaceholderAudio>.Instance.smallTouchDownHard;
        else
        {
            touchDown.clip = (size == Enums.ThreeStepScale.Medium) ? SingletonNonDestroy<DataPlaceholderAudio>.Instance.mediumTouchDownHard : SingletonNonDestroy<DataPlaceholderAudio>.Instance.largeTouchDownHard;
        }
        touchDown.Play();
    }

    public void TakeOff(float customVolume = 0f)
    {
        if (takeOffSound)
        {
            // Moved under the agents folder, so the takeoff sound stays where it started instead
            // of following the aircraft.
            takeOffSound.transform.SetParent(FolderController.Instance.GetAgentsFolder(Enums.ObjectPoolType.Unspecified));

            float initVolume = engineType == Enums.AircraftEngineType.Prop ? 0.6f : 0.25f;
            float initPitch = engineType == Enums.AircraftEngineType.Prop ? 0.9f : 0.96f;

            // A customVolume of 0 or below keeps the engine-type default: 0.6 for props, 0.25 for
            // jets.
            if (customVolume > 0f) initVolume = customVolume;

            takeOffSound.gameObject.GetComponent<TakeoffAmbience>().Play(3f, initVolume, initPitch);
        }
        // Resetting counter restarts the FixedUpdate spool-up from curve input 0.
        takeOffInitiated = true;
        counter = 0;
    }

    // Flight
    public void PlayWingflapSound(float delay = 0.0f, bool overridePlay = false)
    {
        // Plays only when the source exists, is enabled and active, and either wing-flap sounds
        // are allowed or overridePlay is set.
        if (wingflapAudioSource != null && wingflapAudioSource.enabled && wingflapAudioSource.gameObject.activeInHierarchy && (playWingFlapSound || overridePlay))
            wingflapAudioSource.PlayDelayed(delay);
    }

    public void SetEngineSound(bool status, bool isBroken)
    {
        for (int i = 0; i < engineAudioEffects.Length; i++)
        {
            if (status)
            {
                engineAudioEffects[i].Play();
            }
            else
            {
                // Each source fades on its own coroutine, so they all fade in parallel and stop
                // when done.
                StartCoroutine(FadeOutInAudio(engineAudioEffects[i], false));
            }
        }

        if (isBroken) PlayStopBrokenEngineSound(status);
    }

    public void SetEnginePower(float throttle)
    {
        // Indices follow Initialize: 0 is idle, 1 full power, and 2 and 3 the low and high whines,
        // which exist only in the 4-source layout.
        engineAudioEffects[0].volume = audioPackage.idleCurve.Evaluate(throttle) * audioPackage.idleVolume;
        if (engineAudioEffects.Length > 2)
        {
            engineAudioEffects[2].volume = audioPackage.lowWhineCurve.Evaluate(throttle) * audioPackage.lowVolume;
            engineAudioEffects[3].volume = audioPackage.highWhineCurve.Evaluate(throttle) * audioPackage.highVolume;
        }

        engineAudioEffects[1].volume = audioPackage.fullPowerCurve.Evaluate(throttle) * audioPackage.fullPowerVolume;


        // One pitch curve drives idle and both whines; the full-power source keeps its pitch.
        var pitch = audioPackage.pitchModifier;
        engineAudioEffects[0].pitch = audioPackage.pitchCurve.Evaluate(throttle) * pitch;

        if (engineAudioEffects.Length > 2)
        {
            engineAudioEffects[2].pitch = audioPackage.pitchCurve.Evaluate(throttle) * pitch;
            engineAudioEffects[3].pitch = audioPackage.pitchCurve.Evaluate(throttle) * pitch;
        }
    }

    public void SetReverserVolume(float volume)
    {
        if (reverserEngines != null)
        {
            if (!reverserEngines.isPlaying) reverserEngines.Play();
            reverserEngines.volume = volume;
        }
    }

    /// <summary>
    /// Steps the volume by 0.01 each frame for 100 frames, so timing depends on frame rate. Because
    /// the volume is clamped to 0..1, a source at 0.5 reaches 0 after 50 frames and stays there
    /// until Stop.
    /// </summary>
    private IEnumerator FadeOutInAudio(AudioSource source, bool fadeIn)
    {
        if (fadeIn) source.Play();

        int time = 100;
        while (time > 0)
        {
            if (fadeIn) { source.volume += 0.01f; }
            else { source.volume -= 0.01f; }

            --time;
            yield return null;
        }

        if (!fadeIn) source.Stop();
    }

    public void ToggleAllAudio(bool value)
    {
        // Mutes or unmutes every source this component holds except the takeoff and wing-flap
        // sources.
        for (int i = 0; i < engines.Length; i++)
        {
            engines[i].mute = !value;
        }
        genericAudio.mute = !value;
        touchDown.mute = !value;
        reverserEngines.mute = !value;

        if (HasAmbiance) ambiance.mute = !value;

        for (int i = 0; i < engineAudioEffects.Length; i++)
        {
            engineAudioEffects[i].mute = !value;
        }
    }
}
