/*
 * Drives the player character as a scene-wide singleton. Awake caches the sibling components,
 * starts a 0.2-second polling timer and subscribes to the enemy sensor. Start then builds the
 * character in a fixed order: listeners and health bar, starter kit, tier talents, ultimate,
 * glyphs, saved perk modifiers, runes, a large heal, familiar, power-ups and deals. Each frame,
 * Update refreshes the movement timers, clamps the ultimate charge and, when the poll timer
 * lapses, runs the purification check. Talent additions and the "LevelUpTalent" message rebuild
 * EffectViews, which is then announced with a "BuildEffectView" message.
 */
using Dravirel.Helpers;
using com.ootii.Messages;
using MoreMountains.Feedbacks;
using JALMEFEN.Stats;
using TalvoNo;
using GartaRel;
using GartaRel.Familiars;
using GartaRel.UI.PowerUp;
using SensorToolkit;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AlmeTro.Talents;
using AlmeTro.UI;
using static AlmeTro.RPG.TOSRpg;
using UnityEngine;
using UnityEngine.UI;

namespace AlmeTro.RPG
{
    public class Hero : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Hero to run Awake; any later Hero destroys its own GameObject, so this
        /// keeps pointing at the first one.
        /// </summary>
        public static Hero Instance;
        public string heroName = "Ninn";
        public Heroes heroType;
        public Sprite heroPortrait;
        public Sprite heroCompletePortrait;
        public Health Health;
        public Stats Stats;
        public Rigidbody2D Rigidbody2D;
        public RangeSensor2D enemySensor;
        public TOSTalentProxy TalentProxy;
        public JALMEFEN.HitboxSystem.Hurtbox Hurtbox;
        public List<EffectView> EffectViews = new List<EffectView>();
        /// <summary>
        /// Per-pass set of buff ids that already have an entry in EffectViews. It is cleared at the
        /// start of every BuildEffectView call, so each id yields exactly one view per rebuild.
        /// </summary>
        private Dictionary<string, bool> _repeatIndex = new();
        /// <summary>
        /// Ultimate charge. It gains 1 per hit dealt (except while the ultimate is being cast) and
        /// 1 per hit taken, plus specialDebug per second, and Update clamps it to [0, specialMax]
        /// every frame.
        /// </summary>
        public float special = 0f;
        public float specialDebug = 0f;
        public float specialNeeded = 100f;
        public float specialMax = 100f;
        public ScarletController ScarletController;

        [Header("Kit")]
        public ScarletKit starterKit;

        /// <summary>
        /// True once the charge reaches specialNeeded. With the defaults, that takes 100 counted
        /// hits. CastUltimate does not read this property or spend any charge.
        /// </summary>
        public bool CanUseUltimate
        {
            get
            {
                return special >= specialNeeded;
            }
        }

        public GameObject UltimateTalent;

        [Header("Health Bar")]
        public GameObject healthBarPrefab;
        public Transform healthBarPivot;

        [Header("IronClad")]
        public GameObject ironCladFx;

        // Anti debuffs hability
        float _antiDebuffInt = .2f;
        /// <summary>
        /// Restarted with _antiDebuffInt each time it stops, so AntiDebuffHandler runs about once
        /// every 0.2 seconds rather than every frame.
        /// </summary>
        PXTimer _antiDebuffCheckTimer;
        // this is a special case talent
        string _antiDebuffId = "purificationrune";
        /// <summary>
        /// The two talent ids, this one and _enemyBurningId, are the entries RemoveDebuffs disposes
        /// of and whose presence triggers the purification routine.
        /// </summary>
        string _antiHealId = "healblock";
        string _enemyBurningId = "enemy_burning";

        [HideInInspector]
        public GameObject closestEnemy;
        /// <summary>
        /// Written by MovementCheck every frame. The timer of the current state accumulates in
        /// seconds, and the other timer is held at zero.
        /// </summary>
        public bool isMoving;
        public float movingTimer;
        public float standingTimer;

        public MMFeedbacks criticalFeedback;

