// The game's talent catalogue as its prefabs hold it: every talent a run reaches, composed from the game's Talent,
// actions and filters (Talents.Prefab, AddAction, AddFilter): the talent runtime and its filters (J12-J13), the damage,
// stat, health, progression, summon and effect actions (J14-J18), the talents the world's helpers read (J19), the
// weapons with their skill and levels (J20), the masteries' talents (J22) and the gold bag; and the kits. Built once
// per world (a new world builds its own). The gameplay scene registers them in ScarletDatabase by id, for the console's
// AddTalent/AddKit, and stocks the Shuffler's pools with them (weapons, the hero's own weapon, families, loyalties,
// the gold bag), so level-ups and chests offer them.
using System.Collections.Generic;
using System.Linq;
using AlmeTro.Currency;
using AlmeTro.RPG;
using AlmeTro.Talents;
using GartaRel;
using Game.Scripts.Talents.Actions;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Skills;
using JALMEFEN.Skills.Data;
using JALMEFEN.Stats;
using MoreMountains.Feedbacks;
using TalvoNo;
using UnityEngine;
using static AlmeTro.RPG.TOSRpg;

namespace GartaRel.Example
{
    /// <summary>
    /// Builds every talent prefab once per world and keeps them keyed by id. The builder methods
    /// run in a fixed order because later ones look up earlier ids with Get. The console and the
    /// Shuffler then read the prefabs through All, Kits and Stock.
    /// </summary>
    public static class TalentCatalogue
    {
        /// <summary>
        /// Maps each id to its prefab. It is null until the first read of All or Kits, and null
        /// again after each world reset. Build creates it before any builder runs, so a Get inside
        /// a builder reads the partly filled map.
        /// </summary>
        static Dictionary<string, Talent> _talents;
        /// <summary>
        /// Holds the kits. Build fills it last, once every talent it names exists.
        /// </summary>
        static List<ScarletKit> _kits;

        /// <summary>
        /// The static constructor registers the reset with PlayerLoop once, when the class is first
        /// touched. The callback clears both fields together, so the next read of All or Kits
        /// rebuilds every prefab from scratch rather than returning the previous world's objects.
        /// </summary>
        static TalentCatalogue() => PlayerLoop.AddReset(() => (_talents, _kits) = (null, null));   // a new world, new prefabs

        /// <summary>The talent prefab of this id (KeyNotFoundException for an id the game has not).</summary>
        public static Talent Get(string id) => All[id];

        /// <summary>
        /// A lazy view of the map. The first read after a reset pays for the whole Build. Each
        /// later read returns the same dictionary until the next reset.
        /// </summary>
        public static IReadOnlyDictionary<string, Talent> All
        {
            get
            {
                // This null check is also what lets Get work during Build. _talents is assigned
                // before the builders run, so Build is never re-entered.
                if (_talents == null) Build();
                return _talents;
            }
        }

        /// <summary>
        /// Tests _talents rather than _kits. Build fills both in one pass, _kits at its end, so
        /// once Build returns they are either both null or both set.
        /// </summary>
        public static IReadOnlyList<ScarletKit> Kits
        {
            get
            {
                if (_talents == null) Build();
                return _kits;
            }
        }

        /// <summary>The run's curses (AffixHandler's): a curse talent on the hero, or an affix on each mob spawned while it holds.</summary>
        public static AffixConfig[] Curses() => new[]
        {
            new AffixConfig { curseID = "frailty", curseLevel = 1, curse = Get("frailty") },
            new AffixConfig { curseID = "hardened", curseLevel = 2, mobAffix = Get("hardened") },
        };

        /// <summary>The prefab a weapon's skill spawns (its bolt, page or burst).</summary>
        public static GameObject Shot(string weapon) => Get(weapon).GetComponentInChildren<SkillNonRegular>().prefab.GetComponent<Skill>().prefab;

        /// <summary>The level-up and chest pools: weapons, the hero's own weapons, families, loyalties (the gold bag is in
        /// every run's pool: RunScene.BuildGameplayScene).</summary>
        public static readonly string[] Weapons = { "axe", "firestaff", "bible", "soulburst" }, HeroWeapons = { "dagger" },
            Families = { "sharpedge", "vampirism", "fury", "brothersinblood", "venom", "bloodshield", "aegis", "thickskin", "raiseskeleton", "feast" },
            Loyalties = { "thorns", "divineties" };

        /// <summary>The vendor's flasks (vendor-only, priced in hunter points).</summary>
        public static readonly string[] Flasks = { "healthflask", "greaterflask" };

        /// <summary>ScarletDatabase holds every talent and kit; the Shuffler's pools hold what a run offers.</summary>
        public static void Stock(ScarletDatabase database, Shuffler shuffler)
        {
            // The database takes every talent and kit, including those no pool offers, so the
            // console can add any of them by id. Each call appends, so a second Stock into the
            // same database lists everything twice.
            database.talents.AddRange(All.Values);
            database.kits.AddRange(Kits);
            // Each id in the pool arrays goes through Get. An id missing from the catalogue throws
            // KeyNotFoundException here, before the run starts.
            shuffler.allRelics.AddRange(Weapons.Select(Get));
            shuffler.heroesRelics.AddRange(HeroWeapons.Select(Get));
            shuffler.families.AddRange(Families.Select(Get));
            shuffler.loyalties.AddRange(Loyalties.Select(Get));
            // The flasks join the weapons in allRelics. Their vendorOnly flag, set in Progression,
            // is what keeps them out of level-ups and chests.
            shuffler.allRelics.AddRange(Flasks.Select(Get));
        }

        /// <summary>
        /// Runs the builders, then finishes the talents that need ids from several builders: family
        /// grades, loyalty curves, rarities, the fusion recipe, the heal for filtered echoes, and
        /// the kits.
        /// </summary>
        static void Build()
        {
            // Must be assigned before the first builder runs. Each builder calls Add, which writes
            // into it, and Get, which reads it through All.
            _talents = new Dictionary<string, Talent>();
            // The order matters. StatsAndHealth reads "poison", Progression reads "rage" and
            // Helpers reads "marked", and all three are made in Runtime. Moving Runtime after any
            // of them makes that Get throw.
            Runtime();
            Damage();
            StatsAndHealth();
            Progression();
            SummonsAndEffects();
            Helpers();
            WeaponsAndMasteries();

            // Each family gets one Grade1 and one Grade2 talent. For example, "sharpedge" becomes
            // a Grade1 Duelist and "vampirism" a Grade2 Duelist. This runs after the builders
            // because every id must already be in the map.
            foreach (var (id, grade, family) in new[] { ("sharpedge", Grade.Grade1, TalentSubtype.Duelist), ("vampirism", Grade.Grade2, TalentSubtype.Duelist),
                         ("fury", Grade.Grade1, TalentSubtype.Smith), ("brothersinblood", Grade.Grade2, TalentSubtype.Smith),
                         ("venom", Grade.Grade1, TalentSubtype.Elementalist), ("bloodshield", Grade.Grade2, TalentSubtype.Elementalist),
                         ("aegis", Grade.Grade1, TalentSubtype.Priest), ("thickskin", Grade.Grade2, TalentSubtype.Priest),
                         ("raiseskeleton", Grade.Grade1, TalentSubtype.Necromancer), ("feast", Grade.Grade2, TalentSubtype.Necromancer) })
                (Get(id).talentGrade, Get(id).talentSubType) = (grade, family);
            // Example: "thorns" starts from scaling[0] = 50, so the curve runs from 50 at level 0
            // to 149 at level 99. With both tangents at slope 1, level n reads 50 + n. For
            // "divineties" the curve runs from 25 up to 124.
            foreach (var loyalty in Loyalties.Select(Get))   // a loyalty levels up to 99: its value by a curve from its first
            {
                // Only the first scaling value is read. Add guarantees at least five values, so
                // index 0 always exists.
                var first = loyalty.scaling[0];
                (loyalty.talentSubType, loyalty.curveScaling, loyalty.curve) = (TalentSubtype.Loyalty, true, new AnimationCurve(new Keyframe(0f, first, 1f, 1f), new Keyframe(99f, first + 99f, 1f, 1f)));
            }
            // Covers the ten families and the two loyalties. Weapons keep the Common rarity that
            // Weapon gives them.
            foreach (var id in Families.Concat(Loyalties)) Get(id).rarity = Rarity.Uncommon;
            (Get("stormaxe").fusionItem1, Get("stormaxe").fusionItem2) = (Get("axe"), Get("firestaff"));   // a fusion takes its recipe's weapons
            // Picks every talent with at least one filter whose actions are all EchoActions.
            // LINQ's All is true on an empty list, so a filtered talent with no actions is picked
            // too. Examples are "reaper", "stacker" and "flawless". "lifebloom" and "bladeguard"
            // are not picked, because they carry other actions.
            foreach (var gated in _talents.Values.Where(t => t.filters.Count > 0 && t.actions.All(a => a is EchoAction)))
                gated.AddAction<HealOverTimeAction>(a => { a.healValue = 5f; a.overTime = 1f; });   // what its filter lets through shows: it heals the hero

            // Kits are made last because they Get talents from every builder, including
            // "vampiricleap" and the masteries' weapons from WeaponsAndMasteries.
            _kits = new List<ScarletKit> { RunScene.Kit("ninn-kit", Get("dagger")), RunScene.Kit("arsenal", Weapons.Select(Get).ToArray()),
                RunScene.Kit("masteries", new[] { "axe", "bloodring", "froststaff", "judgement", "flask" }.Select(Get).ToArray()), RunScene.Kit("vylat-kit", Get("dagger"), Get("vampiricleap")) };
        }

