/*
 * An air bubble pickup. On its first contact with a "LootSensor" collider it adds 20 to the
 * underwater manager's air and plays a pooled impact effect. It then schedules its return to the
 * pool after timeToDespawn seconds.
 */
using DG.Tweening;
using Lean.Pool;
using JALMEFEN.Audio;
using JALMEFEN.Skills;
using Dravirel.Helpers;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel
{
    public class BubblePickup : MonoBehaviour
    {
        public float timeToDespawn = 3;
        public bool picked;

        private Skill skill;
        public GameObject impact;

        void OnEnable()
        {
            picked = false;
        }

        void OnDisable()
        {
            picked = false;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            if (other.CompareTag("LootSensor") && !picked)
            {
                // With no underwater manager the pickup does nothing and stays unpicked, so a
                // later contact can still collect it.
                if (UnderwaterManager.Instance == null)
                {
                    return;
                }
                
                picked = true;
                
                UnderwaterManager.Instance.air += 20;
                
                // The bubble stays in the scene until the despawn fires, and picked blocks a
                // second air grant in the meantime.
                Invoke(nameof(DestroyObject),timeToDespawn);
                
                PXImpact i = LeanPool.Spawn(impact, transform.position, Quaternion.identity).GetComponent<PXImpact>();
                i.Play();
                i.SetDespawnTimer(1f);
            }
        }

        void DestroyObject()
        {
            LeanPool.Despawn(gameObject);
        }
    }
}
