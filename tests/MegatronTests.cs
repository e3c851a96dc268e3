using System.Linq;
using Xunit;

namespace GartaRel.Tests
{
    using GartaRel.Example;

    public class MegatronTests : WorldTest
    {
        // Megatron.Start runs each MegatronTest in a freshly loaded gameplay scene against its talent and a dummy.
        [Fact]
        public void SuiteRunsItsEightTestsAndFillsDiagnosticsAndTotals()
        {
            // One fixed step per frame, as the example runs it; the suite needs ~64k frames (its kills and hits come one a frame).
            var megatron = Program.RunMegatron();

            // Assert.Equal compares the two sequences in order. A test that gathered no result is
            // still listed, as LuckEfficiencyTest 0/0 shows.
            Assert.Equal(new[] { "IronCladTalentTest 2/1", "KingOfTheHillTest 2/0", "LifeHeartTalentTest 1/0", "LuckEfficiencyTest 0/0",
                    "PyromancyTest 1/0", "SoulGatherTalentTest 2/0", "CauterizeTalentTest 1/0", "CryomancyTest 1/0" },
                megatron.Diagnostics.Select(d => $"{d.Name} {d.SuccessCount}/{d.FailCount}"));
            // These are the sums of the pairs above. Successes are 2+2+1+0+1+2+1+1 = 10, and the
            // only failure is Ironclad's 1.
            Assert.Equal((10, 1), (megatron.TotalSuccessCount, megatron.TotalFailCount));
            // Ironclad: the test gives the gift and is hit in the same step, but a talent listens for hits from its Start
            // (next frame), so that hit lands; it counts as blocked only because Hero's Invoke("Heal", 2f) refills HP
            // before the check. The gift, still unused, then blocks the second hit the test expects to land.
            var ironclad = Assert.Single(megatron.Failures);
            Assert.Equal(new[] { true, false, true }, ironclad.Results.Select(r => r.success));
        }
    }
}
