// J13, J15-J19: the catalogue's talents that hold the filters, the stat, health, progression, summon and effect actions
// and the world's helpers, given with `AddTalent` on the start's own gameplay scene ("Heroes", as the menus load it),
// the hero kept up with `Immortal` and his gathering off (no level-up stops the play).
using System.Collections.Generic;
using System.Linq;
using AlmeTro.RPG;
using AlmeTro.Talents;
using com.ootii.Messages;
using DebuggingEssentials;
using UnityEngine;
using Xunit;
using World = GartaRel.Example.World;

namespace GartaRel.Tests
{
    using GartaRel.Example;

    public class CatalogueTests : WorldTest
    {
        static TOSTalentProxy HeroProxy => (TOSTalentProxy)Hero.Instance.TalentProxy;
        static Dictionary<string, float> Healed => (Dictionary<string, float>)World.Get(Ambulance.Instance, "_healSources");
        static Dictionary<string, float> Dealt => ScarletTracker.Instance.damageByWeapon;
        static float Stat(string name) => Hero.Instance.Stats.GetFloatStat(name).Current;

        static void Play(params string[] typed)
        {
            GameScenes.Register();
            GameScenes.BuildPersistent();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Heroes");
            PlayerLoop.Run(0.1f, 0.02f);
            Hero.Instance.GetComponent<ScarletGathering>().enabled = false;
            Type(typed.Prepend("Immortal").ToArray());
        }

        static void Type(params string[] lines)
        {
            foreach (var line in lines) Assert.True(RuntimeConsole.ExecuteCommand(line), line);
        }

        static void Run(float seconds, System.Action each = null)
        {
            for (var t = 0f; t < seconds; t += 0.05f)
            {
                PlayerLoop.Step(0.05f);
                each?.Invoke();
            }
        }

        // J19: each helper of the hero prefab and the gameplay scene acts for the talent it reads: God Touch blesses,
        // the consecration glyph encourages, the Jinn's bolts add a tenth of the hero's HP, every third exorcism brings
        // soul enhancement, the dual guns' hold ends on a hit taken, the pertinent star falls where a foe died, the
        // elemental rising lasts Frostfire's time, the holy light and the moon heal and shield, the ring marks foes.
        [Fact]
        public void TheWorldsHelpersActForTheTalentsTheyRead()
        {
            var heard = World.Listen("godtouchtrigger", "godtouchsave", "onexorcismproc", "EndDualGunHold", "holylighttrigger", "lunarshield", "lunarembraceheal");
            Play("AddTalent godtouch", "AddTalent holyencouragement", "AddTalent jinn", "AddTalent exorcism", "AddTalent dualguns", "AddTalent pertinentstar",
                "AddTalent elementalrising", "AddTalent holylight", "AddTalent lunarshield", "AddTalent lunarembrace", "AddTalent searingring", "AddTalent hunter");
            var hero = Hero.Instance.transform;
            Assert.NotNull(hero.Find("DualGunHold(Clone)"));
            Assert.NotNull(hero.Find("Polaris(Clone)"));
            bool encouraged = false, blessed = false;

            Run(20f, () => (encouraged, blessed) = (encouraged || Hero.Instance.Stats.GetFloatStat("PhysicalPower").HasModifier("hea"), blessed || HeroProxy.HasTalent("godtouchgift")));

            Assert.Equal(new[] { "EndDualGunHold", "godtouchsave", "godtouchtrigger", "holylighttrigger", "lunarembraceheal", "lunarshield", "onexorcismproc" }, heard.Distinct().OrderBy(m => m));
            Assert.True(encouraged && blessed);
            Assert.True(HeroProxy.HasTalent("soulenhancement"));
            Assert.Null(hero.Find("DualGunHold(Clone)"));
            Assert.All(new[] { "jinn", "pertinentstar", "elementalrising", "lunarshield" }, id => Assert.True(Dealt.ContainsKey(id), id));
            Assert.True(Dealt["jinn"] > 3000f);   // 10 % of the hero's 30100 HP a bolt
            Assert.All(new[] { "holylight", "lunarembrace", "hunter" }, id => Assert.True(Healed.ContainsKey(id), id));
            var rising = (JALMEFEN.Skills.Data.AOEData)TalentCatalogue.Get("elementalrising").GetComponentInChildren<SkillNonRegular>().prefab.GetComponent<JALMEFEN.Skills.Skill>().data;
            Assert.Equal(GartaRel.Masteries.FrostfireBurn.Instance.baseDuration, rising.duration);
        }
    }
}
