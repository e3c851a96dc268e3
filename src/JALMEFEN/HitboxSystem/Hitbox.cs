/*
 * Turns 2D trigger contacts, or direct HitHurtbox calls, into hits on Hurtbox components. Each
 * candidate passes an optional type filter and key filter, then raises detection. It is hit only
 * if it is tangible and outside the per-hurtbox cooldown. A damaging hit publishes a pooled
 * DamageAction, with the amount from an IDamageCalculator, on the ActionPipeline singleton; a
 * healing hit goes straight to Ambulance. Awake resolves the calculator and pipeline handler in
 * order: from an assigned field, then from the IoC dependencies, then from components on this
 * GameObject, then from built-in simple defaults. DamageWasApplied and DamageWasRejected are
 * public entry points that raise the matching events and feedbacks.
 */
using com.ootii.Messages;
using MoreMountains.Feedbacks;
using Dravirel.Helpers;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.Stats;
using GartaRel;
using System;
using System.Collections.Generic;
using System.Linq;
using AlmeTro.RPG;
using UnityEngine;

namespace JALMEFEN.HitboxSystem
{
    public class Hitbox : MonoBehaviour
    {
        public bool affectedByNegationZone = true;
        public GameObject Owner;
        public HitboxDetectionType detectionType;
        /// <summary>
        /// Used as the action alias, the healing source, the PK of the default handler, and the key
        /// for damage tracking in DamageWasApplied.
        /// </summary>
        public string alias;

        /// <summary>
        /// Can be raised several times for the same hurtbox, since detection happens before the hit cache check.
        /// </summary>
        public event HitboxEventHandler OnDetectHurtbox;

        /// <summary>
        /// Raised after a damage action is published; healing hits never raise it.
        /// </summary>
        public event HitboxEventHandler OnSendDamageToHurtbox;
        public event HitboxEventHandlerWithDamage OnDamageApplied;
        public event HitboxEventHandlerWithDamage OnDamageRejected;

        public HitboxElement element;

        public HitboxFaction faction;
        public HitboxFaction secondaryFaction;

        public HitboxFamily family;

        /// <summary>
        /// Overwritten in Awake with a unique runtime number, so any inspector value is lost. It
        /// becomes the SK of the default handler and the hitboxId of cache entries.
        /// </summary>
        public int id = 0;
        /// <summary>
        /// Input to the damage calculator; on a healing hitbox it is the exact amount passed to
        /// DealHealing.
        /// </summary>
        public float baseDamage = 0f;
        /// <summary>
        /// Checked only in OnTriggerEnter2D; a direct HitHurtbox call is not gated by it.
        /// </summary>
        public bool isActive = true;
        public bool useHitCache = true;
        public bool isHealingHitbox = false;
        /// <summary>
        /// If left unassigned, Awake looks for an IoC component on this GameObject.
        /// </summary>
        public IoC dependencies;
        /// <summary>
        /// Maps each hurtbox id to its latest hit time, with one entry per hurtbox;
        /// CanHitThisHurtbox reads it to enforce the cooldown.
        /// </summary>
        private Dictionary<int, HitCache> _hitCache = new();

        //Handlers
        private IDamageCalculator _damageCalculator;

        /// <summary>
        /// Passed to every DamageAction as this hitbox's handler; if still null, Awake resolves it
        /// through the fallback chain.
        /// </summary>
        public IActionPipelineHandler _damageActionHandler;

        //Aux use of common use cases
        public bool enableTypeFilter = false;

        /// <summary>
        /// When true, the hurtbox must share at least one non-empty key with this hitbox's keys
        /// list.
        /// </summary>
        public bool enableKeyFilter = false;

        /// <summary>
        /// Seeded in Awake with five prebuilt actions, with CreateDamageAction passed as the
        /// factory.
        /// </summary>
        private ActionPool<DamageAction> _damageActionPool;

        public MMFeedbacks onDetectHurtboxFeedback;
        public MMFeedbacks onSendDamageToHurtboxFeedback;
        public MMFeedbacks onDamageAppliedFeedback;
        public MMFeedbacks onDamageRejectedFeedback;

        private Collider2D _collider;
        public bool disableOnStartup = false;

        public List<string> keys = new List<string>();

        /// <summary>
        /// When false, a calculator in the IoC container is skipped, and a component on this
        /// GameObject or the simple default is used instead.
        /// </summary>
        public bool searchForDamageCalculatorOnDependenciesComponent = true;

        /// <summary>
        /// Time in which the hitbox will ignore a hurtbox that has already been hit. 
        /// </summary>
        public float afterHitHurtboxToleranceTime = 0.09f;

