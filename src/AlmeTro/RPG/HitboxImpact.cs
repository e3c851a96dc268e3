/*
 * When its Hitbox sends damage to a hurtbox and an impact is assigned, enqueues that impact on the
 * shared FX queue at the hurtbox's position projected to 2D. Exceptions from the enqueue are
 * logged instead of being thrown.
 */
using JALMEFEN.HitboxSystem;
using Dravirel.Helpers;
using System;
using UnityEngine;

namespace AlmeTro.RPG
{
    public class HitboxImpact : MonoBehaviour
    {

        Hitbox _hitbox;
        public PXImpact impact;

        void Awake()
        {
            _hitbox = GetComponent<Hitbox>();
            _hitbox.OnSendDamageToHurtbox += ShowSlash;
        }

        private void ShowSlash(Hitbox hitbox, Hurtbox hurtbox)
        {
            if(impact != null)
            {
                try
                {
                    FXQueue.Instance.messages.Enqueue(new(impact, ((Vector3)hurtbox.transform.position).To2D()));
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }
    }
}