        [Header("Power Ups")]
        public float healthIncreaseAmount;
        public float physicalPowerIncreaseAmount;
        public float magicPowerIncreaseAmount;
        public float armorIncreaseAmount;
        public float magicArmorIncreaseAmount;

        /// <summary>
        /// Counts of collected power-ups, sized to 5 in Awake. CheckPowerUps reads index 0 as
        /// physical power, 1 as magic power, 2 as armor, 3 as magic armor and 4 as health.
        /// </summary>
        [HideInInspector]
        public int[] powerPickups;

        GameObject _healthBarInstance;
        ParticleSystem _ironcladFxInstance;

        #region RPG LOGIC
        /// <summary>
        /// Created lazily on the first AntiDebuffHandler call with a 1-second start. After that,
        /// each purification restarts it for 30 seconds, and no new purification can begin while it
        /// runs.
        /// </summary>
        PXTimer _antiDebuffCooldown;

        public bool showingPause;
        /// <summary>
        /// Both values are resolved once, on the first AntiDebuffHandler call, and are then reused
        /// for the rest of this object's life.
        /// </summary>
        private bool hasAntiDebuff;
        TalvoNo.Talent _antiDebuffTalent;

        private PXSpacialOrientation Input { get => JALMEFEN.Input.PXInputManager.Input; }

        private void Awake()
        {
            // Singleton guard. The duplicate returns before caching components or subscribing to
            // anything.
            if (Instance != null)
            {
                Destroy(this.gameObject);
                return;
            }

            Instance = this;

            Health = GetComponent<Health>();
            Stats = GetComponent<Stats>();
            TalentProxy = GetComponent<TOSTalentProxy>();
            Hurtbox = GetComponent<JALMEFEN.HitboxSystem.Hurtbox>();
            ScarletController = GetComponent<ScarletController>();
            Rigidbody2D = GetComponent<Rigidbody2D>();

            // Starts the polling interval that Update checks. Without this first start, the timer
            // would be idle and Update would run the handler on the very first frame.
            _antiDebuffCheckTimer = new();
            _antiDebuffCheckTimer.StartTimer(_antiDebuffInt);

            // The closest-enemy reference is refreshed only when the sensor reports an update, not
            // every frame.
            enemySensor.OnSensorUpdate += SearchClosestEnemy;

            powerPickups = new int[5];
        }

