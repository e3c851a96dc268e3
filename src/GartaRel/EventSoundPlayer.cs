/*
 * Plays its AudioSource while the event manager's currentEvent equals ev and stops it otherwise.
 * Each restart fades the volume from silence back up to the level read in Start, over 0.2 seconds.
 */
using DG.Tweening;
using UnityEngine;

namespace GartaRel
{
    public class EventSoundPlayer : MonoBehaviour
    {
        public string ev = "rain";

        private AudioSource _audioSource;
        private float _defaultVolume = 0;
        void Start()
        {
            _audioSource = GetComponent<AudioSource>();
            // The inspector volume is kept as the fade target, because each playback start resets
            // the volume to 0.
            _defaultVolume = _audioSource.volume;
        }

        void Update()
        {
            if (EventManager.Instance.currentEvent == ev)
            {
                if (!_audioSource.isPlaying)
                {
                    _audioSource.DOFade(_defaultVolume, 0.2f);
                    // Zeroed right after the fade is created, so the fade rises from silence.
                    _audioSource.volume = 0;
                    _audioSource.Play();
                }
            }else{
                if (_audioSource.isPlaying)
                {
                    _audioSource.Stop();
                }
                
            }
        }
    }
}
