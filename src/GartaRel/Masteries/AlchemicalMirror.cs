/*
 * Keeps a pool of mirror charges for the hero. Alchemist-faction hits and the
 * "AlchemicalMirrorTrigger" message may roll for a charge, and each held charge adds to the damage
 * reflected at whoever hurts the hero. When another mastery broadcasts "MasteryActivated" with its
 * ID, one charge is spent to run that mastery's Activate again half a second later. Start waits
 * for the hero, builds the three scaled stats and hooks every listener. UpdateScaling then
 * refreshes the faith, perseverance and occultism modifiers once a second; they feed the charge
 * cap, the activation chance and the reflected damage.
 */
using System;
using System.Collections;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Stats;
using Dravirel;
using Dravirel.Helpers;
using TalvoNo;
using GartaRel.Skills;
using AlmeTro.RPG;
using com.ootii.Messages;
using JALMEFEN.Language;
using JALMEFEN.Utility;
using GartaRel.Talents;
using AlmeTro.Talents;
using UnityEngine;
using Debug = UnityEngine.Debug;

// ReSharper disable CheckNamespace

namespace GartaRel.Masteries
{
    class AlchemicalMirror : Mastery
    {
        /// <summary>
        /// Sent as the data of this mastery's own broadcast. OnAnyMasteryProc ignores this value,
        /// so the mirror never repeats its own activation.
        /// </summary>
        public static string ID = "AlchemicalMirror";

        /// <summary>
        /// Charge cap before the faith bonus. AddCharge and ConsumeCharge clamp charges to this
        /// plus the integer value of _maxCharges, so 3 plus a bonus of 2 gives a cap of 5.
        /// </summary>
        public int baseCharges = 3;
        
        /// <summary>
        /// Percent chance before the perseverance bonus. TryGenerateCharge adds
        /// _chanceToActivate.Current to it and passes the sum to the dice roll.
        /// </summary>
        public float baseChanceToActivate = 5f;

        /// <summary>
        /// Reflected damage per charge before the occultism bonus.
        /// </summary>
        public float baseDmg = 500;

        public static AlchemicalMirror Instance;

        /// <summary>
        /// One copy of this talent prefab is added to the hero proxy on every AddCharge and one is
        /// removed on every ConsumeCharge, so the buff entries follow the gains and spends.
        /// </summary>
        public GameObject buffTalent;
        
        /// <summary>
        /// Current charge count, kept between 0 and the cap by the clamps in AddCharge and
        /// ConsumeCharge.
        /// </summary>
        public int charges;

        /// <summary>
        /// Holds the ID being mirrored while OnAnyMasteryProc runs. It is cleared before that
        /// handler returns, so it only rejects the same ID arriving again during that call.
        /// </summary>
        private string _lastActivatedMastery = "";

        public Hitbox hitbox;

        private FloatStat _maxCharges;

        private FloatStat _chanceToActivate;

        /// <summary>
        /// Public but hidden in the inspector; holds the occultism bonus that Retaliation adds to
        /// baseDmg.
        /// </summary>
        [HideInInspector]public FloatStat _damageBonus;

        /// <summary>
        /// Channel that every mastery shares for activation broadcasts. This class both listens on
        /// it and sends on it.
        /// </summary>
        private string eventName = "MasteryActivated";

        private TOSTalentProxy _heroProxy;

        /// <summary>
        /// Talent found by its "twinmirrors" id on the first GenerateCharge that needs it, then
        /// reused.
        /// </summary>
        private Talent _twinMirrorCache;
        

        void Awake()
        {
            Instance = this;
        }