        /// <summary>
        /// The defaults make a plain Effect talent with no trigger, acting on OnPreExecute from the
        /// caster's point of view. Most callers name only what differs from these.
        /// </summary>
        static Talent Add(string id, TriggerType trigger = TriggerType.None, TalentType type = TalentType.Effect,
            LifeCycleHook hook = LifeCycleHook.OnPreExecute, ActionPointOfView from = ActionPointOfView.Caster, params int[] scaling)
        {
            // Talents.Prefab builds the object. Everything after it only adjusts the result's
            // fields.
            var talent = Talents.Prefab(id, trigger, type, hook, from);
            // A given scaling replaces the prefab's own. The padding then extends it linearly.
            // Example: {20, 40} becomes 20, 40, 60, 80, 100. A single 50 becomes 50, 100, 150,
            // 200, 250. {10, 9, 8, 7, 6} already has five values and is left as it is.
            if (scaling.Length > 0) talent.scaling = scaling.ToList();
            // a value for each level the offers and UpTalent take it to (4, an ability 19): a short scaling goes on by its last step (one value: by itself)
            while (talent.scaling.Count < (type == TalentType.Ability ? 20 : 5))
                talent.scaling.Add(talent.scaling[^1] * 2 - (talent.scaling.Count > 1 ? talent.scaling[^2] : 0));
            // Dictionary.Add throws ArgumentException on a repeated id. Ids must therefore be
            // unique across Add, Caster and Weapon, which all write into this one map.
            _talents.Add(id, talent);
            return talent;
        }

        // Its action tells that it acted: an ootii message named after the talent.
        static Talent Echoing(string id, TriggerType trigger = TriggerType.None, ActionPointOfView from = ActionPointOfView.Caster)
        {
            // Goes through Add with Effect and OnPreExecute, so an echoing talent gets the same
            // five-level padding as any other.
            var talent = Add(id, trigger, from: from);
            // The event name is the talent's own id. A talent listening with OnEcho for that id
            // would fire whenever this one acts.
            talent.AddAction<EchoAction>(a => a.eventName = id);
            return talent;
        }

        static Talent Timed(string id, float time)
        {
            // Only the time limit is switched on. Refresh, buff display and actions are left for
            // the caller to add.
            var talent = Add(id);
            (talent.enableTimeLimit, talent.time) = (true, time);
            return talent;
        }

        // ---------------- J12 talent runtime, J13 filters ----------------

