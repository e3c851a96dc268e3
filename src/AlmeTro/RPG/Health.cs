/*
 * Holds an object's health as a PoolStat, in front of a list of timed shells that absorb damage
 * before health does. Hurtbox damage enters through OnDamage, which removes health, shows the
 * damage meter and, when health drops below 1, declares a DeathAction to the action pipeline.
 * Kill, run from outside this file, updates kill counters and death effects and raises the death
 * events. Add applies healing with anti-heal blocking, a reduction percentage and Spirit scaling.
 * Most changes call CallEvents, and a polling coroutine raises the same event when shells expire
 * over time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lean.Pool;
using MoreMountains.Tools;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Settings;
using TalvoNo;
using JALMEFEN.Stats;
using Dravirel.Helpers;
using AlmeTro.ActionPipelineActions;
using AlmeTro.Responses;
using AlmeTro.Talents;
using GartaRel;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;

#pragma warning disable CS0108

namespace AlmeTro.RPG
{
    public class Health : MonoBehaviour
    {
        public delegate void SimpleHealthEventHandler();

        public event SimpleHealthEventHandler OnHealthChangeNoValues;
        public event SimpleHealthEventHandler OnPreDeathProcessing;
        
        public event SimpleHealthEventHandler OnPreDeath;
        public event SimpleHealthEventHandler OnDeath;

        public event Action<GameObject> OnDeathCatch;

        /// <summary>
        /// When set, ProcessingDeathAlready stops OnDamage from declaring a second DeathAction once
        /// one has been declared.
        /// </summary>
        public bool OneDeathActionPerTime;
        public bool ProcessingDeathAlready;

        public float minValue = 0;
        public float baseValue = 500;
        public float maxValue = 99999;
        public bool isDead;
        public TalvoNo.TalentActionHandler emitter;
        public TalvoNo.TalentActionHandler receiver;

        [Header("AntiHealing")]
        private string antiHealTalentName = "healblock";
        public bool healBlockedByArea = false;
        public bool checkForAntiHealTalent;
        public ParticleSystem antiHealParticle;
        private bool hasAntiHeal = false;
        /// <summary>
        /// The timer throttles how often Add re-reads the anti-heal state, and the result is cached
        /// in hasAntiHeal.
        /// </summary>
        private PXTimer _antiHealCheckTimer = new PXTimer();
        
        public bool reduceHealing;
        public float healReductionAmount;

        public float Normalized => Attribute.Normalized;
        public PoolStat Attribute;
        private Hurtbox _hurtbox;

        public List<Shell> _shells = new List<Shell>();

        /// <summary>
        /// The total absorption of all unexpired shells; expired ones count as 0 even before they
        /// are removed from the list.
        /// </summary>
        public float Shell
        {
            get
            {
                return _shells.Where(s => !s.Completed).Sum(s => s.value);
            }
        }

        public float NormalizedShell
        {
            get
            {
                // Shell is expressed as a fraction of max health and capped at 1, so shells larger
                // than max health still read as a full bar.
                return Mathf.Clamp(Shell / Attribute.Max, 0f, 1f);
            }
        }
        
        public float shellBonusAmount = 1f;
        
        
        /// <summary>
        /// When false, Kill skips the kill counters, death FX and sprite hiding, but still raises
        /// the death events.
        /// </summary>
        public bool managedDeath = true;

        [Header("FX")] 
        public GameObject customDeathFX;

        private SpriteRenderer _spriteRenderer;
        private float _lastShellNormalizedValue;
        private ScarletLoot _scarletLoot;

        void Awake()
        {
            // Attribute is created here, so members that read it, such as Normalized, Remove and
            // Add, need Awake to have run first.
            Attribute = new PoolStat ("Health", baseValue, minValue, maxValue, false);
            _scarletLoot = GetComponent<ScarletLoot>();
            _hurtbox = GetComponent<Hurtbox> ();
            _hurtbox.OnTakeDamageWithActionAndHitbox += OnDamage;
            _spriteRenderer = GetComponent<SpriteRenderer>();
            // Shells expire by time without any call into this class, so this poll is what reports
            // those expirations to listeners.
            StartCoroutine(nameof(CheckIfShellChanged));
        }

        public void SetHealBlockByArea()
        {
            healBlockedByArea = true;
            // Each call restarts the 1.25-second window, so repeated calls keep healing blocked
            // until 1.25 seconds after the last one.
            CancelInvoke(nameof(UnsetHealBlockByArea));
            Invoke(nameof(UnsetHealBlockByArea), 1.25f);
        }

        private void UnsetHealBlockByArea()
        {
            healBlockedByArea = false;
        }

        void Start()
        {
            if (checkForAntiHealTalent)
            {
                // Regeneration ticks once per second starting after 1 second, only for objects
                // with checkForAntiHealTalent set. The started timer makes the first anti-heal
                // check wait until it finishes, and hasAntiHeal stays false until then.
                InvokeRepeating(nameof(HPRegen), 1 , 1f);
                _antiHealCheckTimer.StartTimer(1f);
            }
        }

        public void HPRegen()
        {
            // Regen uses the hero's HPRegen stat, shows no meter and is not scaled by Spirit, but
            // it still passes the anti-heal and reduction steps in Add.
            Add(Hero.Instance.Stats.GetFloatStat("HPRegen").Current, false, false, false);
        }
        
        public void DirectDamage(float damage, bool showMeter = true)
        {
            // Damage equal to or above current health is dropped entirely, so this path never
            // kills. Smaller damage goes through Remove, so shells absorb it first.
            if (damage >= Attribute.Current)
            {
                return;
            }

            Remove(damage);
            if (SettingsController.Data != null && SettingsController.Data.damageMeter == 1 && showMeter)
            {
                ValueMeter.Create(ValueMeter.ValueType.Damage, HitboxElement.None, gameObject.transform.position, Mathf.RoundToInt(damage), false); 
            }
        }

        public void ManualCallOnDamage(float hitValue, IAction action, Hitbox hitbox)
        {
            OnDamage(_hurtbox, hitValue, action, hitbox);
        }

        void OnDamage(Hurtbox hurtbox, float hitValue, IAction action, Hitbox hitbox)
        {
            // The full hit value goes through the shells; the meter below still shows the whole
            // hit, not the part that reached health.
            Remove(hitValue);

            if (action is DamageAction damageAction && SettingsController.Data != null
                && SettingsController.Data.damageMeter == 1)
            {
                if (damageAction.IsCriticalDamage)
                {
                    ValueMeter.Create(ValueMeter.ValueType.CriticalDamage, hitbox.element, gameObject.transform.position, Mathf.RoundToInt(hitValue), true);
                }
                else
                {
                    ValueMeter.Create(ValueMeter.ValueType.Damage, hitbox.element, gameObject.transform.position, Mathf.RoundToInt(hitValue), false);
                }
            }

            // A death is only declared when health is below 1 and the object is not already dead.
            // Kill sets isDead, so hits landing after it add no further deaths.
            if (!(Attribute.Current < 1) || isDead)
            {
                return;
            }

            if (OneDeathActionPerTime && ProcessingDeathAlready)
            {
                return;
            }

            ProcessingDeathAlready = true;
            // The attacker's emitter is read from a Health on the hitbox owner, so the attacker
            // needs one.
            ActionPipeline.Instance.DeclareMessage(new DeathAction(this, gameObject.name, hitbox.Owner.GetComponent<Health>().emitter, receiver, hitbox));
        }

        public void Revive()
        {
            isDead = false;
            // Reviving adds a very large amount straight to the PoolStat, skipping Add's
            // anti-heal, reduction and Spirit steps.
            Attribute.Add(9999999f);
            CallEvents();
        }

        public void Kill()
        {
            // isDead is set before any handler runs, so damage arriving during death processing
            // cannot declare another death.
            isDead = true;
            
            try
            {
                // Exceptions from pre-death subscribers are logged so that the counters and the
                // death events still run.
                OnPreDeathProcessing?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

            if (managedDeath)
            {
                if (_scarletLoot != null)
                {
                    GameManager.Instance.hunterPoints++;
                    
                    // Elite and Boss have their own counters. Common, General, any other tier, and
                    // objects without ScarletLoot all count as common kills.
                    switch (_scarletLoot.tier)
                    {
                        case LootTier.Common:
                            GameManager.Instance.commonKillCount++;
                            break;
                        case LootTier.Elite:
                            GameManager.Instance.eliteKillCount++;
                            break;
                        case LootTier.Boss:
                            GameManager.Instance.bossKillCount++;
                            break;
                        case LootTier.General:
                            GameManager.Instance.commonKillCount++;
                            break;
                        default:
                            GameManager.Instance.commonKillCount++;
                            break;
                    }
                }
                else
                {
                    GameManager.Instance.commonKillCount++;
                }
                
                if (FXQueue.Instance != null)
                {
                    // A custom death effect takes priority over the shared one, and it is queued
                    // only if it carries a PXImpact.
                    GameObject fx = customDeathFX != null ? customDeathFX : GameAssets.Instance.deathFx;
                    
                    if (fx != null && fx.GetComponent<PXImpact>() != null )
                    {
                        FXQueue.Instance.messages.Enqueue(new FXMessage(fx.GetComponent<PXImpact>(), transform.position));
                    }
                }

                if (_spriteRenderer != null)
                {
                    // The sprite is made fully transparent instead of disabled or destroyed.
                    _spriteRenderer.color = new Color(0f, 0f, 0f, 0f);
                }
            }

            // These three events are raised in this fixed order and without the try/catch used
            // above.
            OnPreDeath?.Invoke();
            OnDeathCatch?.Invoke(this.gameObject);
            OnDeath?.Invoke();
        }

        float ReduceHealing(float healingAmount, float reductionPercentage)
        {
            // Example: 200 healing with a 25 percent reduction uses a factor of 0.75 and gives
            // 150.
            float reductionFactor = 1f - (reductionPercentage / 100f);
            float reducedHealing = healingAmount * reductionFactor;
            return reducedHealing;
        }
        
        //Adding values with bool showMeter so it doesnt show when healing for regen
        public void Add(float value, bool showMeter = true, bool bypassShowHealOptions = false, bool useSpirit = true)
        {
            if (checkForAntiHealTalent)
            {
                if (!_antiHealCheckTimer.IsRunning)
                {
                    _antiHealCheckTimer.StartTimer(0.85f);
                    // The block comes from the hero's talent proxy, not this object's, or from an
                    // active area block. It is re-read at most once every 0.85 seconds, so a
                    // change can take that long to apply.
                    hasAntiHeal = Hero.Instance.TalentProxy.HasTalent(antiHealTalentName) || healBlockedByArea;
                }
                
                if (hasAntiHeal)
                {
                    return;
                }
            }

            if (reduceHealing)
            {
                // The percentage is clamped to 0–100, so healing is never inverted or increased by
                // this step.
                healReductionAmount = Mathf.Clamp(healReductionAmount, 0f, 100f);
                value = ReduceHealing(value, healReductionAmount);
            }
            
            //Spirit For HP
            value *= useSpirit ? 1f + (Hero.Instance.Stats.GetFloatStat("Spirit").Current / 100f) : 1f;
            
            Attribute.Add (value);
            if (showMeter)
            {
                if (value > 0f)
                {
                    // Because && binds tighter than ||, bypassShowHealOptions shows the meter even
                    // when settings are missing or healing display is off. Values under 1 are
                    // shown unrounded so they do not display as 0.
                    if (SettingsController.Data != null && SettingsController.Data.showHealing == 1 || 
                        bypassShowHealOptions)
                    {
                        ValueMeter.Create(ValueMeter.ValueType.Heal, HitboxElement.None, gameObject.transform.position, value < 1f ? value : Mathf.RoundToInt(value), false); 
                    }
                }
            }
            
            CallEvents();
        }

        public void RemoveHealth(float value)
        {
            // Unlike Remove, this takes health directly and ignores shells.
            Attribute.Remove (value);
            CallEvents();
        }

        public void Restore()
        {
            Attribute.Restore ();
            CallEvents();
        }
        
        public void AddShell(float value, float duration, string source)
        {
            // Example: a 100 shell with shellBonusAmount 1.5 stores 150. The meter and the talent
            // event also get the scaled value.
            value = value * shellBonusAmount;
            
            Shell newShell = new Shell
            {
                duration = duration, 
                startTime = Time.time,
                value = value
            };

            // Expired shells and those worn below 1 are purged only here, when a new shell is
            // added.
            _shells.RemoveAll(s => s.Completed || s.value < 1f);
            _shells.Add(newShell);
            
            // Each shell gets its own end timer, which fires even if the shell was already used
            // up.
            StartCoroutine(OnShellEndTimer(value, duration, source));
            ValueMeter.Create(ValueMeter.ValueType.Shell, HitboxElement.None, gameObject.transform.position, Mathf.RoundToInt(value), false);
            CallEvents();
            CallOnShell(value, source, duration);
        }
        
        private void CallOnShell(float value, string source, float duration)
        {
            PipelinelessRawDataAction action = new PipelinelessRawDataAction("OnShell", 0, gameObject, gameObject);
            action.SetNumber(value);
            action.SetText(source);
            action.SetNumber2(duration);
            action.SetActionType("Shell");
            
            try
            {
                // If this object has no TOSTalentProxy, the resulting exception is caught and
                // logged, and the shell remains applied.
                gameObject.GetComponent<TOSTalentProxy>().SimpleCallOnPostShell(action);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        private IEnumerator OnShellEndTimer(float value, float duration, string source)
        {
            yield return new WaitForSeconds(duration);
            
            TOSTalentProxy proxy = GetComponent<TOSTalentProxy>();
            
            if (proxy != null)
            {
                PipelinelessRawDataAction action = new PipelinelessRawDataAction("OnShellEnd", 0, gameObject, gameObject);
                // The end event carries the value the shell started with, not what is left of it.
                action.SetNumber(value);
                action.SetText(source);
            
                try
                {
                    proxy.SimpleCallOnPostShellEnd(action);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }
        
        public float DamageShell(float damage)
        {
            float damageLeft = damage;
            
            // Unexpired shells are consumed oldest first.
            List<Shell> farShells = _shells
                .Where(s => s != null && !s.Completed)
                .OrderBy(s => s.startTime).ToList();
            
            for (int i = 0; i < farShells.Count; i++)
            {
                Shell shell = farShells[i];
                float previousDamage = damageLeft;
                
                damageLeft = Mathf.Clamp(damageLeft - shell.value, 0, 9999999f);
                // Each shell loses the damage that was left before it. Example: 50 damage against
                // shells of 30 and then 40 empties the first, leaves 20 on the second, and returns
                // 0.
                shell.value -= previousDamage;
                shell.value = Mathf.Clamp(shell.value, 0f, 9999999f);
            }

            return damageLeft;
        }

        public void Remove(float value)
        {
            // Only the damage the shells did not absorb reaches health, and listeners are notified
            // even when shells took all of it.
            Attribute.Remove(DamageShell(value));
            CallEvents();
        }

        public void CallEvents()
        {
            try
            {
                // Subscriber exceptions are logged here, so health changes never throw to their
                // callers.
                CallSimpleEventDelayed();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        void CallSimpleEventDelayed()
        {
            OnHealthChangeNoValues?.Invoke();
        }
        
        IEnumerator CheckIfShellChanged()
        {
            while (true)
            {
                // The 0.001 tolerance avoids events from tiny float differences. The check runs
                // every 0.5 seconds, so expirations are reported up to that late.
                if (Math.Abs(NormalizedShell - _lastShellNormalizedValue) > 0.001f)
                {
                    CallSimpleEventDelayed();
                    _lastShellNormalizedValue = NormalizedShell;
                }
                yield return new WaitForSeconds(0.5f);
            }
        }

        private void Update()
        {
            if (checkForAntiHealTalent && antiHealParticle != null)
            {
                // The particle follows the cached hasAntiHeal flag, so it changes only when Add
                // re-checks the flag.
                if (hasAntiHeal)
                {
                    if (!antiHealParticle.isPlaying)
                    {
                        antiHealParticle.Play();
                    }
                }
                else
                {
                    if (antiHealParticle.isPlaying)
                    {
                        antiHealParticle.Stop();
                    }
                }
            }
        }
    }

    public class Shell
    {
        public float value;
        public float startValue;
        public float startTime;
        public float duration;
        /// <summary>
        /// A shell counts as completed once the current time passes startTime plus duration. Value
        /// is not checked, so an emptied shell is still active until then.
        /// </summary>
        public bool Completed => (startTime + duration) < Time.time;
    }
}
