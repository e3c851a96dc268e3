/*
 * Lets Bloodmancer-faction hits trade hero health for bonus damage and healing. Start waits for
 * the hero, builds three bonus stats, listens to OnHit, and registers its own hitbox with a pure
 * damage calculator for the extra hits. On a qualifying hit, a dice roll and a health threshold
 * decide whether the hero pays part of max health. Then an ExtraDamageAction is declared and part
 * of the hit is healed back. A once-per-second UpdateScaling refresh feeds faith, perseverance and
 * occultism into drain, chance and damage bonus, and ToString builds the tooltip from them.
 */
using System;
using System.Collections;
using System.Globalization;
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
using UnityEngine;

namespace GartaRel.Masteries
{
    public class CrimsonRite : Mastery
    {
        public static CrimsonRite Instance;

        public static string ID = "CrimsonRite";

        private string eventName = "MasteryActivated";

        /// <summary>
        /// Used as the source of every extra hit. Start registers it with the hero's proxy and
        /// gives it a PureDamageCalculator, so it must be assigned before Start runs.
        /// </summary>
        public Hitbox _hitbox;

        public float baseChanceToActivate = 20f; //	Perseverance
        /// <summary>
        /// Minimum health percentage the hero must stay above to pay the cost.
        /// removedHealthPercentage is the share of max health both paid and used as the damage
        /// base.
        /// </summary>
        public float lifeLinear = 20f;
        public float removedHealthPercentage = 10f;
        public float baseDamageBoost = 300f; //Occultism
        public float baseDrain = 5f; //Faith

        private FloatStat _drain;
        private FloatStat _chanceToActivate;
        private FloatStat _damageBonus;

        private TOSTalentProxy _heroProxy;

        /// <summary>
        /// The last qualifying damage action, reused by TryToBoost and by Activate.
        /// </summary>
        private DamageAction _cacheAction;

        void Awake()
        {
            Instance = this;
        }

        IEnumerator Start()
        {
            yield return new WaitUntil(() => Hero.Instance != null);

            _drain = new FloatStat(ID, 0, 0, 999);

            _chanceToActivate = new FloatStat(ID, 0, 0, 100);

            _damageBonus = new FloatStat(ID, 0, 0, 9999);

            _heroProxy = Hero.Instance.GetComponent<TOSTalentProxy>();

            //Actions
            _heroProxy.AddListener(TriggerType.OnHit, OnBloodmancerWeaponAttack);

            _heroProxy.RegisterHitbox(_hitbox);
            _hitbox.InjectDamageCalculator(new PureDamageCalculator());

            // Scaling is first applied one second after setup and then every second.
            InvokeRepeating("UpdateScaling", 1f, 1f);

            base.Start();
        }

        /// <summary>
        /// Builds the stats only, for ToString on an object with no scene name, where Start has not
        /// run.
        /// </summary>
        void SoftStart()
        {
            _drain = new FloatStat(ID, 0, 0, 999);

            _chanceToActivate = new FloatStat(ID, 0, 0, 100);

            _damageBonus = new FloatStat(ID, 0, 0, 9999);
            base.Start();
        }

        private void UpdateScaling()
        {
            UpdateFaithScaling();
            UpdatePerseveranceScaling();
            UpdateOccultismScaling();
        }
        private void OnBloodmancerWeaponAttack(Payload payload)
        {
            DamageAction dataCast = payload.action as DamageAction;
            if (dataCast == null || payload.hook != LifeCycleHook.OnPreExecute) return;
            if (dataCast.caster.faction != HitboxFaction.Bloodmancer && dataCast.caster.secondaryFaction != HitboxFaction.Bloodmancer) return;
            // Only the emitting side of a Bloodmancer hit, in pre-execute, is cached and can
            // trigger a boost.
            if (!payload.isEmitter) return;

            _cacheAction = dataCast;
            TryToBoost();
        }

