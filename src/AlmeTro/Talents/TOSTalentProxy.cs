/*
 * Connects a character's hitboxes, hurtbox, health, dash, gift, racial and simulator handlers to
 * talent listeners. Each source gets its own TalentActionHandler. A Register method subscribes one
 * Call method to that handler's five lifecycle events, and the Call method re-raises the payload
 * through a private event with this proxy filled in. Talents subscribe to those events with
 * AddListener, keyed by TriggerType. Awake builds the gift and racial handlers. Start waits one
 * frame before wiring the rest. The SimpleCall methods raise events directly from a
 * PipelinelessRawDataAction.
 */
using System.Collections;
using System.Collections.Generic;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using TalvoNo;
using GartaRel;
using AlmeTro.ActionPipelineActions;
using AlmeTro.RPG;
using UnityEngine;
using ActionPipelineActions = AlmeTro.ActionPipelineActions;

namespace AlmeTro.Talents
{
    public class TOSTalentProxy : TalentProxy
    {
        /// <summary>
        /// All three are optional. Start creates and hooks a handler only for those that are
        /// assigned, that is, non-null.
        /// </summary>
        public ImpactSimulator impactMock;
        public Simulators.EnterSimulator enterMock;
        public Simulators.ClearSimulator clearMock;

        /// <summary>
        /// Looked up on this GameObject by Start after its one-frame wait, so both are null until
        /// then.
        /// </summary>
        private Hurtbox _hurtbox;
        private Health _health;

        /// <summary>
        /// Hitboxes whose handlers feed CallOnHit. RegisterHitbox adds to it, UnregisterHitbox
        /// removes by id, and Start rewires every entry present when it runs.
        /// </summary>
        public List<Hitbox> hitboxes = new List<Hitbox>();

        /// <summary>
        /// Built in Awake, so these exist before Start and can be handed to gift and racial actions
        /// early. Start later hooks all four. The two handlers of each pair differ only in their
        /// second key.
        /// </summary>
        public TalentActionHandler giftActionHandler;
        public TalentActionHandler giftActionHandlerReceiver;

        public TalentActionHandler racialActionHandler;
        public TalentActionHandler racialActionHandlerReceiver;

        /// <summary>
        /// Listener lists, one per trigger. Each Call or SimpleCall method raises exactly one of
        /// them. An event with no listeners is null, and the ?.Invoke calls then do nothing.
        /// </summary>
        event TalentProxyEvent _onAttack;
        event TalentProxyEvent _onHit;
        event TalentProxyEvent _onTakeDamage;
        event TalentProxyEvent _onDeath;
        event TalentProxyEvent _onCast;
        event TalentProxyEvent _onImpact;
        event TalentProxyEvent _onEnter;
        event TalentProxyEvent _onClear;
        event TalentProxyEvent _onGift;
        event TalentProxyEvent _onDash;
        event TalentProxyEvent _onRacial;
        event TalentProxyEvent _onReceiveHealing;
        event TalentProxyEvent _onDealHealing;
        event TalentProxyEvent _onShell;
        event TalentProxyEvent _onShellEnd;
        event TalentProxyEvent _onAddFolower;
        event TalentProxyEvent _onRemoveFollower;
        void Awake()
        {
            giftActionHandler = new TalentActionHandler("gift", "sender");
            giftActionHandlerReceiver = new TalentActionHandler("gift", "receiver");
            
            racialActionHandler = new TalentActionHandler("racial", "sender");
            racialActionHandlerReceiver = new TalentActionHandler("racial", "receiver");
        }

