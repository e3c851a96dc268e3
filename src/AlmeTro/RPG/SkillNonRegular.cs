/*
 * Runs a talent skill whose stats change with the talent's level. A list of NonRegularSkill
 * entries, indexed by the talent's level, supplies the prefab, data, damage, cooldown, knockback
 * and localized description for each level. Setup creates the skill prefab under the owner proxy,
 * and each level increment unloads it, reloads it and applies that level's overrides. Casting
 * comes from a basic-attack message, an echoed message, the action pipeline, a cooldown timer
 * polled every frame, or, when no trigger flag is set, a repeating 0.1 s invoke. CastRoutine then
 * launches the skill according to the aim type. The file also defines the per-level entry, a
 * placeholder substitution, and an action that changes the hero's special value.
 */
using System;
using System.Collections.Generic;
using com.ootii.Messages;
using Dravirel.Helpers;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.Audio;
using JALMEFEN.Input;
using JALMEFEN.Language;
using JALMEFEN.Math;
using JALMEFEN.Skills;
using JALMEFEN.SpacialOrientation;
using TalvoNo;
using UnityEngine;
using UnityEngine.InputSystem;
using GartaRel;
using AlmeTro.ActionPipelineActions;
using AlmeTro.Movement;

namespace AlmeTro.RPG
{
    /// <summary>
    /// The live instance sits in skill and the active level entry in currentMamata. LoadSkill,
    /// UnloadSkill and the two level-up methods are the only places that change skill.
    /// </summary>
    public class SkillNonRegular : TalvoNo.Action
    {
        /// <summary>
        /// Source asset for the instance. LoadSkill creates an instance only when this object has a
        /// Skill component, and a level entry with changePrefab replaces it.
        /// </summary>
        public GameObject prefab;
        public AimType aim;
        /// <summary>
        /// The four trigger flags castOnPlayerBasicAttack, manualCast, castTriggedByTalent and
        /// autoCastByCd pick how casts start. With none of them set, Setup and level-up start a
        /// repeating CastRoutine instead. The basic-attack listener is only added when manualCast
        /// is false.
        /// </summary>
        public bool castOnPlayerBasicAttack;
        public bool deathCheckBeforeCastOnTarget;
        public bool manualCast;
        /// <summary>
        /// Message name that Start subscribes to, but only when manualCast is set and the name is
        /// not blank or whitespace.
        /// </summary>
        public string echoedEvent;
        public bool castOnEchoSender;
        public bool castTriggedByTalent;
        /// <summary>
        /// When set, every unload mode destroys the old instance after 2 s, taking precedence over
        /// both the immediate and the 10 s destroy.
        /// </summary>
        public bool delayedDespawnOfOlderSkill;
        /// <summary>
        /// Makes Setup call OnLevelIncrement once for each level the talent already has.
        /// </summary>
        public bool loadLevelInformationOnInit;
        public bool isLyahPassive;

        public bool tryToGetTempTalentWhenGeneratingDescription;


        /// <summary>
        /// Polled in Update through SmartUpdate: each time the cooldown timer stops, the skill
        /// casts and the timer restarts.
        /// </summary>
        public bool autoCastByCd;
        /// <summary>
        /// Shortens the timer by the hero's SpellAcceleration stat. It is also passed as
        /// ignoreCooldown to most Launch calls, so in that mode the timer here sets the pace.
        /// </summary>
        public bool usesCDR;

        [HideInInspector]
        public float localCooldownModifier;
        /// <summary>
        /// Seconds before the first call of the repeating CastRoutine started by Setup or level-up.
        /// </summary>
        public float delayToStartCastAfterLevelUp = 2f;
        
        [Header("Scale")]
        public List<NonRegularSkill> _nonRegularSkills = new List<NonRegularSkill>();

        public Skill skill;
        public NonRegularSkill currentMamata;

        /// <summary>
        /// Compared with the active control scheme name in CastTargetAOE. Any other scheme aims at
        /// the AOE sensor's mob position instead of the mouse.
        /// </summary>
        private string scheme = "Keyboard&Mouse";

        /// <summary>
        /// Written by Setup and LoadSkill; only Setup reads it, as the number of level replays.
        /// </summary>
        private int _bufferLevel = 0;

        /// <summary>
        /// Created and first started in Start; SmartUpdate relies on IsRunning to decide when the
        /// next auto cast happens.
        /// </summary>
        public PXTimer cooldownTimerHandler;

