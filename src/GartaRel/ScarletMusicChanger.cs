using UnityEngine;

namespace GartaRel
{
    /// <summary>
    /// The scene's music: the boss fights stop it and play it again.
    /// </summary>
    public class ScarletMusicChanger : MonoBehaviour
    {
        public static ScarletMusicChanger Instance;

        [SerializeField] private AudioSource music;

        private void Awake()
        {
            // Each Awake overwrites Instance, so the last instance loaded wins.
            Instance = this;
        }

        /// <summary>
        /// Play and Stop do nothing when no AudioSource is assigned.
        /// </summary>
        public void Play()
        {
            if (music != null)
            {
                music.Play();
            }
        }

        public void Stop()
        {
            if (music != null)
            {
                music.Stop();
            }
        }
    }
}
