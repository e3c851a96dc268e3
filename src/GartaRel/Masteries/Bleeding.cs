/*
 * Adds a chance-based bleed to the hero's Smith-faction hits and scales that bleed with the hero's
 * faith, perseverance and occultism. Start waits for the hero, builds three bonus stats, listens
 * to the hero's OnHit events, and reads the bleed talent's base damage. A repeating UpdateScaling
 * call then turns the scaling values into stat modifiers and writes them onto the shared bleed
 * talent. On a qualifying hit, the target's proxy is cached and a dice roll decides whether bleed
 * gift actions are declared on the ActionPipeline. ToString fills tooltip variables from the same
 * stats.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using com.ootii.Messages;
using Dravirel.Helpers;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Language;
using JALMEFEN.Stats;
using JALMEFEN.Utility;
using TalvoNo;
using AlmeTro;
using AlmeTro.RPG;
using AlmeTro.Talents;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ActionPipelineActions = AlmeTro.ActionPipelineActions;

namespace GartaRel.Masteries
{
    public class Bleeding : Mastery
    {
        public static Bleeding Instance;

        public static string ID = "Bleeding";

        public float baseChanceToActivate = 15f; //	Perseverance
        public int baseMaxStacks = 3; //Faith
        public float baseDamage;

        public GameObject bleedTalent;
        public GameObject rupturedTendonsTalent;

        private string eventName = "MasteryActivated";

        /// <summary>
        /// Bonus stats live alongside the base fields, and displayed or applied values are base
        /// plus bonus. Modifiers are added to them only by the Update*Scaling methods below.
        /// </summary>
        private FloatStat _maxStacks;
        private FloatStat _chanceToActivate;
        private FloatStat _damageBonus;

        private TOSTalentProxy _heroProxy;
        /// <summary>
        /// Set on every qualifying hit and read by ApplyBleed and Activate, so it always points at
        /// the target of the most recent Smith hit.
        /// </summary>
        public TOSTalentProxy _receiverCache;

        void Awake()
        {
            Instance = this;
        }

        IEnumerator Start()
        {
            // Hero.Instance is needed for the proxy and listener below, so setup is deferred until
            // it exists.
            yield return new WaitUntil(() => Hero.Instance != null);

            _maxStacks = new FloatStat(ID, 0, 0, 99999);

            _chanceToActivate = new FloatStat(ID, 0, 0, 100);

            _damageBonus = new FloatStat(ID, 0, 0, 100);

            // Gets Proxy
            _heroProxy = Hero.Instance.GetComponent<TOSTalentProxy>();

            // Adds a listener of when the hero attempts to hit an enemy
            _heroProxy.AddListener(TriggerType.OnHit, OnBlacksmithWeaponHit);

            //GetBaseDamage
            TalvoNo.Action bleedAction = bleedTalent.GetComponent<Talent>().actions.FirstOrDefault((a) => a != null && a is DamageOverTimeAction);
            DamageOverTimeAction bleedActionCast = bleedAction as DamageOverTimeAction;
            if (bleedAction != null && bleedActionCast != null)
            {
                baseDamage = bleedActionCast.totalDamage;
            }

            // First refresh after one second and then once per second, so scaling changes show up
            // with up to a second of delay.
            InvokeRepeating("UpdateScaling", 1f, 1f);
            base.Start();
        }

        /// <summary>
        /// Builds the stats without waiting for the hero or adding listeners. ToString uses it when
        /// the object has no scene name, because Start has not created the stats in that case.
        /// </summary>
        void SoftStart()
        {
            _maxStacks = new FloatStat(ID, 0, 0, 99999);

            _chanceToActivate = new FloatStat(ID, 0, 0, 100);

            _damageBonus = new FloatStat(ID, 0, 0, 100);
            base.Start();
        }

        private void UpdateScaling()
        {
            UpdateFaithScaling();
            UpdatePerseveranceScaling();
            UpdateOccultismScaling();
        }

        private void OnBlacksmithWeaponHit(Payload payload)
        {
            DamageAction dataCast = payload.action as DamageAction;
            // Reacts only once per damage action, in its pre-execute phase, and only on the
            // emitting side.
            if (dataCast == null || payload.hook != LifeCycleHook.OnPreExecute || !payload.isEmitter) return;
            // Either the primary or the secondary faction being Smith is enough.
            if (dataCast.caster.faction != HitboxFaction.Smith && dataCast.caster.secondaryFaction != HitboxFaction.Smith) return;

            _receiverCache = dataCast.target.Owner.GetComponent<TOSTalentProxy>();
            TryToApplyBleed();
        }

        private void TryToApplyBleed()
        {
            // The chance is base plus bonus, for example 15 + 10 = 25. A failed roll or a target
            // without a TOSTalentProxy stops everything, including the sharpblade bonus.
            if (!PXDice.GiveMe(baseChanceToActivate + _chanceToActivate.Current, 2) || _receiverCache == null) return;

            ApplyBleed(false);
            // With sharpblade, a second roll at the talent's level value can add two more bleeds.
            // These are mirrored, so the activation message is still sent only once.
            if(!_heroProxy.HasTalent("sharpblade")) return;

            Talent sharpBlade = _heroProxy.talents.FirstOrDefault((t) => t != null && t.id == "sharpblade");
            // If the talent is reported but not found in the list, the roll is skipped and the two
            // extra bleeds are applied.
            if(sharpBlade != null && !PXDice.GiveMe(sharpBlade.LevelValue<float>(), 2)) return;

            ApplyBleed(true);
            ApplyBleed(true);
        }

        /// <summary>
        /// Declares a bleed gift from the hero to the cached receiver, and a ruptured tendons gift
        /// at the hero's own level of that talent when the hero has it. Only a non-mirrored call
        /// sends the activation message.
        /// </summary>
        private void ApplyBleed(bool mirrored)
        {
            if(_receiverCache == null) return;
            ActionPipeline.Instance.DeclareMessage(new ActionPipelineActions.GiftAction(bleedTalent, "bleeding", 0, TalentRarity.DontApply, _heroProxy, _receiverCache, _heroProxy.giftActionHandler, _receiverCache.giftActionHandlerReceiver, true, "bleedingmastery"));
            
            if (_heroProxy.HasTalent("rupturedtendons"))
            {
                ActionPipeline.Instance.DeclareMessage(new ActionPipelineActions.GiftAction(rupturedTendonsTalent, "rupturedtendons", _heroProxy.talents.FirstOrDefault((t) => t != null && t.id == "rupturedtendons").talentLevel, TalentRarity.DontApply, _heroProxy, _receiverCache, _heroProxy.giftActionHandler, _receiverCache.giftActionHandlerReceiver, true, "bleedingmastery"));
            }

            if (!mirrored) CallEvents();
        }

        /// <summary>
        /// Applies a mirrored bleed to the last cached receiver with no roll and no activation
        /// message. It does nothing if no hit has been cached yet.
        /// </summary>
        public override void Activate()
        {
            ApplyBleed(true);
        }


        public override string ToString()
        {
			if(this.gameObject.scene.name == null)
			{
				SoftStart();
			}

            variables["{faithUnit}"] = new VariableText(faithScaling.unit.ToString(CultureInfo.CurrentCulture), "#FFD16C");
            variables["{faithScale}"] = new VariableText("+" + faithScaling.perUnitIncrease.ToString(CultureInfo.CurrentCulture), "#FFD16C");
            variables["{persUnit}"] = new VariableText(perseveranceScaling.unit.ToString(CultureInfo.CurrentCulture), "#C3EA00");
            variables["{persScale}"] = new VariableText("+" + perseveranceScaling.perUnitIncrease.ToString(CultureInfo.CurrentCulture) + "%", "#C3EA00");
            variables["{occultUnit}"] = new VariableText(occultismScaling.unit.ToString(CultureInfo.CurrentCulture), "#BF58ED");
            variables["{occultScale}"] = new VariableText("+" + occultismScaling.perUnitIncrease.ToString(CultureInfo.CurrentCulture), "#BF58ED");

            variables["{faithW}"] = new VariableText(Intl.Get("faith", "Faith"), "#FFD16C");
            variables["{perseveranceW}"] = new VariableText(Intl.Get("perseverance", "Perseverance"), "#C3EA00");
            variables["{occultismW}"] = new VariableText(Intl.Get("occultism", "Occultism"), "#BF58ED");

            variables["{physicalDmg}"] = new VariableText(Intl.Get("physicalDmg", "Physical Damage"), "#FF8E41");
            variables["{magicalDmg}"] = new VariableText(Intl.Get("magicalDmg", "Magical Damage"), "#453AA8");

            variables["{mastery}"] = new VariableText(Intl.Get("mastery", "Mastery"), "#DB9559");
            variables["{forEvery}"] = new VariableText(Intl.Get("forEvery", "for every"), "#DAC5BF");

            // These entries only have their value replaced, so they must already exist in
            // variables before this runs.
            variables["{faithBase}"].value = baseMaxStacks.ToString(CultureInfo.CurrentCulture);
            variables["{persBase}"].value = baseChanceToActivate.ToString(CultureInfo.CurrentCulture);
            variables["{occultBase}"].value = baseDamage.ToString(CultureInfo.CurrentCulture);

            // For example, with a base of 3 stacks and a faith bonus of 2, {curStacks} shows 5.
            int maxStackActual = baseMaxStacks + _maxStacks.CurrentInt;
            float chanceToActivateActual = baseChanceToActivate + _chanceToActivate.CurrentInt;
            float damageBonusActual = baseDamage + _damageBonus.CurrentInt;

            variables["{faithBonus}"].value = _maxStacks.CurrentInt.ToString(CultureInfo.CurrentCulture);
            variables["{persBonus}"].value = _chanceToActivate.CurrentInt.ToString(CultureInfo.CurrentCulture);
            variables["{occultBonus}"].value = _damageBonus.CurrentInt.ToString(CultureInfo.CurrentCulture);

            variables["{curStacks}"].value = maxStackActual.ToString(CultureInfo.CurrentCulture);
            variables["{curChance}"].value = chanceToActivateActual.ToString(CultureInfo.CurrentCulture) + "%";
            variables["{curDmg}"].value = damageBonusActual.ToString(CultureInfo.CurrentCulture);

            variables["{bleed}"].value = Intl.Get("bleed", "Bleeding");
            variables["{blackSmith}"].value = Intl.Get("blackSmiths", "Blacksmiths");

            variables["{stacksDescription}"].value = Intl.Get("{bleedStacksDescription}", "Max Stacks");
            variables["{chanceDescription}"].value = Intl.Get("{bleedChanceDescription}", "Chance to Apply");
            variables["{dmgDescription}"].value = Intl.Get("{bleedDmgDescription}", "Bleeding Damage");
            variables["{curDuration}"].value = bleedTalent.GetComponent<Talent>().time.ToString(CultureInfo.CurrentCulture) + " " + Intl.Get("seconds", "seconds");

            // The heal reduction shown is a fixed 20%, not read from any stat.
            variables["{healReduc}"].value = 20.ToString() + "%";

            return base.ToString();
        }

        private void CallEvents()
        {
            MessageDispatcher.SendMessage(this, eventName, ID, .0f); //Used to send messages when mastery activates
        }
        private void UpdateFaithScaling()
        {
            // Replaces the "faith" modifier rather than stacking a new one each tick. It then
            // writes base plus bonus into the bleed talent's maxStacks, which changes that shared
            // Talent component directly.
            if (faithScaling == null) return;

            _maxStacks.RemoveModifier("faith");
            _maxStacks.AddModifier(new AttributeModifier(faithScaling.GetCurrentValue(MasteryScalingPaths.Faith), "faith", 0));

            bleedTalent.GetComponent<Talent>().maxStacks = baseMaxStacks + _maxStacks.CurrentInt;
        }
        private void UpdatePerseveranceScaling()
        {
            if (perseveranceScaling == null) return;

            _chanceToActivate.RemoveModifier("perseverance");
            _chanceToActivate.AddModifier(new AttributeModifier(perseveranceScaling.GetCurrentValue(MasteryScalingPaths.Perseverance), "perseverance", 0));
        }
        private void UpdateOccultismScaling()
        {
            if (occultismScaling == null) return;

            _damageBonus.RemoveModifier("occultism");
            _damageBonus.AddModifier(new AttributeModifier(occultismScaling.GetCurrentValue(MasteryScalingPaths.Occultism), "occultism", 0));

            // Overwrites the shared DoT's totalDamage with baseDamage plus the occultism bonus,
            // for example 10 + 4 = 14. It stays unchanged when the talent has no
            // DamageOverTimeAction.
            DamageOverTimeAction damageAction = bleedTalent.GetComponent<Talent>()
            .actions.FirstOrDefault((a) => a != null && a is DamageOverTimeAction) as DamageOverTimeAction;
            if (damageAction == null) return;
            damageAction.totalDamage =baseDamage + _damageBonus.CurrentInt;
        }

        /// <summary>
        /// Writes the final stack count back and returns the DoT's totalDamage to baseDamage,
        /// removing the occultism bonus from the shared action.
        /// </summary>
        void OnDestroy()
        {
            bleedTalent.GetComponent<Talent>().maxStacks = baseMaxStacks + _maxStacks.CurrentInt;
            DamageOverTimeAction damageAction = bleedTalent.GetComponent<Talent>()
                .actions.FirstOrDefault((a) => a != null && a is DamageOverTimeAction) as DamageOverTimeAction;
            if (damageAction == null) return;
            damageAction.totalDamage = baseDamage;
        }
    }
}
