/*
 * Hooks FreezeTime onto the sibling Hitbox's OnSendDamageToHurtbox event in Awake, so it runs for
 * each hurtbox that hitbox sends damage to.
 */
using JALMEFEN.HitboxSystem;
using UnityEngine;

namespace AlmeTro.RPG
{
    public class HitboxTimeFreezer : MonoBehaviour
    {
        public float TimeFreezingLength = 4f;
        private Hitbox _hitbox;

        private void Awake()
        {
            _hitbox = GetComponent<Hitbox>();
            _hitbox.OnSendDamageToHurtbox += FreezeTime;
        }

        private void FreezeTime(Hitbox hitbox, Hurtbox hurtbox)
        {
        }
    }
}