        /// <summary>
        /// Appends ev to the event chosen by trigger. C# multicast delegates keep duplicates, so
        /// adding the same delegate twice makes it run twice per raise. OnEcho is accepted without
        /// being stored, so it neither throws nor is ever raised. Any trigger not listed throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override void AddListener(TriggerType trigger, TalentProxyEvent ev)
        {
            switch (trigger)
            {
                case TriggerType.OnHit:
                    _onHit += ev;
                    break;
                case TriggerType.OnAttack:
                    _onAttack += ev;
                    break;
                case TriggerType.OnDeath:
                    _onDeath += ev;
                    break;
                case TriggerType.OnTakeDamage:
                    _onTakeDamage += ev;
                    break;
                case TriggerType.OnEcho:
                    break;
                case TriggerType.OnDash:
                    _onDash += ev;
                    break;
                case TriggerType.OnGift:
                    _onGift += ev;
                    break;
                case TriggerType.OnAddFollower:
                    _onAddFolower += ev;
                    break;
                case TriggerType.OnReceiveHealing:
                    _onReceiveHealing += ev;
                    break;
                case TriggerType.OnDealHealing:
                    _onDealHealing += ev;
                    break;
                case TriggerType.OnShell:
                    _onShell +=ev;
                    break;
                case TriggerType.OnShellEnd:
                    _onShellEnd +=ev;
                    break;
				case TriggerType.OnRemoveFollower:
                    _onRemoveFollower +=ev;
                    break;
				default:
					throw new System.ArgumentOutOfRangeException(nameof (trigger), (object) trigger, (string) null);
            }
        }

        /// <summary>
        /// Mirrors AddListener. Removing a delegate that was never added leaves the event
        /// unchanged. Removing a duplicated one drops only its last occurrence, so an ev added
        /// twice needs two removals.
        /// </summary>
        public override void RemoveListener(TriggerType trigger, TalentProxyEvent ev)
        {
            switch (trigger)
            {
                case TriggerType.OnHit:
                    _onHit -= ev;
                    break;
                case TriggerType.OnAttack:
                    _onAttack -= ev;
                    break;
                case TriggerType.OnDeath:
                    _onDeath -= ev;
                    break;
                case TriggerType.OnTakeDamage:
                    _onTakeDamage -= ev;
                    break;
                case TriggerType.OnEcho:
                    break;
                case TriggerType.OnDash:
                    _onDash -= ev;
                    break;
                case TriggerType.OnGift:
                    _onGift -= ev;
                    break;
                case TriggerType.OnAddFollower:
                    _onAddFolower -= ev;
                    break;
                case TriggerType.OnReceiveHealing:
                    _onReceiveHealing -= ev;
                    break;
                case TriggerType.OnDealHealing:
                    _onDealHealing -= ev;
                    break;
                case TriggerType.OnShell:
                    _onShell -=ev;
                    break;
                case TriggerType.OnShellEnd:
                    _onShellEnd -=ev;
                    break;
				case TriggerType.OnRemoveFollower:
                    _onRemoveFollower -=ev;
                    break;
				default:
					throw new System.ArgumentOutOfRangeException(nameof (trigger), (object) trigger, (string) null);
            }
        }

        /// <summary>
        /// Builds a fresh handler with the given keys, wired to CallOnHit on all five stages. The
        /// proxy keeps no reference to it, so the caller owns it.
        /// </summary>
        public IActionPipelineHandler BuildPipelineHandler(string pk, string sk)
        {
            var h = new TalentActionHandler(pk, sk);
            RegisterHitboxHooks(h);
            return h;
        }

        /// <summary>
        /// Claims the hitbox for this object: sets its Owner, injects a new handler keyed by alias
        /// and id, sets the damage calculator, hooks the handler to CallOnHit, and lists the
        /// hitbox. The cast relies on InjectActionHandler leaving the injected TalentActionHandler
        /// in _damageActionHandler.
        /// </summary>
        public void RegisterHitbox(Hitbox hitbox)
        {
            hitbox.Owner = gameObject;
            hitbox.InjectActionHandler(new TalentActionHandler(hitbox.alias, hitbox.id.ToString()));
            hitbox.InjectDamageCalculator(new AlmeTro.RPG.TOSDamageCalculator());
            RegisterHitboxHooks((TalentActionHandler) hitbox._damageActionHandler);
            this.hitboxes.Add(hitbox);
        }

        /// <summary>
        /// A null argument is ignored. The hitbox gets a SimpleDamageActionHandler, which is never
        /// hooked here, so it stops reaching CallOnHit. Every listed entry with the same id is
        /// removed. Owner and the damage calculator are left as they were.
        /// </summary>
        public void UnregisterHitbox(Hitbox hitbox)
        {
            if (hitbox != null)
            {
                hitbox.InjectActionHandler(new SimpleDamageActionHandler(hitbox.alias, hitbox.id.ToString()));
                hitboxes.RemoveAll(h => h.id == hitbox.id);
            }
        }