        void Awake()
        {
            _collider = GetComponent<Collider2D>();
            // Must come before CreateDefaultDependencies, which builds the default handler's SK
            // from this id.
            id = AutoIncrement.GetUniqueRuntimeNumber();

            SetupDamageActionPooling();

            if (Owner == null)
            {
                // Calculators read Stats from Owner and DamageWasApplied checks it for Hero, so it
                // must never stay null.
                Owner = gameObject;
            }

            if (dependencies == null)
            {
                dependencies = GetComponent<IoC>();
            }

            if (dependencies == null)
            {
                // No container, so only components on this object or the built-in defaults can
                // supply the handler and calculator.
                CreateDefaultDependencies();
            }
            else
            {
                //This bit of code tries to find the both instances on the local IoC container.
                if (_damageActionHandler == null)
                {
                    _damageActionHandler = dependencies.GetObject<IActionPipelineHandler>();
                }

                if (_damageCalculator == null && searchForDamageCalculatorOnDependenciesComponent)
                {
                    _damageCalculator = dependencies.GetObject<IDamageCalculator>();
                }

                //Fall back to the handlers on this object or the defaults
                CreateDefaultDependencies();
            }

            // Runs after the dependencies are resolved; it turns off both isActive and the
            // collider.
            if (disableOnStartup)
            {
                DisableHitbox();
            }
        }

        /// <summary>
        /// Fills only the slots that are still null: first from components on this GameObject, then
        /// with new simple instances. A subclass can override it to supply other defaults.
        /// </summary>
        protected virtual void CreateDefaultDependencies()
        {
            if (_damageActionHandler == null) _damageActionHandler = GetComponent<IActionPipelineHandler>();
            if (_damageCalculator == null) _damageCalculator = GetComponent<IDamageCalculator>();

            if (_damageActionHandler == null)
            {
                _damageActionHandler = new SimpleDamageActionHandler(alias, $"{id}");
            }

            if (_damageCalculator == null)
            {
                _damageCalculator = new SimpleHitboxDamageCalculator();
            }
        }

        List<DamageAction> _tempDamageActionList = new();

        protected virtual void SetupDamageActionPooling()
        {
            for (int i = 0; i < 5; i++)
            {
                _tempDamageActionList.Add(new DamageAction());
            }

            _damageActionPool = new ActionPool<DamageAction>(_tempDamageActionList, CreateDamageAction);
        }

        public DamageAction CreateDamageAction()
        {
            return new DamageAction();
        }

        /// <summary>
        /// Colliders without a Hurtbox give null, which HitHurtbox ignores.
        /// </summary>
        void OnTriggerEnter2D(Collider2D collision)
        {
            if (!isActive) return;
            var hurtbox = collision.GetComponent<Hurtbox>();
            HitHurtbox(hurtbox);
        }

