/*
 * Adds a frostfire effect to targets of Elementalist hits that already carry a burning or freeze
 * talent, gated by a chance roll. The OnHit listener filters the hit payload, TryToApplyFrostfire
 * rolls the chance and records the receiver, and ApplyFrostfire does the work. That work bursts
 * any existing burn, lengthens any freeze, writes duration and damage into the frostfire talent's
 * damage-over-time action, then gifts it, plus a hypothermia gift if the hero owns that talent.
 * Activate replays the effect on the last receiver without sending the activation message. A
 * repeating UpdateScaling keeps the duration, chance and damage bonuses in step with faith,
 * perseverance and occultism.
 */
using UnityEngine;
using JALMEFEN.Stats;
using TalvoNo;
using Steamworks;
using AlmeTro.ActionPipelineActions;
using AlmeTro.RPG;
using AlmeTro.Talents;
using System.Collections;
using System;
using System.Linq;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using Action = TalvoNo.Action;
using System.Globalization;
using JALMEFEN.Utility;
using Dravirel.Helpers;
using com.ootii.Messages;
using Language = JALMEFEN.Language;

namespace GartaRel.Masteries
{
    /// <summary>
    /// Applies both burning and freezing to an enemy
    /// </summary>
    public class FrostfireBurn : Mastery
    {
        /// <summary>
        /// Assigned in Awake; if several exist, the last to wake is kept.
        /// </summary>
        public static FrostfireBurn Instance;
        
        //Constant ID used to identify this Mastery.
        public static String ID = "frostfireburn";
        
        /// <summary>
        /// Together with the perseverance bonus this forms the value rolled through PXDice.GiveMe.
        /// </summary>
        public float baseChanceToActivate = 10;
        /// <summary>
        /// Base total damage and duration are written into the frostfire damage-over-time action on
        /// each application, after the occultism and faith bonuses are added.
        /// </summary>
        public float baseTotalDamage = 1000;
        public float baseDuration = 5;
        /// <summary>
        /// Prefab whose TalvoNo.Talent holds the DamageOverTimeAction that ApplyFrostfire rewrites
        /// and then gifts.
        /// </summary>
        public GameObject frostfireTalent;
        /// <summary>
        /// Gifted only when the hero owns a talent with id "hypothermia", at that talent's level.
        /// </summary>
        public GameObject hypothermiaGift;
        /// <summary>
        /// Public for other code but hidden from the inspector. It is null until Start or SoftStart
        /// runs.
        /// </summary>
        [HideInInspector] public FloatStat _bonusDuration;
        private FloatStat _chanceToActivate;
        private FloatStat _bonusDamage;
        /// <summary>
        /// Seconds added to an existing freeze's time on each application, also shown in the
        /// tooltip as {freezeduration}.
        /// </summary>
        private float _freezeDurationBonus = 7;
        private TOSTalentProxy _heroProxy;
        /// <summary>
        /// Last receiver that passed the roll; Activate reapplies to it and does nothing while it
        /// is still null.
        /// </summary>
        private TOSTalentProxy _receiverCache;
        /// <summary>
        /// Message type sent through MessageDispatcher on a non-mirrored application.
        /// </summary>
        private string eventName = "MasteryActivated";

        void Awake()
        {
            Instance = this;
        }
        
        IEnumerator Start()
        {
            //we need to wait until the player is initialized BEFORE we do anything with the talent listeners
            yield return new WaitUntil(() => (Hero.Instance != null) );

            
            _chanceToActivate = new FloatStat(ID, 0, 0, 100);
            _bonusDuration = new FloatStat(ID, 0, 0, 100);
            _bonusDamage = new FloatStat(ID, 0, 0, 99999);
            _heroProxy = Hero.Instance.GetComponent<TOSTalentProxy>();
            // Every hit trigger on the hero is routed to OnElementalistWeaponHit, which does the
            // filtering.
            _heroProxy.AddListener(TriggerType.OnHit, OnElementalistWeaponHit);
            
            // Invoked by name after one second and then every second, so the method name and this
            // string must match.
            InvokeRepeating("UpdateScaling", 1, 1);

            // Runs only after the stats exist, so the base class never sees them as null.
            base.Start();
        }