        public IEnumerator Start()
        {
            // Returning IEnumerator makes Start a coroutine, and yielding null resumes it on the
            // next frame. The lookups below therefore run after every Awake and Start of the first
            // frame, once other components have had a chance to add themselves.
            yield return null;
            _health = GetComponent<Health>();
            _hurtbox = GetComponent<Hurtbox>();
            _hurtbox.InjectActionHandle(new TalentActionHandler(_hurtbox.alias, _hurtbox.id.ToString()));
            // Every hitbox listed at this point gets a new handler and calculator, replacing any
            // that RegisterHitbox injected, along with that handler's hooks. Hitboxes registered
            // later go through RegisterHitbox alone.
            foreach (var h in hitboxes)
            {
                h.InjectActionHandler(new TalentActionHandler(h.alias, h.id.ToString()));
                h.InjectDamageCalculator(new AlmeTro.RPG.TOSDamageCalculator());
                RegisterHitboxHooks((TalentActionHandler) h._damageActionHandler);
            }
            
            // The hurtbox handler feeds CallOnTakeDamage, while hitbox handlers feed CallOnHit.
            RegisterHurtboxHooks((TalentActionHandler) _hurtbox.damageHandler);
            
            // Health gets two separate handlers, emitter and receiver. Both are routed to
            // CallOnDeath, so listeners get death payloads from either one.
            _health.emitter = new TalentActionHandler("death", "death");
            _health.receiver = new TalentActionHandler("death", "death");
            RegisterDeathHooks(_health.emitter);
            RegisterDeathHooks(_health.receiver);
            
            // Dash hooks are added only when this object carries a ScarletController. The handler
            // itself comes from the static Instance, not from this object's component.
            if (gameObject.GetComponent<ScarletController>() != null)
            {
                RegisterDashHooks(ScarletController.Instance.TalentActionHandler);
            }
            
            // These four were built in Awake, so they are hooked here without being replaced.
            RegisterRacialHooks(racialActionHandler);
            RegisterRacialHooks(racialActionHandlerReceiver);
            RegisterGiftHooks(giftActionHandler);
            RegisterGiftHooks(giftActionHandlerReceiver);

            // Each assigned simulator gets a new handler, replacing any it had before, hooked to
            // its own Call method.
            if (impactMock != null)
            {
                impactMock.talentActionHandler = new TalentActionHandler("impact", "fodase");
                RegisterImpactHooks(impactMock.talentActionHandler);
            }

            if (enterMock != null)
            {
                enterMock.talentActionHandler = new TalentActionHandler("enterchamber", "wateva");
                RegisterEnterHooks(enterMock.talentActionHandler);
            }

            if (clearMock != null)
            {
                clearMock.talentActionHandler = new TalentActionHandler("clearchamber", "sla");
                RegisterClearHooks(clearMock.talentActionHandler);
            }
        }

        /// <summary>
        /// Each Register method subscribes one Call method to all five lifecycle events of a
        /// handler. A single action passing through every stage can therefore reach listeners up to
        /// five times, and listeners must check payload.hook to act only once. Registering the same
        /// handler twice doubles every delivery.
        /// </summary>
        void RegisterCastHooks(TalentActionHandler vigia)
        {
            vigia.OnCancelActionEvent += CallOnCast;
            vigia.OnCompleteActionEvent += CallOnCast;
            vigia.OnPostPublishActionEvent += CallOnCast;
            vigia.OnPreExecuteActionEvent += CallOnCast;
            vigia.OnPublishActionEvent += CallOnCast;
        }
        void RegisterDeathHooks(TalentActionHandler vigia)
        {
            vigia.OnCancelActionEvent += CallOnDeath;
            vigia.OnCompleteActionEvent += CallOnDeath;
            vigia.OnPostPublishActionEvent += CallOnDeath;
            vigia.OnPreExecuteActionEvent += CallOnDeath;
            vigia.OnPublishActionEvent += CallOnDeath;
        }

        void RegisterImpactHooks(TalentActionHandler vigia)
        {
            vigia.OnCancelActionEvent += CallOnImpact;
            vigia.OnCompleteActionEvent += CallOnImpact;
            vigia.OnPostPublishActionEvent += CallOnImpact;
            vigia.OnPreExecuteActionEvent += CallOnImpact;
            vigia.OnPublishActionEvent += CallOnImpact;

        }