        static void Runtime()
        {
            // The echo fires on each hit, but the talent itself lasts only 2 seconds once held.
            var bladeecho = Echoing("bladeecho", TriggerType.OnHit);
            (bladeecho.enableTimeLimit, bladeecho.time) = (true, 2f);
            // maxStacks 2 is the base that "loyalranks" later changes through Get("rage").
            Add("rage", TriggerType.OnHit).maxStacks = 2;
            // isRefreshable lets a new copy renew the 2-second limit instead of stacking a second
            // timer. "bonuses" removes this ward from the target.
            Timed("ward", 2f).isRefreshable = true;
            // The 1-second cooldown lets at most one echo through per second, however many hits
            // land.
            var slow = Echoing("slow", TriggerType.OnHit);
            (slow.hasCooldown, slow.cdAmount) = (true, 1f);
            // After its single trigger the talent removes itself, so its echo fires once per copy
            // held.
            var once = Echoing("once", TriggerType.OnHit);
            (once.enableTriggerLimit, once.triggerLimit, once.autoDestructOnReachTriggerLimit) = (true, 1, true);
            // Fires every second with no hit needed.
            Echoing("pulse", TriggerType.OnInterval).interval = 1f;
            // One hit fires both signals. The echo "sparked" drives "thunder", and the dynamic
            // trigger "sparkhit" drives "storm". They are two separate routes that react to the
            // same hit.
            var spark = Add("spark", TriggerType.OnHit);
            spark.AddAction<EchoAction>(a => a.eventName = "sparked");
            spark.AddAction<DynamicTriggerAction>(a => a.eventName = "sparkhit");
            // OnEcho with echo "sparked" ties this talent to spark's EchoAction, not to its own
            // name.
            Echoing("thunder", TriggerType.OnEcho).echo = "sparked";
            Echoing("storm").dynamicTriggers.Add(new DynamicTrigger { trigger = "sparkhit" });   // acts once when added, then on its trigger
            // Echoes on XP pickup during a 1-second life. It also listens for "goldrush" as a
            // dynamic trigger.
            var greed = Echoing("greed", TriggerType.OnPickUpXp);
            (greed.enableTimeLimit, greed.time) = (true, 1f);
            greed.dynamicTriggers.Add(new DynamicTrigger { trigger = "goldrush" });

            // The maleficent effect that "venom" and "bloodscent" hand to the target. "reaper"
            // checks for it by id, and "bloodscent" counts it nearby.
            var poison = Add("poison");
            poison.isMaleficentEffect = true;
            // The gift goes to the target hit, marked maleficent, using the poison prefab's object
            // rather than its id.
            Add("venom", TriggerType.OnHit).AddAction<GiftEffectAction>(a => { a.talent = poison.gameObject; a.receiver = ActionPointOfView.Target; a.isMaleficent = true; });
            // Seen from the target's side, this echoes when the holder receives a gift.
            Echoing("gifted", TriggerType.OnGift, ActionPointOfView.Target);
            // Echoes on a kill only when the victim carries "poison".
            Echoing("reaper", TriggerType.OnDeath).AddFilter<GiftFilter>(f => f.giftID = new List<string> { "poison" });
            // The Weapon type comes straight from Add. It is not built by Weapon, so it has no
            // skill and no rarity or class set here.
            var staff = Add("thunder-staff", type: TalentType.Weapon);
            staff.description = "Strikes {n} foes";
            // Five values, one per level that Add pads to. {n} reads 1 at level 0 and 5 at level
            // 4.
            staff.staticVariables.Add(new TalentDescriptionStaticVariable { variable = "{n}", value = new List<float> { 1, 2, 3, 4, 5 } });

            // Only hits from a hitbox aliased "sword" pass. Each passing hit adds 10 flat Armor
            // per stack.
            var guard = Add("bladeguard", TriggerType.OnHit);
            // The ignore list is set to a new empty list, so no alias is excluded.
            guard.AddFilter<HitboxFilter>(f => { f.useAlias = true; f.aliases = new List<string> { "sword" }; f.aliasToIgnore = new List<string>(); });
            guard.AddAction<StackToStatModifierAction>(a => { a.targetStat = ExistingStats.Armor; a.value = 10f; a.type = AttributeType.Flat; });
            Echoing("stacker", TriggerType.OnHit).AddFilter<DamageStackerFilter>(f => f.value = 25f);
            Echoing("every3rd", TriggerType.OnHit).AddFilter<CriticalDamageFilter>(f => { f.stackFilter = true; f.value = 3f; });
            // compareWithHealth is set by name through World.Set. Together with compareCurrent and
            // GreaterThan, it lets the echo through only for hits the filter judges larger than
            // the health it compares with.
            Echoing("heavy", TriggerType.OnHit).AddFilter<DamageFilter>(f => { World.Set(f, "compareWithHealth", true); f.compareCurrent = true; f.operation = Signal.GreaterThan; });
            Echoing("laststand", TriggerType.OnHit).AddFilter<HealthCheckFilter>(f => { f.value = 50f; f.operation = Signal.LessThan; });
            Echoing("bare", TriggerType.OnHit).AddFilter<ShellCheckFilter>(f => f.hasShell = false);
            Echoing("shielded", TriggerType.OnHit).AddFilter<ShellCheckFilter>(f => f.hasShell = true);
            Echoing("mighty", TriggerType.OnHit).AddFilter<StatFilter>(f => { f.targetStat = ExistingStats.PhysicalPower; f.value = 10; });
            // A chance of 0, so this echo is built not to pass its filter.
            Echoing("never", TriggerType.OnHit).AddFilter<ChanceFilter>(f => f.value = 0f);
            // Echoes once at least one kill falls within a 1-second timer.
            Echoing("bloodrush", TriggerType.OnDeath).AddFilter<KillTimerFilter>(f => { f.killMin = 1; f.timer = 1f; });
            // Wants two events within a span of 1 second.
            Echoing("frenzy", TriggerType.OnDeath).AddFilter<Timeline>(f => { f.numberOfEvents = 2; f.timeSpan = 1; f.timeUnit = Timeline.TimeUnit.Seconds; });
            // Checks the enemy, not the holder, for "marked", which is added right after. The
            // check is by id, so the order of these two lines does not matter.
            Echoing("hunter", TriggerType.OnDeath).AddFilter<TalentCheckFilter>(f => { f.checkEnemy = true; f.talentId = new List<string> { "marked" }; });
            // Made here because "hunter" checks for it and "searingring" in Helpers needs its
            // object.
            Add("marked");
            Echoing("slayer", TriggerType.OnHit).AddFilter<EnemyFilter>(f => f.enemyTier = EnemyTier.Elite);
            Echoing("nightstalker", TriggerType.OnHit).AddFilter<DaytimeFilter>(f => f.checkNight = true);
            var respite = Echoing("respite", TriggerType.OnInterval);
            respite.interval = 1f;
            // Every second, this echo passes only after 2 seconds out of combat.
            respite.AddFilter<CombatCheckFilter>(f => { f.checkType = AlmeTro.Talents.CheckType.OutCombatTimer; f.minimumOutCombatTime = 2f; });
            // Acts on OnPublish instead of the default hook. Once 20 healing has been received, it
            // grants a 10 shell lasting 5 seconds.
            var lifebloom = Add("lifebloom", TriggerType.OnReceiveHealing, hook: LifeCycleHook.OnPublish);
            lifebloom.AddFilter<HealStackerFilter>(f => f.amountToTrigger = 20f);
            lifebloom.AddAction<GainShellAction>(a => { a.shellGain = 10f; a.duration = 5f; });
            // Seen from the damaged side, this passes only when the hit lands on the hero.
            Echoing("guardian", TriggerType.OnTakeDamage, ActionPointOfView.Target).AddFilter<HitHeroCheck>();
            Echoing("massacre", TriggerType.OnDeath).AddFilter<KillCountFilter>(f => f.killCount = 5);
            // Starts at a 10% chance and adds 10 for every 10 Physical Power held.
            Echoing("devotion", TriggerType.OnHit).AddFilter<LoyaltyChanceFilter>(f => { f.baseChance = 10f; f.increase = 10f; f.loyaltyAmount = 10; f.targetStat = ExistingStats.PhysicalPower; });
            Echoing("oath", TriggerType.OnHit).AddFilter<LoyaltyCheckFilter>(f => f.faction = new List<HitboxFaction> { HitboxFaction.Smith });
            var stride = Echoing("stride", TriggerType.OnInterval);
            stride.interval = 0.5f;
            // Checks every half second and passes after half a second of moving.
            stride.AddFilter<MovementCheckFilter>(f => { f.checkType = MoveCheck.MovingTimer; f.minimumMovingTime = 0.5f; });
            var flawless = Echoing("flawless", TriggerType.OnInterval);
            flawless.interval = 2f;
            flawless.AddFilter<PerfectClearFilter>();
            // Passes on the mirror's solar reverberation. "alchemicalmirrorbuffviewer" is the
            // mirror's buff.
            Echoing("reverberation", TriggerType.OnHit).AddFilter<AlchemicalMirrorFilter>(f => f.solarReverberation = true);
        }

        // ---------------- J14 damage-modifying actions ----------------

        static void Damage()
        {
            // A 50% damage increase on each hit.
            Add("fury", TriggerType.OnHit).AddAction<DamageModifierAction>(a => { a.value = 50f; a.type = AttributeType.Percentage; });
            Add("sharpedge", TriggerType.OnHit).AddAction<DamageExtraAction>(a => a.value = 15f);
            // Drains 10% through a Hitbox added to the action's own object. The alias
            // "brothersinblood" is what names those hits.
            Add("brothersinblood", TriggerType.OnHit).AddAction<BrothersInBlood>(a =>
            {
                a.drainedPercentage = 10f;
                a.hitbox = a.gameObject.AddComponent<Hitbox>();
                a.hitbox.alias = "brothersinblood";
            });
            // Has no actions. It is the id whose stacks BasedOnStacksDamageModifier counts in
            // "bonuses".
            Add("bleed");
            // Six modifiers on one talent, all run on each hit in the order added. The last one
            // strips "ward" from the target.
            var bonuses = Add("bonuses", TriggerType.OnHit);
            bonuses.AddAction<BOHDamageModAction>(a => { a.healthCheckType = HealthCheckType.Lost; a.healthAmount = 10f; a.damageIncreaseValue = 2f; });
            bonuses.AddAction<CurseDamageModifier>(a => a.value = 1f);
            bonuses.AddAction<AlliesDamageModifierAction>(a => a.value = 4f);
            bonuses.AddAction<BasedOnStacksDamageModifier>(a => { a.talentID = "bleed"; a.value = 5f; });
            bonuses.AddAction<LoyaltyDamageModifier>(a => { a.targetStat = ExistingStats.Faith; a.loyaltyAmount = 10; a.increase = 2f; });
            bonuses.AddAction<RemoveTalentAction>(a => { a.talentToRemove = "ward"; a.checkTarget = true; });
            // Scaling 50 pads to 50, 100, 150, 200, 250.
            Add("darkaccord", TriggerType.OnHit, scaling: 50).AddAction<DarkAccord>();
            Add("powerbargain", scaling: 100);
            Add("finishingblow", scaling: 10);

            // A loyalty. Its scaling of 50 is the start of the level curve that Build sets.
            var thorns = Add("thorns", TriggerType.OnTakeDamage, from: ActionPointOfView.Target, scaling: 50);
            thorns.AddAction<RetaliationAction>(a => a.canScale = true);
            // TemplarCore gets its own Hitbox, aliased "templarcore", and reads Faith and
            // Perseverance for its retaliation: 50 base, and 10 more per Faith point step.
            thorns.AddAction<TemplarCoreAction>(a =>
            {
                a.hitbox = a.gameObject.AddComponent<Hitbox>();
                a.hitbox.alias = "templarcore";
                a.faith = ExistingStats.Faith;
                a.perseverance = ExistingStats.Perseverance;
                a.baseRetaliateAmount = 50f;
                a.perFaithPointIncrease = 10f;
                a.faithDmgIncrement = 10f;
                a.perChanceIncrease = 10f;
            });
            thorns.AddAction<StackToStatModifierAction>(a => { a.targetStat = ExistingStats.Faith; a.value = 10f; a.type = AttributeType.Flat; });   // its loyalty: Faith, which the core needs
            // The second loyalty. Its 25 starts a curve from 25 to 124.
            Add("divineties", TriggerType.OnTakeDamage, from: ActionPointOfView.Target, scaling: 25).AddAction<DivineTies>();
        }