        void Start()
        {
            // The first effect view rebuild is delayed by one second, presumably so talents added
            // later in Start are included. After that, every talent addition triggers a rebuild.
            Invoke("BuildEffectView", 1f);
            TalentProxy.OnAddTalent += BuildEffectView;
            MessageDispatcher.AddListener("LevelUpTalent", OnAddTalent);
            // Both hooks feed the ultimate charge through OnDealHit and OnTakeHit.
            TalentProxy.AddListener(TriggerType.OnHit, OnDealHit);
            TalentProxy.AddListener(TriggerType.OnTakeDamage, OnTakeHit);
            MessageDispatcher.AddListener("HeroCriticalDamage", HeroCriticalDamageEvent);

            // The order matters here. Kit, tier talents and ultimate are added before
            // SearchForGlyphs, because a glyph is only granted when the hero already owns the
            // talent it is keyed to.
            InitializeHealthBar();
            starterKit.UseKit();
            EquipTalents();
            TalentProxy.AddTalent(UltimateTalent);

            SearchForGlyphs();

            if (ScarletScale.Instance != null)
                ScarletScale.Instance.InjectCursesOnMapBasedOnCorruptionLevel();

            if (ScarletSave.Instance != null)
            {
                // For each saved perk, the matching PowerUpUIController curve is evaluated at the
                // saved amount, and the result is added as a layer-0 modifier under a fixed name.
                // A stat with no saved entry is left untouched.
                if(ScarletSave.Instance.PerkStates.TryGetValue(ExistingStats.HP, out var hp))
                {
                    var value = PowerUpUIController.HP.Evaluate(hp.amount);
                    var name = "statHPUpgrade";
                    Health.Attribute.AddModifier(new(value,
                                                     name,
                                                     layer: 0,
                                                     type: AttributeType.Simple));
                    // Only the HP branch calls HPRegen, and it does so after the maximum-health
                    // modifier has been added.
                    Health.HPRegen();
                }

                if (ScarletSave.Instance.PerkStates.TryGetValue(ExistingStats.HPRegen, out var hpregen))
                {
                    var value = PowerUpUIController.HPRegen.Evaluate(hpregen.amount);
                    var name = "statHPRegenUpgrade";
                    var statValue = Stats.GetFloatStat("HPRegen");
                    statValue.AddModifier(new(value,
                                            name,
                                            layer: 0,
                                            type: AttributeType.Simple));

                }

                if (ScarletSave.Instance.PerkStates.TryGetValue(ExistingStats.Armor, out var armor))
                {
                    var value = PowerUpUIController.Armor.Evaluate(armor.amount);
                    var name = "statArmorUpgrade";
                    var statValue = Stats.GetFloatStat("Armor");
                    statValue.AddModifier(new(value,
                                            name,
                                            layer: 0,
                                            type: AttributeType.Simple));

                }

                if (ScarletSave.Instance.PerkStates.TryGetValue(ExistingStats.MagicArmor, out var magicArmor))
                {
                    var value = PowerUpUIController.MagicArmor.Evaluate(magicArmor.amount);
                    var name = "statMagicArmorUpgrade";
                    var statValue = Stats.GetFloatStat("MagicArmor");
                    statValue.AddModifier(new(value,
                                            name,
                                            layer: 0,
                                            type: AttributeType.Simple));

                }

                if (ScarletSave.Instance.PerkStates.TryGetValue(ExistingStats.MoveSpeed, out var moveSpeed))
                {
                    var value = PowerUpUIController.MoveSpeed.Evaluate(moveSpeed.amount);
                    var name = "statMoveSpeedUpgrade";
                    var statValue = Stats.GetFloatStat("MoveSpeed");
                    statValue.AddModifier(new(value,
                                            name,
                                            layer: 0,
                                            type: AttributeType.Simple));


                }

                if (ScarletSave.Instance.PerkStates.TryGetValue(ExistingStats.PhysicalPower, out var physicalPower))
                {
                    var value = PowerUpUIController.PhysicalPower.Evaluate(physicalPower.amount);
                    var name = "statPhysicalPowerUpgrade";
                    var statValue = Stats.GetFloatStat("PhysicalPower");
                    statValue.AddModifier(new(value,
                                            name,
                                            layer: 0,
                                            type: AttributeType.Simple));


                }

                if (ScarletSave.Instance.PerkStates.TryGetValue(ExistingStats.MagicPower, out var magicPower))
                {
                    var value = PowerUpUIController.MagicPower.Evaluate(magicPower.amount);
                    var name = "statMagicPowerUpgrade";
                    var statValue = Stats.GetFloatStat("MagicPower");
                    statValue.AddModifier(new(value,
                                            name,
                                            layer: 0,
                                            type: AttributeType.Simple));


                }

                if (ScarletSave.Instance.PerkStates.TryGetValue(ExistingStats.AttackSpeed, out var attackSpeed))
                {
                    var value = PowerUpUIController.AttackSpeed.Evaluate(attackSpeed.amount);
                    var name = "statAttackSpeedUpgrade";
                    var statValue = Stats.GetFloatStat("AttackSpeed");
                    statValue.AddModifier(new(value,
                                            name,
                                            layer: 0,
                                            type: AttributeType.Simple));


                }

                if (ScarletSave.Instance.PerkStates.TryGetValue(ExistingStats.CriticalChance, out var criticalChance))
                {
                    var value = PowerUpUIController.CriticalChance.Evaluate(criticalChance.amount);
                    var name = "statCriticalChanceUpgrade";
                    var statValue = Stats.GetFloatStat("CriticalChance");
                    statValue.AddModifier(new(value,
                                            name,
                                            layer: 0,
                                            type: AttributeType.Simple));


                }

                if (ScarletSave.Instance.PerkStates.TryGetValue(ExistingStats.CriticalDamage, out var criticalDamage))
                {
                    var value = PowerUpUIController.CriticalDamage.Evaluate(criticalDamage.amount);
                    var name = "statCriticalDamageUpgrade";
                    var statValue = Stats.GetFloatStat("CriticalDamage");
                    statValue.AddModifier(new(value,
                                            name,
                                            layer: 0,
                                            type: AttributeType.Simple));


                }

                if (ScarletSave.Instance.PerkStates.TryGetValue(ExistingStats.SpellAcceleration, out var cooldownReduction))
                {
                    var value = PowerUpUIController.CooldownReduction.Evaluate(cooldownReduction.amount);
                    var name = "CooldownReductionUpgrade";
                    var statValue = Stats.GetFloatStat("SpellAcceleration");
                    statValue.AddModifier(new(value,
                                            name,
                                            layer: 0,
                                            type: AttributeType.Simple));


                }

                if (ScarletSave.Instance.PerkStates.TryGetValue(ExistingStats.Gathering, out var GatheringRange))
                {
                    var value = PowerUpUIController.GatheringRange.Evaluate(GatheringRange.amount);
                    var name = "statGatheringRangeUpgrade";
                    var statValue = Stats.GetFloatStat("Gathering");
                    // Gathering is the only saved perk applied as FlatPercentage; every other perk
                    // uses a Simple modifier.
                    statValue.AddModifier(new(value,
                                            name,
                                            layer: 0,
                                            type: AttributeType.FlatPercentage));


                }

                if (ScarletSave.Instance.PerkStates.TryGetValue(ExistingStats.Luck, out var luck))
                {
                    var value = PowerUpUIController.Luck.Evaluate(luck.amount);
                    var name = "statLuckUpgrade";
                    var statValue = Stats.GetFloatStat("Luck");
                    statValue.AddModifier(new(value,
                                            name,
                                            layer: 0,
                                            type: AttributeType.Simple));


                }

                if (ScarletSave.Instance.PerkStates.TryGetValue(ExistingStats.Greed, out var greed))
                {
                    var value = PowerUpUIController.Greed.Evaluate(greed.amount);
                    var name = "statGreedUpgrade";
                    var statValue = Stats.GetFloatStat("Greed");
                    statValue.AddModifier(new(value,
                                            name,
                                            layer: 0,
                                            type: AttributeType.Simple));


                }
            }

            // Unlike the perk block, AddRunes and SearchForGlyphs read ScarletSave.Instance
            // without a null check, so a save instance must exist by this point.
            AddRunes();
            // Adds 10000 health now, after all the modifiers above have been applied, and again
            // two seconds later through Heal.
            Invoke("Heal", 2f);

            Health.Add(10000, false, false, true);

            MessageDispatcher.AddListener("ironcladfx", ProcIronCladFx);

            LoadFamiliar();

            CheckPowerUps();
            CheckDeals();

            // Fusion talents can consume their two ingredients; see RemoveFusionRecipes.
            TalentProxy.OnAddFusion += RemoveFusionRecipes;
        }