        /// <summary>
        /// Applies the entry for the current talent level with the same steps as OnLevelIncrement,
        /// but without the base call. Start runs it when updateOnStart is set.
        /// </summary>
        public void GambiGiga()
        {
            // A level with no entry, or a null entry, returns before anything is unloaded, so the
            // current instance stays as it is.
            if (OwnerTalent.talentLevel >= _nonRegularSkills.Count)
                return;

            var currentNonRegularSkill = _nonRegularSkills[OwnerTalent.talentLevel];

            if (currentNonRegularSkill == null)
                return;

            currentMamata = currentNonRegularSkill;
            
            // A replacement prefab destroys the old instance right away (after 2 s with
            // delayedDespawnOfOlderSkill) and creates the new prefab. Each override applies only
            // when it is above zero. Example: damage 0 keeps the prefab's own damage.
            if (currentNonRegularSkill.changePrefab != null)
            {
                UnloadSkill();
                
                prefab = currentNonRegularSkill.changePrefab;
                LoadSkill();

                if (currentNonRegularSkill.damage > 0 )
                    skill.damage = currentNonRegularSkill.damage;

                // The cd override also goes into currentCd, so the next timer start uses it.
                if (currentNonRegularSkill.cd > 0)
                    currentCd = skill.cooldown = currentNonRegularSkill.cd;

                if (currentNonRegularSkill.knockback > 0)
                    skill.knockbackForce = currentNonRegularSkill.knockback;
            }
            else
            {
                // Same prefab: the old instance is kept for 10 s (2 s with
                // delayedDespawnOfOlderSkill) while a fresh copy is created and given the entry's
                // skillData.
                UnloadSkill(true);
                LoadSkill();
                skill.data = currentNonRegularSkill.skillData;

                if (currentNonRegularSkill.damage > 0 )
                    skill.damage = currentNonRegularSkill.damage;

                // Only the instance's cooldown changes here. When autoCastByCd is set,
                // TryGetCurrentCd below reads the same entry cd into currentCd.
                if (currentNonRegularSkill.cd > 0)
                    skill.cooldown = currentNonRegularSkill.cd;

                if (currentNonRegularSkill.knockback > 0)
                    skill.knockbackForce = currentNonRegularSkill.knockback;
            }

            // The repeating cast only runs when no trigger flag is set. It calls CastRoutine every
            // 0.1 s after the start delay.
            if (!castOnPlayerBasicAttack && !manualCast && !castTriggedByTalent && !autoCastByCd)
            {
                // Cancelling first keeps repeated level-ups from stacking several repeating
                // invokes.
                CancelInvoke(nameof(CastRoutine));
                InvokeRepeating(nameof(CastRoutine), delayToStartCastAfterLevelUp, 0.1f);
            }

            // Restarting the timer resets the countdown, so a level-up delays the next auto cast
            // by one full cooldown.
            if (autoCastByCd)
            {
                TryGetCurrentCd();
                StartTimerWithCDR();
            }
        }

        [Header("Cooldown Config")]
        public float currentCd;

        /// <summary>
        /// Used when no entry or prefab cooldown can be found, or when reading one throws.
        /// </summary>
        public float defaultCd = 10f;

        /// <summary>
        /// Returns the text for the level after `level` while an entry is active and a next entry
        /// exists, as an upgrade preview. Otherwise it returns the entry at `level` itself.
        /// Example: with 3 entries, level 1 gives entry 2, and level 2 falls back to entry 2.
        /// </summary>
        public string GetDescriptionAtLevel(int level)
        {
            if (currentMamata == null)
            {
                // No level applied yet: entry 0 is used, but its localization key still gets
                // `level` as the index.
                return _nonRegularSkills[0].GetDescription(level, transform.parent.GetComponent<Talent>().id);
            }
            else
            {
                if (OwnerTalent != null && level + 1 < _nonRegularSkills.Count)
                {
                    return _nonRegularSkills[level + 1].GetDescription(level + 1, OwnerTalent.id);
                }
                else
                {
                    // Both the flagged and unflagged fallbacks index _nonRegularSkills[level]. The
                    // flag only changes how the talent id is found.
                    if (tryToGetTempTalentWhenGeneratingDescription)
                    {
                        Talent tempTalent = null;
                        try
                        {
                            tempTalent = transform.parent.GetComponent<Talent>();
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e);
                        }
                        
                        // If the guarded lookup gave null, the id is read with a second, unguarded
                        // GetComponent call.
                        return
                            _nonRegularSkills[level].GetDescription(level,
                                tempTalent != null ? tempTalent.id : transform.parent.GetComponent<Talent>().id);
                    }

                    return _nonRegularSkills[level].GetDescription(level, transform.parent.GetComponent<Talent>().id);
                }
            }
        }

