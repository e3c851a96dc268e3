// The game's scenes as the host holds them (Unity would load them from scene files): the persistent objects,
// "Language" (the first scene: language and font menus), "Main Menu" (main menu, the tab bar's character menu, shops,
// familiars and encyclopedia, map menu), "Heroes" (the gameplay scene: the hero picked, with his weapon, the spawner and
// its three waves of mobs, the HUD's XP bar, the level-up, results, chest, status and pause screens, the talent catalogue
// in the database and the offers, GameManager's debug prefabs and World Eater) and "Selective UIs".
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlmeTro.RPG;
using AlmeTro.Talents;
using GartaRel.Relics;
using GartaRel.UI.Menu;
using GartaRel.UI.Tabs;
using JALMEFEN.Input;
using JALMEFEN.UI;
using TalvoNo;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static GartaRel.Example.Mobs;

namespace GartaRel.Example
{
    public static class GameScenes
    {
        public static GartaRel.UI.Controllers.CharSelectionUIController Characters;
        public static PXButton MapButton;
        static PXButton _endRun;
        static LevelUPUIController _levelUp;
        public static readonly Vector2 ChestAt = new Vector2(2.5f, 0f), SmugglerAt = new Vector2(0f, 4f);   // the smuggler out of its sensor's reach of the spawn point: the Interact that takes a chest there opens no smuggler too

        public static PXSpacialOrientation Keys => PXInputManager.Input;

        /// <summary>The project's settings, which Unity loads before any scene: the game's layers and its 2D collision
        /// matrix. A skill's shapes go on the layer of the side they hit (SkillInstance.Launch), so "Ally" and "Enemy"
        /// don't meet and a caster's own shapes pass it by; every other pair meets.</summary>
        public static void ProjectSettings()
        {
            LayerMask.RegisterLayer(6, "Ground"); LayerMask.RegisterLayer(7, "Enemy"); LayerMask.RegisterLayer(8, "Ally");
            Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Ally"), LayerMask.NameToLayer("Enemy"));
        }

        public static void Register()
        {
            SceneManager.RegisterScene("Language", () => Screens.LanguageScene());
            SceneManager.RegisterScene("Main Menu", MainMenu);
            SceneManager.RegisterScene("Heroes", Gameplay);
            SceneManager.RegisterScene("Selective UIs", () => { });
        }

        /// <summary>The objects that live through every scene: language, input, cursor, UI manager, settings, fonts,
        /// the profile (in `folder`, else in fresh folders), the run's scale, the unlockables, the tooltips and the
        /// familiars; and the player's keyboard and mouse.</summary>
        public static void BuildPersistent(string folder = null)
        {
            Menus.Folders(folder);
            InputSystem.AddDevice<Keyboard>();
            InputSystem.AddDevice<Mouse>();
            Menus.Base();   // the demo build: its locks hold (the heroes not unlocked by play and the first map are open in it)
            Menus.Fonts();
            Sound();
            Menus.Scene<ScarletSave>("ScarletSave");
            Menus.Scale();
            Menus.Unlockables();
            Screens.Tooltips();
            Shops.Familiars();
            foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects()) Object.DontDestroyOnLoad(root);
        }

        /// <summary>The sounds the game's calls name (AudioManager.Play / Stop), each a blank clip of the sound manager.</summary>
        public static readonly string[] Sounds =
        {
            "click", "drop", "error", "switch-tab", "burning", "unlock-tier", "talent-upgrade", "talent-upgrade-max", "enchant-start", "enchant-success",
            "enchant-failed", "enchant-double", "hold-charge", "castle-enter", "castle-exit", "menu-bat", "menu-music", "menu-ambient",
            "vorax-music", "vorax-laugh", "vorax-death", "vorax-stone-1", "vorax-stone-2", "vorgron-scream", "vorgron-death",
        };

        /// <summary>The persistent sound manager: its AudioSets (blank clips, a minute of music or ambience, a second else) and
        /// the groups of the settings' mixer it plays through ("sfx", "ui", "music", "ambient").</summary>
        public static JALMEFEN.Audio.AudioManager Sound() => Menus.Scene<JALMEFEN.Audio.AudioManager>("Audio", a =>
        {
            World.Set(a, "sets", Sounds.Select(id => new JALMEFEN.Audio.AudioSet
                { id = id, clip = AudioClip.Create(id, (id.EndsWith("music") || id.EndsWith("ambient") ? 60 : 1) * 44100, 1, 44100, false) }).ToList());
            World.Set(a, "mixers", new[] { "sfx", "ui", "music", "ambient" }.Select(g => new JALMEFEN.Audio.AudioMixerSet
                { id = g, mixer = new UnityEngine.Audio.AudioMixerGroup { name = g, audioMixer = JALMEFEN.Settings.SettingsController.Instance.mixer } }).ToList());
        });

