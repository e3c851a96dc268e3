using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace GartaRel.Tests
{
    using GartaRel.Example;

    // J01: the game from its start, as the example runs it: the menus load the run, the hero fights the spawned
    // enemies, takes XP and level-ups, a typed line runs as a console command, the run ends in the results and the save.
    // J48, J49: the next start over the same folders finds the settings applied and the profile's gold, spends it in the
    // shops, and its run has the perk bought.
    public class StartTests : WorldTest
    {
        [Fact]
        public void TheStartPlaysARunToItsResultsAndTheNextStartFindsWhatItSaved()
        {
            var folder = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
            var log = new StringWriter();
            var run = Program.Play(30f, new ConcurrentQueue<string>(new[] { "AddXP 5" }), log, folder, "tour", "hero=Lance");
            var text = log.ToString();
            Assert.Contains("[console] AddXP 5 -> done", text);
            Assert.True(run.Kills > 0 && run.Level > 1, text);
            Assert.True(run.ResultsShown && run.Saved, text);
            Assert.Contains("[options] resolution 1920 x 1080 -> 1600 x 900, applied; Back: main", text);
            Assert.Contains("clicks Lance: refused (locked in the demo build), the hero stays Vylat", text);
            foreach (var refused in new[] { "[powerup] HP perk for 10 gold: refused", "[talents] fury (tier 1) level 0 -> 0: refused",
                         "[runes] enchant stone for 10 gold: refused", "[exchange] a shining coin for 25 gold: refused" })
                Assert.Contains(refused, text);
            Assert.Contains("[status] status: HP 100/100", text);
            Assert.Contains("dashes and leaps (vampiricleap", text);   // Vylat's kit
            float At(string line) => float.Parse(Regex.Match(text, $@"\[\w+\] ([\d.]+) s: {line}").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
            if (text.Contains("the player pauses")) Assert.True(At("the player pauses") - At("spawner on") >= 30f, text);   // 30 s of game time

            PlayerLoop.Reset();   // the next start
            log = new StringWriter();
            Program.Play(5f, new ConcurrentQueue<string>(), log, folder, "tour");
            text = log.ToString();
            Assert.Contains("settings: screen 1600 x 900", text);
            foreach (var bought in new[] { "[powerup] HP perk for 10 gold: bought", "[talents] fury (tier 1) level 0 -> 1 for 10 gold", "[familiars] picks wisp" })
                Assert.Contains(bought, text);
            Assert.Contains("Ninn(Clone) spawned with 110 HP", text);
        }
    }
}