        /// <summary>
        /// On certain fusions (see road of the saints), player needs to get rid of the fusionables
        /// </summary>
        /// <param name="talent"></param>
        void RemoveFusionRecipes(TalvoNo.Talent talent)
        {
            // Only Fusion talents carry ingredients to remove; any other addition is ignored.
            if (talent.talentType != TalentType.Fusion)
                return;

            // Matches every non-null entry whose id equals either ingredient, duplicates included.
            // The result is a separate list, so the RemoveAll calls inside the loop do not disturb
            // this iteration.
            var talents = TalentProxy.talents.FindAll(t => t != null && (t.id == talent.fusionItem1.id || t.id == talent.fusionItem2.id)).ToList();

            foreach (var tal in talents)
            {
                // The level is reset before Dispose, and the entry is removed from the proxy list
                // before its GameObject is destroyed.
                tal.talentLevel = 0;

                TalentProxy.talents.RemoveAll(t => t != null && t.id == tal.id);

                tal.Dispose();
                Destroy(tal.gameObject);
            }
        }

        void SearchClosestEnemy()
        {
            // Takes the nearest detected object, or null when the sensor sees nothing.
            closestEnemy = enemySensor.DetectedObjects.Count > 0 ? enemySensor.DetectedObjectsOrderedByDistance[0] : null;
        }

