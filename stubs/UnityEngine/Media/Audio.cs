// Stand-in for the Unity engine: UnityEngine.AudioSource, AudioClip, AudioListener and UnityEngine.Audio.AudioMixerGroup.
// Nothing is heard; a source keeps its settings and knows whether it is playing: a non-looping clip
// stops by itself once its length (scaled by pitch) has passed in unscaled time.
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip() { }

        // A clip the stand-in makes itself: it holds no samples, so it lasts 0 seconds.
        public float length { get; private set; }
    }

    public sealed class AudioListener : Behaviour
    {
        private static float s_Volume = 1f;

        // Master volume, 0..1.
        public static float volume
        {
            get { return s_Volume; }
            set { s_Volume = Mathf.Clamp01(value); }
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private float m_Volume = 1f;
        private float m_Pitch = 1f;
        private bool m_Playing;
        private float m_StartTime;

        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public bool loop { get; set; }
        public float spatialBlend { get; set; }
        public float maxDistance { get; set; } = 500f;
        public float dopplerLevel { get; set; } = 1f;
        public float reverbZoneMix { get; set; } = 1f;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = Mathf.Clamp(value, -3f, 3f); } }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing) return false;
                if (clip == null) return false;
                float now = Time.unscaledTime;
                if (now < m_StartTime || loop) return true;
                float pitchAbs = Mathf.Abs(m_Pitch);
                if (pitchAbs < 0.0001f) return true;
                if (now - m_StartTime >= clip.length / pitchAbs) m_Playing = false;
                return m_Playing;
            }
        }

        public void Play()
        {
            if (clip == null) return;
            m_Playing = true;
            m_StartTime = Time.unscaledTime;
        }

        // Counts as playing from the call on.
        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            m_Playing = true;
            m_StartTime = Time.unscaledTime + Mathf.Max(0f, delay);
        }

        public void Stop() { m_Playing = false; }

        // One-shots mix over the source without changing its own clip or state.
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) throw new System.ArgumentNullException("clip", "PlayOneShot was called with a null AudioClip.");
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup() { }
    }
}
