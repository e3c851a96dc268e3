/*
 * On each Step call, plays a footstep clip chosen by the surface under the character. The
 * RangeSensor2D on the same GameObject supplies the surface, and only the tag of its first
 * detected object is used. When no config has that tag, or nothing is detected, the config tagged
 * "default" is used instead. That default is cached in Start, so Step must not run before Start.
 */
using JALMEFEN.Audio;
using Dravirel.Helpers;
using System.Collections.Generic;
using System.Linq;
using AlmeTro.RPG;
using UnityEngine;

namespace JALMEFEN.Footstep
{
    public class PXFootstep : MonoBehaviour
    {
        public List<FootstepConfig> configs = new List<FootstepConfig>();
        public AudioSource footstepSource;
        public AudioSource altFootstepSource;
        /// <summary>
        /// Null when no config is tagged "default"; a step on an unmatched surface is then silent,
        /// because PlayFootstep ignores a null config.
        /// </summary>
        FootstepConfig _cachedDefault;
        SensorToolkit.RangeSensor2D _rangeSensor2D;
        private void Start()
        {
            _rangeSensor2D = GetComponent<SensorToolkit.RangeSensor2D>();
            _cachedDefault = configs.FirstOrDefault(c => c.tag == "default");
        }

        public void Step()
        {
            if (_rangeSensor2D.DetectedObjects.Count > 0)
            {
                // Only the first detected object decides the surface. A null entry, or a tag that
                // matches no config, falls through to the default below.
                var ground = _rangeSensor2D.DetectedObjects[0];
                if (ground != null)
                {
                    var footstep = configs.FirstOrDefault(c => ground.tag == c.tag);
                    if (null != footstep)
                    {
                        PlayFootstep(footstep);
                        return;
                    }
                }

                PlayFootstep(_cachedDefault);

            }
            else
            {
                PlayFootstep(_cachedDefault);
            }
        }

        void PlayFootstep(FootstepConfig config)
        {
            // If the primary source is still playing the last step, the alternate source is used
            // so that clip is not cut off. The alternate is then restarted even if it is busy.
            AudioSource currentSouce = footstepSource.isPlaying ? altFootstepSource : footstepSource;
            // A null or empty clip list gives a silent step instead of an exception.
            if (config != null && config.audios != null && config.audios.Count > 0)
            {
                var audio = config.audios[PXDice.Range(0, config.audios.Count)];
                if (audio != null)
                {
                    currentSouce.clip = audio;
                    // A fresh pitch is taken from the config's pitch range for each step.
                    currentSouce.pitch = config.pitch.GetValue;
                    currentSouce.Play();
                }
            }
        }
    }
}