        private void TryToBoost()
        {
            // The chance roll comes first. Health is checked only after it succeeds and is removed
            // only if both pass.
            if (!PXDice.GiveMe(baseChanceToActivate + _chanceToActivate.Current, 2) || !CanRemoveHeroHealth()) return;
            RemoveHeroHealth();
            ApplyBoost(_cacheAction, false);
        }

        private bool CanRemoveHeroHealth()
        {
            // Current health as a percentage of max must be strictly above lifeLinear. With max
            // 200 and current 50, the value is 25 > 20, so it passes. With current 40, the value
            // is exactly 20, so it fails.
            return 100f / Hero.Instance.Health.Attribute.Max * Hero.Instance.Health.Attribute.Current > lifeLinear;
        }
        
        private void RemoveHeroHealth()
        {
            // With max health 200 and 10%, the hero loses 20 health.
            Hero.Instance.Health.RemoveHealth(Hero.Instance.Health.Attribute.Max * removedHealthPercentage / 100f);
            MessageDispatcher.SendMessage("BloodmancerTrigger", .0f);
        }

        /// <summary>
        /// Extra damage is the damage boost percent of the health cost. With max 200, the cost is
        /// 20, and at 300% with no bonus the extra damage is 60. The heal is the drain percent of
        /// the original damage plus that extra. With an original hit of 40 at 5%, (40 + 60) * 0.05
        /// = 5.
        /// </summary>
        private void ApplyBoost(DamageAction action, bool mirrored)
        {
            float health = Hero.Instance.Health.Attribute.Max * removedHealthPercentage / 100f;
            float physical = (baseDamageBoost + _damageBonus.Current) * health / 100f;

            // When the triggering action is already an ExtraDamageAction, no further extra hit is
            // created, so boosts do not chain off their own hits.
            if (!(action is ExtraDamageAction))
            {
                DamageAction extra = new ExtraDamageAction();
                if (action != null)
                {
                    extra.Setup(ID, 0, action.caster._damageActionHandler, action.target.damageHandler,
                        physical, _hitbox, action.target, false);
                    // The element is set on the extra action's caster after Setup has run.
                    extra.caster.element = HitboxElement.Magical;
                    ActionPipeline.Instance.DeclareMessage(extra);
                }
            }

            float healAmount =  (action.damage.Current + physical) * (baseDrain + _drain.CurrentInt) / 100f;
            MessageDispatcher.SendMessage("drainecho", .0f);
            Ambulance.Instance.DealHealing(healAmount, "crimsonrite", Hero.Instance.gameObject, Hero.Instance.gameObject, healAmount >= 1f, true);
            CallEvents();
        }

        /// <summary>
        /// Reruns the boost on the last cached hit without the chance roll or health cost.
        /// </summary>
        public override void Activate()
        {
            ApplyBoost(_cacheAction, true);
        }