        static void MainMenu()
        {
            Menus.MainCamera();
            Menus.MainMenu();
            var heroes = (Heroes[])System.Enum.GetValues(typeof(Heroes));
            Menus.Characters(heroes);
            Characters = Menus.CharacterMenu(heroes);
            var powerUps = Menus.PowerUps(heroes);
            foreach (var stat in Menus.PerkStats) Menus.StatPerk(stat);
            Shops.RuneDatabase();
            Shops.Currency();
            Tabs(false, Menus.TabBar((Characters, "Heroes"), (powerUps, "Power-ups"), (Shops.TalentShop(), "Talents"), (Shops.Runes(), "Runes"),
                (Shops.Exchange(), "Exchange"), (Shops.FamiliarMenu(), "Familiars"), (Screens.Encyclopedia(), "Encyclopedia")));
            MapButton = ((List<PXButton>)World.Get(Menus.MapMenu(), "mapButtons"))[0];
            Menus.Ui<FadeUIController>("loading");
        }

        static void Gameplay()
        {
            ScarletKit KitOf(Heroes h)   // the catalogue's kit of the hero, else the dagger alone
            {
                var id = h.ToString().ToLowerInvariant() + "-kit";
                return TalentCatalogue.Kits.FirstOrDefault(k => k.id == id) ?? RunScene.Kit(id, TalentCatalogue.Get("dagger"));
            }
            var heroes = ((Heroes[])System.Enum.GetValues(typeof(Heroes))).ToDictionary(h => h, h => RunScene.BuildHero(h.ToString(), h, KitOf(h)));
            foreach (var hero in heroes.Values) hero.GetComponent<JALMEFEN.HitboxSystem.Hurtbox>().keys.Add("hero");
            var pick = GartaRel.UI.Controllers.CharSelectionUIController.CurrentHero;   // the hero picked on the character menu
            RunScene.BuildGameplayScene(heroes[pick], pick, g =>
            {
                foreach (var (h, prefab) in heroes) typeof(AlmeTro.GameManager).GetField(h.ToString().ToLowerInvariant()).SetValue(g, prefab);
                ConsoleTargets.Inspect(g);
            });
            ExportTalent.Instance.talents.AddRange(Shops.TierTalents());
            TalentCatalogue.Stock(ScarletDatabase.Instance, Object.FindObjectOfType<GartaRel.Shuffler>());
            var waves = World.Spawner(12, Mob("Ghoul", hp: 40f, damage: 6f)).nightpineFlows;   // three waves, each for 30 s
            var brute = new PXSpawnSystem.MobConfig { mobPrefab = Mob("Brute", hp: 150f, damage: 12f).gameObject, chance = 25, poolsize = 8 };
            waves.AddRange(new[] { RunScene.Wave(16, waves[0].mobConfig[0], brute), RunScene.Wave(24, waves[0].mobConfig[0], brute) });
            Mobs.Build(ScarletSpawner.Instance);
            WorldEvents.Build();
            WorldMap.Build(ScarletSpawner.Instance);
            Companions.Build();
            RunScene.BuildXpBar();
            _levelUp = RunScene.BuildLevelUpUi();
            RunScene.BuildResultsUi();
            Screens.Status(Screens.StatusStats);
            Menus.Ui<ExitUIController>("exit", p =>
            {
                World.Set(p, "tab", "ingame");
                p.buttons = new[] { "resume", "menu", "desktop" }.Select(b => Menus.Button(b, p.transform)).ToArray();
                p.buttonImages = p.buttons.Select(b => b.gameObject.AddComponent<Image>()).ToArray();
                p.activeButtonSprites = p.inactiveButtonSprites = p.buttons.Select(_ => Sprite.Create(null, default, default)).ToArray();
                (p.resume, p.exitMenu, p.exitDesktop) = (p.buttons[0], p.buttons[1], p.buttons[2]);
                RunScene.Wire(p);
            });
            // the hit effects, the HUD, the chest and smuggler on the map with their screens, masteries, chambers, the mobs'
            // hurt effects, the dev canvas
            var bolt = TalentCatalogue.Shot("dagger");
            Combat.HitEffects(bolt);   // the dagger's prefab
            Combat.HeroHurt(AlmeTro.RPG.Hero.Instance.gameObject);   // the spawned hero, before its first frame
            Combat.Fx();
            Hud.Build();
            RunScene.BuildChestUi();
            RunScene.Chest(ChestAt);
            RunScreens.SmugglerAt(SmugglerAt);
            var masteries = Masteries.Build();
            Masteries.Join(masteries);
            Masteries.Panel(masteries.Keys);
            RunScreens.Chambers();
            WorldTalents.InScene();   // the world's talent helpers, after the masteries (the elemental rising reads Frostfire's)
            var mobs = Object.FindObjectOfType<ScarletSpawner>().nightpineFlows.SelectMany(f => f.mobConfig).Select(m => m.mobPrefab).Distinct().ToArray();
            foreach (var mob in mobs) Combat.HurtEffects(mob, mob.GetComponentInChildren<SpriteRenderer>());
            RunScreens.DevPanel(ScarletDatabase.Instance.talents.Concat(Object.FindObjectOfType<GartaRel.Shuffler>().allRelics), mobs);
            _endRun = Tabs(inGame: true);
        }