        // ---------------- J15 stat actions, J16 health actions ----------------

        static void StatsAndHealth()
        {
            // {20, 40} pads to 20, 40, 60, 80, 100. The action converts Magic Power into Physical
            // Power, scaled by the talent, and removes the source.
            Add("arcanemight", scaling: new[] { 20, 40 }).AddAction<ConvertStatsAction>(a =>
            {
                a.canScale = a.talentScale = a.remove = true;
                a.compareStat = ExistingStats.MagicPower;
                a.targetStat = ExistingStats.PhysicalPower;
            });
            // Acts on OnComplete from the damaged side. It adds 2 Armor for each 10 health lost.
            // No second stat is set.
            Add("bulwark", TriggerType.OnTakeDamage, hook: LifeCycleHook.OnComplete, from: ActionPointOfView.Target).AddAction<BOHStatModAction>(a =>
            {
                a.checkType = AlmeTro.RPG.CheckType.Lost;
                a.lostHealthAmount = 10f;
                a.statModifyValue = 2f;
                a.targetStat = ExistingStats.Armor;
                a.targetStat2 = ExistingStats.None;
            });
            // {1, 2} pads to 1, 2, 3, 4, 5, scaling a Physical Power buff with a threshold of 20.
            Add("limiar", scaling: new[] { 1, 2 }).AddAction<LimiarStatBuffAction>(a =>
            {
                a.canScale = a.remove = true;
                a.baseStat = ExistingStats.PhysicalPower;
                a.threshold = 20f;
                a.type = AttributeType.Percentage;
            });
            Add("glasscannon").AddAction<GlassCannon>(a => a.value = 50f);
            // Scaling 3 pads to 3, 6, 9, 12, 15, shared by the kit's seven actions.
            var kit = Add("nightkit", scaling: 3);
            kit.AddAction<DashBonusAction>();
            // Only the first entries of the speed and time arrays are written. Any later entries
            // keep the values the action already holds.
            kit.AddAction<BatModeAction>(a => { a.SpeedScale[0] = 20f; a.TimeScale[0] = 5f; });
            kit.AddAction<BatImprovementAction>(a => { a.SpeedScale[0] = 10f; a.TimeScale[0] = 1f; });
            kit.AddAction<SpecialModifierAction>(a => { a.value = 15f; a.effectType = EffectType.Increase; });
            kit.AddAction<ShadowsReinforcementAction>();
            kit.AddAction<DarkLinkAction>();
            kit.AddAction<LustSinPage>();

            // Drains 25% of each hit, as a percentage rather than a flat amount.
            Add("vampirism", TriggerType.OnHit).AddAction<DrainAction>(a => { a.percentageValue = true; a.drainValue = 25f; });
            // Heals half a second after damage, with scaling 20 padded to 20 through 100.
            Add("secondskin", TriggerType.OnTakeDamage, from: ActionPointOfView.Target, scaling: 20).AddAction<HealOnDamageAction>(a => { a.canScale = true; a.delayedTime = 0.5f; });
            Add("feast", TriggerType.OnDeath).AddAction<KillCountHealthAction>(a => { a.id = "feast"; a.killCount = 2; a.value = 50f; a.modify = HealthModifierAction.ModifierType.Max; });   // the id its prefab holds names its modifier
            Add("vigor").AddAction<HealthModifierAction>(a => { a.value = 20f; a.type = AttributeType.Percentage; a.fillHp = true; });
            // Shares shell with allies when a shell is gained, acting on OnPublish. Scaling 50
            // pads to 250 at level 4.
            Add("sharedward", TriggerType.OnShell, hook: LifeCycleHook.OnPublish, scaling: 50).AddAction<ReplicateHealShellOnAllies>();
            Add("thickskin").AddAction<ShellBonusAction>(a => a.value = 50f);
            // A 20 shell, based on health, lasting 5 seconds.
            Add("aegis").AddAction<GainShellAction>(a => { a.shellGain = 20f; a.basedOnHealth = true; a.duration = 5f; });
            // Gains shell from damage dealt, scaled from 25, then removes shell. The two actions
            // run in the order added.
            var bloodshield = Add("bloodshield", TriggerType.OnHit, scaling: 25);
            bloodshield.AddAction<ShellWithDamageAction>(a => { a.canScale = true; a.duration = 5f; });
            bloodshield.AddAction<RemoveShellAction>();
            // Deals 30 over 3 seconds through its own Hitbox, aliased "burn".
            Add("burn").AddAction<DamageOverTimeAction>(a =>
            {
                a.hitbox = a.gameObject.AddComponent<Hitbox>();
                a.hitbox.alias = "burn";
                a.totalDamage = 30f;
                a.duration = 3f;
            });
            Add("adrenaline").AddAction<AdrenalineShot>(a => a.decayTime = 4f);
            // Cuts 20 from max health and reduces healing by 50.
            var toll = Add("bloodtoll");
            toll.AddAction<RemoveHealth>(a => { a.value = 20f; a.modify = RemoveHealth.RemoveModifierType.Max; });
            toll.AddAction<ReduceHealingAction>(a => a.amount = 50f);
            Add("darkpurpose", scaling: 40).AddAction<DarkPurposeAction>();
            Add("dismiss").AddAction<Game.Scripts.RemoveSkeletons>();

            Add("chemicalflux").AddAction<ChemicalFlux>(a => { a.value = 10f; a.targetStat = ExistingStats.PhysicalPower; a.targetStat2 = ExistingStats.MagicPower; a.type = AttributeType.Flat; });
            Add("elfracial", type: TalentType.Racial, scaling: 5).AddAction<ElfRacialAction>(a => a.minutes = 1);
            // A Racial that reacts to the holder taking damage. Its scaling of 5 pads to 5 through
            // 25.
            Add("humanracial", TriggerType.OnTakeDamage, TalentType.Racial, from: ActionPointOfView.Target, scaling: 5).AddAction<HumanRacialAction>();
            Add("familiarblessing", scaling: 20).AddAction<FamiliarBlessingAction>(a => { a.time = 5f; a.secondsWithEffect = 7f; a.Stat = ExistingStats.MoveSpeed; a.type = AttributeType.FlatPercentage; });
            // Five explicit values that fall by one per level, so no padding applies.
            Add("familyties", TriggerType.OnTakeDamage, from: ActionPointOfView.Target, scaling: new[] { 10, 9, 8, 7, 6 }).AddAction<FamilyTiesAction>();
            Add("staticfury", TriggerType.OnHit, scaling: 5).AddAction<StaticFuryAction>();
            // The id here names its modifier, as it does for "feast".
            Add("fraudsinpage").AddAction<FraudSinPage>(a => (a.id, a.value) = ("fraudsinpage", 10f));
            var scent = Add("bloodscent", TriggerType.OnHit);   // the foe hit poisoned, max HP for each poisoned foe near
            (scent.hasCooldown, scent.cdAmount) = (true, 1f);
            // Uses Get("poison") rather than a local, which works only because Runtime runs before
            // StatsAndHealth.
            scent.AddAction<GiftEffectAction>(a => { a.talent = Get("poison").gameObject; a.receiver = ActionPointOfView.Target; a.isMaleficent = true; });
            // The ProximityCheckAction that AddAction returns is kept so HealerAction can read its
            // count of poisoned foes. It must be added before the healer.
            var near = scent.AddAction<ProximityCheckAction>(a => { a.talentID = "poison"; a.enemies = new List<GameObject>(); });
            // The healer's own id, "bloodscent", names the max health modifier it applies for each
            // poisoned foe nearby.
            scent.AddAction<HealerAction>(a => { a.id = "bloodscent"; a.canScale = a.talentScale = a.useProximity = true; a.modify = HealerAction.ModifierType.Max; a.type = AttributeType.Flat; a.proximityAction = near; });
            var intangible = Add("intangible", TriggerType.OnTakeDamage, from: ActionPointOfView.Target);
            (intangible.hasCooldown, intangible.cdAmount) = (true, 5f);
            // Grants 2 seconds of intangibility, at most once every 5 seconds.
            intangible.AddAction<IntangibleTime>(a => a.time = 2f);
        }