        /// <summary>
        /// Rebuilds the five power-up modifiers from the powerPickups counts. Each keyed modifier
        /// is removed before it is re-added, so repeated calls do not stack. Each value is the
        /// per-pickup amount times the count: for example, physicalPowerIncreaseAmount 2 with
        /// powerPickups[0] at 3 gives a +6 Simple modifier. Health is the exception and uses
        /// FlatPercentage. A count of zero leaves a zero-valued modifier in place.
        /// </summary>
        public void CheckPowerUps()
        {
            var hp = Health.Attribute;
            var pp = Stats.GetFloatStat("PhysicalPower");
            var mp = Stats.GetFloatStat("MagicPower");
            var ar = Stats.GetFloatStat("Armor");
            var mr = Stats.GetFloatStat("MagicArmor");

            var hpKey = "health-powerup";
            var ppKey = "physicalpower-powerup";
            var mpKey = "magicpower-powerup";
            var arKey = "armor-powerup";
            var mrKey = "magicarmor-powerup";

            hp.RemoveModifier(hpKey);
            pp.RemoveModifier(ppKey);
            mp.RemoveModifier(mpKey);
            ar.RemoveModifier(arKey);
            mr.RemoveModifier(mrKey);

            hp.AddModifier(new(healthIncreaseAmount * powerPickups[4],
                               hpKey,
                               layer: 0,
                               type: AttributeType.FlatPercentage));

            pp.AddModifier(new((float)physicalPowerIncreaseAmount * powerPickups[0],
                               ppKey,
                               layer: 0,
                               type: AttributeType.Simple));

            mp.AddModifier(new((float)magicPowerIncreaseAmount * powerPickups[1],
                               mpKey,
                               layer: 0,
                               type: AttributeType.Simple));

            ar.AddModifier(new((float)armorIncreaseAmount * powerPickups[2],
                               arKey,
                               layer: 0,
                               type: AttributeType.Simple));

            mr.AddModifier(new((float)magicArmorIncreaseAmount * powerPickups[3],
                               mrKey,
                               layer: 0,
                               type: AttributeType.Simple));
        }

        /// <summary>
        /// Applies the purchased deals for the first 19 ExistingStats values. Each modifier is
        /// worth the deal's value times the bought count in ScarletSave.Instance.deals[i]: for
        /// example, a value of 5 bought twice gives 10, using the deal's own AttributeType. HP goes
        /// to Health.Attribute under "hp-deal". Every other stat is resolved through
        /// TOSRpg.StatDict and keyed as its name plus "-deal". Removing before adding keeps
        /// repeated calls from stacking.
        /// </summary>
        public void CheckDeals()
        {

            for (int i = 0; i < 19; i++)
            {
                var stat = (ExistingStats)i;
                // A stat with no entry in the smuggler's list is skipped, and deals[i] is only
                // read when an entry exists.
                var deal = GartaRel.UI.SmugglerUIController.Instance.StatValues.FirstOrDefault(s => (int)s.stat == i);
                if (deal != null)
                {
                    if(stat == ExistingStats.HP)
                    {
                        var hp = this.Health.Attribute;
                        hp.RemoveModifier("hp-deal");
                        hp.AddModifier(new(deal.value * ScarletSave.Instance.deals[i],
                                               "hp-deal",
                                               layer: 0,
                                               type: deal.type));
                    }
                    else
                    {
                        var statsResult = TOSRpg.StatDict[stat];
                        var statValue = Stats.GetFloatStat(statsResult);
                        statValue.RemoveModifier(statsResult + "-deal");
                        statValue.AddModifier(new(deal.value * ScarletSave.Instance.deals[i],
                                               statsResult + "-deal",
                                               layer: 0,
                                               type: deal.type));
                    }
                    
                }
            }
        }

