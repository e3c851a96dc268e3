/*
 * Deals totalDamage to the owner's hurtbox in ticks, either through a hitbox or as direct health
 * damage. Setup registers the hitbox with a gift sender's proxy and can inject a pure damage
 * calculator. Act splits the damage per tick, then deals everything at once if the temporal-flaw
 * flag or _instantDamage is set, and starts the NewDoT coroutine otherwise. The coroutine ticks
 * until duration has passed, may boost the last tick or burst the rest early, and disposes the
 * owning talent at the end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TalvoNo;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Stats;
using AlmeTro.Talents;
using GartaRel.Talents;

namespace AlmeTro.RPG
{
    public class DamageOverTimeAction : TalvoNo.Action
    {
        public Hitbox hitbox;
        public float duration = 10;
        public float tickDelay = 1;
        public float totalDamage;
        public float delayToStartDamage;
        public bool directDamage;
        public bool pureDamage;
        public bool useTalentDuration;

        [HideInInspector]
        public int ticksCount;
        [HideInInspector]
        public float tickDmg;
        [HideInInspector]
        public int _remainingTicks;
        [HideInInspector]
        public bool _instantDamage;
        [HideInInspector]
        public bool _burstRemainingDmg;

        TOSTalentProxy giftSenterProxy;

        [HideInInspector]
        public Hurtbox _hurtbox;

        protected TalentProxy proxy = null;

        public override void Setup(TalvoNo.Talent OwnerTalent, TalentProxy OwnerProxy)
        {
            base.Setup(OwnerTalent, OwnerProxy);

            if(OwnerTalent.giftSender != null)
            {
                giftSenterProxy = OwnerTalent.giftSender.GetComponent<TOSTalentProxy>();
                if (giftSenterProxy != null)
                    giftSenterProxy.RegisterHitbox(hitbox);

                // The pure damage calculator is injected only when the talent has a gift sender.
                if (pureDamage)
                    hitbox.InjectDamageCalculator(new PureDamageCalculator());
            }
        }

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            this.proxy = proxy;

            _hurtbox = OwnerProxy.GetComponent<Hurtbox>();

            DoTSetup();

            if (LoyaltySystem.Instance.temporalFlaw || _instantDamage)
            {
                InstantDamage();
                return;
            }

            StartCoroutine("NewDoT");
        }

        public void DoTSetup()
        {
            if (useTalentDuration)
                duration = OwnerTalent.time;

            // Example: duration 10 and tickDelay 1 give 10 ticks of totalDamage/10; duration 2.5
            // with tickDelay 1 gives 2 ticks, each half the total.
            ticksCount = Mathf.FloorToInt(duration / tickDelay);
            tickDmg = totalDamage / ticksCount;

            // For instant damage, InstantDamage later sets the hitbox base damage to the full
            // total.
            if (!_instantDamage)
                hitbox.baseDamage = tickDmg;

            _remainingTicks = ticksCount;
        }

        public IEnumerator NewDoT()
        {
            yield return new WaitForSeconds(delayToStartDamage);

            float startTime = Time.time;
            float endTime = startTime + duration;

            // The loop is bounded by elapsed time, not by tick count, so the number of hits
            // depends on how the waits line up with endTime.
            while (endTime > Time.time)
            {
                // On the last remaining tick, the hero having the finalconcentration talent raises
                // tickDmg before that tick is dealt.
                if (_remainingTicks == 1)
                {
                    if (Hero.Instance.TalentProxy.talents.Exists(delegate (Talent t)
                    {
                        return t != null && t.id == "finalconcentration";
                    }))
                    {

                        MagicConcentration();
                    }
                }
                

                if (directDamage)
                    _hurtbox.GetComponent<Health>().DirectDamage(tickDmg);
                else if (hitbox != null)
                {
                    // A burst deals all remaining ticks in one hit and leaves the loop, which
                    // still reaches the talent disposal below.
                    if (_burstRemainingDmg)
                    {
                        Burst();
                        break;
                    }
                    else
                        hitbox.HitHurtbox(_hurtbox);
                }

                // Clamped so the count never drops below zero if the loop runs longer than
                // ticksCount.
                _remainingTicks = Mathf.Clamp(_remainingTicks - 1, 0, ticksCount);


                yield return new WaitForSeconds(tickDelay);
            }

            OwnerTalent.Dispose();
        }


        void MagicConcentration()
        {
            float dmgTax = Hero.Instance.TalentProxy.talents.Find(delegate (Talent t)
            {
                return t != null && t.id == "finalconcentration";
            }).LevelValue<float>();

            // The level value is a percentage: tickDmg 10 with value 50 becomes 15.
            float newDmg = tickDmg + ((tickDmg * dmgTax) / 100);

            tickDmg = newDmg;
            hitbox.baseDamage = newDmg;

            LoyaltySystem.Instance.finalConcentration = false;
        }

        void Burst()
        {
            // Example: tickDmg 5 with 4 ticks left gives 20 in one hit, after which the hitbox
            // damage goes back to tickDmg.
            float remainingDmg = tickDmg * _remainingTicks;

            if(directDamage)
            {
                _hurtbox.GetComponent<Health>().DirectDamage(remainingDmg);
            }
            else
            {
                hitbox.baseDamage = remainingDmg;
                hitbox.HitHurtbox(_hurtbox);
                hitbox.baseDamage = tickDmg;
            }

            _burstRemainingDmg = false;
        }

        public void InstantDamage()
        {
            if (directDamage)
            {
                _hurtbox.GetComponent<Health>().DirectDamage(totalDamage);
            }
            else
            {
                hitbox.baseDamage = totalDamage;
                hitbox.HitHurtbox(_hurtbox);
            }

            // Clears the temporal-flaw flag that forced this instant hit, so it is used up.
            if (LoyaltySystem.Instance.temporalFlaw)
                LoyaltySystem.Instance.temporalFlaw = false;

            OwnerTalent.Dispose();
        }

        public override void Dispose()
        {
            // Stops further ticks and unregisters the hitbox from the gift sender's proxy.
            StopCoroutine("NewDoT");

            if(giftSenterProxy != null)
                giftSenterProxy.UnregisterHitbox(hitbox);
        }
    }
}