        // ---------------- J17 progression actions ----------------

        static void Progression()
        {
            // {20, 50} pads to 20, 50, 80, 110, 140, because each step adds the last difference of
            // 30. It starts at talentLevel 1.
            var scholar = Add("scholar", scaling: new[] { 20, 50 });
            scholar.talentLevel = 1;
            scholar.AddAction<ExpModifierAction>(a => { a.canScale = true; a.xpModifierType = XpModifierType.Rate; a.type = AttributeType.Percentage; });
            // A 15-second effect that "kindling" extends by 3 seconds through RefreshType.Add.
            Timed("smoulder", 15f);
            Add("kindling").AddAction<RefreshEffectAction>(a => { a.talentId = "smoulder"; a.refreshType = RefreshType.Add; a.value = 3f; });
            var fervor = Timed("fervor", 15f);
            // Sets the duration of the "fervor" talent that holds the proxy to 2 seconds. It
            // reaches that talent both by id and through fervor's own object.
            Timed("focus", 1f).AddAction<TalentDurationModifierAction>(a => { a.getTalentFromProxy = true; a.talentID = "fervor"; a.talentObj = fervor.gameObject; a.newDuration = 2f; });
            // The Weapon type with only an echo: no skill, rarity or class.
            var wand = Add("wand", TriggerType.OnHit, TalentType.Weapon);
            wand.AddAction<EchoAction>(a => a.eventName = "wandproc");
            Add("sacrifice").AddAction<DestroyWeaponsAction>(a => a.destroyLeastDamage = true);
            // A negative 20% health change. ignoreNegativeValueCheck lets the negative value
            // apply.
            Add("frailty").AddAction<HealthModifierAction>(a => { a.value = -20f; a.type = AttributeType.Percentage; a.ignoreNegativeValueCheck = true; });   // the curses' (Curses)
            // A mob affix. It adds 50% health to the talent's owner and refills it.
            Add("hardened").AddAction<HealthModifierAction>(a => { a.value = 50f; a.type = AttributeType.Percentage; a.fillHp = a.getHealthFromTalentOwner = true; });
            // Both are marked Cursed after they are built. This runs before Curses is called,
            // since Curses reads them through Get.
            foreach (var curse in new[] { "frailty", "hardened" }) Get(curse).talentSubType = TalentSubtype.Cursed;
            var pact = Add("pact");
            // Adds a random curse and keeps its level. The second action raises curse level by 1.
            pact.AddAction<RandomCurseHandler>(a => { a.actionType = RandomCurseHandler.Type.Add; a.persistCurseLvl = true; });
            pact.AddAction<CurseLevelModifierAction>(a => { a.value = 1; a.type = AttributeType.Flat; });
            // Scaling 4 pads to 4, 8, 12, 16, 20. triggerLimit is set to 1, but enableTriggerLimit
            // is left as the prefab has it.
            var tithe = Add("tithe", scaling: 4);
            tithe.triggerLimit = 1;
            tithe.AddAction<TriggerLimitCurseModifierAction>();
            // The Artifact that every run's pool holds. It loots 50 gold.
            Add("goldbag", type: TalentType.Artifact).AddAction<LootGoldAction>(a => { a.isGold = true; a.changeValue = 50f; });

            // An Ability, so Add pads scaling 1 to twenty values: 1, 2, ..., 20.
            var insight = Add("insight", TriggerType.OnInterval, TalentType.Ability, scaling: 1);
            (insight.talentGrade, insight.interval) = (Grade.Grade1, 1f);   // it acts once held (its copies counted) and again at its new levels
            insight.AddAction<StackToStatModifierAction>(a => { a.canScale = true; a.targetStat = ExistingStats.MagicPower; a.type = AttributeType.Flat; });
            Add("training").AddAction<AbilityUpgradeAction>(a => { a.levelCount = 2; a.talentGrade = Grade.Grade1; });
            Add("greedbook").AddAction<GreedBookAction>();
            var pages = Add("quickpages", TriggerType.OnInterval);
            pages.interval = 1f;
            // Takes 2 seconds off the cooldown of the "bible" skill every second. The bible's
            // levels start from a 4-second cooldown, set in WeaponsAndMasteries.
            pages.AddAction<CooldownModifierAction>(a => { a.skillTalentID = "bible"; a.modifier = -2f; });
            pages.AddAction<Game.Scripts.SkillDataModifierAction>();
            // Adds 100 Gold.
            Add("coinpurse").AddAction<CurrencyModifierAction>(a => { a.changeValue = 100f; a.currencyChangeType = CurrencyChange.Add; a.currency = Currencies.Gold; });
            var flaw = Add("temporalflaw", TriggerType.OnTakeDamage, from: ActionPointOfView.Target);
            (flaw.hasCooldown, flaw.cdAmount) = (true, 5f);
            // Flags the elementalist handler's temporal flaw, on damage taken, at most once every
            // 5 seconds.
            flaw.AddAction<ElementalistHandler>(a => a.temporalFlaw = true);
            Add("epiphany").AddAction<LevelUpAction>(a => a.amountToLevelUp = 2);
            // Reaches "rage" through Get, so Runtime must have run. Every 10 Physical Power counts
            // toward raising rage's stacks to 2.
            Add("loyalranks").AddAction<LoyaltyMaxStacksModifierAction>(a =>
                { a.talentObj = Get("rage").gameObject; a.newStacks = 2; a.loyaltyAmount = 10; a.targetStat = ExistingStats.PhysicalPower; });
            // The fusion's two ingredients are set in Build, after "axe" and "firestaff" exist.
            Add("stormaxe", type: TalentType.Fusion).AddAction<RemoveRecipeAction>();   // its recipe: Build
            Add("burden").AddAction<WeaponSlotReduce>(a => a.value = 1);

            // Example: healthflask costs 10 and heals 10 / 5 = 2% of health. greaterflask costs
            // 150 and heals 30%.
            foreach (var (id, price) in new[] { ("healthflask", 10), ("greaterflask", 150) })
            {
                // Hidden, so it appears only where something names it, such as the vendor.
                var flask = Add(id, type: TalentType.Hidden);
                (flask.vendorOnly, flask.goldAmount) = (true, price);   // the vendor sells it for hunter points
                flask.AddAction<HealthModifierAction>(a => { a.value = price / 5f; a.type = AttributeType.Percentage; a.fillHp = true; });
            }
        }

        // ---------------- J18 summon, skill and effect actions ----------------

