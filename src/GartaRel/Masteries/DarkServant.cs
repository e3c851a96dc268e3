/*
 * Summons a Dark Servant ally next to the hero, either by chance whenever the hero's talent proxy
 * reports an added follower or directly through Activate and Test. Start waits for the hero, then
 * creates three bonus stats and registers TrySpawnCatifundo as the listener. A one-second
 * repeating UpdateScaling call refreshes those stats from the faith, perseverance and occultism
 * scalings. SpawnCatifundo reads the stats to set the servant's health and physical power.
 * ToString fills the tooltip variables from the same base values and bonuses before deferring to
 * Mastery.ToString.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using AlmeTro.RPG;
using UnityEngine;
using JALMEFEN.Stats;
using TalvoNo;
using Steamworks;
using AlmeTro.Talents;
using AlmeTro.ActionPipelineActions;
using GartaRel.Talents;
using JALMEFEN.Utility;
using JALMEFEN.Input;
using JALMEFEN.Math;
using Dravirel.Helpers;
using com.ootii.Messages;
using Unity.Mathematics;
using Language = JALMEFEN.Language;

namespace GartaRel.Masteries
{
    /// <summary>
    /// Summons an NPC for the player to fight beside
    /// </summary>
    class DarkServant : Mastery
    {
        /// <summary>
        /// Static handle assigned in Awake; with several instances the last one to wake is the one
        /// kept.
        /// </summary>
        public static DarkServant Instance;
        
        //Constant ID used to identify this Mastery.
        public static String ID = "Necromancy";
        /// <summary>
        /// Prefab to clone; SpawnCatifundo needs it to carry Ally, Health and Stats components,
        /// with a float stat named "PhysicalPower" on Stats.
        /// </summary>
        public UnityEngine.GameObject darkServant;
        public int baseHp;
        public int baseDmg;
        /// <summary>
        /// Added to the perseverance bonus to form the roll chance and the tooltip percentage.
        /// </summary>
        public float baseChanceToActivate = 5;
        /// <summary>
        /// These three stats stay null until Start or SoftStart builds them, so UpdateScaling,
        /// ToString and spawning depend on one of those having run.
        /// </summary>
        private FloatStat _chanceToActivate;
        private FloatStat _damageBonus;
        private FloatStat _healthBonus;
        private TOSTalentProxy _heroProxy;
        /// <summary>
        /// Message type sent through MessageDispatcher when the mastery fires.
        /// </summary>
        private String eventName = "MasteryActivated";

        void Awake()
        {
            // Set in Awake so Instance is available before any Start runs.
            Instance = this;
        }
       
        IEnumerator Start()
        {
            // Start runs as a coroutine; the hero's talent proxy is read below, so nothing
            // proceeds until Hero.Instance exists.
            yield return new WaitUntil(() => (Hero.Instance != null) );

            _chanceToActivate = new FloatStat(ID, 0, 0, 100);
            _healthBonus = new FloatStat(ID, 0, 0, 99999);
            _damageBonus = new FloatStat(ID, 0, 0, 99999);
            _heroProxy = Hero.Instance.GetComponent<TOSTalentProxy>();
            // Every follower-added trigger on the hero now goes through the loyalty and dice
            // checks in TrySpawnCatifundo.
            _heroProxy.AddListener(TriggerType.OnAddFollower, TrySpawnCatifundo);

            // Called by method name after one second and then every second; renaming UpdateScaling
            // without changing this string stops the refresh.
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
            _healthBonus = new FloatStat(ID, 0, 0, 99999);
            _damageBonus = new FloatStat(ID, 0, 0, 99999);

            base.Start();
        }

        /// <summary>
        /// Each pass recomputes all three bonuses, so the stats follow scaling changes within about
        /// a second.
        /// </summary>
        private void UpdateScaling()
        {
            UpdateFaithScaling();
            UpdatePerseveranceScaling();
            UpdateOcultismScaling();
        }

        private void UpdateFaithScaling()
        {
            if (faithScaling != null)
            {
                // The old "faith" modifier is removed first so the per-second refresh replaces it
                // instead of stacking a new copy each time.
                _healthBonus.RemoveModifier("faith");
                _healthBonus
                    .AddModifier(new AttributeModifier(
                        faithScaling.GetCurrentValue(MasteryScalingPaths.Faith), "faith"));
            }
        }

        private void UpdatePerseveranceScaling()
        {
            if (perseveranceScaling != null)
            {
                // Same remove-then-add pattern, keyed "perseverance".
                _chanceToActivate.RemoveModifier("perseverance");
                _chanceToActivate
                    .AddModifier(new AttributeModifier(
                        perseveranceScaling.GetCurrentValue(MasteryScalingPaths.Perseverance), "perseverance"));
            }
        }

        private void UpdateOcultismScaling()
        {
            if (occultismScaling != null)
            {
                // The key is "ocultism" in both calls; the remove and the add must keep using the
                // same string to stay paired.
                _damageBonus.RemoveModifier("ocultism");
                _damageBonus
                    .AddModifier(new AttributeModifier(
                        occultismScaling.GetCurrentValue(MasteryScalingPaths.Occultism), "ocultism"));
            }
        }

        // the actual ability
        public override void Activate()
        {
            // Passes true, so the servant spawns but no MasteryActivated message is sent.
            SpawnCatifundo(true);
        }

        // Used for testing.
        public void Test()
        {
            // Passes false, so unlike Activate this also sends the activation message.
            SpawnCatifundo(false);
        }
        

        public override string ToString()
        {
            // A null scene name means the object is not in a loaded scene, so Start never ran and
            // the stats must be built here first.
            if (gameObject.scene.name == null)
            {
                SoftStart();
            }

            variables["{faithUnit}"] = new VariableText(faithScaling.unit.ToString(CultureInfo.CurrentCulture), "#FFD16C");
            variables["{faithScale}"] = new VariableText("+"+faithScaling.perUnitIncrease.ToString(CultureInfo.CurrentCulture), "#FFD16C");
            variables["{persUnit}"] = new VariableText(perseveranceScaling.unit.ToString(CultureInfo.CurrentCulture), "#C3EA00");
            variables["{persScale}"] = new VariableText("+"+(perseveranceScaling.perUnitIncrease).ToString(CultureInfo.CurrentCulture)+"%", "#C3EA00");
            variables["{occultUnit}"] = new VariableText(occultismScaling.unit.ToString(CultureInfo.CurrentCulture), "#BF58ED");
            variables["{occultScale}"] = new VariableText("+"+occultismScaling.perUnitIncrease.ToString(CultureInfo.CurrentCulture), "#BF58ED");

            variables["{faithDescription}"] = new VariableText("", "#DAC5BF");
            variables["{persDescription}"] = new VariableText("", "#DAC5BF");
            variables["{occultDescription}"] = new VariableText("", "#DAC5BF");

            // Replaces the empty values set just above with localized text, using the English
            // string as fallback.
            variables["{faithDescription}"].value = Language.Intl.Get("{necroFaithDescription}", "Servant's Health", true);
            variables["{persDescription}"].value = Language.Intl.Get("{necroPersDescription}", "Chance to Activate", true);
            variables["{occultDescription}"].value = Language.Intl.Get("{necroOccultDescription}", "Servant's Power", true);

            variables["{faithW}"] = new VariableText(Language.Intl.Get("faith", "Faith"), "#FFD16C");
            variables["{perseveranceW}"] = new VariableText(Language.Intl.Get("perseverance", "Perseverance"), "#C3EA00");
            variables["{occultismW}"] = new VariableText(Language.Intl.Get("occultism", "Occultism"), "#BF58ED");
            variables["{physicalPwr}"] = new VariableText(Language.Intl.Get("physicalDmg", "Physical Power"), "#FF8E41");
            variables["{magicalDmg}"] = new VariableText(Language.Intl.Get("magicalDmg", "Magical Damage"), "#453AA8");
            variables["{mastery}"] = new VariableText(Language.Intl.Get("mastery", "Mastery"), "#DB9559");

            variables["{forEvery}"] = new VariableText(Language.Intl.Get("forEvery", "for every"), "#DAC5BF");
            variables["{darkServant}"] = new VariableText(Language.Intl.Get("darkServant", "Dark Servant"), "#A93278");
            variables["{necromancers}"] = new VariableText(Language.Intl.Get("necromancers", "Necromancers"), "#7E2BE1");
            variables["{maxHealth}"] = new VariableText(Language.Intl.Get("maxHealth", "Max Health"), "#DAC5BF");
            variables["{ally}"] = new VariableText(Language.Intl.Get("ally", "Ally"), "#DAC5BF");

            // These keys are assigned through .value and not created in this method, so they must
            // already exist in variables.
            variables["{faithBase}"].value = baseHp.ToString(CultureInfo.CurrentCulture);
            variables["{persBase}"].value = baseChanceToActivate.ToString(CultureInfo.CurrentCulture);
            variables["{occultBase}"].value = baseDmg.ToString(CultureInfo.CurrentCulture);

            variables["{curFaith}"] = new VariableText("", "#FFD16C");
            variables["{curPers}"] = new VariableText("", "#C3EA00");
            variables["{curOccult}"] = new VariableText("", "#BF58ED");

            // Example: baseHp 100 with a health bonus of 40 gives "140", and a chance of 5 plus 3
            // shows as "8%".
            int curFaith = baseHp + _healthBonus.CurrentInt;
            float curPers = baseChanceToActivate + _chanceToActivate.CurrentInt;
            int curOccult = baseDmg + _damageBonus.CurrentInt;
            
            variables["{faithBonus}"].value = _healthBonus.CurrentInt.ToString(CultureInfo.CurrentCulture);
            variables["{persBonus}"].value = _chanceToActivate.CurrentInt.ToString(CultureInfo.CurrentCulture);
            variables["{occultBonus}"].value = _damageBonus.CurrentInt.ToString(CultureInfo.CurrentCulture);

            variables["{curFaith}"].value = curFaith.ToString(CultureInfo.CurrentCulture);
            variables["{curPers}"].value = curPers.ToString(CultureInfo.CurrentCulture)+"%";
            variables["{curOccult}"].value = curOccult.ToString(CultureInfo.CurrentCulture);

            return base.ToString();
        }

        /// <summary>
        /// Listener for OnAddFollower. It spawns only if the hero passes the Necromancer loyalty
        /// check and emitted the payload.
        /// </summary>
        public void TrySpawnCatifundo(Payload payload)
        {
            // First we'll do a lot of checks

            // Check if player is a Necromancer
            if (!LoyaltySystem.Instance.CheckLoyalty(TalentSubtype.Necromancer) || !payload.isEmitter)
                return;

            // Only raw-data actions whose type is "Summon" reach the roll. The spawn happens only
            // when PXDice.GiveMe returns true for baseChanceToActivate plus the perseverance
            // bonus.
            if (!(payload.action is PipelinelessRawDataAction rawAction))
                return;

            // Roll the dice
            if (rawAction.GetActionType() == "Summon" &&
                PXDice.GiveMe(baseChanceToActivate + _chanceToActivate.Current))
                SpawnCatifundo(false);
        }
        
        /// <summary>
        /// mirrored controls only whether the activation message is sent; spawning and stats are
        /// the same either way.
        /// </summary>
        public void SpawnCatifundo(bool mirrored)
        {
            // If the summon manager refuses this Ally, nothing is created.
            if (!ScarletSummonManager.Instance.CanSummonAlly(darkServant.GetComponent<Ally>()))
                return;

            // Placed at the hero's position plus an offset from PXMath.RandomTorusPoint(2f, 5f),
            // with no rotation.
            var catifundo = Instantiate(darkServant, Hero.Instance.transform.position + PXMath.RandomTorusPoint(2f, 5f), quaternion.identity);
            // Health base is baseHp plus the faith bonus, e.g. 100 + 25 = 125; physical power is
            // set the same way from baseDmg and the occultism bonus.
            catifundo.GetComponent<Health>().Attribute.SetBase(baseHp + _healthBonus.Current);
            catifundo.GetComponent<Stats>().GetFloatStat("PhysicalPower").SetBase(baseDmg + _damageBonus.Current);
            // The clone is only registered with the manager after its stats are set.
            ScarletSummonManager.Instance.AddSummon(catifundo.GetComponent<Ally>());
            if(!mirrored)
                CallEvents();
        }

        /// <summary>
        /// Sends eventName with ID as data and zero delay, with this mastery as the sender.
        /// </summary>
        private void CallEvents()
        {
            //This uses the ootii Message Dispatcher system. More specifically, this is one of the two major subsystems contained therein:
            //https://assetstore.unity.com/packages/tools/utilities/messages-a-simple-messaging-system-4722
            MessageDispatcher.SendMessage(this, eventName, ID, 0f);
        }
    }
}
