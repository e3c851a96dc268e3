// The game's scenes as the host holds them (Unity would load them from scene files): the persistent objects,
// "Main Menu" (main menu, character menu with its tab bar, map menu), "Heroes" (the gameplay scene: the hero with
// his weapon, the spawner and its three waves, the HUD's XP bar, the level-up, results, chest and pause screens, the
// talent catalogue in the database and the offers, GameManager's debug prefabs and World Eater) and "Selective UIs".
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

namespace GartaRel.Example
{
    public static class GameScenes
    {
        public const Heroes Hero = Heroes.Ninn;
        public static PXButton HeroButton, MapButton;
        static PXButton _endRun;
        static LevelUPUIController _levelUp;

        public static PXSpacialOrientation Keys => PXInputManager.Input;

        public static void Register()
        {
            SceneManager.RegisterScene("Main Menu", MainMenu);
            SceneManager.RegisterScene("Heroes", Gameplay);
            SceneManager.RegisterScene("Selective UIs", () => { });
        }

        /// <summary>The objects that live through every scene: language, input, cursor, UI manager, settings, fonts,
        /// the profile and the run's scale; and the player's keyboard and mouse.</summary>
        public static void BuildPersistent()
        {
            Menus.Folders();
            InputSystem.AddDevice<Keyboard>();
            InputSystem.AddDevice<Mouse>();
            Menus.Base(demo: true);   // the demo build: its locks hold (Ninn and the first map are open in it)
            Menus.Fonts();
            Menus.Scene<ScarletSave>("ScarletSave");
            Menus.Scale();
            foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects()) Object.DontDestroyOnLoad(root);
        }

        static void MainMenu()
        {
            Menus.MainMenu();
            var heroes = (Heroes[])System.Enum.GetValues(typeof(Heroes));
            Menus.Characters(heroes);
            var characters = Menus.CharacterMenu(heroes);
            World.Set(characters, "tab", "main");
            HeroButton = ((List<HeroViewer>)World.Get(characters, "heroViewers")).Find(v => v.hero == Hero).button;
            Tabs(inGame: false);
            MapButton = ((List<PXButton>)World.Get(Menus.MapMenu(), "mapButtons"))[0];
            Menus.Ui<FadeUIController>("loading");
        }

        static void Gameplay()
        {
            var hero = RunScene.BuildHero(Hero.ToString(), Hero, TalentCatalogue.Kit("ninn-kit"));
            hero.GetComponent<JALMEFEN.HitboxSystem.Hurtbox>().keys.Add("hero");
            World.Scene<AffixHandler>("Affixes");
            World.Scene<ScarletSummonManager>("Summons");
            RunScene.BuildGameplayScene(hero, Hero, ConsoleTargets.Inspect);
            TalentCatalogue.Stock(ScarletDatabase.Instance, Object.FindObjectOfType<GartaRel.Shuffler>());
            var waves = World.Spawner(12, Mob("Ghoul", hp: 40f, damage: 6f)).nightpineFlows;   // three waves, each for 30 s
            var brute = new PXSpawnSystem.MobConfig { mobPrefab = Mob("Brute", hp: 150f, damage: 12f).gameObject, chance = 25, poolsize = 8 };
            waves.AddRange(new[] { RunScene.Wave(16, waves[0].mobConfig[0], brute), RunScene.Wave(24, waves[0].mobConfig[0], brute) });
            RunScene.BuildXpBar();
            _levelUp = RunScene.BuildLevelUpUi();
            RunScene.BuildResultsUi();
            RunScene.BuildChestUi();
            Menus.Ui<ExitUIController>("exit", p =>
            {
                World.Set(p, "tab", "ingame");
                p.buttons = new[] { "resume", "menu", "desktop" }.Select(b => Menus.Button(b, p.transform)).ToArray();
                p.buttonImages = p.buttons.Select(b => b.gameObject.AddComponent<Image>()).ToArray();
                p.activeButtonSprites = p.inactiveButtonSprites = p.buttons.Select(_ => Sprite.Create(null, default, default)).ToArray();
                (p.resume, p.exitMenu, p.exitDesktop) = (p.buttons[0], p.buttons[1], p.buttons[2]);
                RunScene.Wire(p);
            });
            _endRun = Tabs(inGame: true);
        }

        /// <summary>A mob prefab whose body hurts the hero it touches (a hitbox keyed on the hero's hurtbox).</summary>
        static Enemy Mob(string name, float hp, float damage)
        {
            var mob = World.MobPrefab(name, hp: hp, stats: ("MoveSpeed", 120f));
            mob.GetComponent<ScarletLoot>()._lootConfig.xp = RunScene.Drops(100f, RunScene.Orb(CurrencyType.XP).gameObject, 2);
            mob.GetComponent<ScarletLoot>()._lootConfig.gold = RunScene.Drops(50f, RunScene.Orb(CurrencyType.Gold).gameObject, 1);
            var body = new GameObject(name + "Body");
            body.transform.SetParent(mob.transform, false);
            var reach = body.AddComponent<CircleCollider2D>();
            (reach.isTrigger, reach.radius) = (true, 1.2f);   // the claws reach past the body
            body.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            var hitbox = body.AddComponent<JALMEFEN.HitboxSystem.Hitbox>();
            (hitbox.Owner, hitbox.alias, hitbox.baseDamage) = (mob.gameObject, name, damage);
            Keyed(hitbox, "hero");
            hitbox.afterHitHurtboxToleranceTime = 1f;
            mob.GetComponent<JALMEFEN.HitboxSystem.Hurtbox>().keys.Add("enemy");
            return mob;
        }

        /// <summary>A hitbox that hits only the hurtboxes holding `key` (hero and mobs stay apart, as Unity's layers keep them).</summary>
        public static void Keyed(JALMEFEN.HitboxSystem.Hitbox hitbox, string key)
        {
            hitbox.enableKeyFilter = true;
            hitbox.keys.Add(key);
        }

        /// <summary>The tab bar of the menus (MainTabController): UI Start opens the map menu; in a run, its End run button.</summary>
        static PXButton Tabs(bool inGame)
        {
            var end = Menus.Button("endRun");
            end.pointerDown.action = new UnityEngine.Events.UnityEvent();
            Menus.Scene<MainTabController>(inGame ? "ingame" : "main", t =>
            {
                World.Set(t, "id", inGame ? "ingame" : "main");
                World.Set(t, "obj", Menus.Go("tabs"));
                World.Set(t, "content", new List<string> { inGame ? "exit" : "char-selection" });
                World.Set(t, "inGame", inGame);
                World.Set(t, "tabs", new List<Image> { Menus.Image("tab") });
                World.Set(t, "active", new List<Sprite> { Sprite.Create(null, default, default) });
                World.Set(t, "inactive", new List<Sprite> { Sprite.Create(null, default, default) });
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