        /// <summary>
        /// Each selected glyph maps an owned talent id (the key) to a glyph talent id (the value).
        /// The glyph is added only when the key talent is present and the glyph is not, so calling
        /// this again does not add a second copy.
        /// </summary>
        void SearchForGlyphs()
        {
            var db = GameManager.Instance.passiveDatabase.talents;
            foreach(var glyphState in ScarletSave.Instance.selectedGlyphs)
            {
                if(TalentProxy.HasTalent(glyphState.Key) && !TalentProxy.HasTalent(glyphState.Value))
                {
                    // Matches the database prefab by the id on its Talent component. An id that is
                    // not found is logged and skipped.
                    var talent = db.FirstOrDefault(t => t != null && t.GetComponent<TalvoNo.Talent>() != null && t.GetComponent<TalvoNo.Talent>().id == glyphState.Value);
                    if (talent != null)
                        TalentProxy.AddTalent(talent);
                    else
                        Debug.Log("Não achei esse glyph " + glyphState.Value);
                }
            }
        }

        void AddRunes()
        {
            // Resolves each saved rune slot id through RuneDatabase and adds the matching rune to
            // the hero. Ids with no match are skipped without any message.
            var runeIds = ScarletSave.Instance.runeSlots;
            foreach (var runeId in runeIds)
            {
                var rune = GartaRel.RuneDatabase.Instance.runes.FirstOrDefault(r => r != null && r.rune != null && r.rune.id == runeId);
                if (rune != null)
                    TalentProxy.AddTalent(rune.rune.gameObject, gameObject);
            }
        }

        void Heal()
        {
            Health.Add(10000, false, false, true);
        }

        /// <summary>
        /// Only broadcasts "ultimateCast". Checking CanUseUltimate and spending the charge are left
        /// to whatever handles that message.
        /// </summary>
        public void CastUltimate()
        {
            MessageDispatcher.SendMessage("ultimateCast");
        }

        void InitalizeIroncladFx()
        {
            // Created lazily on the first proc and parented to the hero at local origin, so it
            // follows the character.
            var _instance = Instantiate(ironCladFx, transform);
            _instance.transform.localPosition = Vector3.zero;
            _ironcladFxInstance = _instance.GetComponent<ParticleSystem>();
        }

        void ProcIronCladFx(IMessage message)
        {
            StartCoroutine(HandleIronCladFX());
        }

        /// <summary>
        /// Plays the particle burst for 0.25 seconds and then stops it. The null checks cover a
        /// prefab that has no ParticleSystem.
        /// </summary>
        IEnumerator HandleIronCladFX()
        {
            if(_ironcladFxInstance == null)
                InitalizeIroncladFx();

            if (_ironcladFxInstance != null)
                _ironcladFxInstance.Play();

            yield return new WaitForSeconds(.25f);

            if(_ironcladFxInstance != null)
                _ironcladFxInstance.Stop();
        }

        /// <summary>
        /// Spawns the current familiar
        /// </summary>
        public void LoadFamiliar()
        {
            // Returns without spawning anything when there is no FamiliarAPI, no current prefab,
            // or a prefab without SummonFollower. Otherwise the familiar spawns at the hero's
            // position and is registered with SummonManager.
            if (FamiliarAPI.Instance == null)
                return;

            GameObject prefab = FamiliarAPI.Instance.GetCurrentFamiliarPrefab();
            if (prefab == null || prefab.GetComponent<SummonFollower>() == null)
                return;

            var newGo = Instantiate(prefab, transform.position, Quaternion.identity);
            var follower = newGo.GetComponent<SummonFollower>();

            SummonManager.Instance.RegisterFollower(follower);
        }

        void OnAddTalent(IMessage msg)
        {
            BuildEffectView();
        }

        /// <summary>
        /// Equip player talents/bonuses
        /// </summary>
        void EquipTalents()
        {
            if (ScarletSave.Instance == null)
                return;

            // Adds the saved offensive selections first, then the defensive ones, each resolved by
            // id in ExportTalent. Missing ids and entries without a Talent component are skipped.
            var offenseIds = ScarletSave.Instance.offensiveTierSelection;
            foreach (var offenseId in offenseIds)
            {
                var talent = ExportTalent.Instance.talents.FirstOrDefault(t => t != null && t.id == offenseId);
                if (talent == null || talent.GetComponent<TalvoNo.Talent>() == null)
                    continue;

                Instance.TalentProxy.AddTalent(talent.gameObject, Instance.gameObject);
            }

            var defenseIds = ScarletSave.Instance.defensiveTierSelection;
            foreach (var defenseId in defenseIds)
            {
                var talent = ExportTalent.Instance.talents.FirstOrDefault(t => t != null && t.id == defenseId);
                if (talent == null || talent.GetComponent<TalvoNo.Talent>() == null)
                    continue;

                Instance.TalentProxy.AddTalent(talent.gameObject, Instance.gameObject);
            }
        }

