/*
 * Gives the hero a chance, on Paladin-faction hits, to launch a beacon area skill at the hero's
 * position. Hits whose caster alias is "beaconoflight" heal the hero and every non-null
 * relationship entry by a share of the damage dealt. Start waits for the hero, creates the skill
 * instance under the object tagged "SkillHolder" and hooks two OnHit listeners. A one-second tick
 * turns faith, perseverance and occultism into duration, chance and damage bonuses. Casts made by
 * the mastery itself broadcast "MasteryActivated"; casts through Activate do not.
 */
using System.Collections;
using System.Linq;
using JetBrains.Annotations;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Skills;
using JALMEFEN.Skills.Data;
using JALMEFEN.Stats;
using Dravirel;
using Dravirel.Helpers;
using TalvoNo;
using AlmeTro.RPG;
using com.ootii.Messages;
using JALMEFEN.Language;
using JALMEFEN.Utility;
using GartaRel.Skills;
using AlmeTro.Talents;
using UnityEngine;

// ReSharper disable CheckNamespace
namespace GartaRel.Masteries
{
    internal class BeaconOfLight : Mastery
    {
        public static string ID = "BeaconOfLight";

        public float baseChanceToActivate = 5f;

        /// <summary>
        /// Base heal as a percent of the beacon's damage, before any ally bonus.
        /// </summary>
        public float damageHealPercentage = 20;

        /// <summary>
        /// Extra heal percent added for each entry in the hero's relationship list.
        /// </summary>
        public float healBonusPerAllyPercentage = 10;

        public GameObject beaconOfLightSkill;

        public string skillHitboxAlias = "beaconoflight";

        /// <summary>
        /// Holds the duration that OnDestroy copies back into beaconScaling.
        /// </summary>
        public AOEData beaconBase;

        public float baseDuration = 3f;

        public float baseDamage = 70f;
        
        /// <summary>
        /// Runtime copy of beaconOfLightSkill; every cast is launched from it.
        /// </summary>
        private GameObject _skillInstance;

        /// <summary>
        /// Skill data that every cast assigns to the skill after overwriting its duration.
        /// </summary>
        public AOEData beaconScaling;

        private Skill _skill;

        private FloatStat _chanceToActivate;

        private FloatStat _damageBonus;

        private FloatStat _durationBonus;

        public static BeaconOfLight Instance;
        
        private string eventName = "MasteryActivated";

        private TOSTalentProxy _heroProxy;
        
        private TOSRpg _heroTosRpg;

        void Awake()
        {
            Instance = this;
        }
        
        IEnumerator Start()
        {
            // The skill owner and the listeners all come from the hero, so setup waits until the
            // hero exists.
            yield return new WaitUntil(() => Hero.Instance != null);
            
            _chanceToActivate = new FloatStat(ID, 0f, 0f, 100f);
            
            _durationBonus = new FloatStat(ID, 0f, 0f, 99999f);
            
            _damageBonus = new FloatStat(ID, 0f, 0f, 99999f);
            
            _heroProxy = Hero.Instance.GetComponent<TOSTalentProxy>();

            // Requires an object tagged "SkillHolder" in the scene to parent the skill instance.
            _skillInstance = Instantiate(beaconOfLightSkill, GameObject.FindWithTag("SkillHolder").transform);
            _skill = _skillInstance.GetComponent<Skill>();
            _skill.owner = _heroProxy.gameObject;
            
            // Both handlers listen for the same OnHit trigger. One rolls for a new beacon on
            // Paladin hits, the other heals from hits made by the beacon.
            _heroProxy.AddListener(TriggerType.OnHit, TryCastSkill);
            _heroProxy.AddListener(TriggerType.OnHit, BeaconOfLightHeal);

            InvokeRepeating(nameof(UpdateScaling), 1, 1);

            base.Start();
        }
        