        /// <summary>
        /// Filters run first, then detection, then the hit check. Detection therefore fires on
        /// every contact that passes the filters, even while the hurtbox is intangible or still on
        /// cooldown. Example: with the key filter on, a contact 0.05 s after a hit raises
        /// OnDetectHurtbox but publishes no damage.
        /// </summary>
        public void HitHurtbox(Hurtbox hurtbox)
        {
            if (hurtbox != null)
            {
                if (enableTypeFilter && !TypeFilter(hurtbox)) return;

                if (FilteredOnKeys(hurtbox))
                {
                    ExecuteDetectionLogic(hurtbox);
                    if (CanHitThisHurtbox(hurtbox))
                    {
                        if (!isHealingHitbox)
                        {
                            ExecuteDamageLogic(hurtbox);
                        }
                        else
                        {
                            ExecuteHealLogic(hurtbox);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The hit time is cached before the action is published. Callers in this class always use
        /// the default addHitOnCache of true.
        /// </summary>
        private void ExecuteDamageLogic(Hurtbox hurtbox, bool addHitOnCache = true)
        {
            if (addHitOnCache)
            {
                AddHurtboxToCache(hurtbox);
            }

            PublishActionOnPipeline(hurtbox);
            OnSendDamageToHurtbox?.Invoke(this, hurtbox);
            if (onSendDamageToHurtboxFeedback != null)
            {
                onSendDamageToHurtboxFeedback.PlayFeedbacks();
            }
        }

        private void ExecuteHealLogic(Hurtbox hurtbox, bool addHitOnCache = true)
        {
            if (addHitOnCache)
            {
                AddHurtboxToCache(hurtbox);
            }

            // Healing skips the calculator, the pipeline, OnSendDamageToHurtbox and its feedback;
            // baseDamage is passed as-is, from Owner to the hurtbox's Owner.
            Ambulance.Instance.DealHealing(baseDamage, alias, Owner.gameObject, hurtbox.Owner, true, false);
        }

        private void ExecuteDetectionLogic(Hurtbox hurtbox)
        {
            OnDetectHurtbox?.Invoke(this, hurtbox);
            if (onDetectHurtboxFeedback != null)
            {
                onDetectHurtboxFeedback.PlayFeedbacks();
            }

            // The hurtbox hears of every detection, before it is checked for intangibility or
            // cooldown.
            hurtbox.HitboxDetection(this);
        }

        protected virtual void PublishActionOnPipeline(Hurtbox hurtbox)
        {
            // Taken from the pool so each hit does not allocate a new action.
            var action = _damageActionPool.GetInstance();
            // Item1 is the final amount and Item2 the critical flag; both go into the action with
            // this hitbox's handler as emitter and the hurtbox's damageHandler as receiver.
            var calculatedData = _damageCalculator.CalculateDamage(this, hurtbox, baseDamage);
            action.Setup(alias, id, _damageActionHandler, hurtbox.damageHandler, calculatedData.Item1, this, hurtbox, calculatedData.Item2);
            ActionPipeline.Instance.DeclareMessage(action);
        }

        /// <summary>
        /// When the last hit cache is less than this tolerance, this hitbox is not able to hit this hurtbox again.
        /// </summary>
        /// <param name="hurtbox"></param>
        /// <returns></returns>
        bool CanHitThisHurtbox(Hurtbox hurtbox)
        {
            if (hurtbox.intangible) return false;
            // Example: last hit at 4.00 with tolerance 0.09 gives 4.09 <= Time.time, so a hit at
            // 4.05 is refused and one at 4.10 is allowed. A hurtbox with no entry is always
            // allowed.
            return !_hitCache.ContainsKey(hurtbox.id) || _hitCache[hurtbox.id].hitAt + afterHitHurtboxToleranceTime <= Time.time;
        }

        protected virtual bool FilteredOnKeys(Hurtbox hurtbox)
        {
            if (enableKeyFilter)
            {
                // Example: keys ["Slime"] against hurtbox keys ["", "Slime"] skips the empty key
                // and returns true. A hurtbox with no keys fails while the filter is on.
                for(int i = 0; i < hurtbox.keys.Count; i++)
                {
                    var hurtboxKey = hurtbox.keys[i];
                    if (string.IsNullOrEmpty(hurtboxKey)) continue;
                    if (keys.Contains(hurtboxKey)) return true;
                }

                return false;
            }
            return true;
        }

        void AddHurtboxToCache(Hurtbox hurtbox)
        {
            // Removing and re-adding keeps exactly one entry per hurtbox, holding the latest time.
            if (_hitCache.ContainsKey(hurtbox.id))
            {
                _hitCache.Remove(hurtbox.id);
            }

            _hitCache.Add(hurtbox.id, new HitCache() { hurtboxId = hurtbox.id, hitboxId = id, hitAt = Time.time });
        }

        /// <summary>
        /// Replaces whatever Awake resolved; it applies from the next published action.
        /// </summary>
        public virtual void InjectDamageCalculator(IDamageCalculator calculator)
        {
            _damageCalculator = calculator;
        }

        public virtual void InjectActionHandler(IActionPipelineHandler handler)
        {
            _damageActionHandler = handler;
        }

        public virtual void DamageWasApplied(Hurtbox hurtbox, float amount)
        {
            // Damage is tracked under alias only when Owner carries a Hero component.
            if (Owner.GetComponent<Hero>() != null)
            {
                ScarletTracker.Instance.TrackDamage(alias, amount);
            }

            OnDamageApplied?.Invoke(this, hurtbox, amount);
            if (onDamageAppliedFeedback != null)
            {
                onDamageAppliedFeedback.PlayFeedbacks();
            }
        }

        public virtual void DamageWasRejected(Hurtbox hurtbox, float amount)
        {
            OnDamageRejected?.Invoke(this, hurtbox, amount);
            if (onDamageRejectedFeedback != null)
            {
                onDamageRejectedFeedback.PlayFeedbacks();
            }
        }

        protected virtual bool TypeFilter(Hurtbox hurtbox)
        {
            return (object)hurtbox != null;
        }

        public virtual void EnableHitbox()
        {
            isActive = true;
            if (_collider != null)
            {
                _collider.enabled = true;
            }
        }

        public virtual void DisableHitbox()
        {
            isActive = false;
            if (_collider != null)
            {
                _collider.enabled = false;
            }
        }

        /// <summary>
        /// Stops trigger contacts but leaves isActive true, unlike DisableHitbox.
        /// </summary>
        public virtual void DisableCollider()
        {
            if (_collider != null)
            {
                _collider.enabled = false;
            }
        }

        Vector3 lastNegationCheckOrigin;
        Vector3 lastNegationCheckTarget;
        Vector3 lastNegationCheckField;
    }
}