        IEnumerator Start()
        {
            // Everything below reads Hero.Instance or its components, so setup is held back until
            // the hero exists.
            yield return new WaitUntil(() => Hero.Instance != null);

            _chanceToActivate = new FloatStat("AlchemicalMirror", 0f, 0, 100f);
            _maxCharges = new FloatStat("AlchemicalMirror", 0f, 0, 100f);
            _damageBonus = new FloatStat("AlchemicalMirror", 0f, 0, 99999f);
            
            _heroProxy = Hero.Instance.GetComponent<TOSTalentProxy>();
            // The reflect hitbox is registered with the hero's proxy, deals pure damage and is
            // owned by the hero, so reflected hits come from the hero.
            _heroProxy.RegisterHitbox(hitbox);
            hitbox.InjectDamageCalculator(new PureDamageCalculator());
            hitbox.Owner = Hero.Instance.gameObject;
            // OnTakeDamage drives the reflect, while OnHit and the trigger message drive charge
            // gain. The "MasteryActivated" listener is what repeats other masteries.
            _heroProxy.AddListener(TriggerType.OnTakeDamage, Retaliation);
            _heroProxy.AddListener(TriggerType.OnHit, OnAlchemicalWeaponHits);
            MessageDispatcher.AddListener("AlchemicalMirrorTrigger", OnProc);
            MessageDispatcher.AddListener(eventName, OnAnyMasteryProc);
            // First refresh after one second, then one every second, so scaled bonuses lag stat
            // changes by up to a second.
            InvokeRepeating(nameof(UpdateScaling), 1, 1);

            base.Start();
        }

        /// <summary>
        /// Used when ToString runs on an object that is not in a scene, where Start never ran. It
        /// builds the stats that the description reads, without hooking any listeners.
        /// </summary>
        private void SoftStart()
        {
            _chanceToActivate = new FloatStat("AlchemicalMirror", 0f, 0, 100f);
            _maxCharges = new FloatStat("AlchemicalMirror", 0f, 0, 100f);
            _damageBonus = new FloatStat("AlchemicalMirror", 0f, 0, 99999f);
            base.Start();
        }

        private void UpdateScaling()
        {
            UpdateFaithScaling();
            UpdatePerseveranceScaling();
            UpdateOcultismScaling();
            
            if (charges == 0)
            {
                // Once the charges reach zero, the buff viewer entry is removed on the next
                // one-second tick.
                _heroProxy.RemoveTalentFromProxyLists("alchemicalmirrorbuffviewer", 0, true);
            }
        }

        private void UpdateFaithScaling()
        {
            if (faithScaling != null)
            {
                // Removing by key before adding means each tick replaces the faith bonus instead
                // of stacking it.
                _maxCharges.RemoveModifier("faith");
                _maxCharges.AddModifier(new AttributeModifier(faithScaling.GetCurrentValue(MasteryScalingPaths.Faith), "faith"));
            }
        }
        
        private void UpdatePerseveranceScaling()
        {
            if (perseveranceScaling != null)
            {
                _chanceToActivate.RemoveModifier("perseverance");
                _chanceToActivate.AddModifier(new AttributeModifier(perseveranceScaling.GetCurrentValue(MasteryScalingPaths.Perseverance), "perseverance"));
            }
        }
        
        private void UpdateOcultismScaling()
        {
            if (occultismScaling != null)
            {
                _damageBonus.RemoveModifier("ocultism");
                _damageBonus.AddModifier(new AttributeModifier(occultismScaling.GetCurrentValue(MasteryScalingPaths.Occultism), "ocultism"));
            }
        }