        void RegisterHurtboxHooks(TalentActionHandler vigia)
        {
            vigia.OnCancelActionEvent += CallOnTakeDamage;
            vigia.OnCompleteActionEvent += CallOnTakeDamage;
            vigia.OnPostPublishActionEvent += CallOnTakeDamage;
            vigia.OnPreExecuteActionEvent += CallOnTakeDamage;
            vigia.OnPublishActionEvent += CallOnTakeDamage;
        }

        void RegisterHitboxHooks(TalentActionHandler vigia)
        {
            vigia.OnCancelActionEvent += CallOnHit;
            vigia.OnCompleteActionEvent += CallOnHit;
            vigia.OnPostPublishActionEvent += CallOnHit;
            vigia.OnPreExecuteActionEvent += CallOnHit;
            vigia.OnPublishActionEvent += CallOnHit;
        }
        void RegisterClearHooks(TalentActionHandler vigia)
        {
            vigia.OnCancelActionEvent += CallOnClear;
            vigia.OnCompleteActionEvent += CallOnClear;
            vigia.OnPostPublishActionEvent += CallOnClear;
            vigia.OnPreExecuteActionEvent += CallOnClear;
            vigia.OnPublishActionEvent += CallOnClear;
        }
        void RegisterEnterHooks(TalentActionHandler vigia)
        {
            vigia.OnCancelActionEvent += CallOnEnter;
            vigia.OnCompleteActionEvent += CallOnEnter;
            vigia.OnPostPublishActionEvent += CallOnEnter;
            vigia.OnPreExecuteActionEvent += CallOnEnter;
            vigia.OnPublishActionEvent += CallOnEnter;
        }
        void RegisterRacialHooks(TalentActionHandler vigia)
        {
            vigia.OnCancelActionEvent += CallOnRacial;
            vigia.OnCompleteActionEvent += CallOnRacial;
            vigia.OnPostPublishActionEvent += CallOnRacial;
            vigia.OnPreExecuteActionEvent += CallOnRacial;
            vigia.OnPublishActionEvent += CallOnRacial;
        }
        void RegisterGiftHooks(TalentActionHandler vigia)
        {
            vigia.OnCancelActionEvent += CallOnGift;
            vigia.OnCompleteActionEvent += CallOnGift;
            vigia.OnPostPublishActionEvent += CallOnGift;
            vigia.OnPreExecuteActionEvent += CallOnGift;
            vigia.OnPublishActionEvent += CallOnGift;
        }
        void RegisterDashHooks(TalentActionHandler vigia)
        {
            vigia.OnCancelActionEvent += CallOnDash;
            vigia.OnCompleteActionEvent += CallOnDash;
            vigia.OnPostPublishActionEvent += CallOnDash;
            vigia.OnPreExecuteActionEvent += CallOnDash;
            vigia.OnPublishActionEvent += CallOnDash;
        }

        /// <summary>
        /// Builds a new payload that copies the action, side, handler and stage, but sets proxy to
        /// this one. Listeners always see the proxy that owns the trigger, and the incoming proxy
        /// field is dropped.
        /// </summary>
        public void CallOnTakeDamage(Payload payload)
        {
            var action = payload.action;
            var isEmitter = payload.isEmitter;
            var handler = payload.handler;
            var hook = payload.hook;
            // With no listeners, ?.Invoke skips evaluating its argument, so no payload is
            // allocated.
            _onTakeDamage?.Invoke(new Payload
            {
                action = action,
                proxy = this,
                isEmitter = isEmitter,
                handler = handler,
                hook = hook
            });
        }
        
        public void CallOnHit(Payload payload)
        {
            var action = payload.action;
            var isEmitter = payload.isEmitter;
            var handler = payload.handler;
            var hook = payload.hook;
            _onHit?.Invoke(new Payload
            {
                action = action,
                proxy = this,
                isEmitter = isEmitter,
                handler = handler,
                hook = hook
            });
        }

        public void CallOnCast(Payload payload)
        {
            // The same re-wrap as CallOnTakeDamage, written inline. The methods from here through
            // CallOnAttack differ only in which event they raise.
            _onCast?.Invoke(new Payload{action = payload.action, proxy = this, isEmitter = payload.isEmitter, handler = payload.handler, hook = payload.hook});
        }
        
