// The game's world is global (one player loop, one scene), as in Unity: tests run one at a time, each on a fresh world.
using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GartaRel.Tests
{
    /// <summary>
    /// Base of every test. Each test gets a world with an empty loop, the start's map, the game's
    /// layers and a fixed random seed.
    /// </summary>
    public abstract class WorldTest : IDisposable
    {
        protected WorldTest()
        {
            // Resets first, so nothing a previous test left running gets a frame in this one.
            PlayerLoop.Reset();
            GartaRel.ScarletScale.CurrentMapId = GartaRel.UI.Maps.MapList.nightpine.ToString();   // a static: as a new game process has it
            GartaRel.Example.GameScenes.ProjectSettings();   // the game's layers and collision matrix, as the start loads them
            // Seed 1 gives every run the same random sequence, so chance rolls in a test give the
            // same result each time.
            UnityEngine.Random.InitState(1);
            Debug.unityLogger.logEnabled = false;
        }
        /// <summary>
        /// Empties the loop again when the test ends, whether or not it passed.
        /// </summary>
        public void Dispose() => PlayerLoop.Reset();
    }
}

namespace GartaRel.Tests
{
    using System.Collections.Generic;
    using System.Linq;
    using AlmeTro.Talents;
    using com.ootii.Messages;
    using GartaRel.Example;
    using JALMEFEN.HitboxSystem;
    using JALMEFEN.Skills;
    using JALMEFEN.UI;
    using TalvoNo;
    using Object = UnityEngine.Object;

    /// <summary>What the tests do and read beside the scenes' builders: the start's gameplay scene, fighters, foes and
    /// language files of their own; give, hit, equip; the living clones, the messages heard and the errors logged.</summary>
    public static partial class TestWorld
    {
        /// <summary>Gives the talent to the owner the way the game does (TalentProxy.AddTalent) and returns the held copy.</summary>
        public static Talent Give(this TalentProxy owner, Talent prefab, GameObject giftSender = null)
        {
            // The owner holds a copy, not the prefab. FindLast picks the newest copy with that id,
            // so a talent given twice returns the second one. It is null when no copy was added.
            owner.AddTalent(prefab.gameObject, giftSender);
            return owner.talents.FindLast(t => t != null && t.id == prefab.id);
        }

        /// <summary>One hit of the weapon on the target's hurtbox (as OnTriggerEnter2D does).</summary>
        public static void Hit(this Hitbox weapon, Component target) => weapon.HitHurtbox(target.GetComponent<Hurtbox>());

        /// <summary>The skill instantiated under its caster and started (one frame), ready to Launch.</summary>
        public static Skill Equip(this Skill prefab, TOSTalentProxy caster)
        {
            var skill = Object.Instantiate(prefab.gameObject, caster.transform).GetComponent<Skill>();
            // Set before the step, so Start, which runs in that frame, sees the caster.
            skill.owner = caster.gameObject;
            // One step of 0.02 s, the same step the tests' Run uses.
            PlayerLoop.Step(0.02f);
            return skill;
        }

        /// <summary>The start's gameplay scene "Heroes" as the menus load it; quiet, its spawner off (no mobs come but those a test brings).</summary>
        public static void Heroes(bool quiet = true)
        {
            // Scenes are registered and the persistent objects built before the load, because
            // "Heroes" is loaded with them in place.
            GameScenes.Register();
            GameScenes.BuildPersistent();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Heroes");
            PlayerLoop.Step(0.02f);
            // The spawner exists only once the scene has loaded and stepped, so it is turned off
            // after the step.
            if (quiet) GartaRel.ScarletSpawner.Instance.gameObject.SetActive(false);
        }

        /// <summary>A foe's body: a collider on "Enemy" at a point.</summary>
        public static GameObject Foe(Vector2 at)
        {
            // The layer name resolves only because WorldTest loaded the game's layers. NameToLayer
            // gives -1 for an unknown name.
            var foe = new GameObject("Foe") { layer = LayerMask.NameToLayer("Enemy") };
            foe.transform.position = at;
            foe.AddComponent<CircleCollider2D>();
            return foe;
        }

        /// <summary>
        /// Throws if the creature has no Health.
        /// </summary>
        public static float Hp(this Component creature) => creature.GetComponent<AlmeTro.RPG.Health>().Attribute.Current;

        // The stats the damage calculators and Health read; 0 unless given.
        static readonly string[] StatNames = { "PhysicalPower", "MagicPower", "CriticalChance", "CriticalDamage", "Armor", "MagicArmor", "HPRegen", "Spirit" };

