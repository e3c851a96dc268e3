/*
 * Test component for the hit pipeline. MockDamage notifies the chamber progress singleton of a
 * damage change and then has the assigned hitbox hit the assigned hurtbox. The three Log methods
 * print a payload's isEmitter flag and hook when showLog is set.
 */
using Drawing;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Input;
using TalvoNo;
using AlmeTro.Chamber;
using UnityEngine;

namespace AlmeTro.Mock
{
    public class DamageMocker : MonoBehaviour
    {
        public Hitbox hitbox;
        public Hurtbox hurtbox;
        public TalentProxy proxy;
        public bool showLog;

        private void Start()
        {
            
        }

        public void LogHitEvents(Payload payload)
        {
            if(showLog) Debug.Log(string.Format("OnHit - {0} - {1}", payload.isEmitter, payload.hook.ToString()));
        }
        
        public void LogDeathEvents(Payload payload)
        {
            if(showLog) Debug.Log(string.Format("OnDeath - {0} - {1}", payload.isEmitter, payload.hook.ToString()));
        }
        
        public void LogDamageEvents(Payload payload)
        {
            if(showLog) Debug.Log(string.Format("OnDamage - {0} - {1}", payload.isEmitter, payload.hook.ToString()));
        }

        public void MockDamage()
        {
            // The progress system is told first, before the hitbox resolves the hit.
            ChamberProgressSystem.Instance.DamageChange();
            hitbox.HitHurtbox(hurtbox);
        }
    }
}
