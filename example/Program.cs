// The start of GartaRel here: it does Unity's part and no more. It registers the scenes the game loads by name with the
// objects they hold (example/Scenes), builds the persistent objects over the save folders (GARTAREL_DATA, else
// GartaRel in the user's data folder), loads the first scene and performs the player's button presses and keys (the
// language on the first start, any key, Start, a hero, a map, Start; and the menu tour the words after the game time
// name, see Tour.cs) so that the menus themselves load the gameplay scene; then it runs the player loop at a fixed step
// for the given game time, takes the first offer of each level-up, passes each line read from standard input to the
// console, ends the run from the pause screen, leaves the results with Menu and prints what happened.
// `megatron` as the first argument runs the game's in-game test suite instead.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using AlmeTro;
using AlmeTro.RPG;
using DebuggingEssentials;
using JALMEFEN.UI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace GartaRel.Example
{
    public static class Program
    {
        /// <summary>
        /// The fixed frame step every run uses: 1/30 s of game time, so 30 frames make one second.
        /// </summary>
        const float Step = 1f / 30f;

        public static int Main(string[] args)
        {
            // The word `megatron` skips the game entirely; the exit code is then the suite's, not
            // the save's.
            if (args.FirstOrDefault() == "megatron") return Report(RunMegatron(), Console.Out);
            // A first argument that parses as a number, in the invariant culture so "90.5" reads
            // the same everywhere, is the game time. Any other first argument is already a tour
            // word.
            var timed = args.Length > 0 && float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out _);
            // With no number the run lasts 60 s. For example, "90 shop" gives 90 s and the tour
            // ["shop"], while "shop" alone gives 60 s and the tour ["shop"].
            var seconds = timed ? float.Parse(args[0], CultureInfo.InvariantCulture) : 60f;
            var typed = new ConcurrentQueue<string>();
            // The reader is a background thread, so a console still waiting for a line never keeps
            // the process alive. It stops when standard input ends (ReadLine returns null). Lines
            // reach the game loop through the concurrent queue.
            new Thread(() => { string line; while ((line = Console.In.ReadLine()) != null) typed.Enqueue(line); }) { IsBackground = true }.Start();
            // GARTAREL_DATA wins when set. SpecialFolderOption.Create makes the user's data folder
            // if it is missing.
            var folder = Environment.GetEnvironmentVariable("GARTAREL_DATA") ??
                         Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "GartaRel");
            var run = Play(seconds, typed, Console.Out, folder, args.Skip(timed ? 1 : 0).ToArray());
            // The exit code is 0 only when the run's profile write was seen and reads back; see
            // Outcome.Saved.
            return run.Saved ? 0 : 1;
        }

        public class Outcome
        {
            public int Kills, Level, Xp;
            public bool ResultsShown, Saved;
        }

        /// <summary>The whole game from its start: menus (and the `tour` of them), a run of `seconds` of game time, its end
        /// and the results; the profile and settings in `folder` (fresh folders when null).</summary>
        public static Outcome Play(float seconds, ConcurrentQueue<string> typed, TextWriter log, string folder = null, params string[] tour)
        {
            // Unity's log stays silent unless GARTAREL_LOG is exactly "1".
            Debug.unityLogger.logEnabled = Environment.GetEnvironmentVariable("GARTAREL_LOG") == "1";
            // A fixed seed makes Unity's random draws repeat from run to run.
            UnityEngine.Random.InitState(7);
            GameScenes.ProjectSettings();
            var player = new Tour(tour, log);
            GameScenes.Register();
            GameScenes.BuildPersistent(folder);
            player.Loaded();
            SceneManager.LoadScene("Language");
            Frames(1f);
            player.Language();
            // This waits at most 50 × 0.1 s = 5 s of frames for the main menu; after that the
            // steps below go on whatever screen is open.
            for (var t = 0; t < 50 && UIManager.Instance.current?.ID != "main"; t++) Frames(0.1f);
            Frames(2f);
            log.WriteLine($"[menu] {UIManager.Instance.current?.ID} shown, version {Application.version}");

            // Any key is held down for 4 s of frames before it is released.
            Keyboard.current.anyKey.Press();
            Frames(4f);
            Keyboard.current.anyKey.Release();
            player.Options();
            Menus.Click((PXButton)World.Get(UIManager.Instance.current, "start"));
            Frames(2f);
            player.Hero();
            player.Shops();
            Menus.Tap(GameScenes.Keys.UI.Start);
            Frames(1f);
            player.Maps();
            log.WriteLine($"[menu] {UIManager.Instance.current?.ID}: picking map {ScarletScale.CurrentMapId}, corruption 1");
            Menus.Click(GameScenes.MapButton);
            Press(GameScenes.Keys.UI.Start);
            Frames(2f);
            log.WriteLine($"[run] scene {SceneManager.GetActiveScene().name}: {Hero.Instance?.name} spawned with {Hero.Instance?.Health.Attribute.Current} HP");

            com.ootii.Messages.MessageDispatcher.AddListener("OnBossFightStart", m => log.WriteLine($"[run] {Time.time:0.0} s: the World Eater's fight starts"));
            com.ootii.Messages.MessageDispatcher.AddListener("game-win", m => log.WriteLine($"[run] {Time.time:0.0} s: game-win: the run counts as won"));
            var world = new WorldLog(log);
            var level = ScarletLevel.Instance.current;
            // With no profile yet this is DateTime.MinValue, so any file the run writes counts as
            // a new write.
            var written = File.Exists(SaveFile) ? File.GetLastWriteTimeUtc(SaveFile) : DateTime.MinValue;   // the profile as the run found it
            var errands = new Errands(log);   // the walks to the chest and the smuggler; the HUD, combat and masteries every 10 s
            var start = Time.time;   // the run's game time: it stands still while a screen freezes it (timeScale 0)
            // The run ends at `seconds` of its own game time, or after 3 × seconds + 60 s of
            // frames while a screen freezes the game (60 s gives at most 240 s, or 7200 frames).
            // It also ends on the hero's death or when the results screen shows.
            for (float t = 0f, report = 10f; Time.time - start < seconds && t < 3f * seconds + 60f && !Hero.Instance.Health.isDead && UIManager.Instance.current?.ID != "results"; t += Step)
            {
                // All lines typed since the last frame are run before the frame; blank lines are
                // dropped.
                while (typed.TryDequeue(out var line))
                    if (line.Trim().Length > 0) log.WriteLine($"[console] {line} -> {(RuntimeConsole.ExecuteCommand(line) ? "done" : "refused")}");
                errands.Step(Step);
                PlayerLoop.Step(Step);
                world.Watch();
                if (ScarletLevel.Instance.current != level)
                    log.WriteLine($"[run] {Time.time:0.0} s: level {level = ScarletLevel.Instance.current}");
                // The vendor's shop also opens as "levelUp". It is left to the errands, and only a
                // real level-up takes its first offer. `continue` skips the tour and the report
                // for that frame.
                if (UIManager.Instance.current?.ID == "levelUp" && !GartaRel.Relics.LevelUPUIController.Instance.VendorMode && GameScenes.TakeFirstOffer(log)) continue;
                // A chest the errands walked to is theirs to read and take; any other chest is
                // taken here.
                if (UIManager.Instance.current?.ID == "chest" && !errands.AtChest && GameScenes.TakeChest(log)) continue;
                player.InRun();
                // `report` moves by 10 once a frame. After a long freeze it catches up over the
                // following frames, one report each.
                if (Time.time - start >= report)
                {
                    report += 10f;
                    log.WriteLine($"[run] {Time.time:0.0} s: HP {Hero.Instance.Health.Attribute.Current:0}, kills {GameManager.Instance.Kills}, " +
                                  $"XP {ScarletLevel.Instance.currentXp}, level {ScarletLevel.Instance.current}, talents {Hero.Instance.TalentProxy.talents.Count}; " +
                                  $"damage by source: {string.Join(", ", GartaRel.ScarletTracker.Instance.damageByWeapon.Select(d => $"{d.Key} {d.Value:0}"))}" +
                                  (GameManager.Instance.bossFightIsHappening ? $"; World Eater HP {GameManager.Instance.devourer.health.Attribute.Current:0}" : ""));
                    log.WriteLine(errands.Report());
                }
            }

            // Neither dead nor on the results screen, so the player ends the run himself from the
            // pause screen.
            if (!Hero.Instance.Health.isDead && UIManager.Instance.current?.ID != "results")
            {
                if (Time.time - start < seconds)   // the frames ran out, not the game time
                    log.WriteLine($"[run] {Time.time:0.0} s: the frames ran out while the game stood still ({UIManager.Instance.current?.ID ?? "no"} screen open): " +
                                  $"{Time.time - start:0.0} of the run's {seconds:0} s of game time");
                log.WriteLine($"[run] {Time.time:0.0} s: the player pauses and ends the run");
                GameScenes.EndRun();
            }
            else if (Hero.Instance.Health.isDead) log.WriteLine($"[run] {Time.time:0.0} s: the hero fell");
            // At least 4 s of frames run, and up to 30 s in all until the results screen shows.
            for (var t = 0f; t < 4f || t < 30f && UIManager.Instance.current?.ID != "results"; t += Step)   // a level-up or chest that opens meanwhile is taken first, as the player would
            {
                PlayerLoop.Step(Step);
                if (UIManager.Instance.current?.ID == "levelUp") GameScenes.TakeFirstOffer(log);
                else if (UIManager.Instance.current?.ID == "chest") GameScenes.TakeChest(log);
            }

            // Saved needs all three: the file exists, its write time changed during the run, and
            // it reads back the current gold.
            var outcome = new Outcome
            {
                Kills = GameManager.Instance.Kills, Level = ScarletLevel.Instance.current, Xp = ScarletLevel.Instance.currentXp,
                ResultsShown = UIManager.Instance.current?.ID == "results",
                Saved = File.Exists(SaveFile) && File.GetLastWriteTimeUtc(SaveFile) != written && Reads(ScarletSave.Instance.gold),   // the run's write went through
            };
            log.WriteLine($"[results] {(outcome.ResultsShown ? "shown" : "not shown")}: kills {outcome.Kills}, level {outcome.Level}, " +
                          $"gold {GameManager.Instance.gold:0}; profile {(outcome.Saved ? "saved" : "not saved")} in {Application.persistentDataPath}");
            if (outcome.ResultsShown)   // the time label and the cards of what the run unlocked; the player leaves with Menu
            {
                log.WriteLine($"[results] {((Component)World.Get(UIManager.Instance.current, "timeText")).GetComponent<TMPro.TextMeshProUGUI>().text}; unlocked: " +
                              string.Join(", ", ((RectTransform)World.Get(UIManager.Instance.current, "unlockableParent")).GetComponentsInChildren<GartaRel.Unlockables.UnlockableGOViewer>()
                                  .Select(u => ((TMPro.TextMeshProUGUI)World.Get(u, "title")).text).DefaultIfEmpty("none")));
                Menus.Click((PXButton)World.Get(UIManager.Instance.current, "menu"));
                Frames(1f);
                log.WriteLine($"[menu] Menu on the results: scene {SceneManager.GetActiveScene().name}, {UIManager.Instance.current?.ID} shown");
            }
            log.WriteLine($"[sound] played: {string.Join(", ", ((System.Collections.Generic.Dictionary<string, float>)World.Get(UnityEngine.Object.FindObjectOfType<JALMEFEN.Audio.AudioManager>(), "_lastPlayed")).Keys)}");
            return outcome;
        }

        /// <summary>
        /// The profile as Easy Save writes it, under Unity's persistent data path.
        /// </summary>
        static string SaveFile => Path.Combine(Application.persistentDataPath, "SaveFile.es3");

        /// <summary>Whether the profile file reads back with this gold.</summary>
        static bool Reads(int gold)
        {
            // A missing key yields -1. Any read error counts as not saved.
            try { return ES3.Load("gold", -1) == gold; }
            catch (Exception) { return false; }
        }

        /// <summary>The in-game test suite: Megatron.Start runs each MegatronTest against its talent and a dummy.</summary>
        public static PXTestingSuit.Megatron RunMegatron()
        {
            Debug.unityLogger.logEnabled = false;
            GameScenes.ProjectSettings();
            var megatron = MegatronSuite.Build();
            var tests = megatron.GetComponentsInChildren<PXTestingSuit.MegatronTest>().Length;
            // This runs at most 100000 steps of 0.02 s (2000 s of game time), stopping once every
            // MegatronTest has a diagnostic.
            for (var i = 0; i < 100000 && megatron.Diagnostics.Count < tests; i++) PlayerLoop.Step(0.02f);
            return megatron;
        }

        static int Report(PXTestingSuit.Megatron megatron, TextWriter log)
        {
            foreach (var d in megatron.Diagnostics)
            {
                log.WriteLine($"[megatron] {d.Name}: {d.SuccessCount} passed, {d.FailCount} failed");
                foreach (var r in d.Results) log.WriteLine($"  {(r.success ? "ok  " : "FAIL")} {r.TestDescription}: {r.msg}");
            }
            log.WriteLine($"[megatron] total: {megatron.TotalSuccessCount} passed, {megatron.TotalFailCount} failed, {megatron.Failures.Count} tests with failures");
            // A single failed check makes the exit code 1.
            return megatron.TotalFailCount > 0 ? 1 : 0;
        }

        /// <summary>A key held for a short moment, as a player presses it.</summary>
        static void Press(InputAction key)
        {
            key.Press();
            // The key is held for 0.15 s of frames, long enough for the game to see a press rather
            // than nothing.
            Frames(0.15f);
            key.Release();
        }

        /// <summary>Runs the player loop for `seconds` of game time.</summary>
        public static void Frames(float seconds) => PlayerLoop.Run(seconds, Step);
    }
}
