// Stand-in for UnityEngine.ParticleSystem: play state only (no particles). A non-looping system stops playing once
// main.duration has passed; time advances in the player loop with scaled time.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public sealed class ParticleSystem : Component
    {
        static readonly List<ParticleSystem> playing = new List<ParticleSystem>();
        static bool hooked;

        float m_Duration = 5f;
        bool m_Loop = true;
        [System.NonSerialized] float m_Time;
        [System.NonSerialized] bool m_Playing;

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            /// <summary>
            /// Duration can change while the system plays here; Unity rejects that with an error
            /// until the system is stopped.
            /// </summary>
            public float duration { get => ps.m_Duration; set => ps.m_Duration = value; }
            public bool loop { get => ps.m_Loop; set => ps.m_Loop = value; }
        }
        public MainModule main => new MainModule(this);

        public bool isPlaying => m_Playing;
        public float time => m_Time;

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                if (!ps.m_Playing) ps.m_Time = 0f;
                ps.m_Playing = true;
                Hook();
                if (!playing.Contains(ps)) playing.Add(ps);
            }
        }

        public void Stop() => Stop(true);
        /// <summary>
        /// stopBehavior is ignored here; in Unity, StopEmittingAndClear also removes live
        /// particles.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var ps in Systems(withChildren)) { ps.m_Playing = false; playing.Remove(ps); }
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren && gameObject != null ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        static void Hook()
        {
            if (hooked) return;
            hooked = true;
            PlayerLoop.AddUpdate(Tick);
            PlayerLoop.AddReset(playing.Clear);
        }

        static void Tick()
        {
            for (int i = playing.Count - 1; i >= 0; i--)
            {
                var ps = playing[i];
                if (ps == null) { playing.RemoveAt(i); continue; }
                if (!ps.gameObject.activeInHierarchy) continue;
                ps.m_Time += Time.deltaTime;
                if (ps.m_Time >= ps.m_Duration)
                {
                    if (ps.m_Loop) ps.m_Time %= ps.m_Duration;
                    else { ps.m_Time = ps.m_Duration; ps.m_Playing = false; playing.RemoveAt(i); }
                }
            }
        }
    }
}
