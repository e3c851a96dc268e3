using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JALMEFEN.Audio
{
    /// <summary>
    /// Plays the clips of its AudioSets by id through the mixer group of its AudioMixerSets, on a pool of AudioSources.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// The first instance survives scene loads. Any later copy destroys its own GameObject.
        /// </summary>
        private static AudioManager _instance;

        [SerializeField] private List<AudioSet> sets = new List<AudioSet>();
        [SerializeField] private List<AudioMixerSet> mixers = new List<AudioMixerSet>();

        private readonly List<AudioSource> _sources = new List<AudioSource>();
        private readonly Dictionary<AudioSource, string> _playing = new Dictionary<AudioSource, string>();
        private readonly Dictionary<AudioSource, float> _busyUntil = new Dictionary<AudioSource, float>();
        private readonly Dictionary<string, float> _lastPlayed = new Dictionary<string, float>();

        private void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
            DontDestroyOnLoad(gameObject);
        }

        /// <param name="id">The id of the AudioSet (several sets may share an id)</param>
        /// <param name="group">The id of the AudioMixerSet to play through</param>
        /// <param name="delay">Seconds before it starts</param>
        /// <param name="loop">A looping audio plays once at a time</param>
        /// <param name="volume">Volume of the source</param>
        /// <param name="pitch">Pitch of the source, or the pitch variation around 1 when randomPitch</param>
        /// <param name="index">Which set of the id, -1 for a random one</param>
        /// <param name="minimumDistance">Seconds that must pass before the same id plays again</param>
        /// <param name="randomPitch">Plays at 1 ± pitch</param>
        public static void Play(string id, string group = "sfx", float delay = 0, bool loop = false, float volume = 1,
            float pitch = 1, int index = -1, float minimumDistance = 0, bool randomPitch = false)
        {
            // Silently does nothing before an AudioManager has woken up, or for an empty id.
            if (_instance == null || string.IsNullOrEmpty(id))
            {
                return;
            }

            _instance.PlayClip(id, group, delay, loop, volume, pitch, index, minimumDistance, randomPitch);
        }

        public static void Stop(string id)
        {
            if (_instance == null)
            {
                return;
            }

            // Copied to a list first because the loop removes entries from _playing.
            foreach (var source in _instance._playing.Where(p => p.Value == id).Select(p => p.Key).ToList())
            {
                source.Stop();
                _instance._playing.Remove(source);
                _instance._busyUntil.Remove(source);
            }
        }

        public static void StopAll()
        {
            if (_instance == null)
            {
                return;
            }

            foreach (var source in _instance._sources)
            {
                source.Stop();
            }

            _instance._playing.Clear();
            _instance._busyUntil.Clear();
        }

        private void PlayClip(string id, string group, float delay, bool loop, float volume, float pitch, int index,
            float minimumDistance, bool randomPitch)
        {
            var now = Time.realtimeSinceStartup;
            // Throttles per id across all groups. It uses real time, so timeScale does not affect
            // it.
            if (minimumDistance > 0 && _lastPlayed.TryGetValue(id, out var last) && now - last < minimumDistance)
            {
                return;
            }

            // A looping id already playing, or waiting out its delay, is not started twice.
            // Non-looping ids may overlap.
            if (loop && _playing.Any(p => p.Value == id && p.Key.loop && IsBusy(p.Key, now)))
            {
                return;
            }

            var clips = sets.Where(s => s != null && s.id == id && s.clip != null).ToList();
            if (clips.Count == 0)
            {
                return;
            }

            // An index out of range falls back to a random set: index 5 with 3 sets picks one of
            // the 3.
            var set = index >= 0 && index < clips.Count ? clips[index] : clips[Random.Range(0, clips.Count)];
            var mixer = mixers.FirstOrDefault(m => m != null && m.id == group);

            // An idle source is reused. Otherwise the pool grows by one.
            var source = _sources.FirstOrDefault(s => !IsBusy(s, now));
            if (source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
                source.playOnAwake = false;
                _sources.Add(source);
            }

            source.clip = set.clip;
            source.loop = loop;
            source.volume = volume;
            // With randomPitch and pitch 0.1, the pitch lands between 0.9 and 1.1.
            source.pitch = randomPitch ? 1 + Random.Range(-pitch, pitch) : pitch;
            // An unknown group plays with no mixer group set.
            source.outputAudioMixerGroup = mixer != null ? mixer.mixer : null;

            if (delay > 0)
                source.PlayDelayed(delay);
            else
                source.Play();

            _playing[source] = id;
            // A delayed source counts as busy until its delay ends, so it is not handed to another
            // clip first.
            _busyUntil[source] = now + delay;
            _lastPlayed[id] = now;
        }

        private bool IsBusy(AudioSource source, float now)
        {
            return source.isPlaying || (_busyUntil.TryGetValue(source, out var until) && now < until);
        }
    }
}