        /// <summary>A hitbox that hits only the hurtboxes holding `key` (hero and mobs stay apart, as Unity's layers keep them).</summary>
        public static void Keyed(JALMEFEN.HitboxSystem.Hitbox hitbox, string key)
        {
            hitbox.enableKeyFilter = true;
            hitbox.keys.Add(key);
        }

        /// <summary>A skill whose shots hit only the mobs' hurtboxes (a laser's beam holds no hitbox).</summary>
        public static GameObject Keyed(JALMEFEN.Skills.Skill skill)
        {
            if (skill.prefab.GetComponent<JALMEFEN.HitboxSystem.Hitbox>() is { } hitbox) Keyed(hitbox, "enemy");
            return skill.gameObject;
        }

        /// <summary>The tab bar of the menus (MainTabController) over `screens`: UI Start opens the map menu; in a run, its End run button.</summary>
        static PXButton Tabs(bool inGame, params string[] screens)
        {
            var end = Menus.Button("endRun");
            end.pointerDown.action = new UnityEngine.Events.UnityEvent();
            Menus.Scene<MainTabController>(inGame ? "ingame" : "main", t =>
            {
                World.Set(t, "id", inGame ? "ingame" : "main");
                World.Set(t, "obj", Menus.Go("tabs"));
                var content = inGame ? new List<string> { "exit" } : screens.ToList();
                World.Set(t, "content", content);
                World.Set(t, "inGame", inGame);
                World.Set(t, "tabs", content.Select(c => Menus.Image(c + "-tab")).ToList());
                World.Set(t, "active", content.Select(_ => Sprite.Create(null, default, default)).ToList());
                World.Set(t, "inactive", content.Select(_ => Sprite.Create(null, default, default)).ToList());
                World.Set(t, "title", Menus.Text("title"));
                World.Set(t, "endRunButton", end);
                World.Set(t, "buttonFiller", Menus.Image("filler"));
                UIManager.Instance.tabs.Add(t);
            });
            return end;
        }

        /// <summary>The player picks the first card of the level-up screen once its cards are in.</summary>
        public static bool TakeFirstOffer(TextWriter log)
        {
            var card = _levelUp.talents[0];
            if (card.talent == null || !card.Button.interactable) return false;
            log.WriteLine($"[run] {Time.time:0.0} s: takes the offer {card.talent.id}");
            Menus.Click(card.Button);
            return true;
        }

        /// <summary>The player takes the drops of the chest screen (Interact) once they are in.</summary>
        public static bool TakeChest(TextWriter log)
        {
            var chest = ChestUIController.Instance;
            if (!(bool)World.Get(chest, "hasBack")) return false;
            log.WriteLine($"[run] {Time.time:0.0} s: takes the chest's drops {string.Join(", ", chest.drops.Where(d => d.gameObject.activeSelf).Select(d => d.talent.id))}");
            Menus.Tap(Keys.Player.Interact);
            return true;
        }

        /// <summary>The player opens the pause screen and holds End run.</summary>
        public static void EndRun()
        {
            UIManager.Instance.Open("exit");
            _endRun.pointerDown.action.Invoke();
        }
    }
}