        private void SoftStart()
        {
            //This exists simply to ensure that Mastery.ToString() doesn't exit early due to the gameObject
            //not being in a scene. It may be better to call this method from Mastery.ToString, should such
            //methodology exist, but for now this is sufficient.
            _chanceToActivate = new FloatStat(ID, 0, 0, 100);
            _bonusDuration = new FloatStat(ID, 0, 0, 100);
            _bonusDamage = new FloatStat(ID, 0, 0, 99999);
            
            base.Start();
        }

        /// <summary>
        /// Ignores anything but a completed damage action emitted by the hero whose caster has
        /// Elementalist as primary or secondary faction.
        /// </summary>
        private void OnElementalistWeaponHit(Payload payload)
        {
            if (!(payload.action is DamageAction dmgAction))
                return;
            
            // Check if player's hook
            if (payload.hook != LifeCycleHook.OnComplete) 
                return;
            
            // Check if player's payload
            if (!(payload.isEmitter && (dmgAction.caster.faction == HitboxFaction.Elementalist || dmgAction.caster.secondaryFaction == HitboxFaction.Elementalist)))
                return;

            // Only targets already holding a non-null talent with id "burning" or "freeze"
            // qualify; a count of zero stops here.
            if (dmgAction.target.Owner.GetComponent<TOSTalentProxy>().talents.Count(t => t != null && t.id is "burning" or "freeze") <= 0)
                return;
            
            TryToApplyFrostfire(dmgAction.target.Owner.GetComponent<TOSTalentProxy>());
        }

        /// <summary>
        /// The roll is made before the null check, and the receiver is cached only after a
        /// successful application.
        /// </summary>
        private void TryToApplyFrostfire(TOSTalentProxy receiver)
        {
            if (!PXDice.GiveMe(baseChanceToActivate + _chanceToActivate.Current) || receiver == null)
                return;

            ApplyFrostfire(receiver, false);
            _receiverCache = receiver;
        }

        private void ApplyFrostfire(TOSTalentProxy receiver, bool mirrored)
        {
            if (receiver == null)
                return;

            // An existing burn gets its first damage-over-time action flagged with
            // _burstRemainingDmg; if that burn has no such action, it is left alone.
            if (receiver.HasTalent("burning"))
            {
                var burn = receiver.talents.Find(t => t != null && t.id == "burning").actions
                    .FirstOrDefault(a => a != null && a is DamageOverTimeAction) as DamageOverTimeAction;

                if(burn != null)
                    burn._burstRemainingDmg = true;
            }
            
            if (receiver.HasTalent("freeze"))
            {
                // HasTalent guards this lookup, so Find is expected to locate the freeze talent.
                // Example: a freeze with 3 seconds left ends at 10.
                receiver.talents.Find(t => t != null && t.id == "freeze").time += _freezeDurationBonus;
            }

            // This writes into the talent on the frostfireTalent object itself, so every gift made
            // from it uses these values until the next write. Example: 5 + 2 bonus gives 7 seconds
            // and 1000 + 300 gives 1300 damage.
            var burning = frostfireTalent.GetComponent<TalvoNo.Talent>().actions
                .FirstOrDefault(a => a != null && a is DamageOverTimeAction) as DamageOverTimeAction;
            
            if (burning != null)
            {
                burning.duration = baseDuration + _bonusDuration.Current;
                burning.totalDamage = baseTotalDamage + _bonusDamage.Current;
            }
            
            // The gift is declared to the action pipeline from the hero's proxy to the receiver's,
            // with ID, level 0 and TalentRarity.DontApply, tagged "frostfireMastery".
            ActionPipeline.Instance.DeclareMessage(new GiftAction(frostfireTalent, ID, 0, TalentRarity.DontApply, _heroProxy, receiver, _heroProxy.giftActionHandler, receiver.giftActionHandlerReceiver, true, "frostfireMastery"));

            // Only the hero's own talents are searched; the hypothermia gift reuses that talent's
            // level.
            var hypo = _heroProxy.talents.FirstOrDefault(t => t != null && t.id == "hypothermia");
            if (hypo != null)
            {
                ActionPipeline.Instance.DeclareMessage(new GiftAction(hypothermiaGift, "hypothermiagift", hypo.talentLevel, TalentRarity.DontApply, _heroProxy, receiver, _heroProxy.giftActionHandler, receiver.giftActionHandlerReceiver, true, "frostfireMastery"));    
            }
            
            // Mirrored replays from Activate apply every effect above but send no activation
            // message.
            if(!mirrored)
                CallEvents();
        }

