/*
 * Drives catalogue talents through their runtime. Each test builds owners with TestWorld, gives
 * them talents and wires the world, then raises triggers with weapon hits, MessageDispatcher
 * messages or PlayerLoop steps. It reads the result from the owner's talents, stats and health.
 * How often a talent acted is counted by a listener on the message named after its id, so the
 * counter has to exist before the talent can act. Time moves only when PlayerLoop runs, which is
 * how durations, cooldowns, intervals and kill windows pass. Each test also hands the error list
 * to TestWorld.None.
 */
using System.Collections.Generic;
using System.Linq;
using AlmeTro.RPG;
using AlmeTro.Talents;
using com.ootii.Messages;
using JALMEFEN.Language;
using TalvoNo;
using UnityEngine;
using Xunit;

namespace GartaRel.Tests
{
    using GartaRel.Example;

    // talent runtime, talent filters: talents given through TalentProxy.AddTalent, raised by their triggers.
    public class TalentTests : WorldTest
    {
        /// <summary>
        /// Taken from TestWorld.Errors in the constructor; xUnit builds a new instance for every
        /// test, so each test checks its own list.
        /// </summary>
        readonly List<string> errors;
        public TalentTests() => errors = TestWorld.Errors();

        static Talent Prefab(string id) => TalentCatalogue.Get(id);

        // The hero holding filtered talents: what they let through heals him (Ambulance, the hero's Spirit).
        static TOSTalentProxy Healable(float hp = 500f)
        {
            RunScene.Services();
            // Returns the hero's TOSTalentProxy so the filter tests can give talents and hit with
            // it like any other owner.
            return TestWorld.Hero(hp: hp).GetComponent<TOSTalentProxy>();
        }

        // how many times the talent's echo (a message named after it) was heard
        static System.Func<int> Echoes(Talent prefab) => Counter(prefab.id);

        static System.Func<int> Counter(string message)
        {
            int n = 0;
            // The listener closes over n, so the returned function reads the live count; this code
            // leaves it registered, so later messages keep counting.
            MessageDispatcher.AddListener(message, m => n++);
            return () => n;
        }

        [Fact]
        public void AnOnHitTalentActsOnTheOwnersHitsUntilItsTimeEnds()
        {
            var hero = TestWorld.Owner("Hero");
            var enemy = TestWorld.Owner("Enemy");
            var prefab = Prefab("bladeecho");
            // Made before Give, so an echo raised while the talent is being added would be counted
            // too.
            var echoes = Echoes(prefab);

            var talent = hero.Give(prefab);
            TestWorld.Wire();
            var sword = TestWorld.Weapon(hero, 10f);
            sword.Hit(enemy);
            // One sword hit gives one act: the talent answered its owner's hit.
            Assert.Equal(1, echoes());
            // The given talent keeps a reference to the proxy that holds it.
            Assert.Same(hero, talent.proxy);

            // After two seconds its time has run out: it leaves the owner's list, and Assert.False
            // holds because Unity's bool check on a destroyed object is false.
            PlayerLoop.Run(2f, 0.1f);
            Assert.DoesNotContain(talent, hero.talents);
            Assert.False(talent);
            // A fresh weapon's hit after the talent is gone leaves the count at one.
            TestWorld.Weapon(hero, 10f, "axe").Hit(enemy);
            Assert.Equal(1, echoes());
            TestWorld.None(errors);
        }

        [Fact]
        public void StacksStopAtMaxStacksAndARefreshableTalentIsRefreshedInstead()
        {
            var hero = TestWorld.Owner("Hero");
            var rage = Prefab("rage");
            var ward = Prefab("ward");

            // Three stacks are given but two are kept, so this talent stops at two stacks.
            for (int i = 0; i < 3; i++) hero.Give(rage);
            hero.Give(ward);
            PlayerLoop.Run(1.5f, 0.1f);
            // Given again 1.5 s after the first copy; being refreshable, the held ward is
            // refreshed and no second copy is added.
            hero.Give(ward);
            PlayerLoop.Run(1f, 0.1f);

            Assert.Equal(2, hero.talents.Count(t => t.id == "rage"));
            Assert.Single(hero.talents, t => t.id == "ward");
            Assert.Equal(2, hero.HasTalentFromWeakReference("ward"));
            // Still held 1 s after the refresh, gone 2.2 s after it.
            PlayerLoop.Run(1.2f, 0.1f);
            Assert.False(hero.HasTalent("ward"));
            TestWorld.None(errors);
        }