        static void SummonsAndEffects()
        {
            // One ally prefab of 2 slots, shared by both summoning talents.
            var skeleton = World.AllyPrefab("skeletonAlly", slots: 2).gameObject;
            foreach (var id in new[] { "raiseskeleton", "bonecall" })
                Add(id).AddAction<ScarletSummonAction>(a => { a.allyToSummon = skeleton; a.lowerTorus = 2f; a.higherTorus = 4f; });
            // When a follower is added, this copies the summon into a free slot at radii 1 to 2.
            // The 5-second cooldown limits how often.
            var echo = Add("echoofbones", TriggerType.OnAddFollower, hook: LifeCycleHook.OnPublish);
            (echo.hasCooldown, echo.cdAmount) = (true, 5f);
            echo.AddAction<ReplicateSummonAction>(a => { a.freeSlot = true; a.lowerTorus = 1f; a.higherTorus = 2f; });
            var aura = Add("holyaura");
            // Gives "holyaura" with Replica propagation. The aura itself has no actions here.
            Add("blessing").AddAction<GiftEffectAction>(a => { a.talent = aura.gameObject; a.propagation = JALMEFEN.ActionPipelineSystem.PropagationType.Replica; });
            // The halo's effect prefab is created on the spot with an MMFeedbacks component. The
            // effect ends one second after its delay.
            Add("halo").AddAction<ControlFxAction>(a => { a.fxPrefab = PlayerLoop.CreatePrefab("HaloFx", typeof(MMFeedbacks)); a.endDelay = true; a.timing = 1f; });

            Add("fraudbook").AddAction<FraudBookAction>();
            // Heals 4 over 1 second, every 2 seconds. "rallybanner" hands this talent to each of
            // the holder's children.
            var mend = Add("alliedmend", TriggerType.OnInterval);
            mend.interval = 2f;
            mend.AddAction<HealOverTimeAction>(a => { a.healValue = 4f; a.overTime = 1f; });
            // The gift field is set by name through World.Set. It needs mend's object, which is
            // why mend is built first.
            Add("rallybanner", TriggerType.OnAddFollower, hook: LifeCycleHook.OnPublish).AddAction<GiftAllChildren>(a => World.Set(a, "gift", mend.gameObject));
            var frostward = Timed("frostward", 2f);
            frostward.showAsBuff = true;
            // Five explicit values falling from 10 to 6. Every 3 seconds it sets frostward's
            // duration to 1, then gifts it.
            var glacial = Add("glacialreckoning", TriggerType.OnInterval, scaling: new[] { 10, 9, 8, 7, 6 });
            glacial.interval = 3f;
            glacial.AddAction<GlacialReckoning>(a => { a.talentObj = frostward.gameObject; a.newDuration = 1f; });
            glacial.AddAction<GiftEffectAction>(a => a.talent = frostward.gameObject);
            Add("outburst", TriggerType.OnDeath).AddAction<OutburstCast>();
            var omen = Add("omen", TriggerType.OnDeath);
            (omen.hasCooldown, omen.cdAmount) = (true, 5f);
            // On a kill, at most every 5 seconds, only a log line is written.
            omen.AddAction<LogAction>(a => a.msg = "omen: a soul slips away");
            var chime = Add("chime", TriggerType.OnHit);
            (chime.hasCooldown, chime.cdAmount) = (true, 2f);
            // Adds an AudioSource with a new clip of 2 × 44100 samples, one channel at 44100 Hz
            // and not streamed: two seconds long.
            chime.AddAction<PlaySfxAction>(a => (a.audioFX = a.gameObject.AddComponent<AudioSource>()).clip = AudioClip.Create("Chime", 2 * 44100, 1, 44100, false));
            // Spawns a 300-HP, 2-slot anomaly after three followers are added, costing 2 slots and
            // adding 5 to the curse.
            Add("anomaly", TriggerType.OnAddFollower, hook: LifeCycleHook.OnPublish).AddAction<TheAnomaly>(a =>
                { a.id = "anomaly"; a.anomalyPrefab = World.AllyPrefab("anomaly", hp: 300f, slots: 2).gameObject; a.amountToTrigger = 3; a.slotCost = 2; a.curseBonus = 5; });
            var transplanted = Add("transplantgift");
            transplanted.showAsBuff = true;
            var transplant = Add("transplant", TriggerType.OnInterval);
            transplant.interval = 1f;
            // Every second, checks against a life threshold of 50 and hands over the
            // "transplantgift" buff made just above.
            transplant.AddAction<TransplantAction>(a => { a.lifeThreshold = 50f; a.giftTalent = transplanted.gameObject; });
            // skills a talent casts (J21): SkillAction holds its skill under the SkillHolder, SkillActionTemp makes one a cast
            var seekers = Add("seekers", TriggerType.OnInterval);
            (seekers.interval, seekers.maxStacks, seekers.refreshStackEveryTimeANewStackIsAdded) = (3f, 3, false);   // each stack keeps its own interval
            // Two guided bolts per cast, with a zero cooldown on the skill itself. Their pace
            // comes from the talent's 3-second interval.
            seekers.AddAction<SkillAction>(a => a.skillPrefab = GameScenes.Keyed(Skills.Prefab("seekers", Skills.Data<GuidedData>(d =>
                { d.amount = 2; d.speed = 10f; d.detectRange = 8f; d.timeIdle = 0.3f; d.spawnRadius = 1f; d.duration = 3f; }), Skills.Bolt("Seeker"), cooldown: 0f)));
            var smite = Add("smite", TriggerType.OnHit);
            (smite.hasCooldown, smite.cdAmount) = (true, 2f);
            // A sensor ranging 6 that hits up to 3 targets for 20 damage.
            smite.AddAction<SkillAction>(a => a.skillPrefab = GameScenes.Keyed(Skills.Prefab("smite", Skills.Data<SensorData>(d => { d.range = 6f; d.maxHits = 3; }),
                Skills.Area(0.5f, "SmiteMark"), damage: 20f, extra: typeof(Hitbox))));   // the strike hits with its own hitbox
            var repulse = Add("repulse", TriggerType.OnTakeDamage, from: ActionPointOfView.Target);
            (repulse.hasCooldown, repulse.cdAmount) = (true, 5f);
            // A continuous force field of range 4 and force 30, lasting half a second. It is cast
            // on damage taken, at most every 5 seconds.
            repulse.AddAction<SkillActionTemp>(a => Casts(a, Skills.Prefab("repulse", Skills.Data<ForceFieldData>(d =>
                { d.type = PXForce.FFType.Continuous; d.range = 4f; d.duration = 0.5f; d.force = 30f; }), Skills.Field("Repulse"))));
            // sunray aims its laser at the hero's target as a weapon does (SkillActionTemp would give it the hero's position for a direction)
            var beam = Skills.Beam("Sunray");
            beam.AddComponent<JALMEFEN.Utility.PXDespawner>().duration = 1f;   // a beam lasts a second
            // Cast when its 5-second cooldown comes round, aimed at the target.
            Caster("sunray", Skills.Prefab("sunray", Skills.Data<LaserData>(d => d.range = 8f), beam, cooldown: 5f), w => { w.autoCastByCd = true; w.aim = AimType.Target; });
        }

        // The skill SkillActionTemp instantiates for each cast, scaled by the hero's Damage: it launches once started (its delay).
        static void Casts(SkillActionTemp action, Skill skill)
        {
            // The 0.1-second delay is the launch delay of each cast.
            skill.delayToCast = 0.1f;
            // Both fields are set by name through World.Set, onto the given action only. The skill
            // is scaled by the Damage stat.
            World.Set(action, "skillPrefab", skill);
            World.Set(action, "scaleStat", JALMEFEN.Utility.StatList.Damage);
        }

        // ---------------- J19 talents the world's helpers read ----------------

