// the catalogue's talents that hold the filters, the stat, health, progression, summon and effect actions
// and the world's helpers, given with `AddTalent` on the start's own gameplay scene ("Heroes", as the menus load it),
// the hero kept up with `Immortal` and his gathering off (no level-up stops the play).
using System.Collections.Generic;
using System.Linq;
using AlmeTro;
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
            TestWorld.Heroes(quiet: false);
            PlayerLoop.Run(0.08f, 0.02f);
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

        // each filter lets its talent heal the hero (the healing it counts) when its condition holds: out of combat
        // for 2 s, walking, no damage taken in the chamber, a hit the hero takes, 5 kills, its chance (Physical Power),
        // a Smith weapon held, the alchemical mirror's three charges; 20 HP healed bring a shell.
        [Fact]
        public void EachFilterLetsItsTalentActWhenItsConditionHolds()
        {
            Play("AddTalent respite", "AddTalent stride", "AddTalent flawless", "AddTalent guardian", "AddTalent massacre", "AddTalent devotion",
                "AddTalent oath", "AddTalent reverberation", "AddTalent lifebloom");
            var shelled = false;
            JALMEFEN.Input.PXInputManager.Input.Player.Move.SetValue(Vector2.left);
            Run(2.5f);
            JALMEFEN.Input.PXInputManager.Input.Player.Move.SetValue(Vector2.zero);
            Assert.Equal(new[] { "flawless", "respite", "stride" }, Healed.Keys.OrderBy(k => k));
            Type("AddKit arsenal");   // a Smith weapon, and the kills
            Run(12f, () => shelled |= Hero.Instance.Health.Shell > 0f);

            Assert.True(GameManager.Instance.Kills > 5);
            Assert.All(new[] { "guardian", "massacre", "devotion", "oath" }, id => Assert.True(Healed.ContainsKey(id), id));
            Assert.True(shelled);
            Assert.False(Healed.ContainsKey("reverberation"));
            World.Set(GartaRel.Talents.LoyaltySystem.Instance.Loyalties.First(l => l.type == TalvoNo.TalentSubtype.Alchemist).Mastery, "charges", 3);
            Run(3f);
            Assert.True(Healed.ContainsKey("reverberation"));
        }

        // the flux adds power, the blessing speed after 5 s, static fury critical damage on hits, family ties a
        // summon slot for each tenth of HP lost, the human racial heals once hurt, the blood scent adds max HP for each
        // poisoned foe near until it goes, intangible time makes the hurtbox immune.
        [Fact]
        public void StatAndHealthTalentsShowOnTheHerosStatsAndHealth()
        {
            Play("AddTalent chemicalflux", "AddTalent familiarblessing", "AddTalent staticfury", "AddTalent familyties", "AddTalent humanracial",
                "AddTalent bloodscent", "AddTalent intangible");
            var health = Hero.Instance.Health.Attribute;
            var max = health.Max;
            Assert.Equal(new[] { 20f, 20f }, new[] { Stat("PhysicalPower"), Stat("MagicPower") });
            health.Remove(max / 2f);
            var intangible = false;

            Run(8f, () => intangible |= Hero.Instance.GetComponent<JALMEFEN.HitboxSystem.Hurtbox>().intangible);

            Assert.Equal(360f, Stat("MoveSpeed"));
            Assert.True(Stat("CriticalDamage") > 50f);
            Assert.True(ScarletSummonManager.Instance.MaxSize(AllyType.Summon).Current > 3f);
            Assert.True(health.Current > max / 2f);
            Assert.True(intangible);
            Run(4f);   // the foes the dagger poisoned come near
            Assert.True(health.Max > max);
            Held("bloodscent").Dispose();
            Assert.Equal(max, health.Max);
        }

        // the ability's levels, the bible's cooldown, the wallet, a weapon slot less, the rage's stacks by Physical
        // Power, the temporal flaw armed by a hit taken, a fusion taking its recipe's weapons, two level-ups.
        [Fact]
        public void ProgressionTalentsChangeLevelsCooldownsSlotsAndTheWallet()
        {
            Play("AddKit arsenal", "AddTalent insight", "AddTalent training", "AddTalent quickpages", "AddTalent coinpurse", "AddTalent burden",
                "AddTalent loyalranks", "AddTalent temporalflaw");
            Type(Enumerable.Repeat("AddTalent rage", 5).ToArray());
            Assert.Equal(2, Held("insight").talentLevel);
            Assert.Equal(100, AlmeTro.Currency.WalletSystem.Instance.Gold);
            Assert.Equal(5, Shuffler.Instance.maxWeapons);
            Assert.Equal(4, HeroProxy.talents.Count(t => t != null && t.id == "rage"));
            var flawed = false;

            Run(6f, () => flawed |= GartaRel.Talents.LoyaltySystem.Instance.temporalFlaw);

            var pages = Held("bible").GetComponentInChildren<SkillNonRegular>().cooldownTimerHandler;
            Assert.Equal(2f, pages.RemainTime / pages.Countdown, 2);
            Assert.True(flawed);
            Assert.Equal(13f, Stat("MagicPower"));   // insight's level-2 value, 3
            Type("AddTalent stormaxe", "AddTalent epiphany");
            Assert.False(HeroProxy.HasTalent("axe") || HeroProxy.HasTalent("firestaff"));
            Assert.Equal(3, ScarletLevel.Instance.current);
        }

        // Each talent of the catalogue, given and levelled (UpTalent) to the top the offers take it to (4, an ability 19),
        // acts at its level without an error: it holds a value for each level. Not smite (its sensor errs at any level on
        // an empty target list) nor bloodtoll (the hero's life, which would end the run).
        [Fact]
        public void EveryTalentOfTheCatalogueLevelsUpWithoutAnError()
        {
            var errors = TestWorld.Errors();
            Play("AddKit arsenal");
            foreach (var id in TalentCatalogue.All.Keys.Except(new[] { "smite", "bloodtoll" }))
            {
                Type("AddTalent " + id);
                var held = HeroProxy.talents.Find(t => t != null && t.id == id);   // the copy UpTalent levels
                while (held.talentLevel < (held.talentType == TalvoNo.TalentType.Ability ? 19 : 4)) Type("UpTalent " + id);
            }

            Run(10f, () => { if (JALMEFEN.UI.UIManager.Instance.current?.ID == "levelUp") GameScenes.TakeFirstOffer(System.IO.TextWriter.Null); });   // epiphany's, taken as the start does

            Assert.False(Hero.Instance.Health.isDead);
            TestWorld.None(errors);
        }

        // three dark servants become the anomaly; the banner gives each ally its mending; the fraud book takes the
        // champions; the transplant takes a hurt ally for a gift; the glacial reckoning lengthens the frost ward by the HP
        // lost; slain foes set off the outburst and the omen's log; hits ring the chime; the mirror's buff tells its damage.
        [Fact]
        public void SummonAndEffectTalentsActOnTheAlliesAndTheWorld()
        {
            var logged = new List<string>();
            Application.logMessageReceived += (message, trace, type) => logged.Add(message);
            Play("AddTalent anomaly");
            Ally Join(string id, AllyType type = AllyType.Summon)
            {
                var ally = Object.Instantiate(World.AllyPrefab(id, type));
                ScarletSummonManager.Instance.AddSummon(ally);
                return ally;
            }
            for (var i = 0; i < 3; i++) Join("darkservant");
            Assert.Equal("anomaly", ScarletSummonManager.Instance.allies.Single().intlID);
            var champion = Join("templar", AllyType.Champion);
            Type("AddKit arsenal", "AddTalent fraudbook", "AddTalent rallybanner", "MockSummon", "AddTalent transplant", "AddTalent glacialreckoning", "AddTalent outburst",
                "AddTalent omen", "AddTalent chime", "AddTalent alchemicalmirrorbuffviewer");
            Assert.True(champion.health.isDead);
            var dummy = ScarletSummonManager.Instance.allies.Last();
            Assert.True(dummy.GetComponent<TOSTalentProxy>().HasTalent("alliedmend"));
            Assert.Contains("500 Magical Damage", Held("alchemicalmirrorbuffviewer").description);
            dummy.health.Attribute.Remove(dummy.health.Attribute.Max * 0.6f);
            Hero.Instance.Health.Attribute.Remove(Hero.Instance.Health.Attribute.Max / 2f);
            var rang = false;

            Run(8f, () => rang |= Held("chime").GetComponentInChildren<AudioSource>().isPlaying);

            Assert.True(dummy.health.isDead);
            Assert.True(HeroProxy.HasTalent("transplantgift"));
            Assert.True(Held("frostward").time > 2f);   // and 1 s for each tenth of HP lost
            Assert.True(Healed.ContainsKey("alliedmend") && Dealt.ContainsKey("outburst") && rang);
            Assert.Contains("omen: a soul slips away", logged);
        }

        static TalvoNo.Talent Held(string id) => HeroProxy.talents.Last(t => t != null && t.id == id);

        // each helper of the hero prefab and the gameplay scene acts for the talent it reads: God Touch blesses,
        // the consecration glyph encourages, the Jinn's bolts add a tenth of the hero's HP, every third exorcism brings
        // soul enhancement, the dual guns' hold ends on a hit taken, the pertinent star falls where a foe died, the
        // elemental rising lasts Frostfire's time, the holy light and the moon heal and shield, the ring marks foes.
        [Fact]
        public void TheWorldsHelpersActForTheTalentsTheyRead()
        {
            var heard = TestWorld.Listen("godtouchtrigger", "godtouchsave", "onexorcismproc", "EndDualGunHold", "holylighttrigger", "lunarshield", "lunarembraceheal");
            Play("AddTalent godtouch", "AddTalent holyencouragement", "AddTalent jinn", "AddTalent exorcism", "AddTalent dualguns", "AddTalent pertinentstar",
                "AddTalent elementalrising", "AddTalent holylight", "AddTalent lunarshield", "AddTalent lunarembrace", "AddTalent searingring", "AddTalent hunter");
            var hero = Hero.Instance.transform;
            Assert.NotNull(hero.Find("DualGunHold(Clone)"));
            Assert.NotNull(hero.Find("Polaris(Clone)"));
            bool encouraged = false, blessed = false, shielded = false;

            Run(20f, () => (encouraged, blessed, shielded) = (encouraged || Hero.Instance.Stats.GetFloatStat("PhysicalPower").HasModifier("hea"),
                blessed || HeroProxy.HasTalent("godtouchgift"), shielded || Hero.Instance.Health.Shell > 0f));

            Assert.Equal(new[] { "EndDualGunHold", "godtouchsave", "godtouchtrigger", "holylighttrigger", "lunarembraceheal", "lunarshield", "onexorcismproc" }, heard.Distinct().OrderBy(m => m));
            Assert.True(encouraged && blessed && shielded);
            Assert.True(HeroProxy.HasTalent("soulenhancement"));
            Assert.Null(hero.Find("DualGunHold(Clone)"));
            Assert.All(new[] { "jinn", "pertinentstar", "elementalrising" }, id => Assert.True(Dealt.ContainsKey(id), id));
            Assert.True(Dealt["jinn"] > 3000f);   // 10 % of the hero's 30100 HP a bolt
            Assert.All(new[] { "holylight", "lunarembrace", "hunter" }, id => Assert.True(Healed.ContainsKey(id), id));
            var rising = (JALMEFEN.Skills.Data.AOEData)TalentCatalogue.Get("elementalrising").GetComponentInChildren<SkillNonRegular>().prefab.GetComponent<JALMEFEN.Skills.Skill>().data;
            Assert.Equal(GartaRel.Masteries.FrostfireBurn.Instance.baseDuration, rising.duration);
        }
    }
}
