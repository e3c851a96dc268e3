/*
 * Wraps one pooled particle effect under a parent transform. The constructor spawns it at once,
 * Show replays it or spawns it lazily when none exists, Hide stops emission, and Despawn returns
 * the instance to the LeanPool. A prefab passed to UpdateParticle is only used the next time an
 * instance has to be created.
 */
using Lean.Pool;
using Unity.Mathematics;
using UnityEngine;


namespace AlmeTro.FX
{
    public class EffectFXHandler
    {
        Transform parent;
        GameObject effectPrefab;
        ParticleSystem _particle;

        public GameObject instance;
        
        public EffectFXHandler(Transform parent, GameObject effectPrefab)
        {
            this.parent = parent;
            this.effectPrefab = effectPrefab;
            _particle = CreateInstance(effectPrefab);
        }

        public void UpdateParticle(GameObject newEffect)
        {
            effectPrefab = newEffect;
        }
        
        public void Show()
        {
            if (_particle == null)
            {
                // Reached when no prefab was available at construction or creation returned
                // nothing. A null prefab keeps this null, and Show then does nothing.
                _particle = CreateInstance(effectPrefab);
                if (_particle != null) _particle.Play();
            }
            else if(!_particle.isPlaying)
            {
                _particle.Play();
            }
        }

        public void Hide()
        {
            if (_particle != null) _particle.Stop();
        }

        public void Despawn()
        {
            if (_particle == null) return;
            if(instance.activeInHierarchy)
                LeanPool.Despawn(instance);
                
        }

        private ParticleSystem CreateInstance(GameObject effectPrefab)
        {
            if (effectPrefab == null) return null;
            instance = LeanPool.Spawn(effectPrefab, parent.position, quaternion.identity, parent);
            // Snaps the effect onto the parent's origin after parenting.
            instance.transform.localPosition = Vector3.zero;
            return instance.GetComponent<ParticleSystem>();
        }
    }
}
