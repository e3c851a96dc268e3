/*
 * Serializable pairs that map a string id to an audio clip or an audio mixer group, for editing in
 * the inspector.
 */
using UnityEngine;

namespace JALMEFEN.Audio
{
    [System.Serializable]
    public class AudioSet
    {
        public string id;
        public AudioClip clip;
    }

    [System.Serializable]
    public class AudioMixerSet
    {
        public string id;
        public UnityEngine.Audio.AudioMixerGroup mixer;
    }
}
