// The tests' own builders, which the start doesn't call (they stood in example/'s scenes): talent owners and foes,
// weapon hitboxes, the hero at rest, the gameplay scene's GameManager and runs built from RunScene's parts.
using System;
using System.Collections.Generic;
using System.Linq;
using AlmeTro;
using AlmeTro.RPG;
using AlmeTro.Talents;
using JALMEFEN.Animation;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Settings;
using JALMEFEN.UI;
using SensorToolkit;
using UnityEngine;

namespace GartaRel.Tests
{
    using GartaRel.Example;

    public static partial class TestWorld
    {
        /// <summary>A creature that holds talents like the hero or an enemy: Stats, Hurtbox, Health (hp, unmanaged death) and TOSTalentProxy.
        /// TOSTalentProxy wires its hit/damage/death/gift hooks a frame after Start: call Wire() before raising those.</summary>
        public static TOSTalentProxy Owner(string name = "Hero", float hp = 500f)
        {
            var go = new GameObject(name);
            var stats = go.AddComponent<JALMEFEN.Stats.Stats>();
            // Every stat in Talents.CombatStats exists on the owner with a base of 0.
            foreach (var s in Talents.CombatStats) stats.BuildFloatStat(s, new JALMEFEN.Stats.FloatStat(s, 0f));
            go.AddComponent<Hurtbox>();
            var health = go.AddComponent<Health>();
            health.Attribute = new JALMEFEN.Stats.PoolStat("Health", hp, 0f, 99999f, false);
            health.managedDeath = false;   // its death is not counted by the run (GameManager, loot, death FX)
            return go.AddComponent<TOSTalentProxy>();
        }

        /// <summary>Runs the frames that start the owners (TOSTalentProxy.Start yields once before it wires its hooks).</summary>
        public static void Wire() => Start();

        /// <summary>Runs the frames that start the spawned hero (Start, then TOSTalentProxy's hooks a frame later).</summary>
        public static void Start(int frames = 3)
        {
            // Each frame steps the player loop by 0.02, so time-based code in the tested scripts
            // moves by frames × 0.02 (0.06 for the default 3).
            for (var i = 0; i < frames; i++) PlayerLoop.Step(0.02f);
        }

        /// <summary>A weapon hitbox on the attacker, registered on its proxy the way SkillInstance.SetHitbox does.</summary>
        public static Hitbox Weapon(TOSTalentProxy attacker, float damage, string alias = "sword")
        {
            var go = new GameObject(alias);
            // worldPositionStays false keeps the identity local transform, so the hitbox sits at
            // the attacker's origin.
            go.transform.SetParent(attacker.transform, false);
            var hitbox = go.AddComponent<Hitbox>();
            hitbox.baseDamage = damage;
            hitbox.alias = alias;
            attacker.RegisterHitbox(hitbox);
            return hitbox;
        }

        /// <summary>A fighter's weapon hitbox on a child, with a trigger collider and a kinematic body.</summary>
        public static Hitbox Weapon(Health owner, float damage, Vector2 offset, HitboxElement element = HitboxElement.Physical)
        {
            var go = new GameObject(owner.name + "Weapon");
            // Built inactive so that the Hitbox is first enabled at the end, with Owner, alias,
            // damage and element already set.
            go.SetActive(false);
            go.transform.SetParent(owner.transform);
            // Set after parenting, so the offset is relative to the owner, not to the world.
            go.transform.localPosition = offset;
            go.AddComponent<BoxCollider2D>().isTrigger = true;
            // Unity reports trigger contacts only when a Rigidbody2D is involved. Kinematic keeps
            // the weapon moving with its parent instead of falling.
            go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            var hitbox = go.AddComponent<Hitbox>();
            hitbox.Owner = owner.gameObject;
            hitbox.alias = "sword";
            hitbox.baseDamage = damage;
            hitbox.element = element;
            go.SetActive(true);
            return hitbox;
        }

        /// <summary>An enemy (Owner) at a point: body, collider, layer and tag "Enemy", its RPG sheet (TOSRpg).</summary>
        public static TOSTalentProxy Enemy(Vector2 at, string name = "Enemy", float hp = 500f)
        {
            var enemy = Owner(name, hp);
            var go = enemy.gameObject;
            go.transform.position = at;
            go.layer = LayerMask.NameToLayer("Enemy");
            go.tag = "Enemy";
            // Without gravity the enemy stays at `at` while frames run.
            go.AddComponent<Rigidbody2D>().gravityScale = 0f;
            go.AddComponent<CircleCollider2D>().radius = 0.5f;
            go.AddComponent<TOSRpg>();
            return enemy;
        }

        /// <summary>An enemy as the spawner's mob prefabs hold it: body, collider on "Enemy", stats, hurtbox, health,
        /// talents and its loot table (ScarletLoot).</summary>
        public static ScarletLoot Enemy(Vector2 at, float hp, Action<ScarletLoot> loot) => World.Scene<ScarletLoot>("Enemy", l =>
        {
            l.transform.position = at;
            l.gameObject.layer = LayerMask.NameToLayer("Enemy");
            l.tag = "Enemy";
            l.GetComponent<Rigidbody2D>().gravityScale = 0f;
            foreach (var stat in Talents.CombatStats) l.GetComponent<JALMEFEN.Stats.Stats>().inspectorStats.Add(new JALMEFEN.Stats.FloatStat(stat, 0f));
            l.GetComponent<Health>().baseValue = hp;
            // Runs last, so the caller's loot setup sees the enemy already placed, tagged and
            // given its health.
            loot(l);
        }, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(JALMEFEN.Stats.Stats), typeof(Hurtbox), typeof(Health), typeof(TOSTalentProxy));