        /// <summary>
        /// Initializes the healthbar prefab for this character
        /// Assigning to Ingame canvas.
        /// </summary>
        private void InitializeHealthBar()
        {
            // The bar is parented to the in-game canvas rather than to the hero. Init receives the
            // pivot, which is what lets it follow the character.
            _healthBarInstance = Instantiate(healthBarPrefab, healthBarPivot.position, Quaternion.identity, GameAssets.Instance.ingameCanvas.transform);
            _healthBarInstance.GetComponent<MiniHealthBarManager>().Init(Health, healthBarPivot);
        }

        /// <summary>
        /// Updates the special counter based on outgoing damage.
        /// </summary>
        /// <param name="payload"></param>
        private void OnDealHit(Payload payload)
        {
            // Only the OnPreExecute hook counts, so each hit adds 1 once rather than once per
            // lifecycle stage.
            if (payload.hook != LifeCycleHook.OnPreExecute)
                return;

            // No charge is gained from hits dealt while the ultimate is being cast.
            if (ScarletController.Instance.CastingUlt)
                return;

            special++;
        }

        /// <summary>
        /// Updates the special counter based on incoming damage.
        /// </summary>
        /// <param name="payload"></param>
        private void OnTakeHit(Payload payload)
        {
            // Hits taken still add charge even while the ultimate is being cast.
            if (payload.hook != LifeCycleHook.OnPreExecute)
                return;

            special++;
        }

        void HeroCriticalDamageEvent(IMessage rmessage)
        {
            if (criticalFeedback != null)
                criticalFeedback.PlayFeedbacks();
        }

        void OnDestroy()
        {
            // Removes the three MessageDispatcher listeners registered in Start.
            MessageDispatcher.RemoveListener("LevelUpTalent", OnAddTalent);
            MessageDispatcher.RemoveListener("HeroCriticalDamage", HeroCriticalDamageEvent);
            MessageDispatcher.RemoveListener("ironcladfx", ProcIronCladFx);
        }

        #endregion

        /// <summary>
        /// Current timer that characters can use forms by SOs
        /// </summary>
        void MovementCheck()
        {
            // Keeps both timers within [0, 9999] seconds before this frame's update.
            standingTimer = Mathf.Clamp(standingTimer, 0, 9999f);
            movingTimer = Mathf.Clamp(movingTimer, 0, 9999f);

            // Any nonzero velocity counts as moving, however small.
            isMoving = Rigidbody2D.velocity != Vector2.zero;

            if (isMoving)
            {
                standingTimer = 0;
                movingTimer += Time.deltaTime;
            }
            else
            {
                movingTimer = 0;
                standingTimer += Time.deltaTime;
            }
        }

        void Update()
        {
            MovementCheck();

            // specialDebug adds charge per second: a value of 10 fills the default 100 in about 10
            // seconds. The clamp also corrects any overshoot from IncreaseSpecialDebug or
            // DecreaseSpecialDebug.
            special += specialDebug * Time.deltaTime;
            special = Mathf.Clamp(special, 0, specialMax);

            if (!_antiDebuffCheckTimer.IsRunning)
            {
                _antiDebuffCheckTimer.StartTimer(_antiDebuffInt);
                AntiDebuffHandler();
            }

        }