        /// <summary>
        /// Reapplies to the cached receiver; before any successful roll the cache is null and
        /// ApplyFrostfire returns at once.
        /// </summary>
        public override void Activate()
        {
            ApplyFrostfire(_receiverCache, true);
        }

        public override string ToString()
        {
            // With no scene the coroutine Start never ran, so SoftStart builds the stats that the
            // lines below read.
            if (gameObject.scene.name == null)
            {
                SoftStart();
            }
            
            variables["{faithUnit}"] = new VariableText(faithScaling.unit.ToString(CultureInfo.CurrentCulture), "#FFD16C");
            variables["{faithScale}"] = new VariableText("+"+faithScaling.perUnitIncrease.ToString(CultureInfo.CurrentCulture), "#FFD16C");
            variables["{persUnit}"] = new VariableText(perseveranceScaling.unit.ToString(CultureInfo.CurrentCulture), "#C3EA00");
            variables["{persScale}"] = new VariableText("+"+(perseveranceScaling.perUnitIncrease).ToString(CultureInfo.CurrentCulture)+"%", "#C3EA00");
            variables["{occultUnit}"] = new VariableText(occultismScaling.unit.ToString(CultureInfo.CurrentCulture),  "#BF58ED");
            variables["{occultScale}"] = new VariableText("+"+occultismScaling.perUnitIncrease.ToString(CultureInfo.CurrentCulture),  "#BF58ED");

            variables["{faithDescription}"] = new VariableText("", "#DAC5BF");
            variables["{persDescription}"] = new VariableText("", "#DAC5BF");
            variables["{occultDescription}"] = new VariableText("", "#DAC5BF");

            // The placeholders created empty just above are filled with localized text, with
            // English fallbacks.
            variables["{faithDescription}"].value = Language.Intl.Get("{frostfireFaithDescription}","Duration", true);
            variables["{persDescription}"].value = Language.Intl.Get("{frostfirePersDescription}","Chance to Activate", true);
            variables["{occultDescription}"].value = Language.Intl.Get("{frostfireOccultDescription}","Total Damage", true);

            variables["{faithW}"] = new VariableText(Language.Intl.Get("faith", "Faith"), "#FFD16C");
            variables["{perseveranceW}"] = new VariableText(Language.Intl.Get("perseverance", "Perseverance"), "#C3EA00");
            variables["{occultismW}"] = new VariableText(Language.Intl.Get("occultism", "Occultism"), "#BF58ED");
            variables["{physicalDmg}"] = new VariableText(Language.Intl.Get("physicalDmg", "Physical Damage"), "#FF8E41");
            variables["{magicalDmg}"] = new VariableText(Language.Intl.Get("magicalDmg", "Magical Damage"), "#453AA8");
            variables["{mastery}"] = new VariableText(Language.Intl.Get("mastery", "Mastery"), "#DB9559");

            variables["{forEvery}"] = new VariableText(Language.Intl.Get("forEvery", "for every"), "#DAC5BF");
            variables["{frostfire}"] = new VariableText(Language.Intl.Get("frostfire", "Frostfire"), "#00BAED");
            variables["{elementalists}"] = new VariableText(Language.Intl.Get("elementalists", "Elementalists"), "#E821FF");
            variables["{burning}"] = new VariableText(Language.Intl.Get("burning", "Burning"), "#FF9A3D");
            variables["{freezing}"] = new VariableText(Language.Intl.Get("freezing", "Freezing"), "#00E9FF");
            variables["{burning}"] = new VariableText(Language.Intl.Get("burning", "Burning"), "#FF9A3D");
            variables["{frozen}"] = new VariableText(Language.Intl.Get("frozen", "Frozen"), "#00E9FF");
            // Built from the fixed freeze bonus, e.g. "7 seconds".
            variables["{freezeduration}"] = new VariableText(_freezeDurationBonus.ToString(CultureInfo.CurrentCulture)+" "+Language.Intl.Get("seconds", "seconds"), "#DAC5BF");

            // These keys are assigned through .value and not created here, so they must already be
            // present in variables.
            variables["{faithBase}"].value = baseDuration.ToString(CultureInfo.CurrentCulture);
            variables["{persBase}"].value = baseChanceToActivate.ToString(CultureInfo.CurrentCulture);
            variables["{occultBase}"].value = baseTotalDamage.ToString(CultureInfo.CurrentCulture);

            variables["{curFaith}"] = new VariableText("", "#FFD16C");
            variables["{curPers}"] = new VariableText("", "#C3EA00");
            variables["{curOccult}"] = new VariableText("", "#BF58ED");

            // Example: duration 5 with a bonus of 2 shows "7 seconds"; chance 10 plus 4 shows
            // "14%"; damage 1000 plus 250 shows "1250".
            float curFaith = baseDuration + _bonusDuration.CurrentInt;
            float curPers = baseChanceToActivate + _chanceToActivate.CurrentInt;
            float curOccult = baseTotalDamage + _bonusDamage.CurrentInt;
            
            variables["{faithBonus}"].value = _bonusDuration.CurrentInt.ToString(CultureInfo.CurrentCulture);
            variables["{persBonus}"].value = _chanceToActivate.CurrentInt.ToString(CultureInfo.CurrentCulture);
            variables["{occultBonus}"].value = _bonusDamage.CurrentInt.ToString(CultureInfo.CurrentCulture);

            variables["{curFaith}"].value = curFaith.ToString(CultureInfo.CurrentCulture)+ " "+Language.Intl.Get("seconds", "seconds");
            variables["{curPers}"].value = curPers.ToString(CultureInfo.CurrentCulture)+"%";
            variables["{curOccult}"].value = curOccult.ToString(CultureInfo.CurrentCulture);
        
            return base.ToString();
        }

