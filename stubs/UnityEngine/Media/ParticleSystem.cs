// Stand-in for the Unity engine: UnityEngine.ParticleSystem with its Main and Emission modules, MinMaxCurve/MinMaxGradient
// and ParticleSystemSimulationSpace. No particles are simulated; play state follows the engine's rules in simulated time:
// a non-looping system stops emitting after its duration and is alive until its start lifetime has passed after that.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1
    }

    /// <summary>
    /// No particles exist in this stub, so maxParticles, startSpeed, startSize, startColor,
    /// simulationSpace and prewarm are only stored and read back, whereas in Unity they shape the
    /// particles that are emitted.
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        private enum State
        {
            Stopped,
            Playing,
            Paused
        }

        // Module settings.
        internal float m_Duration = 5f;
        internal bool m_Loop = true;
        internal bool m_Prewarm;
        internal bool m_PlayOnAwake = true;
        internal int m_MaxParticles = 1000;
        internal MinMaxCurve m_StartLifetime = 5f;
        internal MinMaxCurve m_StartSpeed = 5f;
        internal MinMaxCurve m_StartSize = 1f;
        internal MinMaxGradient m_StartColor = Color.white;
        internal ParticleSystemSimulationSpace m_SimulationSpace = ParticleSystemSimulationSpace.Local;
        internal bool m_EmissionEnabled = true;
        internal MinMaxCurve m_RateOverTime = 10f;

        private State m_State = State.Stopped;
        private float m_PlayStart;       // simulated time the current run started (shifted by pauses)
        private float m_PauseStart;
        private float m_StopTime = float.NegativeInfinity;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        // The old single-number form of emission.rateOverTime.
        public float emissionRate
        {
            get { return m_RateOverTime.constantMax; }
            set { m_RateOverTime = value; }
        }

        private float Now { get { return Time.time; } }

        private bool EmittingNow
        {
            get
            {
                if (m_State != State.Playing) return m_State == State.Paused;
                if (m_Loop) return true;
                if (Now - m_PlayStart < m_Duration) return true;
                m_State = State.Stopped;
                m_StopTime = m_PlayStart + m_Duration;
                return false;
            }
        }

        public bool isPlaying { get { return EmittingNow && m_State == State.Playing; } }
        public bool isPaused { get { return m_State == State.Paused; } }

        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.EmittingNow) return true;
                if (ps.Now - ps.m_StopTime < ps.m_StartLifetime.constantMax) return true;
            }
            return false;
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.m_State == State.Paused) ps.m_PlayStart += ps.Now - ps.m_PauseStart;
                else if (!ps.isPlaying) ps.m_PlayStart = ps.Now;
                ps.m_State = State.Playing;
            }
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (ps.m_State == State.Stopped) continue;
                ps.m_State = State.Stopped;
                ps.m_StopTime = ps.Now;
            }
        }

        public void Pause() { Pause(true); }
        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (!ps.isPlaying) continue;
                ps.m_State = State.Paused;
                ps.m_PauseStart = ps.Now;
            }
        }

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren || (object)gameObject == null) return new ParticleSystem[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        // Handles onto the system: setting a property on a copy changes the system.
        public struct MainModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal MainModule(ParticleSystem particleSystem) { m_ParticleSystem = particleSystem; }

            public float duration { get { return m_ParticleSystem.m_Duration; } set { m_ParticleSystem.m_Duration = value; } }
            public bool prewarm { get { return m_ParticleSystem.m_Prewarm; } set { m_ParticleSystem.m_Prewarm = value; } }
            public bool playOnAwake { get { return m_ParticleSystem.m_PlayOnAwake; } set { m_ParticleSystem.m_PlayOnAwake = value; } }
            public int maxParticles { get { return m_ParticleSystem.m_MaxParticles; } set { m_ParticleSystem.m_MaxParticles = value; } }
            public MinMaxCurve startLifetime { get { return m_ParticleSystem.m_StartLifetime; } set { m_ParticleSystem.m_StartLifetime = value; } }
            public MinMaxCurve startSpeed { get { return m_ParticleSystem.m_StartSpeed; } set { m_ParticleSystem.m_StartSpeed = value; } }
            public MinMaxCurve startSize { get { return m_ParticleSystem.m_StartSize; } set { m_ParticleSystem.m_StartSize = value; } }
            public MinMaxGradient startColor { get { return m_ParticleSystem.m_StartColor; } set { m_ParticleSystem.m_StartColor = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return m_ParticleSystem.m_SimulationSpace; } set { m_ParticleSystem.m_SimulationSpace = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_ParticleSystem;

            internal EmissionModule(ParticleSystem particleSystem) { m_ParticleSystem = particleSystem; }

            public bool enabled { get { return m_ParticleSystem.m_EmissionEnabled; } set { m_ParticleSystem.m_EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return m_ParticleSystem.m_RateOverTime; } set { m_ParticleSystem.m_RateOverTime = value; } }
        }

        // A value that may be a constant or a range; constant is the same storage as constantMax.
        public struct MinMaxCurve
        {
            private float m_ConstantMin;
            private float m_ConstantMax;

            public MinMaxCurve(float constant)
            {
                m_ConstantMin = 0f;
                m_ConstantMax = constant;
            }

            public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { this.color = color; }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }
    }
}
