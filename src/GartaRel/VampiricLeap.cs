/*
 * Runs a dash-triggered skill with a cooldown. Each frame, Update advances the shared timer; when
 * it expires, the ready effect plays and dash speed goes back to 1. A dash taken while the timer
 * is idle makes the hero intangible, casts the skill and doubles dash speed, then OnDashEnd
 * restarts the cooldown. Hits from the skill heal the hero by a share of the damage dealt, and a
 * hit during the dash can shorten the next cooldown.
 */
using System.Linq;
using MoreMountains.Feedbacks;
using Dravirel.Helpers;
using AlmeTro.RPG;
using AlmeTro.Talents;
using JALMEFEN.HitboxSystem;
using UnityEngine;
using UnityEngine.Events;
using AlmeTro;
using TalvoNo;
using Lean.Pool;
using com.ootii.Messages;

namespace GartaRel
{
    public class VampiricLeap : MonoBehaviour
    {
        ScarletController _controller;
        TOSTalentProxy _talentProxy;
        JALMEFEN.HitboxSystem.Hurtbox _hurtbox;
        private float _defaultTimeDashing = 0.7f;
        /// <summary>
        /// Scheduled dash window: for a controller timeDashing of 0.7 this returns 1.4, so
        /// OnDashEnd fires 1.9 seconds after the dash starts.
        /// </summary>
        private float NewTimeDashing
        {
            get
            {
                return _defaultTimeDashing * 2f;
            }
        }
        public float baseDrainingValue;
        public float baseCd;
        private float _vitalPointDrain;

        public ParticleSystem vampiricLeapUp;
        public ParticleSystem _vampiricLeapUpInstance;
        bool _hasDeadlyAgility;
        bool _hasVitalPoint;
        bool _hasHit;

        void Start()
        {
            _hurtbox = this.GetComponent<JALMEFEN.HitboxSystem.Hurtbox>();
            _controller = this.GetComponent<ScarletController>();
            _controller.OnPreDash += OnPreDash;
            _talentProxy = this.GetComponent<TOSTalentProxy>();
            // Replaces the 0.7 field default with the controller's own dash time before any dash
            // can read NewTimeDashing.
            _defaultTimeDashing = _controller.timeDashing;

            // The skill starts on a 10 second cooldown, so the first empowered dash is only
            // available after it ends.
            _timer.StartTimer(10f, true);
            _timer.OnTimerEnd += OnTimerEnd;

            _talentProxy.AddListener(TriggerType.OnHit, OnHit);

            _hasDeadlyAgility = _talentProxy.HasTalent("deadlyagility");
            _hasVitalPoint = _talentProxy.HasTalent("vitalpoint");

            // The ready effect is parented to the hero at local zero so it follows the character.
            var up = LeanPool.Spawn(this.vampiricLeapUp, this.transform.position, Quaternion.identity, this.transform);
            up.transform.localPosition = Vector3.zero;
            this._vampiricLeapUpInstance = up.GetComponent<ParticleSystem>();

            if (_talentProxy.HasTalent("vampiricleap"))
                vampiricLeapTalent = _talentProxy.talents.FirstOrDefault(t => t != null && t.id == "vampiricleap");

            if (_hasVitalPoint)
                _vitalPointDrain = vitalPointTalent.LevelValue<float>();
            if (_hasDeadlyAgility)
                deadlyAgilityTalent = _talentProxy.talents.FirstOrDefault(t => t != null && t.id == "deadlyagility");
        }