        static void Helpers()
        {
            // A buff adding 5 flat Magic Power per stack.
            var soul = Add("soulenhancement");
            soul.showAsBuff = true;
            soul.AddAction<StackToStatModifierAction>(a => { a.value = 5f; a.targetStat = ExistingStats.MagicPower; a.type = AttributeType.Flat; });
            var touched = Timed("godtouchgift", 2f);
            (touched.showAsBuff, touched.trigger, touched.interval) = (true, TriggerType.OnInterval, 0.5f);   // it acts once held: its copies counted
            touched.AddAction<StackToStatModifierAction>(a => { a.value = 10f; a.targetStat = ExistingStats.PhysicalPower; a.type = AttributeType.Flat; });
            var touch = Add("godtouch", TriggerType.OnEcho, scaling: new[] { 3, 3, 2, 2, 1 });   // its level's value: God Touch's cooldown, shorter by level
            // The echo this listens for is "godtouchtrigger", not its own id.
            touch.echo = "godtouchtrigger";
            touch.AddAction<GiftEffectAction>(a => a.talent = touched.gameObject);
            // Echoes "godtouchsave" only after the gift above, since actions run in the order
            // added.
            touch.AddAction<EchoAction>(a => a.eventName = "godtouchsave");
            // Scaling 15 pads to 15, 30, 45, 60, 75.
            Add("holyencouragement", scaling: 15).AddAction<HolyEncouragementAction>();
            Caster("jinn", Skills.Prefab("jinnbolt", Skills.Data<ProjectileData>(d => { d.speed = 12f; d.duration = 1f; }), WorldTalents.JinnBolt(), cooldown: 2f),
                w => { w.autoCastByCd = true; w.aim = AimType.Target; }).scaling = new List<int> { 10, 15, 20, 25, 30 };   // its level's value: the share of the hero's HP its bolts add

            // A Glyph acting on kills. Its action echoes "onexorcismproc".
            Add("exorcism", TriggerType.OnDeath, TalentType.Glyph).AddAction<RacialTraitAction>(a => a.echo = "onexorcismproc");
            // The trigger limit is enabled with self-destruct, but the limit's count is left as
            // the prefab has it. When it fires, it echoes "EndDualGunHold".
            var release = Add("dualgunrelease", TriggerType.OnTakeDamage, from: ActionPointOfView.Target);
            (release.enableTriggerLimit, release.autoDestructOnReachTriggerLimit) = (true, true);
            release.AddAction<EchoAction>(a => a.eventName = "EndDualGunHold");
            // Spawns the hold and the Polaris prefab at the caster, then gives "dualgunrelease",
            // so that damage taken ends the hold.
            var guns = Add("dualguns");
            guns.AddAction<InstantiateAction>(a => { a.prefab = WorldTalents.DualGunHold(); a.spawn = SpawnPoint.Caster; });
            guns.AddAction<InstantiateAction>(a => { a.prefab = WorldTalents.Polaris(); a.spawn = SpawnPoint.Caster; });
            guns.AddAction<GiftEffectAction>(a => a.talent = release.gameObject);
            Add("pertinentstar", TriggerType.OnDeath).AddAction<InstantiateAction>(a => { a.prefab = WorldTalents.StarMark(); a.spawn = SpawnPoint.Target; });
            // OnHit with castTriggedByTalent, so hits cast the area at the owner, at most every 3
            // seconds.
            var rising = Caster("elementalrising", Skills.Prefab("elementalrising", Skills.Data<AOEData>(d => d.tickRate = 0.5f), Skills.Area(2f, "ElementalRising"), damage: 8f),
                w => { w.castTriggedByTalent = true; w.aim = AimType.Owner; }, TriggerType.OnHit);
            (rising.hasCooldown, rising.cdAmount) = (true, 3f);
            // A 3-second buff that matches the 15-over-3-seconds heal "holylight" gives alongside
            // it.
            var lit = Timed("holylightheal", 3f);
            lit.showAsBuff = true;
            var holy = Add("holylight", TriggerType.OnEcho);
            holy.echo = "holylighttrigger";
            holy.AddAction<GiftEffectAction>(a => a.talent = lit.gameObject);
            holy.AddAction<HealOverTimeAction>(a => { a.healValue = 15f; a.overTime = 3f; });
            // Cast when its 4-second cooldown comes round. It also listens for the echo
            // "lunarshield" and grants a 20 shell for 3 seconds.
            var lunar = Caster("lunarshield", Skills.Prefab("moon", Skills.Data<AOEData>(d => d.endDelay = 2.5f), WorldTalents.Moon(), cooldown: 4f), w => w.autoCastByCd = true, TriggerType.OnEcho);
            lunar.echo = "lunarshield";
            lunar.AddAction<GainShellAction>(a => { a.shellGain = 20f; a.duration = 3f; });
            var embrace = Add("lunarembrace", TriggerType.OnEcho);
            embrace.echo = "lunarembraceheal";
            embrace.AddAction<HealOverTimeAction>(a => { a.healValue = 10f; a.overTime = 2f; });
            // SearingRing takes the object of "marked", which Runtime made.
            Add("searingring").AddAction<InstantiateAction>(a => { a.prefab = WorldTalents.SearingRing(Get("marked").gameObject); a.spawn = SpawnPoint.Caster; });
        }

        // A talent (no weapon) whose SkillNonRegular casts `skill`, whose hitbox hits only the mobs' hurtboxes; `cast` says when.
        static Talent Caster(string id, Skill skill, System.Action<SkillNonRegular> cast, TriggerType trigger = TriggerType.None)
        {
            // Only the skill is keyed. Weapon also keys each hitbox.
            GameScenes.Keyed(skill);
            var talent = Skills.Weapon(id, skill, cast, Enumerable.Range(0, 5).Select(_ => new NonRegularSkill { damage = skill.damage, skillData = skill.data }).ToArray());   // a level each, 0 to 4
            (talent.talentType, talent.trigger) = (TalentType.Effect, trigger);
            // Bypasses Add, so no scaling padding applies. "jinn" sets its five values itself.
            _talents.Add(id, talent);
            return talent;
        }

        // ---------------- J20 weapons, J22 the masteries' talents ----------------

