/*
 * Spawns a pooled slash effect at each hurtbox the sibling Hitbox sends damage to, and returns it
 * to the pool after slashTimeAlive seconds.
 */
using Lean.Pool;
using Dravirel.Helpers;
using JALMEFEN.HitboxSystem;
using UnityEngine;

namespace AlmeTro.RPG
{
    public class HitboxSlasher : MonoBehaviour
    {
        public GameObject slash;
        public float slashTimeAlive = 2f;
        private Hitbox _hitbox;
        private PXTimer _cooldown = new PXTimer();

        private void Awake()
        {
            _hitbox = GetComponent<Hitbox>();
            _hitbox.OnSendDamageToHurtbox += ShowSlash;
        }

        private void ShowSlash(Hitbox hitbox, Hurtbox hurtbox)
        {
            if(_cooldown.IsRunning)
            {
                return;
            }

            // While this timer runs, the check above drops further hits, so at most one slash
            // appears per 0.15 seconds even when several hurtboxes are struck together.
            _cooldown.StartTimer(0.15f, true);

            LeanPool.Despawn(LeanPool.Spawn(slash, hurtbox.transform.position.To2D(), Quaternion.identity), slashTimeAlive);
            
        }
    }
}