        void OnHit(Payload payload)
        {
            // Only completed damage actions whose caster alias is "vampiricleap" count; other hits
            // are ignored.
            if (!(payload.action is DamageAction a) || payload.hook != LifeCycleHook.OnComplete || a.caster.alias != "vampiricleap")
                return;

            _hasHit = true;

            if (_hasVitalPoint)
            {
                // With vitalpoint, every skill hit is forced critical, and the drain percent is
                // re-read so a talent level change takes effect.
                a.IsCriticalDamage = true;
                this._vitalPointDrain = this._talentProxy.talents.FirstOrDefault(t => t != null && t.id == "vitalpoint").LevelValue<float>();
            }

            // Drain is a percentage of the damage: 200 damage with baseDrainingValue 15 heals 30.
            float drainValue = a.damage.Current * ((_hasVitalPoint ? _vitalPointDrain: baseDrainingValue) / 100f);
            
            Ambulance.Instance.DealHealing(drainValue, "vampiricleap", Hero.Instance.gameObject, Hero.Instance.gameObject, true, true);

            MessageDispatcher.SendMessage("drainecho", 0f);
        }

        public TalvoNo.Talent vitalPointTalent;
        public TalvoNo.Talent vampiricLeapTalent;
        public TalvoNo.Talent deadlyAgilityTalent;
        void OnTimerEnd()
        {
            if (!_talentProxy.HasTalent("vampiricleap"))
                return;

            _vampiricLeapUpInstance.Play();
            _controller.dashSpeedMultiplier = 1f;
        }

        void OnPreDash()
        {
            if (!_talentProxy.HasTalent("vampiricleap"))
                return;

            // A running timer means the skill is on cooldown, so the dash stays ordinary, but the
            // ready effect is still stopped and the hit flag still cleared.
            if (!_timer.IsRunning)
            {
                _hurtbox.intangible = true;
                // Invoke finds OnDashEnd by its string name, so renaming that method silently
                // stops intangibility from ending.
                Invoke("OnDashEnd", NewTimeDashing + 0.5f);

                CastSkill();

                _controller.dashSpeedMultiplier = 2f;
            }
            _vampiricLeapUpInstance.Stop();
            _hasHit = false;
        }

        void OnDashEnd()
        {
            _hurtbox.intangible = false;
            //StalkingImpulse
            MessageDispatcher.SendMessage("stalkingimpulse", 0f);
            // Re-checked here so a deadlyagility talent gained after Start still applies.
            _hasDeadlyAgility = _talentProxy.HasTalent("deadlyagility");

            // With deadlyagility, a hit during the dash shortens the cooldown: baseCd 8 minus
            // level value 3 gives 5 seconds.
            if (_hasDeadlyAgility && _hasHit)
            {
                _hasHit = false;
                _timer.StartTimer(baseCd - _talentProxy.talents.FirstOrDefault(t => t != null && t.id == "deadlyagility").LevelValue<float>(), true);

                return;
            }            

            _timer.StartTimer(_hasVitalPoint ? vitalPointTalent.persistantValue : baseCd, true);

        }

        void CastSkill()
        {
            var talent = _talentProxy.talents.FirstOrDefault(t => t != null && t.id == "vampiricleap");
            if(talent == null)
                return;

            // Only the talent's first action is used, and only when it is a SkillNonRegular.
            var a = talent.actions[0];

            if (a == null || !(a is SkillNonRegular skill) || skill == null)
                return;

            skill.CastOwnerHero();
        }

        void Update()
        {
            // Talent references are filled in on later frames when they were not yet available,
            // without repeating the lookup once they are set.
            if (_hasVitalPoint && vitalPointTalent == null)
            {
                vitalPointTalent = _talentProxy.talents.FirstOrDefault(t => t != null && t.id == "vitalpoint");
            }

            if (_hasDeadlyAgility && deadlyAgilityTalent == null)
            {
                deadlyAgilityTalent = _talentProxy.talents.FirstOrDefault(t => t != null && t.id == "deadlyagility");
            }

            if(vampiricLeapTalent == null && _talentProxy.HasTalent("vampiricleap"))
            {
                vampiricLeapTalent = _talentProxy.talents.FirstOrDefault(t => t != null && t.id == "vampiricleap");
            }

            // The timer is advanced only here, so OnTimerEnd can fire only during Update.
            _timer.Evaluate();
        }

        Dravirel.Helpers.PXTimer _timer = new Dravirel.Helpers.PXTimer();
    }
}