        private void CallEvents()
        {
            //This uses the ootii Message Dispatcher system. More specifically, this is one of the two major subsystems contained therein:
            //https://assetstore.unity.com/packages/tools/utilities/messages-a-simple-messaging-system-4722
            MessageDispatcher.SendMessage(this, eventName, ID, 0f);
        }

        /// <summary>
        /// Recomputes all three bonuses on each one-second call.
        /// </summary>
        private void UpdateScaling()
        {
            UpdateFaithScaling();
            UpdatePerseveranceScaling();
            UpdateOccultismScaling();
        }

        private void UpdateFaithScaling()
        {
            // A missing scaling leaves that stat's previous modifier untouched instead of clearing
            // it.
            if (faithScaling == null)
                return;

            // Removing the "faith" modifier before adding the fresh one stops the modifiers from
            // piling up across the repeated calls.
            _bonusDuration.RemoveModifier("faith");
            _bonusDuration.AddModifier(new AttributeModifier(faithScaling.GetCurrentValue(MasteryScalingPaths.Faith), "faith"));
        }

        private void UpdatePerseveranceScaling()
        {
            if (perseveranceScaling == null)
                return;

            _chanceToActivate.RemoveModifier("perseverance");
            _chanceToActivate.AddModifier(new AttributeModifier(perseveranceScaling.GetCurrentValue(MasteryScalingPaths.Perseverance), "perseverance"));
        }

        private void UpdateOccultismScaling()
        {
            if (occultismScaling == null)
                return;

            // The same string, "occultism", is used to remove and to add, so each refresh replaces
            // exactly one modifier.
            _bonusDamage
                .RemoveModifier("occultism");
            _bonusDamage
                .AddModifier(new AttributeModifier(occultismScaling.GetCurrentValue(MasteryScalingPaths.Occultism),
                    "occultism"));   
        }
    }
}
