/*
 * Turns an altar into a one-shot loot burst when an object tagged "LootSensor" touches its
 * trigger. The first contact sets the picked flag, plays an optional pooled impact effect and
 * starts DropRoutine. That coroutine spawns lootAmount pooled loot objects one at a time, each at
 * a random offset around the altar. After the last drop it plays an optional despawn feedback,
 * waits 0.8 seconds and returns the altar to the pool. OnEnable and OnDisable both clear picked,
 * so a reused pooled altar can fire again.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Lean.Pool;
using MoreMountains.Feedbacks;
using JALMEFEN.Audio;
using JALMEFEN.Skills;
using Dravirel.Helpers;
using AlmeTro.RPG;
using UnityEngine;
using Math = JALMEFEN.Math.PXMath;
using Random = UnityEngine.Random;

namespace GartaRel
{
    public class AltarPickup : MonoBehaviour
    {
        public float timeToDespawn = 3;
        public bool picked;
        public int lootAmount = 30;
        [SerializeField]
        private float timeBetweenLootDrop = 0.25f;
        private Skill skill;
        public GameObject impact;
        public GameObject loot;

        public MMFeedbacks _dropFeedback;

        public MMFeedbacks _despawnFeedback;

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
                // Set before the coroutine starts, so further sensor contacts during the drop
                // sequence are ignored.
                picked = true;
                if (impact != null)
                {
                    PXImpact i = LeanPool.Spawn(impact, transform.position, Quaternion.identity).GetComponent<PXImpact>();
                    i.Play();
                    // The impact object is handed back after one second.
                    i.SetDespawnTimer(1f);
                }
                StartCoroutine(DropRoutine());
            }
        }

        private IEnumerator DropRoutine()
        {
            for (int i = 0; i < lootAmount; i++)
            {
                Vector2 r = Math.RandomRadiusPoint(5);

                // The random offset is applied in 2D around the altar's own position, so the
                // spawned loot gets z = 0.
                Vector2 dropPosition = new Vector2(transform.position.x, transform.position.y) + r;
                
                LeanPool.Spawn(loot, dropPosition, Quaternion.identity);

                if (_dropFeedback != null)
                {
                    // A single feedback object is reused for every drop, so it is moved to each
                    // new drop point before it plays.
                    _dropFeedback.transform.position = dropPosition;
                    _dropFeedback.PlayFeedbacks();
                }

                // With the defaults (30 drops, 0.25 s apart) the scatter lasts about 7.5 seconds
                // before the despawn step.
                yield return new WaitForSeconds(timeBetweenLootDrop);
            }
            
            if(_despawnFeedback != null) 
                _despawnFeedback.PlayFeedbacks();

            yield return new WaitForSeconds(0.8f);
            
            DestroyObject();
        }

        void DestroyObject()
        {
            LeanPool.Despawn(gameObject);
        }
    }
}