        public void CallOnDeath(Payload payload)
        {
            _onDeath?.Invoke(new Payload{action = payload.action, proxy = this, isEmitter = payload.isEmitter, handler = payload.handler, hook = payload.hook});
        }
        public void CallOnGift(Payload payload)
        {
            _onGift?.Invoke(new Payload{action = payload.action, proxy = this, isEmitter = payload.isEmitter, handler = payload.handler, hook = payload.hook});
        }
        public void CallOnDash(Payload payload)
        {
            _onDash?.Invoke(new Payload{action = payload.action, proxy = this, isEmitter = payload.isEmitter, handler = payload.handler, hook = payload.hook});
        }

        public void CallOnImpact(Payload payload)
        {
            _onImpact?.Invoke(new Payload{action = payload.action, proxy = this, isEmitter = payload.isEmitter, handler = payload.handler, hook = payload.hook});
        }

        public void CallOnClear(Payload payload)
        {
            _onClear?.Invoke(new Payload{action = payload.action, proxy = this, isEmitter = payload.isEmitter, handler = payload.handler, hook = payload.hook});
        }

        public void CallOnRacial(Payload payload)
        {
            _onClear?.Invoke(new Payload{action = payload.action, proxy = this, isEmitter = payload.isEmitter, handler = payload.handler, hook = payload.hook});
        }

        public void CallOnEnter(Payload payload)
        {
            _onEnter?.Invoke(new Payload{action = payload.action, proxy = this, isEmitter = payload.isEmitter, handler = payload.handler, hook = payload.hook});
        }

        public void CallOnAttack(Payload payload)
        {
            _onAttack?.Invoke(new Payload{action = payload.action, proxy = this, isEmitter = payload.isEmitter, handler = payload.handler, hook = payload.hook});
        }

        /// <summary>
        /// Raises the receive-healing event without any pipeline. The raw action becomes
        /// payload.action, isEmitter is fixed to true and hook to OnPublish. Listeners filtering
        /// for any other stage never match these calls. A new handler keyed SHELL is built only on
        /// raises that have listeners, because ?.Invoke skips its argument otherwise. The
        /// SimpleCall methods below follow the same shape.
        /// </summary>
        public void SimpleCallOnPostReceiveHealing(PipelinelessRawDataAction rawAction)
        {
            _onReceiveHealing?.Invoke(new Payload(){
                action = rawAction,
                proxy = this,
                isEmitter = true,
                handler = new TalentActionHandler("SHELL","SHELL"),
                hook = LifeCycleHook.OnPublish
            });
        }

        public void SimpleCallOnPostDealHealing(PipelinelessRawDataAction rawAction)
        {
            _onDealHealing?.Invoke(new Payload(){
                action = rawAction,
                proxy = this,
                isEmitter = true,
                handler = new TalentActionHandler("SHELL","SHELL"),
                hook = LifeCycleHook.OnPublish
            });
        }

        public void SimpleCallOnPostShell(PipelinelessRawDataAction rawAction)
        {
            _onShell?.Invoke(new Payload(){
                action = rawAction,
                proxy = this,
                isEmitter = true,
                handler = new TalentActionHandler("SHELL","SHELL"),
                hook = LifeCycleHook.OnPublish
            });
        }
        
        public void SimpleCallOnPostShellEnd(PipelinelessRawDataAction rawAction)
        {
            _onShellEnd?.Invoke(new Payload(){
                action = rawAction,
                proxy = this,
                isEmitter = true,
                handler = new TalentActionHandler("SHELL","SHELL"),
                hook = LifeCycleHook.OnPublish
            });
        }

        public void SimpleCallOnPostAddFollower(PipelinelessRawDataAction rawAction)
        {
            _onAddFolower?.Invoke(new Payload(){
                action = rawAction,
                proxy = this,
                isEmitter = true,
                handler = new TalentActionHandler("SHELL","SHELL"),
                hook = LifeCycleHook.OnPublish
            });
        }
		
 		/// <summary>
 		/// Raises the remove-follower event in the same way as the other SimpleCall methods.
 		/// </summary>
 		public void SimpleCallOnRemoveFollower(PipelinelessRawDataAction rawAction)
        {
            _onRemoveFollower?.Invoke(new Payload(){
                action = rawAction,
                proxy = this,
                isEmitter = true,
                handler = new TalentActionHandler("SHELL","SHELL"),
                hook = LifeCycleHook.OnPublish
            });
        }
    }
}