        public override string ToString()
        {
			if(this.gameObject.scene.name == null)
			{
				SoftStart();
			}

            variables["{faithUnit}"] = new VariableText(faithScaling.unit.ToString(CultureInfo.CurrentCulture), "#FFD16C");
            variables["{faithScale}"] = new VariableText("+" + faithScaling.perUnitIncrease.ToString(CultureInfo.CurrentCulture) + "%", "#FFD16C");
            variables["{persUnit}"] = new VariableText(perseveranceScaling.unit.ToString(CultureInfo.CurrentCulture), "#C3EA00");
            variables["{persScale}"] = new VariableText("+" + perseveranceScaling.perUnitIncrease.ToString(CultureInfo.CurrentCulture) + "%", "#C3EA00");
            variables["{occultUnit}"] = new VariableText(occultismScaling.unit.ToString(CultureInfo.CurrentCulture), "#BF58ED");
            variables["{occultScale}"] = new VariableText("+" + occultismScaling.perUnitIncrease.ToString(CultureInfo.CurrentCulture) + "%", "#BF58ED");

            // These description entries are created empty here and filled from Intl just below.
            variables["{faithDescription}"] = new VariableText("", "#DAC5BF");
            variables["{persDescription}"] = new VariableText("", "#DAC5BF");
            variables["{occultDescription}"] = new VariableText("", "#DAC5BF");

            variables["{faithDescription}"].value = Intl.Get("{crimsonRiteFaithDescription}", "Drain Percentage");
            variables["{persDescription}"].value = Intl.Get("{crimsonRitePersDescription}", "Chance to Activate");
            variables["{occultDescription}"].value = Intl.Get("{crimsonRiteOccultDescription}", "Damage Bonus");

            variables["{faithW}"] = new VariableText(Intl.Get("faith", "Faith"), "#FFD16C");
            variables["{perseveranceW}"] = new VariableText(Intl.Get("perseverance", "Perseverance"), "#C3EA00");
            variables["{occultismW}"] = new VariableText(Intl.Get("occultism", "Occultism"), "#BF58ED");

            variables["{physicalDmg}"] = new VariableText(Intl.Get("physicalDmg", "Physical Damage"), "#FF8E41");
            variables["{magicalDmg}"] = new VariableText(Intl.Get("magicalDmg", "Magical Damage"), "#453AA8");

            variables["{mastery}"] = new VariableText(Intl.Get("mastery", "Mastery"), "#DB9559");
            variables["{forEvery}"] = new VariableText(Intl.Get("forEvery", "for every"), "#DAC5BF");

            variables["{crimsonrite}"] = new VariableText(Intl.Get("crimsonrite", "Crimson Rite"), "#F0324D");
            variables["{bloodmancers}"] = new VariableText(Intl.Get("bloodmancers", "Bloodmancers"), "#CF2BFF");

            variables["{faithBase}"].value = baseDrain.ToString(CultureInfo.CurrentCulture);
            variables["{persBase}"].value = baseChanceToActivate.ToString(CultureInfo.CurrentCulture);
            variables["{occultBase}"].value = baseDamageBoost.ToString(CultureInfo.CurrentCulture);

            variables["{curFaith}"] = new VariableText("", "#FFD16C");
            variables["{curPers}"] = new VariableText("", "#C3EA00");
            variables["{curOccult}"] = new VariableText("", "#BF58ED");
            // Shown values are base plus bonus. For example, a 5% drain with a faith bonus of 3
            // shows {curFaith} as 8%.
            float drainActual = baseDrain + _drain.CurrentInt;
            float chanceToActivateActual = baseChanceToActivate + _chanceToActivate.CurrentInt;
            float damageBonusActual = baseDamageBoost + _damageBonus.CurrentInt;

            variables["{faithBonus}"].value = _drain.CurrentInt.ToString(CultureInfo.CurrentCulture);
            variables["{persBonus}"].value = _chanceToActivate.CurrentInt.ToString(CultureInfo.CurrentCulture);
            variables["{occultBonus}"].value = _damageBonus.CurrentInt.ToString(CultureInfo.CurrentCulture);

            variables["{curFaith}"].value = drainActual.ToString(CultureInfo.CurrentCulture) + "%";
            variables["{curPers}"].value = chanceToActivateActual.ToString(CultureInfo.CurrentCulture) + "%";
            variables["{curOccult}"].value = damageBonusActual.ToString(CultureInfo.CurrentCulture) + "%";

            variables["{lifelinear}"] = new VariableText(lifeLinear.ToString(CultureInfo.CurrentCulture) + "%", "#DAC5BF");
            variables["{removedLife}"] = new VariableText(removedHealthPercentage.ToString(CultureInfo.CurrentCulture) + "%", "#DAC5BF");

            return base.ToString();
        }

        private void CallEvents()
        {
            MessageDispatcher.SendMessage(this, eventName, ID, .0f); //Used to send messages when mastery activates
        }
        private void UpdateFaithScaling()
        {
            if (faithScaling == null) return;

            // Each update replaces the named modifier with the current scaling value instead of
            // accumulating one per second. The other two stats follow the same pattern.
            _drain.RemoveModifier("faith");
            _drain.AddModifier(new AttributeModifier(faithScaling.GetCurrentValue(MasteryScalingPaths.Faith), "faith", 0));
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
        }
    }
}