        /// <summary>
        /// Builds the stats that ToString reads, for objects outside a scene where Start never ran.
        /// </summary>
        private void SoftStart()
        {
            _chanceToActivate = new FloatStat(ID, 0f, 0, 100f);
            _durationBonus = new FloatStat(ID, 0f, 0f, 99999f);
            _damageBonus = new FloatStat(ID, 0f, 0f, 99999f);
            base.Start();
        }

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
                _durationBonus.RemoveModifier("faith");
                // Values under 1 give no modifier, so a faith result of 0.5 leaves the duration
                // bonus at 0.
                if (faithScaling.GetCurrentValue(MasteryScalingPaths.Faith) >= 1)
                {
                    _durationBonus.AddModifier(new AttributeModifier(faithScaling.GetCurrentValue(MasteryScalingPaths.Faith), "faith"));
                }
            }
        }
        
        private void UpdatePerseveranceScaling()
        {
            if (perseveranceScaling != null)
            {
                _chanceToActivate.RemoveModifier("perseverance");
                // The same threshold applies here: a perseverance result below 1 adds no chance.
                if(perseveranceScaling.GetCurrentValue(MasteryScalingPaths.Perseverance) >= 1)
                {
                    _chanceToActivate.AddModifier(new AttributeModifier(perseveranceScaling.GetCurrentValue(MasteryScalingPaths.Perseverance), "perseverance"));
                }
            }
        }
        
        private void UpdateOcultismScaling()
        {
            if (occultismScaling != null)
            {
                _damageBonus.RemoveModifier("ocultism");
                // An occultism result below 1 adds no damage bonus.
                if (occultismScaling.GetCurrentValue(MasteryScalingPaths.Occultism) >= 1)
                {
                    _damageBonus.AddModifier(new AttributeModifier(occultismScaling.GetCurrentValue(MasteryScalingPaths.Occultism), "ocultism"));
                }
            }
        }

        /// <summary>
        /// Cast with mirrored true, so this cast does not broadcast again and cannot be mirrored
        /// into a loop.
        /// </summary>
        public override void Activate()
        {
            CastSkillOnOwner(true);
        }
        
        public override string ToString()
        {
            // A null scene name marks a non-scene object, so the stats are created before they are
            // read.
            if (gameObject.scene.name == null)
            {
                SoftStart();
            }
            
            //SCALING
            variables["{faithUnit}"] = new VariableText(faithScaling.unit.ToString(System.Globalization.CultureInfo.CurrentCulture), "#FFD16C");
            variables["{faithScale}"] = new VariableText("+" + faithScaling.perUnitIncrease.ToString(System.Globalization.CultureInfo.CurrentCulture), "#FFD16C");
            variables["{persUnit}"] = new VariableText(perseveranceScaling.unit.ToString(System.Globalization.CultureInfo.CurrentCulture), "#C3EA00");
            variables["{persScale}"] = new VariableText("+" + perseveranceScaling.perUnitIncrease.ToString(System.Globalization.CultureInfo.CurrentCulture) + "%", "#C3EA00");
            variables["{occultUnit}"] = new VariableText(occultismScaling.unit.ToString(System.Globalization.CultureInfo.CurrentCulture), "#BF58ED");
            variables["{occultScale}"] = new VariableText("+" + occultismScaling.perUnitIncrease.ToString(System.Globalization.CultureInfo.CurrentCulture), "#BF58ED");
            
            //DESCRIPTION
            variables["{faithDescription}"] = new VariableText("", "#DAC5BF");
            variables["{persDescription}"] = new VariableText("", "#DAC5BF");
            variables["{occultDescription}"] = new VariableText("", "#DAC5BF");

            variables["{beaconoflight}"] = new VariableText("", "#FFDE92");
            variables["{paladins}"] = new VariableText("", "#FFDE92");
            
            //CURRENT STATS
            variables["{curDuration}"] = new VariableText("", "#FFD16C");
            variables["{curChance}"] = new VariableText("", "#C3EA00");
            variables["{curDmg}"] = new VariableText("", "#BF58ED");
            
            //WORDS
            variables["{faithW}"] = new VariableText(Intl.Get("faith", "Faith"), "#FFD16C");
            variables["{perseveranceW}"] = new VariableText(Intl.Get("perseverance", "Perseverance"), "#C3EA00");
            variables["{occultismW}"] = new VariableText(Intl.Get("occultism", "Occultism"), "#BF58ED");
            
            variables["{physicalDmg}"] = new VariableText(Intl.Get("physicalDmg", "Physical Damage"), "#FF8E41");
            variables["{magicalDmg}"] = new VariableText(Intl.Get("magicalDmg", "Magical Damage"), "#453AA8");
            
            variables["{mastery}"] = new VariableText(Intl.Get("mastery", "Mastery"), "#DB9559");
            
            variables["{forEvery}"] = new VariableText(Intl.Get("forEvery", "for every"), "#DAC5BF");

            // Shows the heal with one ally present: 20 + 10 = 30 with the defaults.
            float curHeal = damageHealPercentage + healBonusPerAllyPercentage;
            variables["{curHeal}"] = new VariableText(curHeal.ToString(System.Globalization.CultureInfo.CurrentCulture), "#D1F819");
            
            variables["{healPerAlly}"] = new VariableText(healBonusPerAllyPercentage.ToString(System.Globalization.CultureInfo.CurrentCulture), "#DAC5BF");
            variables["{baseHeal}"] = new VariableText(damageHealPercentage.ToString(System.Globalization.CultureInfo.CurrentCulture), "#D1F819");
        
            variables["{beaconoflight}"].value = Intl.Get("beaconoflight", "Beacon of Light");
            variables["{paladins}"].value = Intl.Get("paladins", "Paladins");
            
            // The description uses the integer bonuses, while CastSkillOnOwner uses the exact
            // ones.
            float DurationBonus = baseDuration + _durationBonus.CurrentInt;
            float PerseveranceBonus = baseChanceToActivate + _chanceToActivate.CurrentInt;
            float OcultismBonus = baseDamage + _damageBonus.CurrentInt;

            variables["{faithBase}"].value = baseDuration.ToString(System.Globalization.CultureInfo.CurrentCulture);
            variables["{persBase}"].value = baseChanceToActivate.ToString(System.Globalization.CultureInfo.CurrentCulture);
            variables["{occultBase}"].value = baseDamage.ToString(System.Globalization.CultureInfo.CurrentCulture);
            
            variables["{faithBonus}"].value = _durationBonus.CurrentInt.ToString(System.Globalization.CultureInfo.CurrentCulture);
            variables["{persBonus}"].value = _chanceToActivate.CurrentInt.ToString(System.Globalization.CultureInfo.CurrentCulture);
            variables["{occultBonus}"].value = _damageBonus.CurrentInt.ToString(System.Globalization.CultureInfo.CurrentCulture);        
                
            // Duration is shown with a translated "seconds" suffix, for example "3 seconds" with
            // no faith bonus.
            variables["{curDuration}"].value = DurationBonus.ToString(System.Globalization.CultureInfo.CurrentCulture) + " " + Intl.Get("seconds", "seconds");
            variables["{curChance}"].value = PerseveranceBonus.ToString(System.Globalization.CultureInfo.CurrentCulture) + "%";
            variables["{curDmg}"].value = OcultismBonus.ToString(System.Globalization.CultureInfo.CurrentCulture);
        
            variables["{faithDescription}"].value = Intl.Get("{beaconDuration}", "Skill Duration");
            variables["{persDescription}"].value = Intl.Get("{beaconChance}", "Chance to Cast");
            variables["{occultDescription}"].value = Intl.Get("{beaconDmg}", "Damage Dealt");
            
            return base.ToString();
        }
        
        public void TryCastSkill(Payload payload)
        {
            // Only the effect stage of a damage action whose emitter is the hero's side can roll.
            if (!(payload.action is DamageAction action))
                return;
            if (payload.hook != LifeCycleHook.OnEffect) return;
            if (!payload.isEmitter)
                return;

            // The caster matches on either its primary or its secondary Paladin faction.
            if (action.caster.faction == HitboxFaction.Paladin || action.caster.secondaryFaction == HitboxFaction.Paladin)
            {
                // Rolls with the base 5 plus the exact perseverance bonus; a successful roll casts
                // and then broadcasts.
                if (PXDice.GiveMe(baseChanceToActivate + _chanceToActivate.Current, 2)) CastSkillOnOwner(false);
            }
        }
        
        public void BeaconOfLightHeal([NotNull] Payload payload)
        {
            if(!(payload.action is DamageAction action)) return;
            if (payload.hook != LifeCycleHook.OnEffect) return;
            if (!payload.isEmitter) return;
            // Only hits from a caster whose alias is the literal "beaconoflight" heal.
            if (action.caster.alias != "beaconoflight") return;

                        
            float touchDmg = action.damage.Current;
            // Counts every relationship entry, null ones included, while the healing loop below
            // skips nulls.
            float minionsAmount = Hero.Instance.TalentProxy.Relationships.ToList().Count;
            float decimalValueP = (damageHealPercentage / 100);
            float decimalValue = (minionsAmount * healBonusPerAllyPercentage) / 100;

            // Example: 100 damage with 2 entries gives 100 × 0.2 + 100 × (2 × 10 / 100) = 40.
            float dealtAmount = touchDmg * decimalValueP + touchDmg * decimalValue;
            
            // The hero receives the full amount, and each non-null summon then receives the same
            // amount.
            Ambulance.Instance.DealHealing(dealtAmount, "beaconoflight", Hero.Instance.gameObject, Hero.Instance.gameObject);

            foreach (var summon in Hero.Instance.TalentProxy.Relationships.ToList().Where(summon => summon != null).ToList())
            {
                Ambulance.Instance.DealHealing(dealtAmount, "beaconoflight", Hero.Instance.gameObject, summon.gameObject);
            }
        }

        public void CastSkillOnOwner(bool mirrored)
        {
            // The prefab's hitbox is registered with the hero's proxy before every cast.
            _heroProxy.RegisterHitbox(_skill.prefab.gameObject.GetComponent<Hitbox>());
            // Writes the scaled duration into the shared data. OnDestroy puts the base duration
            // back, so this change does not outlast the component.
            beaconScaling.duration = baseDuration + _durationBonus.Current;
            _skill.data = beaconScaling;
            _skill.damage = (baseDamage + _damageBonus.Current);
            // Skill damage and hitbox base damage both take the base plus the exact occultism
            // bonus, and the damage is calculated as pure damage.
            _skill.prefab.GetComponent<Hitbox>().baseDamage = _skill.damage;
            _skill.prefab.gameObject.GetComponent<Hitbox>().InjectDamageCalculator(new PureDamageCalculator());
            _skill.Launch(Hero.Instance.transform.position, Hero.Instance.transform.rotation.z, Hero.Instance.transform, Vector2.zero);
            // Only non-mirrored casts broadcast, which lets the mirror repeat them once.
            if (!mirrored) CallEvents();
        }
        
        void CallEvents()
        {
            MessageDispatcher.SendMessage(this, eventName, ID, 0);
        }

        void OnDestroy()
        {
            // Restores the base duration that CastSkillOnOwner overwrote.
            beaconScaling.duration = beaconBase.duration;
        }
    }
}
