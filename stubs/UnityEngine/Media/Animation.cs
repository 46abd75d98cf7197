// Stand-in for the Unity engine: UnityEngine.Animator and what it refers to (state info, controllers, clips).
// Parameters and the state last played are kept; no animation is evaluated.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal = 0,
        UnscaledTime = 2
    }

    public class RuntimeAnimatorController : Object
    {
        protected RuntimeAnimatorController() { }
    }

    public sealed class AnimationClip : Object
    {
        public AnimationClip() { }
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_Name;

        internal AnimatorStateInfo(string name, float normalizedTime)
        {
            m_Name = name;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }

        /// <summary>
        /// Matches only the exact name given to Play; Unity's IsName also accepts the
        /// layer-prefixed path, such as "Base Layer.Run".
        /// </summary>
        public bool IsName(string name) { return m_Name != null && m_Name == name; }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<int, string> m_States = new Dictionary<int, string>();
        private readonly Dictionary<int, float> m_StateTimes = new Dictionary<int, float>();

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }

        // layer -1 means the first layer; a time of -infinity keeps the time of the state.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (layer < 0) layer = 0;
            m_States[layer] = stateName;
            if (!float.IsNegativeInfinity(normalizedTime)) m_StateTimes[layer] = normalizedTime;
            else if (!m_StateTimes.ContainsKey(layer)) m_StateTimes[layer] = 0f;
        }

        public void SetBool(string name, bool value) { m_Bools[name] = value; }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string state;
            m_States.TryGetValue(layerIndex, out state);
            float time;
            m_StateTimes.TryGetValue(layerIndex, out time);
            // The time is what Play last set and never advances; in Unity normalizedTime grows
            // while the state plays.
            return new AnimatorStateInfo(state, time);
        }
    }
}
