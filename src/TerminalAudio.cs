/*
 * Pooled terminal ambience loop whose loudness follows an intensity value. UpdateIntensity sets a
 * volume cap and a direction, and Update moves the volume by volumeShift each frame, up toward the
 * cap or down toward 0. The source is switched off while silent or when its floor is not shown.
 * Initialize must run before the first Update, since it fetches the AudioSource and sets the clip.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class TerminalAudio : MonoBehaviour, IPoolableObject, IMultipleFloorObject
{
    private enum VolumeAdjustment { Keep, Reduce, Increase }

    /// <summary>
    /// Counts consecutive UpdateIntensity calls with intensity 0; any nonzero intensity resets it
    /// to 0.
    /// </summary>
    public int unusedCounter;
    public float maxVolume = 0.6f;
    /// <summary>
    /// At the default 0.003 per frame, a rise from 0 to the 0.6 cap takes 200 frames.
    /// </summary>
    public float volumeShift = .003f;

    private VolumeAdjustment volumeAdjustment = VolumeAdjustment.Keep;
    private AudioSource audioSource;
    private float currentMaxVolume;
    private bool shouldPlay;

    #region Getters

    /// <summary>
    /// Setting is clamped to the current intensity cap, but Update reduces the source volume
    /// directly and bypasses this clamp.
    /// </summary>
    public float Volume
    {
        get { return audioSource.volume; }
        set { audioSource.volume = Utils.Clamp(value, 0, currentMaxVolume); }
    }

    public Enums.ObjectPoolType ObjectPoolType { get { return Enums.ObjectPoolType.Unspecified; } }

    public int Floor { get; set; }

    public IndexWrapper floorManagerIndex;

    #endregion

    #region Privates

    private void Update()
    {
        // A disabled source is silent, so the loop is off while its floor is hidden or its volume
        // is 0. Update keeps running, so an increase can still lift the volume and turn the source
        // back on.
        audioSource.enabled = (shouldPlay && audioSource.volume > 0);

        switch (volumeAdjustment) {
            case VolumeAdjustment.Reduce:
                // Subtracts directly, without going through the Volume clamp.
                audioSource.volume -= volumeShift;
                break;
            case VolumeAdjustment.Increase:
                // Goes through the Volume setter, so the rise stops at currentMaxVolume.
                Volume = audioSource.volume + volumeShift;
                break;
        }
    }

    #endregion

    #region Publics
    public void Initialize()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.clip = SingletonNonDestroy<DataPlaceholderAudio>.Instance.GetAudioClip(Enums.AudioClip.TerminalAmbience);
        audioSource.volume = 0;
    }

    public void Launch()
    {
        // Keeps the FloorManager handle so Reset and SwapIndex can find this entry.
        floorManagerIndex = FloorManager.Subscribe(this, true);
    }

    public void Reset()
    {
        FloorManager.UnSubscribe(floorManagerIndex);
    }

    /**
	 * Update the active audio fade or the max audio
	 */
    public void UpdateIntensity(int intensity, int intensityThreshold)
    {
        if (intensity == 0)
        {
            unusedCounter++;
        } else
        {
            unusedCounter = 0;
        }
        // Example: intensity 20 gives a cap of 0.4, while intensity 40 gives 0.8, which maxVolume
        // limits to 0.6 at its default.
        currentMaxVolume = Utils.ClampMax(intensity / 50f, maxVolume);

        // An intensity equal to the threshold counts as a reduction.
        volumeAdjustment = (intensity > intensityThreshold) ? VolumeAdjustment.Increase : volumeAdjustment = VolumeAdjustment.Reduce;
    }

    /// <summary>
	/// Does our System show things on floor `floor`?
	/// </summary>
	/// <param name="floor">Floor level</param>
	public bool ShouldShowOnFloor(int floor)
    {
        return floor == Floor;
    }

    public void ShowHide(int floor)
    {
        // Update reads this flag on the next frame to enable or disable the source.
        shouldPlay = ShouldShowOnFloor(floor);
    }

    public void SwapIndex(System.Guid arrayHashCode, int newIndex)
    {
        // Only a move within the array this object was registered in changes its stored index.
        if(floorManagerIndex.ArrayID == arrayHashCode)
        {
            floorManagerIndex.Index = newIndex;
        }
    }

    #endregion
}
