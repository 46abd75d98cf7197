// Stand-in for the DOTween package (namespace DG.Tweening): only AudioSource.DOFade, which moves
// the source's volume to a target value over a duration on the frame loop, and DOKill, which
// stops it.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Fades target.volume from its current value to endValue over duration seconds of game
        /// time. A new fade of the same source replaces the running one.
        /// </summary>
        public static void DOFade(this AudioSource target, float endValue, float duration)
        {
            AudioFadeRunner.Instance.Begin(target, endValue, duration);
        }

        /// <summary>Stops the running fades of target where they are; returns how many.</summary>
        public static int DOKill(this AudioSource target)
        {
            return AudioFadeRunner.Instance.Kill(target);
        }
    }

    /// <summary>Steps every running fade once per frame, from one object kept across scene loads.</summary>
    internal class AudioFadeRunner : MonoBehaviour
    {
        private class Fade
        {
            public AudioSource Source;
            public float StartValue;
            public float EndValue;
            public float Duration;
            public float Elapsed;
        }

        private static AudioFadeRunner instance;
        private readonly List<Fade> fades = new List<Fade>();

        internal static AudioFadeRunner Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject runner = new GameObject("Audio Fades");
                    DontDestroyOnLoad(runner);
                    instance = runner.AddComponent<AudioFadeRunner>();
                }
                return instance;
            }
        }

        internal void Begin(AudioSource target, float endValue, float duration)
        {
            fades.RemoveAll(f => f.Source == target);
            if (duration <= 0f)
            {
                target.volume = endValue;
                return;
            }
            fades.Add(new Fade { Source = target, StartValue = target.volume, EndValue = endValue, Duration = duration });
        }

        internal int Kill(AudioSource target)
        {
            return fades.RemoveAll(f => f.Source == target);
        }

        private void Update()
        {
            for (int i = fades.Count - 1; i >= 0; i--)
            {
                Fade fade = fades[i];
                if (fade.Source == null)
                {
                    fades.RemoveAt(i);
                    continue;
                }
                fade.Elapsed += Time.deltaTime;
                if (fade.Elapsed >= fade.Duration)
                {
                    fade.Source.volume = fade.EndValue;
                    fades.RemoveAt(i);
                }
                else
                {
                    fade.Source.volume = Mathf.Lerp(fade.StartValue, fade.EndValue, fade.Elapsed / fade.Duration);
                }
            }
        }
    }
}
