/*
 * Heals the proxy after a DamageAction with positive damage. The amount is the damage times the
 * talent's level value, or the raw damage, divided by 100 unless isFlat. The heal is scheduled
 * with Invoke after delayedTime. It is then either dealt at once through Ambulance, optionally as
 * a drain with a "drainecho" message, or spread over overTime seconds by a coroutine. _isHealing
 * and _isOnCooldown block new triggers while an over-time heal or its cooldown runs.
 */
using System.Collections;
using System.Collections.Generic;
using TalvoNo;
using Sirenix.OdinInspector;
using Dravirel.Helpers;
using JALMEFEN.ActionPipelineSystem;
using GartaRel;
using com.ootii.Messages;
using UnityEngine;

namespace AlmeTro.RPG
{
    public class HealOnDamageAction : Action
    {
        public bool canScale;
        public bool isFlat;
        public float healValue;
        public bool healOverTime;
        public bool delayedHeal;
        public float delayedTime;
        public bool isDrain;
        private bool _isHealing;
        public float overTime;

        [SerializeField]
        private bool hasCooldown;
        [SerializeField]
        private float cooldownTime;
        private bool _isOnCooldown;
        private float _overTimeCount;
        private Health _healTarget;

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook); 
            // Damage that arrives while either flag is set is dropped, not queued.
            if (_isHealing || _isOnCooldown)
                return;
            
            if (!(action is JALMEFEN.HitboxSystem.DamageAction d))
                return;
            
            if (d.damage.Current <= 0)
                return;

            // ExecuteHeal reads _healTarget and healValue when it runs, so a second Act before the
            // delay ends changes what the pending heal uses.
            _healTarget = proxy.GetComponent<Health>();
            if (canScale)
            {
                healValue = d.damage.Current * OwnerTalent.LevelValue<float>();
            }
            else
            {
                healValue = d.damage.Current;
            }
            if (!isFlat)
            {
                // Example: 40 damage with level value 25 gives 1000, then 10 when not flat.
                healValue /= 100;
            }
            // Invoke finds ExecuteHeal by its name string, so renaming that method breaks the
            // call.
            Invoke("ExecuteHeal", delayedTime);
        }

        private void ExecuteHeal()
        {
            if (!healOverTime)
            {
                if (!isDrain)
                {
                    Ambulance.Instance.DealHealing(healValue, OwnerTalent.id, OwnerProxy.gameObject, _healTarget.gameObject, true, false);
                }
                else
                {
                    Ambulance.Instance.DealHealing(healValue, OwnerTalent.id, OwnerProxy.gameObject, _healTarget.gameObject, true, true);
                    MessageDispatcher.SendMessage("drainecho", 0f);
                }
            }
            else
            {
                StartCoroutine(HealOverTime(_healTarget, healValue, overTime));

                // The cooldown starts only on the over-time path; instant heals set no gate.
                if (!hasCooldown)
                    return;

                StartCoroutine(Cooldown());
            }
        }

        private IEnumerator Cooldown()
        {
            // The flag is set again once a second until the timer stops, so it clears up to a
            // second after cooldownTime.
            PXTimer timer = new();
            timer.StartTimer(cooldownTime, true);
            while (timer.IsRunning)
            {
                _isOnCooldown = true;
                yield return new WaitForSeconds(1);
            }
            _isOnCooldown = false;
        }

        private IEnumerator HealOverTime(Health target, float heal, float time)
        {
            PXTimer timer = new PXTimer();
            timer.StartTimer(time, true);
            while (timer.IsRunning)
            {
                _isHealing = true;
                if (!isDrain)
                {
                    // Each tick heals heal / time, one tick a second, so roughly time ticks
                    // deliver the full amount; for example 30 over 5 seconds gives 6 per tick.
                    Ambulance.Instance.DealHealing(heal / time, OwnerTalent.id, OwnerProxy.gameObject, _healTarget.gameObject, true, false);
                }
                else
                {
                    Ambulance.Instance.DealHealing(heal / time, OwnerTalent.id, OwnerProxy.gameObject, _healTarget.gameObject, true, true);
                    MessageDispatcher.SendMessage("drainecho", 0f);
                }
                yield return new WaitForSeconds(1);
            }
            _isHealing = false;
        }
    }
}
