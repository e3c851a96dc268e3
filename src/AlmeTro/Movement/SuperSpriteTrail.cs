/*
 * Once IsActive(true) is called, Update counts the timer down and, each time it runs out, builds a
 * new GameObject copying the source's sprite, pose and flip, tinted with color, with
 * HeroReplicaFade set to fadeSpeed.
 */
using UnityEngine;

namespace AlmeTro.Movement
{
    /// <summary>
    /// While active, leaves fading copies (HeroReplicaFade) of the sprite behind at each interval.
    /// </summary>
    public class SuperSpriteTrail : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer source;
        [SerializeField] private float interval = .05f;
        [SerializeField] private float fadeSpeed = 5f;
        [SerializeField] private Color color = new Color(1, 1, 1, .5f);

        private bool _active;
        private float _timer;

        private void Awake()
        {
            if (source == null)
            {
                source = GetComponentInChildren<SpriteRenderer>();
            }
        }

        public void IsActive(bool active)
        {
            _active = active;
            // Zeroing the timer makes the first copy appear on the next Update rather than one
            // interval later.
            _timer = 0;
        }

        private void Update()
        {
            if (!_active || source == null)
            {
                return;
            }

            _timer -= Time.deltaTime;
            if (_timer > 0)
            {
                return;
            }

            // Reset rather than reduced by the overshoot, so at most one copy is made per frame:
            // with interval 0.05 and a 0.08 s frame, copies come once per frame.
            _timer = interval;

            var replica = new GameObject("Trail");
            replica.transform.position = source.transform.position;
            replica.transform.rotation = source.transform.rotation;
            // lossyScale keeps the copy at the source's world size, since the replica has no
            // parent.
            replica.transform.localScale = source.transform.lossyScale;

            var renderer = replica.AddComponent<SpriteRenderer>();
            renderer.sprite = source.sprite;
            renderer.flipX = source.flipX;
            renderer.color = color;

            replica.AddComponent<HeroReplicaFade>().speed = fadeSpeed;
        }
    }
}
