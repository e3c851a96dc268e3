using System;
using System.Collections.Generic;
using System.Linq;
using com.ootii.Messages;
using DG.Tweening;
using JALMEFEN.DayCycle.Time;
using UnityEngine;

namespace GartaRel
{
    [Serializable]
    public class MapMusic
    {
        public string map;
        public AudioSource day;
        public AudioSource night;
    }

    /// <summary>
    /// Plays the music of the map, changing between its day and night music; the boss fights stop it and play it again.
    /// </summary>
    public class ScarletMusicChanger : MonoBehaviour
    {
        public static ScarletMusicChanger Instance;

        [SerializeField] private List<MapMusic> musics = new List<MapMusic>();
        [SerializeField] private float volume = 1f;
        [SerializeField] private float fadeDuration = 2f;

        private MapMusic _music;
        private bool _stopped;
        private readonly Dictionary<AudioSource, Tween> _fades = new Dictionary<AudioSource, Tween>();

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            _music = musics.FirstOrDefault(m => m != null && m.map == ScarletScale.CurrentMapId) ?? musics.FirstOrDefault();

            MessageDispatcher.AddListener("OnDayStart", OnPeriodChanged);
            MessageDispatcher.AddListener("OnNightStart", OnPeriodChanged);

            Play();
        }

        private void OnDestroy()
        {
            MessageDispatcher.RemoveListener("OnDayStart", OnPeriodChanged);
            MessageDispatcher.RemoveListener("OnNightStart", OnPeriodChanged);
        }

        private void OnPeriodChanged(IMessage message)
        {
            if (!_stopped)
            {
                Play();
            }
        }

        public void Play()
        {
            _stopped = false;
            if (_music == null)
            {
                return;
            }

            var night = TimeCounter.Instance != null && TimeCounter.Instance.IsNight;
            FadeIn(night ? _music.night : _music.day);
            FadeOut(night ? _music.day : _music.night);
        }

        public void Stop()
        {
            _stopped = true;
            if (_music == null)
            {
                return;
            }

            FadeOut(_music.day);
            FadeOut(_music.night);
        }

        private void FadeIn(AudioSource source)
        {
            if (source == null)
            {
                return;
            }

            Kill(source);
            if (!source.isPlaying)
            {
                source.volume = 0;
                source.loop = true;
                source.Play();
            }

            _fades[source] = source.DOFade(volume, fadeDuration);
        }

        private void FadeOut(AudioSource source)
        {
            if (source == null || !source.isPlaying)
            {
                return;
            }

            Kill(source);
            _fades[source] = source.DOFade(0, fadeDuration).OnComplete(source.Stop);
        }

        private void Kill(AudioSource source)
        {
            if (_fades.TryGetValue(source, out var fade) && fade != null)
            {
                fade.Kill();
            }

            _fades.Remove(source);
        }
    }
}
