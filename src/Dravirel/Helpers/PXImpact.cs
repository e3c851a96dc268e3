using Lean.Pool;
using UnityEngine;

namespace Dravirel.Helpers
{
    /// <summary>
    /// A pooled one-shot effect: Play starts its particle systems, SetDespawnTimer gives it back to the pool.
    /// </summary>
    public class PXImpact : MonoBehaviour
    {
        private ParticleSystem[] _particles;

        void Awake()
        {
            // Passing true includes inactive children, so systems switched off in the prefab are
            // still played.
            _particles = GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play()
        {
            // Fallback for when Play is called before Awake has run.
            if (_particles == null)
            {
                _particles = GetComponentsInChildren<ParticleSystem>(true);
            }

            foreach (ParticleSystem particle in _particles)
            {
                if (particle != null)
                {
                    particle.Play();
                }
            }
        }

        public void SetDespawnTimer(float time)
        {
            // Returns the object after time seconds, so the object must have been spawned through
            // LeanPool.
            LeanPool.Despawn(gameObject, time);
        }
    }
}
