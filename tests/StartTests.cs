using System.Collections.Concurrent;
using System.IO;
using Xunit;

namespace GartaRel.Tests
{
    using GartaRel.Example;

    // J01: the game from its start, as the example runs it: the menus load the run, the hero fights the spawned
    // enemies, takes XP and level-ups, a typed line runs as a console command, the run ends in the results and the save.
    public class StartTests : WorldTest
    {
        [Fact]
        public void TheStartPlaysARunToItsResultsAndSavesTheProfile()
        {
            var log = new StringWriter();
            var run = Program.Play(30f, new ConcurrentQueue<string>(new[] { "AddXP 5" }), log);
            var text = log.ToString();
            Assert.Contains("[console] AddXP 5 -> done", text);
            Assert.True(run.Kills > 0 && run.Level > 1, text);
            Assert.True(run.ResultsShown && run.Saved, text);
        }
    }
}