        private void OnAnyMasteryProc(IMessage message)
        {
            // With no charges nothing is repeated. Senders that are not a Mastery and messages
            // whose data is not a string are also ignored.
            if (charges <= 0) return;

            var mastery = message.Sender as Mastery;
            if (mastery == null) return;
            var masteryid = message.Data as string;
            if (masteryid == null || masteryid == _lastActivatedMastery || masteryid == ID) return;

            _lastActivatedMastery = masteryid;
            // One charge is spent per repeated activation, before the repeat is scheduled.
            ConsumeCharge();
            try
            {
                // The other mastery's Activate is scheduled by name with a 0.5 second delay. Its
                // own Activate is expected to skip rebroadcasting, which keeps the mirror from
                // chaining.
                mastery.Invoke("Activate", 0.5f);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

            _lastActivatedMastery = "";
        }

        private void OnAlchemicalWeaponHits(Payload payload)
        {
            // Only the effect stage of damage actions where the hero's side is the emitter counts
            // as the hero's own hit.
            if (!(payload.action is DamageAction) || payload.hook != LifeCycleHook.OnEffect) return;
            var action = (DamageAction) payload.action;
            if (!payload.isEmitter) return;
            // The caster matches if either its primary or its secondary faction is Alchemist; a
            // match only rolls for a charge and does not grant one.
            if (action.caster.faction == HitboxFaction.Alchemist || action.caster.secondaryFaction == HitboxFaction.Alchemist)
            {
                TryGenerateCharge();
            }
        }

        private void Retaliation(Payload payload)
        {
            // Registered on OnTakeDamage. A non-emitter payload at the effect stage means the hero
            // was hit, so the damage goes back to the caster's owner.
            if (!(payload.action is DamageAction)) return;
            var action = (DamageAction) payload.action;
            if (payload.hook != LifeCycleHook.OnEffect) return;
            if (charges <= 0) return;
            if (!payload.isEmitter)
            {
                // Reflected damage grows with the charges held and consumes none of them; for
                // example, 3 charges × (500 + 100 bonus) = 1800.
                hitbox.baseDamage = charges * (baseDmg + _damageBonus.Current);
                hitbox.HitHurtbox(action.caster.Owner.GetComponent<Hurtbox>());
            }
        }
        
        /// <summary>
        /// Runs when the mirror activates itself. It always grants a charge and, with mirrored
        /// true, broadcasts the activation.
        /// </summary>
        public override void Activate()
        {
            GenerateCharge(true);
        }

        public override string ToString()
        {
            // A null scene name means this is not a scene instance, so the stats are built here
            // before they are read.
            if (gameObject.scene.name == null)
            {
                SoftStart();
            }
            
            variables["{faithUnit}"] = new VariableText(faithScaling.unit.ToString(System.Globalization.CultureInfo.CurrentCulture), "#FFD16C");
            variables["{faithScale}"] = new VariableText("+" + faithScaling.perUnitIncrease.ToString(System.Globalization.CultureInfo.CurrentCulture), "#FFD16C");
            
            variables["{persUnit}"] = new VariableText(perseveranceScaling.unit.ToString(System.Globalization.CultureInfo.CurrentCulture), "#C3EA00");
            variables["{persScale}"] = new VariableText("+" + perseveranceScaling.perUnitIncrease.ToString(System.Globalization.CultureInfo.CurrentCulture) + "%", "#C3EA00");
            
            variables["{occultUnit}"] = new VariableText(occultismScaling.unit.ToString(System.Globalization.CultureInfo.CurrentCulture), "#BF58ED");
            variables["{occultScale}"] = new VariableText("+" + occultismScaling.perUnitIncrease.ToString(System.Globalization.CultureInfo.CurrentCulture), "#BF58ED");
            
            variables["{faithW}"] = new VariableText(Intl.Get("faith", "Faith"), "#FFD16C");
            variables["{perseveranceW}"] = new VariableText(Intl.Get("perseverance", "Perseverance"), "#C3EA00");
            variables["{occultismW}"] = new VariableText(Intl.Get("occultism", "Occultism"), "#BF58ED");

            variables["{physicalDmg}"] = new VariableText(Intl.Get("physicalDmg", "Physical Damage"), "#FF8E41");
            variables["{magicalDmg}"] = new VariableText(Intl.Get("magicalDmg", "Magical Damage"), "#453AA8");
            
            variables["{mastery}"] = new VariableText(Intl.Get("mastery", "Mastery"), "#DB9559");
            
            variables["{forEvery}"] = new VariableText(Intl.Get("forEvery", "for every"), "#DAC5BF");

            variables["{curStacks}"] = new VariableText("", "#FFD16C");
            variables["{curChance}"] = new VariableText("", "#C3EA00");
            variables["{curDmg}"] = new VariableText("", "#BF58ED");

            // Shown totals use the integer views of the bonuses. With the defaults and no bonus,
            // the description shows 3 charges, 5% and 500.
            int FaithBonus = baseCharges + _maxCharges.CurrentInt;
            float PerseveranceBonus = baseChanceToActivate + _chanceToActivate.CurrentInt;
            float OcultismBonus = baseDmg + _damageBonus.CurrentInt;
            
            // These keys are updated through .value on existing entries rather than replaced.
            variables["{faithBase}"].value = baseCharges.ToString(System.Globalization.CultureInfo.CurrentCulture);
            variables["{persBase}"].value = baseChanceToActivate.ToString(System.Globalization.CultureInfo.CurrentCulture);
            variables["{occultBase}"].value = baseDmg.ToString(System.Globalization.CultureInfo.CurrentCulture);

            variables["{faithBonus}"].value = _maxCharges.CurrentInt.ToString(System.Globalization.CultureInfo.CurrentCulture);
            variables["{persBonus}"].value = _chanceToActivate.CurrentInt.ToString(System.Globalization.CultureInfo.CurrentCulture);
            variables["{occultBonus}"].value = _damageBonus.CurrentInt.ToString(System.Globalization.CultureInfo.CurrentCulture);
                
            
            variables["{curStacks}"].value = FaithBonus.ToString(System.Globalization.CultureInfo.CurrentCulture);
            variables["{curChance}"].value = PerseveranceBonus.ToString(System.Globalization.CultureInfo.CurrentCulture) + "%";
            variables["{curDmg}"].value = OcultismBonus.ToString(System.Globalization.CultureInfo.CurrentCulture);
            
            
            variables["{alchemicalMirror}"] = new VariableText(Intl.Get("alchemicalMirror", "Alchemical Mirror"), "#FFD78B");
            variables["{alchemists}"] = new VariableText(Intl.Get("alchemists", "Alchemists"), "#FAAA64");

            variables["{stacksDescription}"] = new VariableText(Intl.Get("{amStacksDescription}", "Max Charges"), "#DAC5BF");
            variables["{chanceDescription}"] = new VariableText(Intl.Get("{amChanceDescription}", "Chance to Activate"), "#DAC5BF");
            variables["{dmgDescription}"] = new VariableText(Intl.Get("{amDmgDescription}", "Reflected Damage"), "#DAC5BF");
            return base.ToString();
        }
        
        private void OnProc(IMessage msg)
        {
            TryGenerateCharge();
        }
    
        public void TryGenerateCharge()
        {
            // The roll uses the exact bonus, while the description shows its integer view.
            if (PXDice.GiveMe(baseChanceToActivate + _chanceToActivate.Current, 2)) GenerateCharge(false);
        }

        public void GenerateCharge(bool mirrored)
        {
            // Without the twin mirrors talent, each grant adds exactly one charge.
            if (!_heroProxy.talents.Exists(t => t != null && t.id == "twinmirrors"))
            {
                AddCharge(1);
            }
            else
            {
                if (_twinMirrorCache == null)
                {
                    _twinMirrorCache = _twinMirrorCache = _heroProxy.talents.Find(t => t != null && t.id == "twinmirrors");
                }
                var healthCondition = _twinMirrorCache.LevelValue<float>();
                // Health as a percentage of its maximum: with 50 of 200 health, 100 / 200 × 50 =
                // 25. If the talent's level value is 30, then 25 < 30 and two charges are added.
                float healthPercentage = 100 / Hero.Instance.Health.Attribute.Max * Hero.Instance.Health.Attribute.Current;
                AddCharge(healthPercentage < healthCondition ? 2 : 1);
            }

            // Checked after the clamp. Whenever the count lands on an even number, including when
            // it is already full, "fadingformula" is sent.
            if (charges % 2 == 0)
            {
                MessageDispatcher.SendMessage("fadingformula", 0);
            }
            
            // Only self-activation broadcasts. Charges from rolls stay silent, so they trigger no
            // mirroring.
            if (mirrored)
            {
                CallEvents();
            }
        }
        
        public void AddCharge(int i)
        {
            charges += i;
            // Overflow is dropped: at a cap of 5, adding 2 to 5 leaves 5, but the buff talent is
            // still added.
            charges = Mathf.Clamp(charges,0, baseCharges + _maxCharges.CurrentInt);
            _heroProxy.AddTalent(buffTalent);
        }
 
        public void ConsumeCharge()
        {
            // The decrement comes before the clamp, so a count of 0 goes to -1 and is pulled back
            // to 0.
            charges--;
            _heroProxy.RemoveTalentFromProxyLists(buffTalent.GetComponent<Talent>().id, buffTalent.GetComponent<Talent>().sk, false);
            charges = Mathf.Clamp(charges,0, baseCharges + _maxCharges.CurrentInt);
        }
        
        void CallEvents()
        {
            // Sends this instance as the sender and ID as the data, which is the same shape
            // OnAnyMasteryProc reads from others.
            MessageDispatcher.SendMessage(this, eventName, ID, 0);
        }
    }
}