        [Fact]
        public void CooldownAndTriggerLimitGateTheActions()
        {
            var hero = TestWorld.Owner("Hero");
            var enemy = TestWorld.Owner("Enemy");
            var slow = Prefab("slow");
            var slows = Echoes(slow);
            var once = Prefab("once");
            var onces = Echoes(once);
            hero.Give(slow);
            var limited = hero.Give(once);
            TestWorld.Wire();
            var sword = TestWorld.Weapon(hero, 1f);
            sword.afterHitHurtboxToleranceTime = 0f;

            // Four hits 0.4 s apart, 1.6 s in all, give the cooldown and the trigger limit several
            // chances to gate an act.
            for (int i = 0; i < 4; i++) { sword.Hit(enemy); PlayerLoop.Run(0.4f, 0.1f); }

            // Two of the four hits got past the cooldown.
            Assert.Equal(2, slows());
            Assert.Equal(2, onces());   // as written: acts while the count is not past the limit, then goes
            // Assert.False on the held reference shows the talent was destroyed, not only taken
            // off the list.
            Assert.False(limited);
            Assert.False(hero.HasTalent("once"));
            TestWorld.None(errors);
        }

        [Fact]
        public void AnIntervalTalentActsEveryIntervalAlsoWhenStacked()
        {
            var hero = TestWorld.Owner("Hero");
            var pulse = Prefab("pulse");
            var pulses = Echoes(pulse);

            hero.Give(pulse);
            hero.Give(pulse);
            // Two stacks run side by side for 2.05 s in 0.05 s steps; the six echoes counted are
            // the acts of both stacks together.
            PlayerLoop.Run(2.05f, 0.05f);

            TestWorld.None(errors);
            Assert.Equal(6, pulses());
        }

        [Fact]
        public void EchoAndDynamicTriggersChainTalents()
        {
            var hero = TestWorld.Owner("Hero");
            var enemy = TestWorld.Owner("Enemy");
            var spark = Prefab("spark");
            var thunder = Prefab("thunder");
            var thunders = Echoes(thunder);
            var storm = Prefab("storm");   // acts once when added, then on its dynamic trigger
            var storms = Echoes(storm);
            hero.Give(spark);
            hero.Give(thunder);
            hero.Give(storm);
            TestWorld.Wire();

            // One hit starts the chain passed on by echo and dynamic triggers: thunder acts once,
            // and storm acts once more on top of its act when added.
            TestWorld.Weapon(hero, 1f).Hit(enemy);

            Assert.Equal(1, thunders());
            Assert.Equal(2, storms());
            TestWorld.None(errors);
        }

        [Fact]
        public void ATalentWhoseTimeEndedNoLongerAnswersItsMessages()
        {
            var hero = TestWorld.Owner("Hero");
            var greed = Prefab("greed");
            var greeds = Echoes(greed);
            var talent = hero.Give(greed);
            TestWorld.Wire();
            // PickUpXP is broadcast and goldrush is sent to the hero with a DynamicTriggerEvent;
            // greed answers each once.
            MessageDispatcher.SendMessage("PickUpXP");
            MessageDispatcher.SendMessage(hero.gameObject, "goldrush", new DynamicTriggerEvent(null, hero));
            Assert.Equal(2, greeds());

            // After one second greed's time is over; the same two messages are sent again.
            PlayerLoop.Run(1f, 0.1f);
            MessageDispatcher.SendMessage("PickUpXP");
            MessageDispatcher.SendMessage(hero.gameObject, "goldrush", new DynamicTriggerEvent(null, hero));

            Assert.False(talent);
            Assert.Equal(2, greeds());
            TestWorld.None(errors);
        }

        [Fact]
        public void GiftsAndKillsRaiseTheGiftAndDeathTriggersOfBothSides()
        {
            var hero = Healable();
            // 15 HP against a 10-damage sword: the first hit leaves 5, the second kills.
            var enemy = TestWorld.Owner("Enemy", hp: 15f);
            var venom = Prefab("venom");
            var gifted = Prefab("gifted");
            var gifts = Echoes(gifted);
            var reaper = Prefab("reaper");
            var reaps = Echoes(reaper);
            hero.Give(venom);
            hero.Give(reaper);
            enemy.Give(gifted);
            TestWorld.Wire();
            var sword = TestWorld.Weapon(hero, 10f);

            sword.Hit(enemy);
            // venom gifted poison to the enemy on the first hit, which raised the gift trigger of
            // the enemy's gifted talent.
            Assert.True(enemy.HasTalent("poison"));
            Assert.Equal(1, gifts());
            Assert.Equal(0, reaps());
            PlayerLoop.Run(0.2f, 0.1f);
            sword.Hit(enemy);

            Assert.True(enemy.GetComponent<Health>().isDead);
            // reaper on the hero answered the death it caused once.
            Assert.Equal(1, reaps());
            TestWorld.None(errors);
        }