        static void WeaponsAndMasteries()
        {
            // A local helper that builds ProjectileData. hits = 0 sets maxCollisions to 0.
            ProjectileData Shot(float speed, float duration, int hits = 0) =>
                Skills.Data<ProjectileData>(d => { d.speed = speed; d.duration = duration; d.maxCollisions = hits; });

            // Fires on the player's basic attack. Its five damages of 25 to 50 become six level
            // entries, the last repeated.
            var dagger = Weapon("dagger", "Throws a dagger for {d}.", Skills.Prefab("daggerbolt", Shot(12f, 1f), Skills.Bolt("Dagger"), damage: 25f, cooldown: 0.6f),
                TalentSubtype.Duelist, w => w.castOnPlayerBasicAttack = true, 25f, 30f, 35f, 40f, 50f);
            // Offered only to Ninn.
            dagger.possibleHeroes = PossibleHeroes.Ninn;
            var axes = Skills.Bolt("SpinningAxe");
            axes.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;   // the orbit places its axes: its speed (degrees) moves no body
            // Three axes orbit at radius 2.5 and 180 degrees per second for 3 seconds, cast when
            // the cooldown comes round.
            Weapon("axe", "Three axes spin around the hero for {d}.", Skills.Prefab("axespin", Skills.Data<OrbitData>(d => { d.amount = 3; d.radius = 2.5f; d.speed = 180f; d.duration = 3f; d.maxCollisions = 0; }),
                axes, damage: 20f, cooldown: 3f), TalentSubtype.Smith, w => { w.autoCastByCd = true; w.aim = AimType.Owner; }, 20f, 25f, 30f, 35f, 45f);
            // Cast on basic attack and aimed at the target. Bolts fly at 10 for 10 seconds.
            Weapon("firestaff", "Bolts deal {d}.", Skills.Prefab("staffbolt", Shot(10f, 10f), Skills.Bolt("StaffBolt"), damage: 10f, cooldown: 0.5f),
                TalentSubtype.Elementalist, w => { w.castOnPlayerBasicAttack = true; w.aim = AimType.Target; }, 10f, 25f, 40f, 55f, 70f);
            // A speed of 0 with a 10-second life. Cooldown reduction applies, and the casts are
            // aimed as a target area.
            var bible = Weapon("bible", "Pages deal {d}.", Skills.Prefab("page", Shot(0f, 10f), Skills.Bolt("Page")),
                TalentSubtype.Priest, w => { w.autoCastByCd = true; w.usesCDR = true; w.aim = AimType.TargetAOE; }, 10f, 15f, 20f, 25f, 30f);
            // Every level entry, including the sixth, starts from a 4-second cooldown, which
            // "quickpages" lowers.
            foreach (var level in bible.GetComponentInChildren<SkillNonRegular>()._nonRegularSkills) level.cd = 4f;
            var soulburst = Weapon("soulburst", "Slain foes burst for {d}.", Skills.Prefab("burst", Skills.Data<AOEData>(d => d.duration = 1f), Skills.Area(2f, "Burst"), cooldown: 0f),
                TalentSubtype.Necromancer, w => { w.castTriggedByTalent = true; w.aim = AimType.DeathPoint; }, 10f, 15f, 20f, 25f, 30f);
            // The trigger is set after Weapon, so that kills drive the talent-triggered cast at
            // the death point.
            soulburst.trigger = TriggerType.OnDeath;
            var leap = Weapon("vampiricleap", "Vylat's leap bites for {d}, draining half of it.", Skills.Prefab("vampiricleap", Skills.Data<AOEData>(d => d.duration = 0.5f),
                Skills.Area(2f, "Leap"), damage: 30f, cooldown: 0f), TalentSubtype.Duelist, w => { w.manualCast = true; w.aim = AimType.Hero; }, 30f, 40f, 50f, 60f, 75f);
            // Manual cast, aimed at the hero.
            leap.possibleHeroes = PossibleHeroes.Vylat;   // cast by Vylat's VampiricLeap when he dashes

            // None of these three has actions here. "freeze" is the gift the frost staff's hits
            // carry.
            Add("bleeding");
            var freeze = Add("freeze");
            Add("frostfire");
            var mirror = Add("alchemicalmirrorbuffviewer");   // the mirror's buff: its description tells the mirror's damage
            mirror.showAsBuff = true;
            mirror.AddAction<AlchemicalMirrorDescription>();

            // the other classes' weapons (AddTalent, AddKit masteries), each with a shape of its own; their hits call their class's mastery
            Weapon("bloodring", "A ring of blood bolts deals {d}.", Skills.Prefab("bloodring", Skills.Data<CircleData>(d =>
                { d.amount = 12; d.radius = 0.5f; d.speed = 6f; d.duration = 1f; d.maxCollisions = 0; }), Skills.Bolt("BloodBolt"), damage: 15f, cooldown: 3f),
                TalentSubtype.Bloodmancer, w => { w.autoCastByCd = true; w.aim = AimType.Owner; }, 15f, 20f, 25f, 30f, 40f);
            var frost = Skills.Prefab("froststaff", Skills.Data<ChainData>(d => { d.speed = 10f; d.detectRange = 5f; d.maxChain = 3; d.duration = 2f; }),
                Skills.Bolt("FrostSpark"), damage: 12f, cooldown: 2f);
            (frost.giftOnHit, frost.giftIsMaleficent) = (freeze.gameObject, true);
            Weapon("froststaff", "A frost spark leaps from foe to foe for {d} and freezes them.", frost, TalentSubtype.Elementalist,
                w => { w.autoCastByCd = true; w.aim = AimType.Target; }, 12f, 16f, 20f, 24f, 30f);
            Weapon("judgement", "Hammers sweep ahead for {d}.", Skills.Prefab("judgement", Skills.Data<RainData>(d =>
                { d.amount = 5; d.distance = 1f; d.speed = 6f; d.duration = 1.5f; d.maxCollisions = 0; }), Skills.Bolt("Hammer"), damage: 15f, cooldown: 3f),
                TalentSubtype.Paladin, w => { w.autoCastByCd = true; w.aim = AimType.Owner; }, 15f, 20f, 25f, 30f, 40f);
            // Three flasks land within radius 2.5.
            var flask = Skills.Prefab("flask", Skills.Data<GrenadeData>(d => { d.amount = 3; d.randomRadius = 2.5f; d.duration = 0.6f; }), Skills.Bolt("Flask"), cooldown: 3f);
            // When each flask ends, its OnEnd sub-skill bursts for 20 in radius 1.5. Weapon keys
            // the blast's hitbox along with the flask's.
            flask.subSkills.Add(new SubSkill { type = SubType.OnEnd, skill = Skills.Prefab("flask", Skills.Data<AOEData>(d => d.duration = 0.2f), Skills.Area(1.5f, "FlaskBlast"), damage: 20f) });
            Weapon("flask", "Thrown flasks burst where they land.", flask, TalentSubtype.Alchemist, w => { w.autoCastByCd = true; w.aim = AimType.Owner; }, 10f, 15f, 20f, 25f, 30f);
            var valor = Timed("valor", 4f);
            valor.showAsBuff = true;
            valor.AddAction<StackToStatModifierAction>(a => { a.targetStat = ExistingStats.PhysicalPower; a.value = 20f; a.type = AttributeType.Flat; });
            // The valor talent's object is the skill's prefab. All level damages are 0, because
            // the skill buffs rather than hits.
            Weapon("warbanner", "Raises the hero's valor for 4 s.", Skills.Prefab("warbanner", Skills.Data<BuffSkillData>(), valor.gameObject, cooldown: 6f),
                TalentSubtype.Templar, w => { w.autoCastByCd = true; w.aim = AimType.Owner; }, 0f, 0f, 0f, 0f, 0f);
        }

        // A weapon of common rarity: its SkillNonRegular casts `skill` (whose hitboxes hit only the mobs' hurtboxes, with the
        // weapon's class) and sets its damage per level, each level with its skill data and description.
        static Talent Weapon(string id, string text, Skill skill, TalentSubtype family, System.Action<SkillNonRegular> cast, params float[] damage)
        {
            // Walks the skill and each sub-skill, skipping prefabs with no Hitbox, and keys every
            // hitbox found for "enemy".
            foreach (var hitbox in skill.subSkills.Select(s => s.skill).Prepend(skill).Select(s => s.prefab.GetComponent<Hitbox>()).Where(h => h != null))
            {
                GameScenes.Keyed(hitbox, "enemy");
                // the class of its hits, as SkillNonRegular.SetHitboxFaction maps it (no faction for the Duelist's)
                hitbox.faction = System.Enum.TryParse(family.ToString(), out HitboxFaction faction) ? faction : HitboxFaction.DontApply;
            }
            // an entry per level, 0 to 4, and one past the last: the description an offer of a held level-4 copy reads (level 5)
            var weapon = Skills.Weapon(id, skill, cast, damage.Append(damage[^1]).Select(d => new NonRegularSkill
            {
                damage = d, skillData = skill.data, baseDescription = text,
                variables = new List<DescriptionVariable> { new DescriptionVariable { value = d.ToString(System.Globalization.CultureInfo.InvariantCulture) } },
            }).ToArray());
            (weapon.rarity, weapon.talentSubType) = (Rarity.Common, family);
            // Example: dagger damages 25, 30, 35, 40, 50 give six entries, ending in 50, 50. Each
            // entry's text value is written in invariant culture, so 12.5 reads "12.5" on any
            // locale. A repeated id throws here.
            _talents.Add(id, weapon);
            return weapon;
        }
    }
}