        /// <summary>
        /// Same preview rule as GetDescriptionAtLevel, but it uses the owner's current level.
        /// Example: at level 0 with 3 entries it shows entry 1 at index 1.
        /// </summary>
        public string Description
        {
            get
            {
                if (currentMamata == null)
                {
                    return _nonRegularSkills[0].GetDescription(0, transform.parent.GetComponent<Talent>().id);
                }
                else
                {
                    if (OwnerTalent != null && OwnerTalent.talentLevel + 1 < _nonRegularSkills.Count)
                    {
                        return _nonRegularSkills[OwnerTalent.talentLevel + 1].GetDescription(
                            OwnerTalent.talentLevel + 1, OwnerTalent.id);
                    }

                    // At the last level, the flag shows the parent talent's own level entry.
                    // Without the flag, or when that lookup fails, entry 0 at index 0 is shown.
                    if (tryToGetTempTalentWhenGeneratingDescription)
                    {
                        Talent tempTalent = null;
                        try
                        {
                            tempTalent = transform.parent.GetComponent<Talent>();
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e);
                        }
                        
                        if (tempTalent != null)
                        {
                            return _nonRegularSkills[tempTalent.talentLevel].GetDescription(tempTalent.talentLevel, tempTalent.id);
                        }
                    }

                    return _nonRegularSkills[0].GetDescription(0, transform.parent.GetComponent<Talent>().id);
                }
            }
        }


        /// <summary>
        /// The base class is disposed first. Stopping the repeating cast and destroying the
        /// instance are guarded, so a failure is only logged.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            try
            {
                CancelInvoke(nameof(CastRoutine));
                UnloadSkill();
            }
            catch (Exception exception)
            {
                Debug.LogError(exception);
            }
        }

        /// <summary>
        /// Message listeners are added here. The timer is created here too, which is why
        /// SmartUpdate can only run after Start.
        /// </summary>
        void Start()
        {
            if (castOnPlayerBasicAttack && !manualCast)
                MessageDispatcher.AddListener("PlayerBasicAttack", OnBasicAttack);

            if (manualCast && !string.IsNullOrWhiteSpace(echoedEvent))
                MessageDispatcher.AddListener(echoedEvent, OnEcho);

            cooldownTimerHandler = new PXTimer();
            // The first countdown uses whatever currentCd holds at this point. Setup's
            // TryGetCurrentCd may already have set it.
            cooldownTimerHandler.StartTimer(currentCd, true);

            if (updateOnStart)
                GambiGiga();
        }

        /// <summary>
        /// Nothing happens while the hero is dead. Otherwise it either casts at the message
        /// sender's position or runs the normal aim dispatch.
        /// </summary>
        void OnEcho(IMessage rmessage)
        {
            if (Hero.Instance.Health.isDead)
                return;

            if (castOnEchoSender)
            {
                // The sender must be a GameObject with a transform, because its transform is
                // dereferenced directly.
                var go = rmessage.Sender as GameObject;
                CastOnTransform(go.transform);
            }
            else
            {
                CastRoutine();
            }
        }

        /// <summary>
        /// Pipeline entry point. It casts only when castTriggedByTalent is set; the other trigger
        /// modes ignore pipeline actions.
        /// </summary>
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);

            if (castTriggedByTalent)
            {
                // A death action with DeathPoint aim casts at the dead unit's position and skips
                // the hero-dead check in CastRoutine, though CastDeathRoutine makes the same
                // check.
                if (action is DeathAction && aim == AimType.DeathPoint)
                {
                    var deathAction = action as DeathAction;

                    if (deathAction._health != null)
                    {
                        CastDeathRoutine(deathAction._health.transform);
                    }
                }
                else if (isLyahPassive)
                {
                    // One cast per missing tenth of max health. Example: Max 200 gives calc 20.
                    // Current 130 gives floor(6.5) = 6, and floor(200/20) = 10, so 10 - 6 = 4
                    // casts. At full health there are 0 casts.
                    var lyah = Hero.Instance.Health;

                    var calc = lyah.Attribute.Max * 0.1f;

                    var currVerificador = Mathf.FloorToInt(lyah.Attribute.Current / calc);
                    var casts = Mathf.FloorToInt(lyah.Attribute.Max / calc) - currVerificador;

                    for (int i = 0; i < casts; i++)
                    {
                        CastRoutine();
                    }
                }
                else
                {
                    CastRoutine();
                }
            }
        }

        void OnBasicAttack(IMessage rmessage)
        {
            CastRoutine();
        }

        /// <summary>
        /// Creates the prefab as a child of the owner proxy and stamps it with the talent id and
        /// the player controller as owner. Without a Skill component, skill becomes null, and the
        /// cast methods that check for null then do nothing.
        /// </summary>
        void LoadSkill()
        {
            _bufferLevel = OwnerTalent.talentLevel;

            if (prefab != null && prefab.GetComponent<Skill>() != null)
            {
                var go = Instantiate(prefab, OwnerProxy.transform);
                var skill = go.GetComponent<Skill>();
                skill.id = OwnerTalent.id;
                skill.owner = ScarletController.Instance.gameObject;
                this.skill = skill;
            }
            else
            {
                skill = null;
            }
        }

        /// <summary>
        /// Writes the faction onto the Hitbox of the prefab's own Skill prefab, so it changes the
        /// referenced asset, not the live instance. Duelist, AlchemistArmy and subtypes not listed
        /// are left as they are.
        /// </summary>
        private void SetHitboxFaction()
        {
            var talent = GetComponentInParent<Talent>();

            switch (talent.talentSubType)
            {
                case TalentSubtype.Duelist:
                    break;
                case TalentSubtype.Smith:
                    prefab.GetComponent<Skill>().prefab.GetComponent<JALMEFEN.HitboxSystem.Hitbox>().faction =
                        JALMEFEN.HitboxSystem.HitboxFaction.Smith;
                    break;
                case TalentSubtype.Templar:
                    prefab.GetComponent<Skill>().prefab.GetComponent<JALMEFEN.HitboxSystem.Hitbox>().faction =
                        JALMEFEN.HitboxSystem.HitboxFaction.Templar;
                    break;
                case TalentSubtype.Priest:
                    prefab.GetComponent<Skill>().prefab.GetComponent<JALMEFEN.HitboxSystem.Hitbox>().faction =
                        JALMEFEN.HitboxSystem.HitboxFaction.Priest;
                    break;
                case TalentSubtype.Elementalist:
                    prefab.GetComponent<Skill>().prefab.GetComponent<JALMEFEN.HitboxSystem.Hitbox>().faction =
                        JALMEFEN.HitboxSystem.HitboxFaction.Elementalist;
                    break;
                case TalentSubtype.Necromancer:
                    prefab.GetComponent<Skill>().prefab.GetComponent<JALMEFEN.HitboxSystem.Hitbox>().faction =
                        JALMEFEN.HitboxSystem.HitboxFaction.Necromancer;
                    break;
                case TalentSubtype.Paladin:
                    prefab.GetComponent<Skill>().prefab.GetComponent<JALMEFEN.HitboxSystem.Hitbox>().faction =
                        JALMEFEN.HitboxSystem.HitboxFaction.Paladin;
                    break;
                case TalentSubtype.Bloodmancer:
                    prefab.GetComponent<Skill>().prefab.GetComponent<JALMEFEN.HitboxSystem.Hitbox>().faction =
                        JALMEFEN.HitboxSystem.HitboxFaction.Bloodmancer;
                    break;
                case TalentSubtype.Engineer:
                    prefab.GetComponent<Skill>().prefab.GetComponent<JALMEFEN.HitboxSystem.Hitbox>().faction =
                        JALMEFEN.HitboxSystem.HitboxFaction.Engineer;
                    break;
                case TalentSubtype.AlchemistArmy:
                    break;
                case TalentSubtype.Alchemist:
                    prefab.GetComponent<Skill>().prefab.GetComponent<JALMEFEN.HitboxSystem.Hitbox>().faction =
                        JALMEFEN.HitboxSystem.HitboxFaction.Alchemist;
                    break;
            }
        }

        /// <summary>
        /// Three modes: delayedDespawnOfOlderSkill destroys after 2 s, delayed destroys after 10 s,
        /// and both clear the reference. The default destroys at the end of the frame but keeps the
        /// reference, which the next LoadSkill then overwrites.
        /// </summary>
        void UnloadSkill(bool delayed = false)
        {
            if (skill != null)
            {
                if (delayedDespawnOfOlderSkill)
                {
                    Destroy(skill.gameObject, 2f);
                    skill = null;
                }
                else if (delayed)
                {
                    Destroy(skill.gameObject, 10f);
                    skill = null;
                }
                else
                {
                    Destroy(skill.gameObject);
                }
            }
        }

        public bool updateOnStart;

        void Update()
        {
            SmartUpdate();
        }

        /// <summary>
        /// One cast per finished countdown: refresh the cooldown, restart the timer, then cast. If
        /// the cast fails, the timer still runs.
        /// </summary>
        void SmartUpdate()
        {
            if (autoCastByCd && !cooldownTimerHandler.IsRunning)
            {
                TryGetCurrentCd();
                StartTimerWithCDR();

                CastRoutine();
            }
        }

        /// <summary>
        /// Takes the cooldown from the level entry first, then from the prefab's Skill, then from
        /// defaultCd. Any exception, such as a level past the list's end, falls back to defaultCd
        /// and is logged.
        /// </summary>
        void TryGetCurrentCd()
        {
            try
            {
                var current = _nonRegularSkills[OwnerTalent.talentLevel];

                if (current.cd > 0f)
                {
                    currentCd = current.cd;
                }
                else
                {
                    // Reads the prefab asset's Skill, not the live instance, so it does not see a
                    // cooldown a level entry wrote on the instance.
                    var skill = prefab.GetComponent<Skill>();

                    if (skill != null)
                    {
                        currentCd = skill.cooldown;
                    }
                    else
                    {
                        currentCd = defaultCd;
                    }
                }
            }
            catch (Exception e)
            {
                currentCd = defaultCd;
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Optional launch origin. When set, CastOwner and CastTarget use it in place of the owner
        /// proxy.
        /// </summary>
        public UnityEngine.Transform OtherCasterTransform;

        /// <summary>
        /// Starts the countdown, reduced by the hero's SpellAcceleration percentage when usesCDR is
        /// set. If the stat lookup fails, or usesCDR is off, the unreduced cooldown or defaultCd is
        /// used.
        /// </summary>
        void StartTimerWithCDR()
        {
            if (usesCDR)
            {
                try
                {
                    var sa = Hero.Instance.Stats.GetFloatStat("SpellAcceleration");

                    var currentCd = this.currentCd;

                    // Example: cooldown 10, SpellAcceleration 20 and modifier 0 give 10 - 2 + 0 =
                    // 8 s. With acceleration 90 the result is 1, which the clamp raises to 1.25.
                    var value = currentCd - currentCd * (sa.Current / 100f) + localCooldownModifier;
                    
                    // The clamp also covers a currentCd of 0: the result becomes the modifier,
                    // held to at least 1.25 s.
                    value = Mathf.Clamp(value, 1.25f, 100f);
                    
                    cooldownTimerHandler.StartTimer(value, true);
                }
                catch (Exception exception)
                {
                    cooldownTimerHandler.StartTimer(currentCd > 0f ? currentCd : defaultCd, true);
                    Debug.LogError(exception);
                }
            }
            else
            {
                cooldownTimerHandler.StartTimer(currentCd > 0f ? currentCd : defaultCd, true);
            }
        }

        /// <summary>
        /// Same level-entry steps as GambiGiga, after the base class has handled the increment.
        /// </summary>
        public override void OnLevelIncrement()
        {
            base.OnLevelIncrement();

            if (OwnerTalent.talentLevel >= _nonRegularSkills.Count)
                return;

            var currentNonRegularSkill = _nonRegularSkills[OwnerTalent.talentLevel];

            if (currentNonRegularSkill == null)
                return;

            currentMamata = currentNonRegularSkill;
            
            if (currentNonRegularSkill.changePrefab != null)
            {
                UnloadSkill();

                prefab = currentNonRegularSkill.changePrefab;
                LoadSkill();

                if (currentNonRegularSkill.damage > 0)
                    skill.damage = currentNonRegularSkill.damage;

                if (currentNonRegularSkill.cd > 0) 
                    currentCd = skill.cooldown = currentNonRegularSkill.cd;

                if (currentNonRegularSkill.knockback > 0)
                    skill.knockbackForce = currentNonRegularSkill.knockback;
            }
            else
            {
                UnloadSkill(true);
                LoadSkill();
                skill.data = currentNonRegularSkill.skillData;

                if (currentNonRegularSkill.damage > 0)
                    skill.damage = currentNonRegularSkill.damage;

                if (currentNonRegularSkill.cd > 0)
                    skill.cooldown = currentNonRegularSkill.cd;

                if (currentNonRegularSkill.knockback > 0)
                    skill.knockbackForce = currentNonRegularSkill.knockback;
            }

            if (!castOnPlayerBasicAttack && !manualCast && !castTriggedByTalent && !autoCastByCd)
            {
                CancelInvoke(nameof(CastRoutine));
                InvokeRepeating(nameof(CastRoutine), delayToStartCastAfterLevelUp, 0.1f);
            }

            if (autoCastByCd)
            {
                TryGetCurrentCd();
                StartTimerWithCDR();
            }
        }
        
        /// <summary>
        /// Records the level, rebuilds the instance from the current prefab, optionally replays
        /// level-ups, and arms the trigger mode. The timer itself is started later, in Start or
        /// SmartUpdate.
        /// </summary>
        public override void Setup(Talent OwnerTalent, TalentProxy OwnerProxy)
        {
            base.Setup(OwnerTalent, OwnerProxy);
            _bufferLevel = OwnerTalent.talentLevel;

            // Load skill and set it up
            UnloadSkill();
            LoadSkill();

            if (loadLevelInformationOnInit)
            {
                // Each replay reads OwnerTalent.talentLevel, not i, so every call applies the
                // entry for the current level. One failing replay is logged and the loop goes on.
                for (var i = 0; i < _bufferLevel; i++)
                {
                    try
                    {
                        OnLevelIncrement();
                    }
                    catch (Exception exception)
                    {
                        Debug.LogError(exception);
                    }
                }
            }


            if (!castOnPlayerBasicAttack && !manualCast && !castTriggedByTalent && !autoCastByCd)
            {
                CancelInvoke(nameof(CastRoutine));
                InvokeRepeating(nameof(CastRoutine), delayToStartCastAfterLevelUp, 0.1f);
            }

            // This only loads the cooldown; the first auto cast waits for the timer Start created
            // to run out.
            if (autoCastByCd)
            {
                TryGetCurrentCd();
            }
        }

        /// <summary>
        /// Skips while the hero is dead, then picks a cast method by aim. Exceptions are logged, so
        /// a failed cast never reaches the invoker or message system.
        /// </summary>
        public void CastRoutine()
        {
            if (Hero.Instance.Health.isDead)
                return;

            try
            {
                switch (aim)
                {
                    case AimType.Owner:
                        CastOwner();
                        break;
                    case AimType.Hero:
                        CastOwnerHero();
                        break;
                    case AimType.FaceDirection:
                        CastFacing();
                        break;
                    case AimType.Random:
                        CastRandom();
                        break;
                    case AimType.Target:
                        CastTarget();
                        break;
                    case AimType.TargetAOE:
                        CastTargetAOE();
                        break;
                    // Aim values not listed, such as DeathPoint, throw here. The catch logs the
                    // exception and nothing is launched.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Launches at the transform's position and always ignores the skill's own cooldown,
        /// whatever usesCDR is.
        /// </summary>
        public void CastOnTransform(Transform targetTransform)
        {
            if (skill == null)
                return;

            skill.Launch(targetTransform.position, position: targetTransform.position, ignoreCooldown: true);
        }

        public void CastDeathRoutine(Transform deathTransform)
        {
            if (Hero.Instance.Health.isDead)
                return;

            try
            {
                CastDeath(deathTransform);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// With no mouse, it converts screen point (0,0). The Vector2 becomes a Vector3 with z 0
        /// before ScreenToWorldPoint.
        /// </summary>
        public Vector3 GetMousePositionOnWorld()
        {
            var currMousePos = Mouse.current != null ? Mouse.current.position.ReadValue() : Vector2.zero;

            var fromWorldMousePos = Camera.main.ScreenToWorldPoint(currMousePos);

            return fromWorldMousePos;
        }

        public void CastOwner()
        {
            if (skill == null)
                return;

            // Facing right gives direction (1,0) and angle 0; facing left gives (-1,0) and angle
            // 180.
            var direction = ScarletController.Instance.IsFacingRight ? Vector2.right : Vector2.left;

            skill.Launch(direction,
                angle: ScarletController.Instance.IsFacingRight ? 0 : 180,
                t: OtherCasterTransform != null ? OtherCasterTransform : OwnerProxy.transform,
                ignoreCooldown: usesCDR);
        }
        
        /// <summary>
        /// Same facing rule as CastOwner, but it always launches from the hero's transform.
        /// </summary>
        public void CastOwnerHero()
        {
            if (skill == null)
                return;

            var direction = ScarletController.Instance.IsFacingRight ? Vector2.right : Vector2.left;

            skill.Launch(direction,
                angle: ScarletController.Instance.IsFacingRight ? 0 : 180,
                t: Hero.Instance.transform,
                ignoreCooldown: usesCDR);
        }

        /// <summary>
        /// Like CastOwner but it ignores OtherCasterTransform and always launches from the owner
        /// proxy.
        /// </summary>
        public void CastFacing()
        {
            if (skill == null)
                return;

            var direction = ScarletController.Instance.IsFacingRight ? Vector2.right : Vector2.left;

            skill.Launch(direction,
                angle: ScarletController.Instance.IsFacingRight ? 0 : 180,
                t: OwnerProxy.transform,
                ignoreCooldown: usesCDR);
        }

        /// <summary>
        /// Unlike the other cast methods, it has no null check on skill; CastDeathRoutine's catch
        /// logs any failure.
        /// </summary>
        public void CastDeath(Transform deathTransform)
        {
            skill.Launch(deathTransform.position, position: deathTransform.position, ignoreCooldown: usesCDR);
        }

        /// <summary>
        /// Picks the direction and origin: with auto aim, toward the current target if there is
        /// one, otherwise the facing direction. Without auto aim, a target is only used when
        /// OtherCasterTransform is set.
        /// </summary>
        public void CastTarget()
        {
            if (skill == null)
                return;

            if (ScarletController.Instance.AutoAim)
            {
                if (TargetSystem.Instance.target != null)
                {
                    if (OtherCasterTransform != null)
                    {
                        var lookAt = TargetSystem.Instance.target.transform.position - OtherCasterTransform.position;

                        var normalised = lookAt.normalized;
                        var lookAngle =
                            PXMath.AngleFromCoordinate(normalised.x,
                                normalised.y);

                        skill.Launch(normalised, lookAngle, t: OtherCasterTransform, ignoreCooldown: usesCDR);
                    }
                    else
                    {
                        // The aim runs from the player controller's position, but the launch
                        // origin is the owner proxy. Example: a target at (3,4) from the origin
                        // gives normalized (0.6,0.8).
                        var lookAt = TargetSystem.Instance.target.transform.position -
                                     ScarletController.Instance.transform.position;

                        var normalised = lookAt.normalized;
                        var lookAngle =
                            PXMath.AngleFromCoordinate(normalised.x,
                                normalised.y);

                        skill.Launch(normalised, lookAngle, t: OwnerProxy.transform, ignoreCooldown: usesCDR);
                    }
                }
                else
                {
                    if (OtherCasterTransform != null)
                    {
                        var direction = ScarletController.Instance.IsFacingRight ? Vector2.right : Vector2.left;

                        skill.Launch(direction,
                            angle: ScarletController.Instance.IsFacingRight ? 0 : 180,
                            t: OtherCasterTransform,
                            ignoreCooldown: usesCDR);
                    }
                    else
                    {
                        var direction = ScarletController.Instance.IsFacingRight ? Vector2.right : Vector2.left;

                        skill.Launch(direction,
                            angle: ScarletController.Instance.IsFacingRight ? 0 : 180,
                            t: OwnerProxy.transform,
                            ignoreCooldown: usesCDR);
                    }
                }
            }
            else
            {
                if (OtherCasterTransform != null && TargetSystem.Instance != null &&
                    TargetSystem.Instance.target != null)
                {
                    var lookAt = TargetSystem.Instance.target.transform.position - OtherCasterTransform.position;

                    var normalised = lookAt.normalized;
                    var lookAngle =
                        PXMath.AngleFromCoordinate(normalised.x,
                            normalised.y);

                    skill.Launch(normalised, lookAngle, t: OtherCasterTransform, ignoreCooldown: usesCDR);

                }
                else if (OtherCasterTransform != null && TargetSystem.Instance != null &&
                    TargetSystem.Instance.target == null)
                {
                    var direction = ScarletController.Instance.IsFacingRight ? Vector2.right : Vector2.left;

                    skill.Launch(direction,
                        angle: ScarletController.Instance.IsFacingRight ? 0 : 180,
                        t: OtherCasterTransform,
                        ignoreCooldown: usesCDR);
                }
                else if (SpacialOrientation.Instance.controllable)
                {
                    // Without OtherCasterTransform, a controllable SpacialOrientation supplies
                    // both the aim point and the angle.
                    skill.Launch(SpacialOrientation.Instance.currentThetaPoint,
                        SpacialOrientation.Instance.currentTheta,
                        t: OwnerProxy.transform,
                        ignoreCooldown: usesCDR);
                }
                else
                {
                    // The last fallback is the facing direction from the owner proxy.
                    var direction = ScarletController.Instance.IsFacingRight ? Vector2.right : Vector2.left;

                    skill.Launch(direction,
                        angle: ScarletController.Instance.IsFacingRight ? 0 : 180,
                        t: OwnerProxy.transform,
                        ignoreCooldown: usesCDR);
                }
            }
        }

        /// <summary>
        /// When the flag is set, TargetSystem's target list and target are recomputed before they
        /// are read. Failures go to Debug.Log, not the error log.
        /// </summary>
        public void HandleDeathCheck()
        {
            if (deathCheckBeforeCastOnTarget)
            {
                try
                {
                    TargetSystem.Instance.CalculateTargetList();
                    TargetSystem.Instance.GetTarget();
                }
                catch (Exception exception)
                {
                    Debug.Log(exception);
                }
            }
        }

        /// <summary>
        /// Auto aim launches at the current target and does nothing when there is none. Manual aim
        /// uses the AOE sensor for non-keyboard schemes and the mouse's world point otherwise.
        /// </summary>
        public void CastTargetAOE()
        {
            if (skill == null)
                return;

            if (ScarletController.Instance.AutoAim)
            {
                HandleDeathCheck();

                if (TargetSystem.Instance.target == null)
                    return;

                skill.Launch(TargetSystem.Instance.target.transform.position,
                    position: TargetSystem.Instance.target.transform.position, ignoreCooldown: usesCDR);
            }
            else
            {
                if (AOETargetSensor.Instance != null)
                {
                    if (PXInputManager.PlayerInput.currentControlScheme != scheme)
                        skill.Launch(AOETargetSensor.Instance.GetMobPosition(),
                            position: AOETargetSensor.Instance.GetMobPosition(), ignoreCooldown: usesCDR);
                    else
                        skill.Launch(GetMousePositionOnWorld(), position: GetMousePositionOnWorld(), ignoreCooldown: usesCDR);
                }
                else
                {
                    // With no sensor, the mouse position is used for every control scheme.
                    skill.Launch(GetMousePositionOnWorld(), position: GetMousePositionOnWorld(), ignoreCooldown: usesCDR);
                }
            }
        }

        /// <summary>
        /// Launches at a random point from PXMath.RandomRadiusPoint(10f) relative to the owner
        /// proxy. The isLyahPassive variant always ignores the skill's cooldown, so each of its
        /// repeated casts in Act can fire.
        /// </summary>
        public void CastRandom()
        {
            if (skill == null)
                return;

            if (isLyahPassive)
            {
                skill.Launch(PXMath.RandomRadiusPoint(10f), t: OwnerProxy.transform, ignoreCooldown: true);
            }
            else
            {
                skill.Launch(PXMath.RandomRadiusPoint(10f), 0, OwnerProxy.transform, ignoreCooldown: usesCDR);
            }
        }

        public void CastOnExactPosition(Vector3 position)
        {
            if (skill == null)
                return;

            // No origin transform, and the cooldown is always ignored; the point is used as both
            // target and position.
            skill.Launch(position, 0, null, position, true);
        }
    }

    /// <summary>
    /// One level's settings. changePrefab swaps the prefab when it is set; otherwise skillData
    /// replaces the data. Damage, knockback and cd apply only when they are above zero.
    /// </summary>
    [Serializable]
    public class NonRegularSkill
    {
        public GameObject changePrefab;

        public SkillData skillData;
        public float damage;
        public float knockback;

        public float cd;
        
        [Header("Translation")]
        [TextArea]
        public string baseDescription;
        public List<DescriptionVariable> variables = new List<DescriptionVariable>();

        /// <summary>
        /// Builds the key from id, "-description" and index, passing baseDescription along, then
        /// applies each non-null variable in list order. Example: id "fire" and index 2 give key
        /// "fire-description2".
        /// </summary>
        public string GetDescription(int index, string id)
        {
            var langid = Intl.Get(id + "-description" + index, baseDescription, true);

            foreach (var v in variables)
            {
                if (v != null) langid = v.Parse(langid);
            }

            return langid;
        }
    }

    [Serializable]
    public class DescriptionVariable
    {
        public string key = "{d}";
        public string value = "+15";

        /// <summary>
        /// Replaces every occurrence of key. Example: "Deals {d} damage" with the defaults becomes
        /// "Deals +15 damage".
        /// </summary>
        public string Parse(string source) => source.Replace(key, value);
    }

    /// <summary>
    /// Changes the hero's special value whenever the pipeline runs it; no bound is applied here.
    /// </summary>
    public class SpecialModifierAction : TalvoNo.Action
    {
        public float value;

        public EffectType effectType;

        public override void Act(string talentId, JALMEFEN.ActionPipelineSystem.IAction action, TalvoNo.TalentProxy proxy, bool isEmitter, JALMEFEN.ActionPipelineSystem.IActionPipelineHandler handler, TalvoNo.LifeCycleHook hook)
        {
            // Increase adds value, Decrease subtracts it and Set assigns it. Any other effect type
            // leaves the value unchanged.
            switch (effectType)
            {
                case EffectType.Increase:
                    Hero.Instance.special += value;
                    break;
                case EffectType.Decrease:
                    Hero.Instance.special -= value;
                    break;
                case EffectType.Set:
                    Hero.Instance.special = value;
                    break;
            }
        }
    }
}
