/*
 * Plays one sprite animation at a time on a SpriteRenderer. Init indexes the animations by layer
 * and name and starts the default one, and PlayAnimation restarts the chosen one at frame 0.
 * Update turns elapsed time into a frame index, wrapping looping animations and holding the last
 * frame of the others, and raises OnEnd at each wrap or end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace JALMEFEN.Animation
{
    /// <summary>
    /// A sprite animation: its frames, played at frameRate on one layer of a PXAnimator.
    /// </summary>
    [Serializable]
    public class PXAnimation
    {
        public string name;
        public int layer;
        public List<Sprite> frames = new List<Sprite>();
        public float frameRate = 12;
        public bool loop = true;

        public UnityEvent<PXAnimator, PXAnimation> OnEnd = new UnityEvent<PXAnimator, PXAnimation>();
    }

    /// <summary>
    /// Plays sprite animations by name on its SpriteRenderer, one at a time.
    /// </summary>
    public class PXAnimator : MonoBehaviour
    {
        public SpriteRenderer spriteRenderer;
        [SerializeField] private List<PXAnimation> animations = new List<PXAnimation>();
        [SerializeField] private string defaultAnimation;

        /// <summary>
        /// Keyed by Key; a later entry with the same name and layer replaces an earlier one.
        /// </summary>
        private readonly Dictionary<string, PXAnimation> _animations = new Dictionary<string, PXAnimation>();
        private PXAnimation _current;
        private float _time;
        private bool _ended;
        private bool _init;

        public void Init()
        {
            if (_init)
            {
                return;
            }

            // Set before PlayAnimation runs so that its call back into Init through GetAnimation
            // returns at once.
            _init = true;

            if (spriteRenderer == null)
            {
                spriteRenderer = GetComponent<SpriteRenderer>();
            }

            foreach (var animation in animations)
            {
                if (animation != null)
                {
                    _animations[Key(animation.name, animation.layer)] = animation;
                }
            }

            // The default animation starts only once Init runs, whether called directly or through
            // the first GetAnimation call.
            if (!string.IsNullOrEmpty(defaultAnimation))
            {
                PlayAnimation(defaultAnimation);
            }
        }

        public PXAnimation GetAnimation(string name, int layer = 0)
        {
            Init();
            return _animations.TryGetValue(Key(name, layer), out var animation) ? animation : null;
        }

        public void PlayAnimation(string name, int layer = 0)
        {
            var animation = GetAnimation(name, layer);
            if (animation == null)
            {
                return;
            }

            _current = animation;
            _time = 0;
            _ended = false;
            SetFrame(0);
        }

        private void Update()
        {
            if (_current == null || _ended || _current.frames.Count == 0)
            {
                return;
            }

            _time += Time.deltaTime;
            // Example: 0.5 s at 12 fps gives frame 6.
            var frame = Mathf.FloorToInt(_time * _current.frameRate);

            if (frame >= _current.frames.Count)
            {
                // Kept in a local because an OnEnd handler may start another animation; returning
                // right after stops this frame from touching the new one.
                var animation = _current;
                if (animation.loop)
                {
                    // Example: 8 frames at 12 fps last 0.667 s; at 0.7 s, frame 8 wraps to 0 and
                    // the time drops to about 0.033 s.
                    _time -= animation.frames.Count / animation.frameRate;
                    frame %= animation.frames.Count;
                }
                else
                {
                    _ended = true;
                    frame = animation.frames.Count - 1;
                }

                SetFrame(frame);
                animation.OnEnd.Invoke(this, animation);
                return;
            }

            SetFrame(frame);
        }

        private void SetFrame(int frame)
        {
            if (spriteRenderer != null && _current.frames.Count > 0)
            {
                spriteRenderer.sprite = _current.frames[frame];
            }
        }

        /// <summary>
        /// For example, layer 0 and "Idle" give "0/Idle".
        /// </summary>
        private static string Key(string name, int layer) => layer + "/" + name;
    }
}
