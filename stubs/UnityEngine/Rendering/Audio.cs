// Stand-in for UnityEngine.AudioSource, AudioClip and UnityEngine.Audio (AudioMixer, AudioMixerGroup): playback state
// without sound. A source plays for clip.length / |pitch| seconds of unscaled time (forever if loop), then stops.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        static readonly List<AudioSource> playing = new List<AudioSource>();
        static bool hooked;
        [System.NonSerialized] bool m_Playing;
        [System.NonSerialized] float m_Delay;
        float m_Volume = 1f;

        public AudioClip clip { get; set; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float time { get; set; }
        public bool isPlaying => m_Playing;

        public void Play() => PlayDelayed(0f);

        // Counts as playing from the call; the clip position starts moving after `delay` seconds.
        public void PlayDelayed(float delay)
        {
            if (clip is null || !isActiveAndEnabled) return;
            time = 0f; m_Delay = System.Math.Max(0f, delay); m_Playing = true;
            if (!hooked) { hooked = true; PlayerLoop.AddUpdate(Tick); PlayerLoop.AddReset(playing.Clear); }
            if (!playing.Contains(this)) playing.Add(this);
        }

        public void Stop() { m_Playing = false; time = 0f; playing.Remove(this); }

        // Unity plays an enabled source with playOnAwake, and silences a disabled one.
        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() => Stop();

        static void Tick()
        {
            for (int i = playing.Count - 1; i >= 0; i--)
            {
                var s = playing[i];
                if (s == null) { playing.RemoveAt(i); continue; }
                float dt = Time.unscaledDeltaTime;
                if (s.m_Delay > 0f) { var used = System.Math.Min(s.m_Delay, dt); s.m_Delay -= used; dt -= used; }
                var len = s.clip == null ? 0f : s.clip.length;
                // Negative pitch still moves time forward here; Unity plays the clip in reverse.
                s.time += dt * System.Math.Abs(s.pitch);
                if (s.time < len || s.m_Delay > 0f) continue;
                if (s.loop && len > 0f) s.time %= len;
                else { s.m_Playing = false; s.time = 0f; playing.RemoveAt(i); }
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();
        /// <summary>
        /// Any name is stored and gives true here; Unity returns false when the mixer exposes no
        /// parameter by that name.
        /// </summary>
        public bool SetFloat(string name, float value) { exposed[name] = value; return true; }
        /// <summary>
        /// Only values stored by SetFloat are found here; Unity also reads an exposed parameter
        /// that was never set.
        /// </summary>
        public bool GetFloat(string name, out float value) => exposed.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}