        /// <summary>A fighter as the game's prefabs hold one: Stats, a body collider, Hurtbox, Health.</summary>
        public static AlmeTro.RPG.Health Fighter(string name, Vector2 at, float hp = 500f, params (string stat, float value)[] stats)
        {
            var go = new GameObject(name);
            go.SetActive(false); // fields set as the inspector would, before Awake
            go.transform.position = at;
            var s = go.AddComponent<JALMEFEN.Stats.Stats>();
            // A stat not passed gets the default tuple, so its value is 0. If a name is given
            // twice, the first one wins. Names outside StatNames are ignored. Example: ("Armor",
            // 5f) gives Armor 5 and every other stat 0.
            foreach (var n in StatNames) s.inspectorStats.Add(new JALMEFEN.Stats.FloatStat(n, stats.FirstOrDefault(x => x.stat == n).value));
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<Hurtbox>();
            // Set while the object is inactive, so Health's Awake reads this value.
            go.AddComponent<AlmeTro.RPG.Health>().baseValue = hp;
            go.SetActive(true);
            return go.GetComponent<AlmeTro.RPG.Health>();
        }

        /// <summary>A fighter (Fighter) that holds talents, as the hero's and the mobs' prefabs do.</summary>
        public static AlmeTro.RPG.Health TalentFighter(string name, Vector2 at, float hp = 500f, params (string stat, float value)[] stats)
        {
            var fighter = Fighter(name, at, hp, stats);
            // Added to an active object, so its Awake runs here, after Stats and Health already
            // exist.
            fighter.gameObject.AddComponent<TOSTalentProxy>();
            return fighter;
        }

        /// <summary>Language, settings and fonts, beside RunScene.BuildPersistent's objects.</summary>
        public static void TextAndSettings()
        {
            Menus.Scene<JALMEFEN.Language.IntlInstance>("Intl");
            Menus.Settings();
            Menus.Fonts();
        }

        /// <summary>A language file next to the game's, as Intl reads them (StreamingAssets/Intl/&lt;id&gt;.json).</summary>
        public static void Language(string id, string label, params (string key, string text)[] texts)
        {
            var language = new JALMEFEN.Language.PXLanguage(id, id, label);
            // A key given twice keeps its last text.
            foreach (var (key, text) in texts) language.data[key] = new JALMEFEN.Language.LanguagePair(text, false);
            ES3.Save(id, language, System.IO.Path.Combine(Application.streamingAssetsPath, "Intl", id + ".json"), new ES3Settings(ES3.EncryptionType.None));
        }

        /// <summary>StreamingAssets copied to a fresh folder, so a test can add a language of its own.</summary>
        public static void StreamingAssets(string root)
        {
            // The shipped folder is read before the path is moved. Afterwards the path points at
            // the new, empty folder.
            var shipped = System.IO.Path.Combine(Application.streamingAssetsPath, "Intl");
            Application.streamingAssetsPath = System.IO.Path.Combine(root, "StreamingAssets");
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Application.streamingAssetsPath, "Intl"));
            // Copies top-level files only. File.Copy throws if a file is already there, so the
            // root must be fresh.
            foreach (var file in System.IO.Directory.GetFiles(shipped))
                System.IO.File.Copy(file, System.IO.Path.Combine(Application.streamingAssetsPath, "Intl", System.IO.Path.GetFileName(file)));
        }

        /// <summary>Settings.json, where the game's SettingsController keeps it (the Documents path, HOME as Menus.Folders sets it).</summary>
        public static string SettingsFile => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "My Games", "GartaRel", "Settings.json");

        public static PXButton ButtonOf(Component card) => (PXButton)World.Get(card, "button");

        /// <summary>The live clones of a prefab (LeanPool names them as the prefab).</summary>
        public static List<GameObject> Spawned(GameObject prefab) =>
            Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
                .Where(g => g.activeInHierarchy && (g.name == prefab.name || g.name == prefab.name + "(Clone)")).ToList();

        /// <summary>Records the ootii messages of the given types.</summary>
        public static List<string> Listen(params string[] types)
        {
            var heard = new List<string>();
            // Only the type is kept: one entry per message, in the order heard.
            foreach (var type in types) MessageDispatcher.AddListener(type, m => heard.Add(m.Type));
            return heard;
        }

        /// <summary>Fails the test on an exception the loop swallowed or an error the game logged (like Unity logs them).</summary>
        public static List<string> Errors()
        {
            var errors = new List<string>();
            // Warnings and asserts are not collected. Each entry is the message followed by its
            // stack trace.
            Application.logMessageReceived += (msg, trace, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(msg + "\n" + trace); };
            return errors;
        }

        public static void None(List<string> errors)
        {
            // An empty list passes. Otherwise every error is reported at once, separated by "---".
            if (errors.Count > 0) throw new InvalidOperationException(string.Join("\n---\n", errors));
        }
    }
}
