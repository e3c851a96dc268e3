/*
 * Serializable footstep setting that matches a surface tag to candidate clips and a pitch range.
 */
using Dravirel.Helpers;
using System.Collections.Generic;
using UnityEngine;

namespace JALMEFEN.Footstep
{
    [System.Serializable]
    public class FootstepConfig
    {
        public string tag;
        public List<AudioClip> audios = new List<AudioClip>();
        public MinMax pitch;
    }
}
