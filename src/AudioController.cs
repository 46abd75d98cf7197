/*
 * Plays and mixes the game's sound. It uses fixed ambience, weather, soundtrack and UI sources
 * found under this object's children, plus a pool of 50 positional sources for world sounds.
 * InitializeAudio must run first: it looks up every child source, fills the source lists, chooses
 * main-menu audio or the world pool, and then applies the saved settings. LaunchAudio later starts
 * the ambience and the soundtrack coroutine. TimeController notifications drive the day and night
 * ambience, weather calls switch the precipitation loops, and FadeAudioSource is the frame-based
 * fader most of these paths share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MEC;

public class AudioController : Singleton<AudioController>, IObserverMinutesTime, IObserverQuartersTime
{
    #region Variables

    [Header("--- Settings ---")]
    [Header("Main")]

    [Range(0f, 1f)]
    public float mainVolume;
    /// <summary>
    /// While true, both PlayAudio overloads return at once; only MuteAllAudio sets it.
    /// </summary>
    bool audioIsMuted;

    //Day
    [Range(0f, 1f)]
    public float dayTimeVolume;
    //Night
    [Range(0f, 1f)]
    public float nightTimeVolume;
    //UI
    [Space]
    [Header("UI")]

    public float UIVolume;
    /// <summary>
    /// Bounds for the random pitch used when a PlayAudio call asks for randomizePitch, in both the
    /// UI and the world overload.
    /// </summary>
    public float minHoverPitch;
    public float maxHoverPitch;

    //Music
    [Space]
    [Header("Music")]
    [Range(0, 1f)]
    public float musicVolume;
    /// <summary>
    /// Element order sets each song's SongIndex at the start of PlaySoundtrack.
    /// </summary>
    public SoundtrackSong[] soundtrackSongs;

    [Header("--- Debug ---")]

    public bool debugAudio;
    [Space]
    public bool debugSoundtrack;
    /// <summary>
    /// Polled once a second while a song plays; setting it stops the current song so the next one
    /// is chosen, and the flag then clears itself.
    /// </summary>
    public bool forceNextSong;

    #region Hidden In Inspector

    /// <summary>
    /// Decides between main-menu audio and the world pool in InitializeAudio, and lets PlayAudio
    /// run before save loading has completed.
    /// </summary>
    bool wasLaunchedInMainMenu;

    //AudioSources
    readonly List<AudioSource> allAudioSources = new List<AudioSource>();
    /// <summary>
    /// Holds only the ambience and weather sources, so PauseUnpauseAudioSources leaves the
    /// soundtrack and UI sources alone.
    /// </summary>
    readonly List<AudioSource> audioSourcesToPause = new List<AudioSource>();

    AudioSource dayAmbienceAudioSource;
    AudioSource nightAmbienceAudioSource;

    AudioSource mediumPrecipitationAudioSource;
    AudioSource heavyPrecipitationAudioSource;

    AudioSource thunderAudioSource;

    AudioSource soundtrackAudioSource;

    AudioSource UIEffectAudioSource;
    AudioSource pitchedUIEffectAudioSource;

    Transform worldAudioPoolFolder;
    /// <summary>
    /// Used round-robin by the positional PlayAudio overload, which takes the first source and puts
    /// it back at the end. It stays null when the game was launched in the main menu.
    /// </summary>
    LinkedList<AudioSource> worldAudioSourcePool;

    /// <summary>
    /// Set when the pitched UI source starts a prioritized clip; while that clip still plays,
    /// further pitched UI requests are dropped.
    /// </summary>
    bool prioritizedAudioClipPlaying;

    #endregion

    #region Temp Variables

    //Weather
    AudioSource tempAudioSource = new AudioSource();
    /// <summary>
    /// Holds the clip set chosen by SetPrecipitationAudio for the current call.
    /// </summary>
    AudioClip[] tempAudioClips = new AudioClip[0];

    #endregion

    [Header("--- Prefab ---")]
    public GameObject genericAudioSourcePrefab;

    #endregion

    #region Logic

    public void InitializeAudio(bool launchInMainMenu)
    {
        wasLaunchedInMainMenu = launchInMainMenu;

        // The hierarchy must contain these exact child names; a missing one makes Find return
        // null, and the later lookups then throw.
        Transform continuousAudiosources = transform.Find("ContinuousAudioSources");
        Transform uiAudioSources = transform.Find("UIAudioSources");
        Transform weatherAudioSources = continuousAudiosources.Find("WeatherAudioSources");

        //Initialize this instances all audio sources
        UIEffectAudioSource = uiAudioSources.Find("UIEffectAudioSource").GetComponent<AudioSource>();
        pitchedUIEffectAudioSource = uiAudioSources.Find("PitchedUIEffectAudioSource").GetComponent<AudioSource>();

        dayAmbienceAudioSource = continuousAudiosources.Find("DayAmbienceAudioSource").GetComponent<AudioSource>();
        nightAmbienceAudioSource = continuousAudiosources.Find("NightAmbienceAudioSource").GetComponent<AudioSource>();
        mediumPrecipitationAudioSource = weatherAudioSources.Find("MediumPrecipitationAudioSource").GetComponent<AudioSource>();
        heavyPrecipitationAudioSource = weatherAudioSources.Find("HeavyPrecipitationAudioSource").GetComponent<AudioSource>();
        thunderAudioSource = weatherAudioSources.Find("ThunderAudioSource").GetComponent<AudioSource>();
        soundtrackAudioSource = continuousAudiosources.Find("SoundtrackAudioSource").GetComponent<AudioSource>();

        allAudioSources.Add(dayAmbienceAudioSource);
        allAudioSources.Add(nightAmbienceAudioSource);
        allAudioSources.Add(mediumPrecipitationAudioSource);
        allAudioSources.Add(heavyPrecipitationAudioSource);
        allAudioSources.Add(thunderAudioSource);
        allAudioSources.Add(soundtrackAudioSource);
        allAudioSources.Add(UIEffectAudioSource);
        allAudioSources.Add(pitchedUIEffectAudioSource);

        audioSourcesToPause.Add(dayAmbienceAudioSource);
        audioSourcesToPause.Add(nightAmbienceAudioSource);
        audioSourcesToPause.Add(mediumPrecipitationAudioSource);
        audioSourcesToPause.Add(heavyPrecipitationAudioSource);
        audioSourcesToPause.Add(thunderAudioSource);

        if (!wasLaunchedInMainMenu)
        {
            InitializeWorldAudioSourcePool();
        }
        else
        {
            LaunchMainMenuAudio();
        }

        //Set default volumes
        UIEffectAudioSource.volume = 1f;
        // Precipitation sources start silent; SetPrecipitationAudio fades them up from zero.
        mediumPrecipitationAudioSource.volume = 0f;
        heavyPrecipitationAudioSource.volume = 0f;

        //Overwrite with player settings
        SetVolume(GameSettingManager.Volume);
        SetUIVolume(GameSettingManager.UIVolume);
        SetMusicVolume(GameSettingManager.MusicVolume);
        MuteAllAudio(GameSettingManager.Mute);
    }

    private void InitializeWorldAudioSourcePool()
    {
        worldAudioPoolFolder = transform.Find("WorldAudioSourcePool");
        worldAudioSourcePool = new LinkedList<AudioSource>();

        // Without a prefab the pool stays empty and the time observers are never subscribed, so
        // the ambience does not follow the clock.
        if(genericAudioSourcePrefab != null)
        {
            // Fifty sources allow fifty world sounds at once; the fifty-first call reuses the
            // oldest source and cuts it off if it is still playing.
            for(int i = 0; i < 50; i += 1)
            {
                GameObject sourceGameObject = Instantiate(genericAudioSourcePrefab, worldAudioPoolFolder);
                worldAudioSourcePool.AddFirst(sourceGameObject.GetComponent<AudioSource>());
            }

            // The casts pick which Subscribe overload registers this object for minute and
            // quarter-hour notifications.
            TimeController.Instance.Subscribe((IObserverMinutesTime)this);
            TimeController.Instance.Subscribe((IObserverQuartersTime)this);
        }
        else
        {
            print("WARNING: Audio controller is missing an assigned generic audio source prefab!");
        }
    }

    public void LaunchAudio()
    {
        LaunchAudioAmbience();

        // The soundtrack runs on MEC's Timing rather than as a Unity coroutine, matching its
        // Timing.WaitForSeconds waits.
        Timing.RunCoroutine(PlaySoundtrack());
    }

    void LaunchMainMenuAudio()
    {
        // Looping menu theme; SetMusicVolume at the end of InitializeAudio replaces its 0.4
        // volume.
        soundtrackAudioSource.clip = DataPlaceholderAudio.Instance.mainMenuSoundtrack;
        soundtrackAudioSource.loop = true;
        soundtrackAudioSource.volume = 0.4f;
        soundtrackAudioSource.Play();

        // Both loops use the UI PlayAudio overload, which lets them through before any save is
        // loaded because wasLaunchedInMainMenu is true.
        StartCoroutine(RandomizeAircraftFlybyAudio());
        StartCoroutine(RandomizeTerminalAnnouncements());
    }

    public void SetAmbianceToCenter()
    {
        Transform continuousAudiosources = transform.Find("ContinuousAudioSources");
        continuousAudiosources.position = GridManager.WorldCenter.SetZ(500f);
    }

    public void SetVolume(float newVolume)
    {
        mainVolume = newVolume;
        // AudioListener.volume scales every source, so this is the master level.
        AudioListener.volume = mainVolume;
    }

    public void SetUIVolume(float newVolume)
    {
        UIVolume = newVolume;
        // Only the pitched source gets this value directly; UI PlayAudio calls use UIVolume as a
        // scale and overwrite the pitched source's volume on each play.
        pitchedUIEffectAudioSource.volume = UIVolume;
    }

    public void SetMusicVolume(float newVolume)
    {
        musicVolume = newVolume;
        soundtrackAudioSource.volume = musicVolume;
        // Music volume 0 stops the soundtrack; a volume above 0 lets PlaySoundtrack resume with
        // its next song.
        CheckIfShouldEnableDisableSoundtrack();
    }

    public void MuteAllAudio(bool value)
    {
        // Unmuting restores the stored mainVolume rather than a value saved before muting.
        AudioListener.volume = value ? 0f : mainVolume;
        audioIsMuted = value;
    }

    #region Time

    /// <summary>
    /// Runs each game minute. The exact comparisons with 0.7 and 0.1 match only while the day
    /// source rests at a fade target, because FadeAudioSource ends by writing the exact target.
    /// While a fade runs, neither branch matches, so no second fade starts on top of it. Example:
    /// day at 0.7 and night at 0.8 start a 300-frame fade of the day source down to 0.1.
    /// </summary>
    public void NotifyMinuteHasPassed()
    {
        if (nightAmbienceAudioSource.volume >= dayAmbienceAudioSource.volume && dayAmbienceAudioSource.volume == 0.7f)
        {
            //Night time
            StartCoroutine(FadeAudioSource(dayAmbienceAudioSource, 0.1f, 300f));
        }
        else if (nightAmbienceAudioSource.volume <= dayAmbienceAudioSource.volume && dayAmbienceAudioSource.volume == 0.1f)
        {
            //Day time
            StartCoroutine(FadeAudioSource(dayAmbienceAudioSource, 0.7f, 300f));
        }
    }

    public void NotifyQuarterHasPassed()
    {
        // Lerp clamps the light curve value to 0–1, so this ranges from nightTimeVolume × 50 down
        // to 0. Example: nightTimeVolume 0.01 and a curve value of 0.5 give 0.005 × 50 = 0.25.
        nightAmbienceAudioSource.volume = Mathf.Lerp(nightTimeVolume, 0f, LightController.lightCurveValue) * 50f;
    }

    #endregion

    #region Ambiance

    void LaunchAudioAmbience()
    {
        // Both loops play together; only their volumes change between day and night.
        dayAmbienceAudioSource.Play();
        nightAmbienceAudioSource.Play();
    }

    /// <summary>
    /// Non-positional sound on the UI sources. With no pitch change, the clip goes through
    /// PlayOneShot on the plain UI source, where sounds may overlap. Otherwise the single pitched
    /// source is reused, replacing what it plays unless a prioritized clip is still running.
    /// </summary>
    public void PlayAudio(Enums.AudioClip audioClip, bool randomizePitch = false, float sessionVolumeModifier = 1f, float sessionPitchModifier = 1f, bool isPrioritized = false)
    {
        if (audioIsMuted)
        {
            return;
        }

        if(!wasLaunchedInMainMenu && !SaveLoadGameDataController.loadComplete) //Because we want the audio to play when the people are in this menu.
        {
            return;
        }

        // A modifier of 0, as an unset field gives, counts as 1 so it cannot silence or freeze the
        // sound.
        if(Mathf.Approximately(sessionVolumeModifier, 0f))
        {
            sessionVolumeModifier = 1f;
        }

        if(Mathf.Approximately(sessionPitchModifier, 0f))
        {
            sessionPitchModifier = 1f;
        }

        // Example: UIVolume 0.8, session modifier 0.5 and a persistent modifier of 1 give 0.4.
        float audioVolume = UIVolume * sessionVolumeModifier * DataPlaceholderAudio.Instance.GetPersistentVolumeModifierValue(audioClip);

        if(!randomizePitch && Mathf.Approximately(sessionPitchModifier, 1f))
        {
            // Exceptions from fetching or playing the clip are logged and swallowed, so the caller
            // carries on.
            try
            {
                UIEffectAudioSource.PlayOneShot(DataPlaceholderAudio.Instance.GetAudioClip(audioClip), audioVolume); //Just one shot since it's disposable.
            }
            catch (Exception)
            {
                Debug.Log("[ERROR]: Could not play audio with one shot! Audio clip: " + audioClip.ToString());
            }
        }
        else
        {
            if (pitchedUIEffectAudioSource.isPlaying)
            {
                if (prioritizedAudioClipPlaying)
                {
                    return;
                }
            }
            else
            {
                // The pitched source has gone quiet, so an earlier prioritized clip no longer
                // blocks anything.
                prioritizedAudioClipPlaying = false;
            }

            float pitchValue = 1f;

            if (randomizePitch)
            {
                // A random pitch ignores sessionPitchModifier.
                pitchValue = Utils.RandomRangeF(minHoverPitch, maxHoverPitch);
            }
            else
            {
                pitchValue *= sessionPitchModifier;
            }

            pitchedUIEffectAudioSource.clip = DataPlaceholderAudio.Instance.GetAudioClip(audioClip);
            pitchedUIEffectAudioSource.pitch = pitchValue;
            pitchedUIEffectAudioSource.volume = audioVolume;
            // Stored after the checks, so it describes the clip now on the source.
            prioritizedAudioClipPlaying = isPrioritized;
            pitchedUIEffectAudioSource.Play();
        }
    }

    /// <summary>
    /// Positional sound from the world pool, placed at position and audible up to maxDistance. It
    /// needs the pool filled by InitializeWorldAudioSourcePool. Unlike the UI overload, the volume
    /// here is scaled only by the clip's persistent modifier, not by UIVolume.
    /// </summary>
    public void PlayAudio(Enums.AudioClip audioClip, float volume, Vector3 position, float maxDistance = 20f, bool randomizePitch = false)
    {
        if (audioIsMuted)
        {
            return;
        }

        if (!wasLaunchedInMainMenu && !SaveLoadGameDataController.loadComplete) //Because we want the audio to play when the people are in this menu.
        {
            return;
        }

        // The source is taken from the front and re-added at the back after it starts, so sources
        // are reused in the order they were last played.
        AudioSource sourceToUse = worldAudioSourcePool.First.Value;
        worldAudioSourcePool.RemoveFirst();

        sourceToUse.clip = DataPlaceholderAudio.Instance.GetAudioClip(audioClip);
        sourceToUse.volume = volume * DataPlaceholderAudio.Instance.GetPersistentVolumeModifierValue(audioClip);
        sourceToUse.maxDistance = maxDistance;

        float pitchValue = 1f;
        if (randomizePitch)
        {
            pitchValue = Utils.RandomRangeF(minHoverPitch, maxHoverPitch);
        }
        sourceToUse.pitch = pitchValue;

        sourceToUse.transform.position = position;

        sourceToUse.Play();

        worldAudioSourcePool.AddLast(sourceToUse);
    }

    /// <summary>
    /// Fades an AudioSource volume to a certain level.
    /// </summary>
    /// <param name="audioSource">The audio source to modify.</param>
    /// <param name="targetVolume">The target volume we would like to reach.</param>
    /// <param name="timeToFade">The time in frames, until the audio volume has been completely reached. Higher values = slower transition.</param>
    /// <returns></returns>
    public IEnumerator FadeAudioSource(AudioSource audioSource, float targetVolume, float timeToFade /*in frames*/)
    {
        // Each frame adds 1 to counter and sets the volume to Lerp(start, target, counter /
        // timeToFade), so the target is reached after timeToFade frames. Example: 300 frames is
        // about 5 seconds at 60 frames per second.
        float startVolume = audioSource.volume;
        float counter = 0f;
        float lerpTime = timeToFade;
        float currentVolume = startVolume;

        if(targetVolume > 0f)
        {
            // Started before the first step so a stopped source can be heard as it rises.
            audioSource.Play();
        }

        float maxTimerCounter = 0f;

        while (!Mathf.Approximately(currentVolume, targetVolume))
        {
            // The 2500-frame cap means longer fades jump to the target after the loop.
            if (++maxTimerCounter >= 2500f) //Periodically check if something went wrong and forcibly exit the while loop break to avoid an infinite loop (crashes the game engine).
            {
                break;
            }
            counter++;
            float t = counter / lerpTime;
            currentVolume = Mathf.Lerp(startVolume, targetVolume, t);
            audioSource.volume = currentVolume;

            // A fade that reaches full volume stops stepping early; the write after the loop still
            // sets the exact target.
            if (audioSource.volume >= 1f)
            {
                break;
            }

            yield return null;
        }

        audioSource.volume = targetVolume; //Just to be sure that they all end up at the correct place, instead of missing by 0.001f

        // A faded-out source is stopped, so the next fade-in restarts it through Play.
        if (Mathf.Approximately(0f, audioSource.volume))
        {
            audioSource.Stop();
        }

        yield break;
    }

    /// <summary>
    /// True starts every ambience and weather source, even weather sources at volume 0; false stops
    /// them. Stop is used rather than Pause, so resuming plays the clips from their beginning.
    /// </summary>
    public void PauseUnpauseAudioSources(bool status)
    {
        for (int i = 0; i < audioSourcesToPause.Count; i += 1)
        {
            if (status)
            {
                audioSourcesToPause[i].Play();
            }
            else
            {
                audioSourcesToPause[i].Stop();
            }
        }
    }
    #endregion

    #region Weather

    /// <summary>
    /// Only one precipitation source is audible at a time: the chosen one fades in while the other
    /// fades to 0 over the same fadeTime frames. Rain, hail and sleet each choose their clip set,
    /// None fades both out, and any other type is ignored.
    /// </summary>
    public void SetPrecipitationAudio(Enums.PrecipitationType precipitationType, bool severePrecipitation, int fadeTime)
    {
        switch (precipitationType)
        {
            case Enums.PrecipitationType.Rain:
                tempAudioClips = DataPlaceholderAudio.Instance.rainAudioClips;
                break;
            case Enums.PrecipitationType.Hail:
                tempAudioClips = DataPlaceholderAudio.Instance.hailAudioClips;
                break;
            case Enums.PrecipitationType.Sleet:
                tempAudioClips = DataPlaceholderAudio.Instance.sleetAudioClips;
                break;
            case Enums.PrecipitationType.None:
                StartCoroutine(FadeAudioSource(mediumPrecipitationAudioSource, 0f, fadeTime));
                StartCoroutine(FadeAudioSource(heavyPrecipitationAudioSource, 0f, fadeTime));
                return;
            default:
                return;
        }

        tempAudioSource = severePrecipitation ? heavyPrecipitationAudioSource : mediumPrecipitationAudioSource;
        // Severe weather uses element 2 and normal weather element 1, so each clip set needs at
        // least three entries.
        tempAudioSource.clip = tempAudioClips[severePrecipitation ? 2 : 1];

        // Example: severe rain fades the heavy source to 0.75 and the medium source to 0.
        StartCoroutine(FadeAudioSource(tempAudioSource, severePrecipitation ? 0.75f : 0.25f, fadeTime));

        StartCoroutine(FadeAudioSource(tempAudioSource != mediumPrecipitationAudioSource ? mediumPrecipitationAudioSource : heavyPrecipitationAudioSource, 0f, fadeTime));
    }

    public void PlayRandomThunderAudioClip()
    {
        try
        {
            // Failures here are logged and swallowed.
            thunderAudioSource.PlayOneShot(Utils.RandomItemInCollection(DataPlaceholderAudio.Instance.thunderAudioClips));
        }
        catch
        {
            Debug.Log("[ERROR]: Could not play audio with one shot! Audio clip: Random thunder audio clip");
        }
    }

    #endregion

    #region Soundtrack

    /// <summary>
    /// Tracks whether music volume is above 0; PlaySoundtrack idles in one-second steps while it is
    /// false. It starts false, so music begins only after SetMusicVolume runs, which
    /// InitializeAudio does.
    /// </summary>
    bool soundtrackEnabled;
    /// <summary>
    /// Indexes into soundtrackSongs not yet played in the current round; refilled and shuffled when
    /// empty.
    /// </summary>
    List<int> unplayedSoundtrackSongIndexes;

    /// <summary>
    /// Coroutine to endlessly play songs, randomly picked from a list of available ones.
    /// </summary>
    /// <returns></returns>
    IEnumerator<float> PlaySoundtrack()
    {
        // Debug mode skips the startup delay; otherwise, with music enabled, the first song waits
        // a random 15 to 45 seconds.
        if (debugSoundtrack)
        {
            print("Audio (soundtrack): Launching with volume " + musicVolume + ".");
        }
        else if(soundtrackEnabled)
        {
            yield return Timing.WaitForSeconds(Utils.RandomRangeF(15f, 45f));
        }

        for(int i = 0; i < soundtrackSongs.Length; i += 1)
        {
            // Writing through the array index changes the stored struct itself, which a copy in a
            // local variable would not.
            soundtrackSongs[i].SongIndex = i;
        }

        unplayedSoundtrackSongIndexes = new List<int>();
        // Passing default means there is no previous song, so the first pick skips the comparison
        // with one.
        SoundtrackSong soundtrackSongToPlay = GetUnplayedSoundtrackSong(default);

        while (true)
        {
            if (soundtrackEnabled)
            {
                soundtrackAudioSource.clip = soundtrackSongToPlay.audioClip;
                soundtrackAudioSource.Play();

                if (debugSoundtrack)
                {
                    print("Audio (soundtrack): Playing song.");
                }

                // isPlaying is polled once a second, so a song's end or a forced skip is noticed
                // within a second. A Stop from CheckIfShouldEnableDisableSoundtrack also ends this
                // wait.
                while (soundtrackAudioSource.isPlaying)
                {
                    yield return Timing.WaitForSeconds(1f);

                    if (forceNextSong)
                    {
                        soundtrackAudioSource.Stop();
                        forceNextSong = false;
                    }
                }

                if (!debugSoundtrack && soundtrackEnabled)
                {
                    // The gap is the random factor times 30 seconds; a factor of 2 gives 60
                    // seconds, so gaps run from 15 to 90 seconds.
                    yield return Timing.WaitForSeconds(Utils.RandomRangeF(0.5f, 3f) * 30f);
                }
                else if (debugSoundtrack)
                {
                    print("Audio (soundtrack): Song completed.");
                }

                // The next song is chosen even when music was just disabled, and it plays once
                // music is enabled again.
                soundtrackSongToPlay = GetUnplayedSoundtrackSong(soundtrackSongToPlay);
            }
            else
            {
                yield return Timing.WaitForSeconds(1f);
            }
        }
    }

    /// <summary>
    /// Picks the next song of the current round. An empty round is refilled with every index,
    /// shuffled, and the first song with Indifferent modus and Normal tempo is preferred. Otherwise
    /// it searches by contrast with the previous song, and it falls back to a random index.
    /// </summary>
    SoundtrackSong GetUnplayedSoundtrackSong(SoundtrackSong previouslyPlayedSoundtrackSong)
    {
        const int MAX_TESTS = 2;
        int selectedSongIndex = -1;

        if (unplayedSoundtrackSongIndexes.Count == 0)
        {
            if (debugSoundtrack)
            {
                print("Audio (soundtrack): No songs left to play, resetting!");
            }

            for (int i = 0; i < soundtrackSongs.Length; i += 1)
            {
                unplayedSoundtrackSongIndexes.Add(i);
            }
            Utils.ShuffleList(unplayedSoundtrackSongIndexes);

            for (int i = 0; i < unplayedSoundtrackSongIndexes.Count; i += 1)
            {
                if (soundtrackSongs[unplayedSoundtrackSongIndexes[i]].modus == Enums.Modus.Indifferent && soundtrackSongs[unplayedSoundtrackSongIndexes[i]].tempo == Enums.Tempo.Normal) 
                {
                    selectedSongIndex = unplayedSoundtrackSongIndexes[i];
                    break;
                }
            }
        }

        // Skipped when the caller passed default, as PlaySoundtrack does for the first song.
        if (selectedSongIndex == -1 && !previouslyPlayedSoundtrackSong.Equals(default(SoundtrackSong)))
        {
            if (debugSoundtrack)
            {
                print("Audio (soundtrack): Attempting to find suitable song...");
            }

            Utils.ShuffleList(unplayedSoundtrackSongIndexes);

            // Each pass takes the first shuffled index that is not the previous song's index. The
            // first pass also accepts one that differs from it in both modus and tempo. Both
            // passes run, so a pick from the second replaces one from the first.
            for (int i = 0; i < MAX_TESTS; i += 1)
            {
                for (int k = 0; k < unplayedSoundtrackSongIndexes.Count; k += 1)
                {
                    if (i == 0 && soundtrackSongs[unplayedSoundtrackSongIndexes[k]].modus != previouslyPlayedSoundtrackSong.modus && soundtrackSongs[unplayedSoundtrackSongIndexes[k]].tempo != previouslyPlayedSoundtrackSong.tempo)
                    {
                        selectedSongIndex = unplayedSoundtrackSongIndexes[k];
                        break;
                    }
                    else if (previouslyPlayedSoundtrackSong.SongIndex != unplayedSoundtrackSongIndexes[k])
                    {
                         selectedSongIndex = unplayedSoundtrackSongIndexes[k];
                         break;
                    }
                }
            }
        }


        if (selectedSongIndex == -1)
        {
            if (debugSoundtrack)
            {
                print("Audio (soundtrack): Unable to find suitable song, selection random instead.");
            }

            // This fallback may choose a song already played this round; Remove below then finds
            // nothing to remove.
            selectedSongIndex = Utils.RandomIndexInCollection(soundtrackSongs);
        }
        if (debugSoundtrack)
        {
            print("Audio (soundtrack): Song " + selectedSongIndex + LocalizationManager.GetLocalizedValue("AudioController.cs.key.31"));
        }
        // Removing the pick closes that song for the rest of the round.
        unplayedSoundtrackSongIndexes.Remove(selectedSongIndex);

        return soundtrackSongs[selectedSongIndex];
    }

    void CheckIfShouldEnableDisableSoundtrack()
    {
        // Approximately treats a music volume within float tolerance of 0 as off.
        if(soundtrackEnabled && Mathf.Approximately(0, musicVolume))
        {
            soundtrackEnabled = false;

            soundtrackAudioSource.Stop();

            if (debugSoundtrack)
            {
                print("Audio (soundtrack): Playback stopped.");
            }
        }
        else if(!soundtrackEnabled && musicVolume > 0)
        {
            soundtrackEnabled = true;
        }
    }

    #endregion

    #region Main Menu

    /// <summary>
    /// Main-menu flyby sound at half session volume, first after 1.5 seconds and then every 90 to
    /// 120 seconds.
    /// </summary>
    IEnumerator RandomizeAircraftFlybyAudio()
    {
        yield return new WaitForSeconds(1.5f);
        while (true)
        {
            PlayAudio(Enums.AudioClip.MainMenuAircraftFlyby, sessionVolumeModifier: 0.5f);
            yield return new WaitForSeconds(Utils.RandomRangeI(90, 120));
        }
    }

    IEnumerator RandomizeTerminalAnnouncements()
    {
        // Terminal announcements start after 7 seconds and repeat every 30 to 90 seconds, at half
        // session volume.
        yield return new WaitForSeconds(7f);
        while (true)
        {
            PlayAudio(Enums.AudioClip.MainMenuTerminalAnnouncement, sessionVolumeModifier : 0.5f);
            yield return new WaitForSeconds(Utils.RandomRangeI(30, 90));
        }
    }

    /// <summary>
    /// Fades all eight fixed sources to 0 over 100 frames; each source stops when its fade ends.
    /// </summary>
    public void FadeOutAllMainMenuAudioSources()
    {
        for (int i = 0; i < allAudioSources.Count; i += 1)
        {
            StartCoroutine(FadeAudioSource(allAudioSources[i], 0f, 100f));
        }
    }

    #endregion

    #endregion
}

/// <summary>
/// Unity does not serialize the private songIndex, so PlaySoundtrack sets it at runtime from the
/// array position; song selection uses it to avoid repeating the previous song.
/// </summary>
[Serializable]
public struct SoundtrackSong
{
    public Enums.Modus modus;
    public Enums.Tempo tempo;
    public AudioClip audioClip;
    int songIndex;

    public int SongIndex { get { return songIndex; } set { songIndex = value; } }
}