        [Fact]
        public void LevelUpIsClampedByTypeUnlocksContentAndTheDescriptionFollowsTheLevel()
        {
            // The Intl scene is set to English and the run assets are loaded first, so the
            // talent's description can be built from localised text.
            GartaRel.Example.Menus.Scene<IntlInstance>("Intl");
            Intl.Set("en");
            RunScene.Assets();
            var hero = TestWorld.Owner("Hero");
            var staff = Prefab("thunder-staff");
            var unlocks = Counter("unlock-lance");
            var held = hero.Give(staff);

            // Six level-ups, but the level stops at 4, the cap for this talent's type.
            for (int i = 0; i < 6; i++) held.LevelUp();

            Assert.Equal(4, held.talentLevel);
            // Levelling raised the unlock message for the lance content.
            Assert.True(unlocks() > 0);
            // ToString gives the description at the current level and GetDescription(1) gives it
            // at level one, so the number in the text follows the level.
            Assert.Equal("Strikes 5 foes", held.ToString());
            Assert.Equal("Strikes 2 foes", held.GetDescription(1));
            TestWorld.None(errors);
        }

        // Filter.Validate from the talent decides between the actions' Act and Deny.
        [Fact]
        public void AHitboxFilterLetsTheSwordsHitsActAndDeniesTheOthers()
        {
            var hero = TestWorld.Owner("Hero");
            var enemy = TestWorld.Owner("Enemy");
            hero.Give(Prefab("bladeguard"));
            TestWorld.Wire();
            var armor = hero.GetComponent<JALMEFEN.Stats.Stats>().GetFloatStat("Armor");

            // A sword hit passes bladeguard's filter and Act adds 10 armour; a bow hit fails it,
            // and Deny takes the armour back to 0.
            TestWorld.Weapon(hero, 1f, "sword").Hit(enemy);
            Assert.Equal(10f, armor.Current);
            TestWorld.Weapon(hero, 1f, "bow").Hit(enemy);
            Assert.Equal(0f, armor.Current);
            TestWorld.None(errors);
        }

        [Fact]
        public void DamageFiltersReadTheHit()
        {
            // Hero at 100 HP; the enemy has 1000, so none of the seven hits kills it.
            var hero = Healable(100f);
            var enemy = TestWorld.Owner("Enemy", hp: 1000f);
            var stacker = Prefab("stacker");
            var stacked = Echoes(stacker);
            var every3rd = Prefab("every3rd");
            var thirds = Echoes(every3rd);
            var heavy = Prefab("heavy");
            var heavies = Echoes(heavy);
            foreach (var t in new[] { stacker, every3rd, heavy }) hero.Give(t);
            TestWorld.Wire();
            var sword = TestWorld.Weapon(hero, 10f);
            sword.afterHitHurtboxToleranceTime = 0f;

            // Six 10-damage sword hits, then one 150-damage maul hit as the seventh.
            for (int i = 0; i < 6; i++) sword.Hit(enemy);
            TestWorld.Weapon(hero, 150f, "maul").Hit(enemy);

            Assert.Equal(3, stacked());   // 30, 30 (+150)
            // every3rd acts on hits three and six; the maul is the seventh.
            Assert.Equal(2, thirds());
            Assert.Equal(1, heavies());   // more than the hero's own HP
            TestWorld.None(errors);
        }

