using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace GartaRel.Tests
{
    using GartaRel.Example;

    // the game from its start, as the example runs it: the menus load the run, the hero fights the spawned
    // enemies, takes XP and level-ups, a typed line runs as a console command, the run ends in the results and the save,
    // and its scene is left without an error, the axes orbiting the hero with it.
    // the next start over the same folders finds the settings applied and the profile's gold, spends it in
    // the shops, refuses a hero the menu doesn't hold, and its run has the perk bought. In the status screen the
    // hovers on the weapon, a stat and the familiar picked open their tooltips.
    public class StartTests : WorldTest
    {
        [Fact]
        public void TheStartPlaysARunToItsResultsAndTheNextStartFindsWhatItSaved()
        {
            // each test saves into its own new temp folder, so no earlier profile or settings can
            // leak in; the second start below reuses this folder to read what the first one saved
            var folder = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
            // errors are collected from here on and checked once the first start is done
            var errors = TestWorld.Errors();
            var log = new StringWriter();
            var run = Program.Play(30f, new ConcurrentQueue<string>(new[] { "AddXP 5", "AddTalent axe" }), log, folder, "tour", "hero=Lance");
            var text = log.ToString();
            Assert.Contains("[console] AddXP 5 -> done", text);
            Assert.True(run.Kills > 0 && run.Level > 1, text);
            Assert.True(run.ResultsShown && run.Saved, text);
            // the resolution picked here is what the second start must find, as "settings: screen
            // 1600 x 900"
            Assert.Contains("[options] resolution 1920 x 1080 -> 1600 x 900, applied; Back: main", text);
            // with Lance refused the run is Vylat's, which is why his kit is checked below
            Assert.Contains("clicks Lance: refused (locked in the demo build), the hero stays Vylat", text);
            // the same purchases are refused here and bought on the next start over this folder,
            // so the gold comes from what this run saved
            foreach (var refused in new[] { "[powerup] HP perk for 10 gold: refused", "[talents] fury (tier 1) level 0 -> 0: refused",
                         "[runes] enchant stone for 10 gold: refused", "[exchange] a shining coin for 25 gold: refused" })
                Assert.Contains(refused, text);
            Assert.Contains("[status] status: HP 100/100", text);
            // "\r" is stripped so the "\n" in the pattern also matches Windows line ends; the
            // three tooltips must be logged one after another, in this order
            Assert.Matches(@"\[tooltip\] weapon: dagger / .*\n\[tooltip\] stat: HP / HP\n\[tooltip\] familiar: Wisp / ", text.Replace("\r", ""));
            Assert.Contains("dashes and leaps (vampiricleap", text);   // Vylat's kit
            // the time of the first "[tag] N s: line" that matches, read with the invariant
            // culture so a comma-decimal locale can't misread it; a line that never shows makes
            // float.Parse throw
            float At(string line) => float.Parse(Regex.Match(text, $@"\[\w+\] ([\d.]+) s: {line}").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            // the pause is only timed when it is logged
            if (text.Contains("the player pauses")) Assert.True(At("the player pauses") - At("spawner on") >= 30f, text);   // 30 s of game time
            TestWorld.None(errors);

            // the loop is reset but the folder is kept, as a new launch of the game would find it
            PlayerLoop.Reset();   // the next start
            log = new StringWriter();
            Program.Play(5f, new ConcurrentQueue<string>(), log, folder, "tour", "hero=Nobody");
            text = log.ToString();
            Assert.Contains("Nobody refused (not on the menu: Vylat Ninn", text);
            Assert.Contains("settings: screen 1600 x 900", text);
            foreach (var bought in new[] { "[powerup] HP perk for 10 gold: bought", "[talents] fury (tier 1) level 0 -> 1 for 10 gold", "[familiars] picks wisp" })
                Assert.Contains(bought, text);
            // 10 HP over the first run's 100/100, with the HP perk the only thing bought in
            // between
            Assert.Contains("Vylat(Clone) spawned with 110 HP", text);
        }

        // the level-ups that open after the pause are taken before End run, so the results show (the time
        // label, the card of what was unlocked) and the profile is saved; the player's Menu on the results loads the main
        // menu on the character menu and its music. A language the menu doesn't offer is refused, English picked.
        [Fact]
        public void TheRunEndsInItsResultsWhoseMenuOpensTheCharacterMenuAndALanguageTheMenuLacksIsRefused()
        {
            var folder = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
            var log = new StringWriter();
            // a run of 1.4 s, so the results' time stays under 10 s
            var run = Program.Play(1.4f, new ConcurrentQueue<string>(new[] { "AddXP 100", "at unlock-2m 1" }), log, folder, "language=xx");   // the offers open as the run ends
            var text = log.ToString();
            Assert.True(run.ResultsShown && run.Saved, text);
            // the last offer is taken after the pause, so the level-ups still run before End run
            Assert.True(text.IndexOf("pauses and ends the run") < text.LastIndexOf("takes the offer"), text);
            Assert.Matches(@"\[results\] Time 00:0\d; unlocked: 2m", text);
            Assert.Contains("xx refused (not on the menu: en pt", text);

            Assert.Contains("[menu] Menu on the results: scene Main Menu, char-selection shown", text);
            // Single throws unless exactly one source plays the menu music, so a doubled track
            // fails here too
            var music = UnityEngine.Object.FindObjectOfType<JALMEFEN.Audio.AudioManager>().GetComponents<AudioSource>().Single(a => a.isPlaying && a.clip.name == "menu-music");
            Assert.Equal("music", music.outputAudioMixerGroup.name);   // the persistent sound manager plays the menu's music
        }

        // a chest taken by the vendor: the Interact that takes it opens the vendor's shop too; the start's player,
        // done with the vendor, leaves the shop and the run goes on to its end.
        [Fact]
        public void AShopOpenedByAnotherErrandIsLeftAndTheRunGoesOn()
        {
            var typed = new ConcurrentQueue<string>(new[] { "Immortal" });
            // "SpawnChest 2" is typed only once the vendor line is logged, as a player would react
            // to it
            var log = new Cue("done with the vendor", () => typed.Enqueue("SpawnChest 2"));
            Program.Play(40f, typed, log, Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N")));
            var text = log.ToString();
            Assert.Contains("leaves the vendor's shop, which he did not come for", text);
            // a time in the 40s means the run reached its full length after the shop was left
            Assert.Matches(@"\[results\] Time 00:4\d", text);
        }

        // a level-up that opens while the smuggler's deal is bought, feast held: the coin spent tells the deal bought,
        // the player leaves the level-up to the offers, not to Back, and the deal's Armor comes.
        [Fact]
        public void TheSmugglersDealBoughtAsALevelUpOpensIsTold()
        {
            var typed = new ConcurrentQueue<string>(new[] { "Immortal", "AddTalent feast" });   // feast's max HP shares the hero's Health with the deal's
            // the coin is put on the save as the smuggler offers, and the level-up is forced while
            // the deal is being bought
            var log = new Cue("the smuggler offers", () => { ScarletSave.Instance.shiningCoin = 1; typed.Enqueue("AddXP 100"); });   // the coin a profile would hold
            Program.Play(12f, typed, log, Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N")));
            var text = log.ToString();
            Assert.Contains("buys the first deal; Armor 5", text);
        }

        /// <summary>The log, which types a line on the console once it has printed `cue`, as the player reads and types.</summary>
        sealed class Cue : StringWriter
        {
            /// <summary>
            /// the text waited for; each line written is searched for it
            /// </summary>
            readonly string _cue;
            System.Action _type;
            public Cue(string cue, System.Action type) => (_cue, _type) = (cue, type);
            public override void WriteLine(string value)
            {
                // the line is logged before the typing runs, so the log keeps the cue ahead of the
                // reaction
                base.WriteLine(value);
                // only WriteLine(string) is watched, so text written through other overloads never
                // fires the cue
                if (_type == null || !value.Contains(_cue)) return;
                _type();
                // cleared after the first match, so the line is typed once however often the cue
                // comes back
                _type = null;
            }
        }
    }
}
