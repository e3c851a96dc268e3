// The run as the scenes hold it: the persistent objects a run reads (profile save, input, UI manager, settings data,
// map scale), the hero prefab (one GameObject with the hero's scripts, its animators, sensors and bars as children)
// and the gameplay scene "Heroes" (GameManager spawning the hero of CharSelectionUIController.CurrentHero, GameAssets,
// level curve, offers, databases, HUD). Objects are built inactive, set as the inspector would, then activated;
// data assets are ScriptableObject.CreateInstance filled plainly. The example's full run reuses these.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AlmeTro;
using AlmeTro.Movement;
using AlmeTro.RPG;
using AlmeTro.Talents;
using AlmeTro.UI;
using GartaRel.Relics;
using GartaRel.UI;
using GartaRel.UI.Controllers;
using JALMEFEN.Animation;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Input;
using JALMEFEN.Settings;
using JALMEFEN.SpacialOrientation;
using JALMEFEN.Stats;
using JALMEFEN.UI;
using MoreMountains.Feedbacks;
using SensorToolkit;
using TalvoNo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace GartaRel.Example
{
    public static class RunScene
    {
        /// <summary>The hero's stats (keys of Stats, TOSRpg.ExistingStats) and their base values.</summary>
        public static readonly (string name, float value)[] HeroStats =
        {
            ("HPRegen", 0f), ("Armor", 0f), ("MagicArmor", 0f), ("MoveSpeed", 300f), ("PhysicalPower", 10f), ("MagicPower", 10f),
            ("AttackSpeed", 0f), ("CriticalChance", 0f), ("CriticalDamage", 50f), ("SpellAcceleration", 0f), ("Gathering", 3f),
            ("Luck", 0f), ("Greed", 0f), ("Spirit", 0f), ("Faith", 0f), ("Perseverance", 0f), ("Occultism", 0f), ("SummonLimit", 3f), ("SentryLimit", 3f),
            ("Damage", 10f),   // what SkillActionTemp scales its skill by (StatList)
        };

        public const string Idle = "idle", Walk = "walk", Attack = "attack", Dash = "dash", Death = "death";

        // ---------------- persistent objects (built by the menus before a run; only what a run reads) ----------------

        /// <summary>Fresh save folders, the menus' persistent objects (Menus.Base: language, input, cursor, event system,
        /// UI manager, settings; fonts), `settings` as if loaded from Settings.json, the profile save and the map scale.</summary>
        public static ScarletSave BuildPersistent(SettingsData settings = null, int corruption = 1)
        {
            Directory.CreateDirectory(Path.Combine(Menus.Folders(), "save"));
            PXInputManager.Input = null; // a new game process
            ScarletScale.CurrentMapId = GartaRel.UI.Maps.MapList.nightpine.ToString();
            Menus.Base();
            Menus.Fonts();
            if (settings != null) SettingsController.Data = settings; // as loaded from Settings.json
            var save = Scene<ScarletSave>("ScarletSave");
            Scene<ScarletScale>("Scale", s => s.currentCorruptionLevel = corruption);
            return save;
        }

        // ---------------- the hero prefab ----------------

        /// <summary>The hero prefab as GameManager's hero fields hold it (an asset until GameManager instantiates it).</summary>
        public static GameObject BuildHero(string name = "Ninn", Heroes type = Heroes.Ninn, ScarletKit starterKit = null,
            Talent ultimate = null, float hp = 100f)
        {
            var hero = PlayerLoop.CreatePrefab(name);
            hero.tag = "Player";
            hero.layer = LayerMask.NameToLayer("Ally");
            var body = hero.AddComponent<Rigidbody2D>();
            body.gravityScale = 0f;
            hero.AddComponent<CircleCollider2D>().radius = 0.5f;
            hero.AddComponent<Hurtbox>().alias = "hero";
            hero.AddComponent<Health>().baseValue = hp;
            hero.GetComponent<Health>().checkForAntiHealTalent = true;
            var stats = hero.AddComponent<Stats>();
            foreach (var (stat, value) in HeroStats) stats.inspectorStats.Add(new FloatStat(stat, value, 0f, 99999f));
            hero.AddComponent<TOSTalentProxy>();
            var enemySensor = hero.AddComponent<RangeSensor2D>();
            enemySensor.SensorRange = 12f;
            enemySensor.DetectsOnLayers = LayerMask.GetMask("Enemy");
            (enemySensor.EnableTagFilter, enemySensor.AllowedTags) = (true, new[] { "Enemy" });   // the mobs, not the hero's shots on their layer
            hero.AddComponent<TargetSystem>();
            hero.AddComponent<SuperSpriteTrail>();

            var rpg = hero.AddComponent<TOSRpg>();
            rpg.hpScaling = 10f;
            rpg.healthRegenScaling = 5f;
            rpg.mainScale = new TOSRpg.StatScale { Stat = TOSRpg.ExistingStats.PhysicalPower, basePercentagePerLevel = 8f };
            rpg.secondaryScale = new TOSRpg.StatScale { Stat = TOSRpg.ExistingStats.Armor, basePercentagePerLevel = 2f };

            var controller = hero.AddComponent<ScarletController>();
            controller.heroAnimator = Animator(hero, "Body");
            controller.shadowAnimator = Animator(hero, "Shadow");
            controller.legsAnimator = Animator(hero, "Legs");
            controller.walkAnimation = Walk; controller.idleAnimation = Idle; controller.attackAnimation = Attack;
            controller.dashAnimation = Dash; controller.deathAnimation = Death;
            controller.dashForce = new AnimationCurve(new Keyframe(0f, 600f), new Keyframe(100f, 600f));
            controller.cameraSmoothFactor = 5f;
            controller.attackCooldown = 1f;
            controller.ultimateCastFreeze = 0.2f;
            controller.ultimateSlowDuration = 0.1f;
            controller.legMimic = Child(hero, "LegMimic").AddComponent<SpriteRenderer>();
            controller.cursor = Child(hero, "Aim").AddComponent<SpacialOrientation>();
            controller.dashFeedback = Child(hero, "DashFeedback").AddComponent<MMFeedbacks>();
            controller.deathFeedback = Child(hero, "DeathFeedback").AddComponent<MMFeedbacks>();

            hero.AddComponent<ScarletSkillCaster>();
            Combat.Check(hero);
            WorldTalents.OnHero(hero);

            var h = hero.AddComponent<Hero>();
            hero.GetComponent<TOSTalentProxy>().hero = h;   // as the prefab holds it: TOSTalentProxy's Start hides the one of TalentProxy that sets it
            h.heroName = name;
            h.heroType = type;
            h.enemySensor = enemySensor;
            h.starterKit = starterKit ?? Kit("starter-" + name);
            h.UltimateTalent = (ultimate ?? Talents.Prefab(name + "-ultimate", type: TalentType.Ultimate)).gameObject;
            h.healthBarPrefab = HealthBarPrefab();
            h.healthBarPivot = Child(hero, "HealthBarPivot").transform;
            h.healthBarPivot.localPosition = new Vector3(0f, 1f, 0f);
            h.ironCladFx = PlayerLoop.CreatePrefab("IroncladFx", typeof(ParticleSystem));
            h.healthIncreaseAmount = 5f; h.physicalPowerIncreaseAmount = 2f; h.magicPowerIncreaseAmount = 2f;
            h.armorIncreaseAmount = 1f; h.magicArmorIncreaseAmount = 1f;

            var gathering = hero.AddComponent<ScarletGathering>();
            gathering.sensor = Child(hero, "GatheringSensor").AddComponent<RangeSensor2D>();
            gathering.sensor.DetectsOnLayers = ~0;
            gathering.sensor.SensorUpdateMode = RangeSensor2D.UpdateMode.FixedInterval;
            gathering.sensor.CheckInterval = 0.1f;
            gathering.pickUpFeedback = Child(hero, "PickUpFeedback").AddComponent<MMFeedbacks>();
            gathering.startPickUpFeedback = Child(hero, "StartPickUpFeedback").AddComponent<MMFeedbacks>();
            gathering.xupXupFeedback = Child(hero, "XupXupFeedback").AddComponent<MMFeedbacks>();

            var lootSensor = Child(hero, "LootSensor");
            (lootSensor.tag, lootSensor.layer) = ("LootSensor", hero.layer);
            lootSensor.AddComponent<CircleCollider2D>().radius = 1f;

            WorldMap.Underwater(hero);
            var level = hero.AddComponent<ScarletLevel>();
            level.levelUpFeedback = Child(hero, "LevelUpFeedback").AddComponent<MMFeedbacks>();
            if (type == Heroes.Vylat) VampiricLeap(hero);
            return hero;
        }

        /// <summary>Vylat's passive: with the vampiricleap weapon, a dash once ready (10 s) leaps intangible and casts it,
        /// its hits drain 50 %; then it cools down (3 s).</summary>
        static void VampiricLeap(GameObject hero)
        {
            var leap = hero.AddComponent<VampiricLeap>();
            leap.baseDrainingValue = 50f; leap.baseCd = 3f;
            leap.vampiricLeapUp = PlayerLoop.CreatePrefab("LeapUp", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        }

        static PXAnimator Animator(GameObject hero, string name)
        {
            var go = Child(hero, name);
            var animator = go.AddComponent<PXAnimator>();
            animator.spriteRenderer = go.AddComponent<SpriteRenderer>();
            var frames = new List<Sprite> { Sprite.Create(null, default, default), Sprite.Create(null, default, default) };
            var animations = new[] { Idle, Walk, Dash, Death }.Select(a => new PXAnimation { name = a, frames = frames, frameRate = 10 }).ToList();
            animations.Add(new PXAnimation { name = Attack, frames = frames, frameRate = 10, loop = false });
            animations.Add(new PXAnimation { name = Idle, layer = 1, frames = frames, frameRate = 10 });
            World.Set(animator, "animations", animations);
            World.Set(animator, "defaultAnimation", Idle);
            return animator;
        }

        static GameObject HealthBarPrefab()
        {
            var bar = PlayerLoop.CreatePrefab("HeroHealthBar", typeof(RectTransform), typeof(MiniHealthBarManager));
            var manager = bar.GetComponent<MiniHealthBarManager>();
            foreach (var field in new[] { "_healthBar", "_delayedBar", "_shellBar", "_delayedShellBar" })
                World.Set(manager, field, Child(bar, field).AddComponent<Image>());
            return bar;
        }

        // ---------------- the gameplay scene "Heroes" ----------------

        /// <summary>The gameplay scene with `heroPrefab` as the prefab of `hero`, picked on the character menu.
        /// GameManager is activated last: its Awake spawns the hero.</summary>
        public static GameManager BuildGameplayScene(GameObject heroPrefab, Heroes hero = Heroes.Ninn, Action<GameManager> inspector = null)
        {
            CharSelectionUIController.CurrentHero = hero;
            var cameraRig = new GameObject("CameraRig");
            Menus.MainCamera(cameraRig.transform);
            new GameObject("SkillHolder").tag = "SkillHolder";
            Services();
            Scene<LevelManager>("LevelManager", l => l.xpCurve = new AnimationCurve(new Keyframe(1f, 10f), new Keyframe(50f, 500f)));
            Scene<Shuffler>("Shuffler", s =>
            {
                s.allRelics = new List<Talent>(); s.heroesRelics = new List<Talent>(); s.families = new List<Talent>();
                s.loyalties = new List<Talent>();
                s.goldRelics = new List<Talent> { TalentCatalogue.Get("goldbag") };
                s.common = 50; s.uncommon = 30; s.rare = 15; s.epic = 4; s.legendary = 1;
            });
            Scene<EventManager>("Events");
            World.Clock(8);
            Scene<ScarletLootConfig>("LootConfig");
            Scene<ExportTalent>("ExportTalent");
            Shops.RuneDatabase();
            Scene<ScarletDatabase>("ScarletDatabase");
            RunScreens.Smuggler();
            Scene<AlmeTro.Currency.WalletSystem>("Wallet", w => { World.Set(w, "goldMax", 99999); World.Set(w, "coreMax", 99999); World.Set(w, "tearsMax", 99999); });
            Scene<ScarletMusicChanger>("Music", m =>   // the map's music, a silent looping clip: no audio here
            {
                var music = m.gameObject.AddComponent<AudioSource>();
                (music.clip, music.loop) = (AudioClip.Create("Music", 60 * 44100, 1, 44100, false), true);
                World.Set(m, "music", music);
            });
            var unlockables = UnlockableDatabase.Instance != null ? UnlockableDatabase.Instance : Scene<UnlockableDatabase>("Unlockables");   // the persistent one

            GameManager manager = null;
            manager = Scene<GameManager>("GameManager", g =>
            {
                g.spawnPoint = new GameObject("SpawnPoint").transform;
                g.cameraRig = cameraRig.transform;
                g.unlockableDatabase = unlockables;
                g.passiveDatabase = Kit("passives");
                g.colorSet = Hud.Colors();
                g.ultimateFX = PlayerLoop.CreatePrefab("UltimateFx", typeof(ParticleSystem));
                g.worldEaterIntroMusic = Child(g.gameObject, "WorldEaterIntro").AddComponent<AudioSource>();
                g.worldEaterLoopMusic = Child(g.gameObject, "WorldEaterLoop").AddComponent<AudioSource>();
                g.worldEaterIntroMusic.clip = AudioClip.Create("WorldEaterIntro", 2 * 44100, 1, 44100, false);   // silent clips: no audio here
                g.worldEaterLoopMusic.clip = AudioClip.Create("WorldEaterLoop", 60 * 44100, 1, 44100, false);
                g.worldEaterIntroMusic.playOnAwake = g.worldEaterLoopMusic.playOnAwake = false;   // they play with the World Eater's fight
                var field = typeof(GameManager).GetField(hero.ToString().ToLowerInvariant());
                field.SetValue(g, heroPrefab);
                inspector?.Invoke(g);
            });
            return manager;
        }

        /// <summary>The gameplay scene's services the game's code calls: GameAssets, the damage numbers' queue, healing
        /// (Ambulance), the damage tally (ScarletTracker), the summons and the curses.</summary>
        public static void Services()
        {
            Assets();
            Scene<AlmeTro.Responses.DamageMeterQueue>("DamageMeters");
            Scene<Ambulance>("Ambulance");
            Scene<ScarletTracker>("ScarletTracker");
            Scene<ScarletSummonManager>("Summons");
            Scene<AffixHandler>("Affixes", a => a.curses.AddRange(TalentCatalogue.Curses()));
        }

        /// <summary>The gameplay scene's GameAssets: the in-game canvas, the floating numbers' and death FX prefabs, the caps.</summary>
        public static GameAssets Assets() => Scene<GameAssets>("GameAssets", a =>
        {
            a.ingameCanvas = new GameObject("IngameCanvas").AddComponent<Canvas>();
            a.damagePrefabs = new[] { Number("DamageNumber") };
            a.healPrefab = Number("HealNumber");
            a.shellPrefab = Number("ShellNumber");
            a.criticalPrefab = Number("CriticalNumber");
            a.deathFx = PlayerLoop.CreatePrefab("DeathFx", typeof(ParticleSystem));
            a.prePoolSize = 2;
            a.maxWeaponsCount = 6;
            a.maxRelicsCount = 10;
        });

        /// <summary>A floating number prefab: the text a ValueMeter sets and fades.</summary>
        static GameObject Number(string name) => PlayerLoop.CreatePrefab(name, typeof(TMPro.TextMeshPro), typeof(AlmeTro.Responses.ValueMeter));

        /// <summary>The in-run HUD's XP bar (LevelUIController on a PXJuicyBar).</summary>
        public static LevelUIController BuildXpBar() => Scene<LevelUIController>("XpBar", ui =>
            World.Set(ui, "juicyBar", Menus.Scene<PXJuicyBar>("XpJuicyBar", bar => Wire(bar), ui.transform)));

        /// <summary>The level-up offer screen (UIManager id "levelUp") with its three talent cards.</summary>
        public static LevelUPUIController BuildLevelUpUi() => Menus.Ui<LevelUPUIController>("levelUp", ui =>
        {
            Wire(ui);
            ui.talents = Enumerable.Range(0, 3)
                .Select(i => Menus.Scene<GartaRel.Talents.LevelTalentViewer>("Card" + i, v =>
                {
                    v.gameObject.AddComponent<RectTransform>();
                    WeaponLevels(v);
                    Wire(v);
                }, ui.transform)).ToList();
        });

        // a weapon level sprite for each level an offer's card reads: 0 (new) to 5 (the upgrade of a held level-4 copy)
        static void WeaponLevels(Component card) => World.Set(card, "levels", Enumerable.Range(0, 6).Select(_ => Sprite.Create(null, default, default)).ToList());

        /// <summary>The results screen (UIManager id "results", Menus.Results) and the mission list it counts.</summary>
        public static GartaRel.Results.ResultsUIController BuildResultsUi()
        {
            World.Missions();
            return Menus.Results();
        }

        /// <summary>The chest screen (UIManager id "chest") with five drop cards; chests add off-screen pointers (World.Pointers).</summary>
        public static ChestUIController BuildChestUi()
        {
            return Menus.Ui<ChestUIController>("chest", ui =>
            {
                Wire(ui);
                ui.burningMaterial = new Material((Shader)null);
                ui.drops = Enumerable.Range(0, 5).Select(i => Menus.Scene<GartaRel.Talents.ChestDropViewer>("Drop" + i, v => { WeaponLevels(v); Wire(v); }, ui.transform)).ToList();
            });
        }

        /// <summary>A chest on the map: the hero's loot sensor opens it.</summary>
        public static AlmeTro.RPG.Chest Chest(Vector2 at) => Scene<AlmeTro.RPG.Chest>("Chest", c =>
        {
            c.transform.position = at;
            c.time = 0.5f;
            c.animator = c.GetComponent<Animator>();
            c.GetComponent<CircleCollider2D>().isTrigger = true;
        }, typeof(SpriteRenderer), typeof(Animator), typeof(CircleCollider2D));

        /// <summary>Gives every empty reference field of a UI script an object as its scene holds one: a child GameObject,
        /// a child with the component (built by Menus.Scene), five sprites for sprite lists.</summary>
        public static void Wire(Component c)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = c.GetType(); t != null && t.Assembly == c.GetType().Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(all).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
                {
                    var value = f.GetValue(c);
                    if (f.FieldType == typeof(List<Sprite>) && (value == null || ((List<Sprite>)value).Count == 0))
                        f.SetValue(c, Enumerable.Range(0, 5).Select(_ => Sprite.Create(null, default, default)).ToList());
                    if (value as Object != null || value != null && !(value is Object)) continue;
                    if (f.FieldType == typeof(GameObject)) f.SetValue(c, Child(c.gameObject, f.Name));
                    else if (f.FieldType == typeof(TMPro.TextMeshProUGUI)) f.SetValue(c, Menus.Text(f.Name, c.transform));
                    else if (f.FieldType == typeof(PXIntlText))
                    {
                        var text = Menus.Text(f.Name, c.transform).gameObject.AddComponent<PXIntlText>();
                        text.key = text.fallback = text.prefix = text.suffix = "";
                        f.SetValue(c, text);
                    }
                    else if (f.FieldType == typeof(Sprite)) f.SetValue(c, Sprite.Create(null, default, default));
                    else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
                        f.SetValue(c, typeof(Menus).GetMethod(nameof(Menus.Scene)).MakeGenericMethod(f.FieldType)
                            .Invoke(null, new object[] { f.Name, null, c.transform }));
                }
        }

        /// <summary>A run-currency orb prefab (XPPickUp) as the loot tables hold it.</summary>
        public static XPPickUp Orb(CurrencyType type, string name = null)
        {
            var orb = PlayerLoop.CreatePrefab(name ?? type + "Orb", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(MMFeedbacks), typeof(XPPickUp));
            orb.GetComponent<CircleCollider2D>().isTrigger = true;
            orb.GetComponent<CircleCollider2D>().radius = 0.2f;
            var pickup = orb.GetComponent<XPPickUp>();
            pickup.type = type;
            pickup.spriteRenderer = orb.GetComponent<SpriteRenderer>();
            return pickup;
        }

        /// <summary>One entry of a loot table: the pickup and how many drop.</summary>
        public static LootClassConfig Drops(float chance, GameObject pickUp, int amount) => new LootClassConfig
        {
            generalChance = chance,
            xp = new List<LootData> { new LootData { pickUp = pickUp, chance = 1, range = new Dravirel.Helpers.MinMax { min = amount, max = amount } } },
        };

        /// <summary>A weapon talent prefab of common rarity (the shuffler weighs offers by rarity).</summary>
        public static Talent Weapon(string id)
        {
            var weapon = Talents.Prefab(id, type: TalentType.Weapon);
            weapon.rarity = AlmeTro.Currency.Rarity.Common;
            return weapon;
        }

        /// <summary>A wave of the spawner (ScarletSpawnFlow asset) wanting `desiredAmount` mobs of `mobs`.</summary>
        public static ScarletSpawnFlow Wave(int desiredAmount, params PXSpawnSystem.MobConfig[] mobs)
        {
            var wave = ScriptableObject.CreateInstance<ScarletSpawnFlow>();
            wave.mobConfig = mobs.ToList();
            wave.desiredAmount = desiredAmount;
            return wave;
        }

        /// <summary>A kit asset (ScarletKit) holding these talent prefabs.</summary>
        public static ScarletKit Kit(string id, params Talent[] talents)
        {
            var kit = ScriptableObject.CreateInstance<ScarletKit>();
            kit.id = id;
            kit.talents = talents.Select(t => t.gameObject).ToList();
            return kit;
        }

        // ---------------- small parts ----------------

        /// <summary>A scene object: added while inactive, set as the inspector would, then activated (Awake/OnEnable).</summary>
        public static T Scene<T>(string name, Action<T> inspector = null, params Type[] others) where T : Component =>
            World.Scene(name, inspector, others);

        public static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