        [Fact]
        public void OwnerStateFiltersReadHealthShellAndStats()
        {
            // 100 HP, so the 60 removed later leaves the hero at 40.
            var hero = Healable(100f);
            var enemy = TestWorld.Owner("Enemy");
            var talents = System.Array.ConvertAll(new[] { "laststand", "bare", "shielded", "mighty", "never" }, Prefab);
            var acts = System.Array.ConvertAll(talents, Echoes);
            foreach (var t in talents) hero.Give(t);
            TestWorld.Wire();
            var sword = TestWorld.Weapon(hero, 1f);
            sword.afterHitHurtboxToleranceTime = 0f;
            sword.Hit(enemy);   // bare: the hero has had no shell yet
            Assert.Equal(1, acts[1]());
            // A 10-point shell lasting 0.1 s, then 0.2 s of steps, so it has ended before the next
            // hit.
            hero.GetComponent<Health>().AddShell(10f, 0.1f, "ward");   // bare: the hero's first shell has ended
            PlayerLoop.Run(0.2f, 0.02f);

            sword.Hit(enemy);
            // bare acts again; the others still see full health, no shell and base power, and
            // never does not act.
            Assert.Equal(new[] { 0, 2, 0, 0, 0 }, System.Array.ConvertAll(acts, a => a()));
            var health = hero.GetComponent<Health>();
            // 40 of 100 HP left, a 50 shell and +10 flat Physical Power: on this hit laststand,
            // shielded and mighty act, while bare, with a shell now held, does not.
            health.Attribute.Remove(60f);
            health.AddShell(50f, 10f, "ward");
            hero.GetComponent<JALMEFEN.Stats.Stats>().GetFloatStat("PhysicalPower").AddModifier(new JALMEFEN.Stats.AttributeModifier(10f, "relic", 0, JALMEFEN.Stats.AttributeType.Flat));
            sword.Hit(enemy);

            Assert.Equal(new[] { 1, 2, 1, 1, 0 }, System.Array.ConvertAll(acts, a => a()));
            TestWorld.None(errors);
        }

        [Fact]
        public void KillFiltersCountKillsInTheirWindowAndCheckTheVictimsTalents()
        {
            var hero = Healable();
            var talents = System.Array.ConvertAll(new[] { "bloodrush", "frenzy", "hunter" }, Prefab);
            var acts = System.Array.ConvertAll(talents, Echoes);
            foreach (var t in talents) hero.Give(t);
            // Three 1-HP foes, each killed by one 10-damage hit; only the first holds marked.
            var foes = new[] { TestWorld.Owner("Marked", hp: 1f), TestWorld.Owner("Foe", hp: 1f), TestWorld.Owner("Late", hp: 1f) };
            foes[0].Give(Prefab("marked"));
            TestWorld.Wire();
            var sword = TestWorld.Weapon(hero, 10f);

            sword.Hit(foes[0]);
            // Killing the marked foe: hunter reads the victim's talents and acts, and the
            // kill-count filters do not yet.
            Assert.Equal(new[] { 0, 0, 1 }, System.Array.ConvertAll(acts, a => a()));
            PlayerLoop.Step(0.1f);
            // The second kill comes 0.1 s after the first.
            sword.Hit(foes[1]);
            Assert.Equal(new[] { 1, 1, 1 }, System.Array.ConvertAll(acts, a => a()));   // bloodrush: killMin earlier kills
            // 1.2 s pass before the third kill, which no talent answers: the earlier kills are out
            // of the window and Late holds no marked.
            PlayerLoop.Run(1.2f, 0.1f);
            sword.Hit(foes[2]);

            Assert.Equal(new[] { 1, 1, 1 }, System.Array.ConvertAll(acts, a => a()));
            TestWorld.None(errors);
        }

        [Fact]
        public void WorldStateFiltersReadTheEnemysKindAndTheTimeOfDay()
        {
            var hero = Healable();
            TOSTalentProxy Mob(string name, EnemyTier tier)
            {
                var prefab = World.MobPrefab(name);
                // The tier is set on the prefab itself before it is instantiated, so the copy
                // carries it.
                prefab.tier = tier;
                return Object.Instantiate(prefab).GetComponent<TOSTalentProxy>();
            }
            var grunt = Mob("Grunt", EnemyTier.Common);
            var elite = Mob("Elite", EnemyTier.Elite);
            var clock = GartaRel.Example.World.Scene<JALMEFEN.DayCycle.Time.TimeCounter>("Clock", c => c.enabled = false);   // hours set by hand
            var slayer = Prefab("slayer");
            var stalker = Prefab("nightstalker");
            var slain = Echoes(slayer);
            var stalked = Echoes(stalker);
            hero.Give(slayer);
            hero.Give(stalker);
            TestWorld.Wire();
            var sword = TestWorld.Weapon(hero, 1f);
            sword.afterHitHurtboxToleranceTime = 0f;

            // Hits at hour 12 on the grunt and the elite, then at hour 22 on the grunt; only the
            // tier and the hour change between hits.
            clock.timeInFloat = 12f;
            sword.Hit(grunt);
            sword.Hit(elite);
            clock.timeInFloat = 22f;
            sword.Hit(grunt);

            Assert.Equal(1, slain());
            Assert.Equal(1, stalked());
            TestWorld.None(errors);
        }
    }
}