        // What the persistent objects give a run: a fresh profile (ScarletSave), the input actions (PXInputManager) and
        // a language (Intl, as an empty en.json would load).
        public static void Persistent()
        {
            // A new folder per call, so ScarletSave never loads a profile saved by an earlier
            // test.
            Application.persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "GartaRel-world", Guid.NewGuid().ToString("N"));
            new GameObject("ScarletSave").AddComponent<ScarletSave>();
            JALMEFEN.Input.PXInputManager.Input = null; // a new game process
            new GameObject("Input").AddComponent<JALMEFEN.Input.PXInputManager>();
            var en = new JALMEFEN.Language.PXLanguage("en", "English", "EN");
            JALMEFEN.Language.Intl.languages = new List<JALMEFEN.Language.PXLanguage> { en };
            JALMEFEN.Language.Intl.MainLanguage = en;
            JALMEFEN.Language.Intl.Set("en");
        }

        // The hero at rest: its prefab's parts awake (Hero.Instance, ScarletController.Instance, health, hurtbox, body),
        // its Hero and ScarletController scripts switched off so that no kit, input or camera runs.
        public static Hero Hero(Vector2 at = default, float hp = 100f)
        {
            Persistent();
            var go = new GameObject("Hero");
            // Inactive while built, so no part awakes until every component and reference below is
            // in place.
            go.SetActive(false);
            go.tag = "Player";
            go.transform.position = at;
            World.StatsOn(go);
            go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<Health>().baseValue = hp;
            go.AddComponent<Hurtbox>();
            go.AddComponent<TOSTalentProxy>();
            var sprite = new GameObject("Sprite");
            sprite.transform.SetParent(go.transform);
            var animator = sprite.AddComponent<PXAnimator>();
            // Gives the animator an "attack" animation, so the controller's attackAnimation names
            // one that exists.
            World.Set(animator, "animations", new List<PXAnimation> { new PXAnimation { name = "attack" } });
            var controller = go.AddComponent<ScarletController>();
            controller.heroAnimator = animator;
            controller.attackAnimation = "attack";
            controller.cameraRig = new GameObject("CameraRig").transform;
            // Disabled before activation: Unity still runs Awake on a disabled script, but not
            // OnEnable, Start or Update.
            controller.enabled = false;
            var sensor = new GameObject("EnemySensor");
            sensor.transform.SetParent(go.transform);
            var hero = go.AddComponent<Hero>();
            hero.enemySensor = sensor.AddComponent<RangeSensor2D>();
            // Same as the controller: Awake runs when the object activates, the rest of the script
            // does not.
            hero.enabled = false;
            go.SetActive(true);
            return hero;
        }

        // The gameplay scene's GameManager. Its Awake spawns the chosen hero's prefab under the spawn point and
        // hands the camera rig to Hero.Instance, so the hero (Hero) comes first; the prefab is an empty stand-in.
        public static GameManager Game() => World.Scene<GameManager>("Game", gm =>
        {
            gm.spawnPoint = new GameObject("SpawnPoint").transform;
            // All eight hero slots share one prefab, so the spawn works whichever hero is chosen.
            gm.vylat = gm.ninn = gm.lance = gm.rhys = gm.allure = gm.veromus = gm.lyah = gm.maeve = PlayerLoop.CreatePrefab("HeroPrefab");
            gm.unlockableDatabase = new GameObject("Unlockables").AddComponent<UnlockableDatabase>();
        });

        // The run (RunScene): persistent objects, the hero spawned by GameManager in the gameplay scene; started.
        // CurrentMapId is static, as in the game: set here for each run.
        public static Hero Gameplay(string map = "nightpine", int corruption = 1, Vector2 heroAt = default, Action menus = null)
        {
            RunScene.BuildPersistent(corruption: corruption);
            ScarletScale.CurrentMapId = map;
            menus?.Invoke();   // what the menus set up before the run
            RunScene.BuildGameplayScene(RunScene.BuildHero(), inspector: g => g.spawnPoint.position = heroAt);
            Start();
            return AlmeTro.RPG.Hero.Instance;
        }

        /// <summary>The persistent objects and the gameplay scene with `hero` (Ninn by default), then its first frames.</summary>
        public static GameManager Play(GameObject hero = null, SettingsData settings = null, Action<GameManager> scene = null, bool start = true)
        {
            RunScene.BuildPersistent(settings);
            // With no hero given, the type is Ninn to match BuildHero's default. A given hero must
            // carry a Hero component, or reading heroType throws.
            var game = RunScene.BuildGameplayScene(hero ?? RunScene.BuildHero(), hero == null ? GartaRel.Heroes.Ninn : hero.GetComponent<Hero>().heroType, scene);
            if (start) Start();
            return game;
        }

        /// <summary>
        /// Throws InvalidOperationException when no kit has this id.
        /// </summary>
        public static ScarletKit Kit(string id) => TalentCatalogue.Kits.First(k => k.id == id);

        /// <summary>
        /// Reads the bar's mainProgressBar field by name. The cast throws if that field does not
        /// hold an Image.
        /// </summary>
        public static float Fill(PXJuicyBar bar) => ((UnityEngine.UI.Image)World.Get(bar, "mainProgressBar")).fillAmount;
    }
}