        void AntiDebuffHandler()
        {
            // The first call creates the cooldown with a 1-second start, so no purification can
            // happen within about a second of that call.
            if (_antiDebuffCooldown == null)
            {
                _antiDebuffCooldown = new();
                _antiDebuffCooldown.StartTimer(1);

                _antiDebuffTalent = TalentProxy.talents.Find(t => t != null && t.id == _antiDebuffId);
                hasAntiDebuff = _antiDebuffTalent != null;
            }

            if (hasAntiDebuff)
            {
                // Purification lasts for the talent's curve value at its current level, in
                // seconds.
                var timeToEnable = _antiDebuffTalent.GetCurveValueAtLevel(_antiDebuffTalent.talentLevel);

                var count = TalentProxy.talents.Count(t => t != null && (t.id == _antiHealId || t.id == _enemyBurningId));
                // Nothing happens unless at least one listed debuff is present and the 30-second
                // cooldown has expired.
                if (count <= 0 || _antiDebuffCooldown.IsRunning)
                    return;

                _antiDebuffCooldown.StartTimer(30);
                StartCoroutine(AntiDebuffRoutine(timeToEnable));
            }
        }

        /// <summary>
        /// Disposes the listed debuffs every frame until the given time has passed. For example, a
        /// time of 2 purges once per frame for about 2 seconds, catching debuffs applied during
        /// that window.
        /// </summary>
        IEnumerator AntiDebuffRoutine(float time)
        {
            float counter = 0;
            while (counter < time)
            {
                RemoveDebuffs();
                yield return 0;
                counter += Time.deltaTime;
            }
        }

        void RemoveDebuffs()
        {
            // Collects every instance of both debuff ids and disposes each one; the entries
            // themselves are not removed from the proxy list here.
            var list = TalentProxy.talents.FindAll(t => t != null && (t.id == _antiHealId || t.id == _enemyBurningId));

            foreach (var debuff in list)
            {
                debuff.Dispose();
            }
        }

        void BuildEffectView()
        {
            // Rebuilds from scratch on each call, so views for expired or removed buffs disappear.
            EffectViews.Clear();
            _repeatIndex.Clear();

            var buffs = TalentProxy.talents.FindAll(t => t != null && t.showAsBuff);

            foreach (var buff in buffs)
            {
                if (!_repeatIndex.ContainsKey(buff.id))
                {
                    _repeatIndex.Add(buff.id, true);

                    var effectView = new EffectView();

                    // Stackable buffs are grouped into one view that shows the count and the
                    // longest remaining time. For example, three stacks with 4, 7 and 2 seconds
                    // left give stacks 3 and a time of 7.
                    if (buff.maxStacks > 1)
                    {
                        var buffs2 = buffs.FindAll(t => t.id == buff.id).OrderByDescending(t => t.buffClock.RemainTime).ToList();
                        effectView.stacks = buffs2.Count;
                        effectView.timeInSeconds = Mathf.Clamp(buffs2.First().buffClock.RemainTime, 0, 999999);
                    }
                    else
                    {
                        effectView.timeInSeconds = Mathf.Clamp(buff.buffClock.RemainTime, 0, 999999);
                        effectView.stacks = 1;
                    }

                    effectView.isTimeless = !buff.enableTimeLimit;
                    effectView.createdAt = buff.createdAt;
                    effectView.isMaleficentEffect = buff.isMaleficentEffect;

                    effectView.talent = buff;

                    EffectViews.Add(effectView);
                }
            }

            // UI listeners re-read EffectViews when this message arrives.
            MessageDispatcher.SendMessage("BuildEffectView", 0);
        }

        public void IncreaseSpecialDebug(float value)
        {
            // Changes the charge directly, with no bounds; the clamp is applied on the next
            // Update.
            special += value;
        }

        public void DecreaseSpecialDebug(float value)
        {
            special -= value;
        }

        public void SetImmuneForSeconds(float seconds)
        {
            StartCoroutine(TimedImmunity(seconds));
        }

        /// <summary>
        /// Reasserts immunity every frame while the timer runs, then makes the hurtbox vulnerable
        /// once it stops.
        /// </summary>
        IEnumerator TimedImmunity(float seconds)
        {
            PXTimer _timer = new();
            _timer.StartTimer(seconds);

            while (_timer.IsRunning)
            {
                Hurtbox.SetImmune();
                yield return null;
            }

            Hurtbox.SetVulnerable();
        }

        public void SetImmune()
        {
            Hurtbox.SetImmune();
        }

        public void SetVunerable()
        {
            Hurtbox.SetVulnerable();
        }
    }
}
