using System.Collections.Generic;
using System.Linq;
using AlmeTro.RPG;
using AlmeTro.Talents;
using com.ootii.Messages;
using Game.Scripts.Talents.Actions;
using JALMEFEN.Language;
using TalvoNo;
using UnityEngine;
using Xunit;

namespace GartaRel.Tests
{
    using GartaRel.Example;

    // J12 talent runtime, J13 talent filters: talents given through TalentProxy.AddTalent, raised by their triggers.
    public class TalentTests : WorldTest
    {
        readonly List<string> errors;
        public TalentTests() => errors = World.Errors();

        // a private [SerializeField] set as the inspector does
        static void Inspect(object o, string field, object value) =>
            o.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(o, value);

        // the talent's action: an echo named after it; returns how many times it acted
        static System.Func<int> Echoes(Talent prefab)
        {
            prefab.AddAction<EchoAction>(a => a.eventName = prefab.id);
            return Counter(prefab.id);
        }

        static System.Func<int> Counter(string message)
        {
            int n = 0;
            MessageDispatcher.AddListener(message, m => n++);
            return () => n;
        }

        [Fact]
        public void AnOnHitTalentActsOnTheOwnersHitsUntilItsTimeEnds()
        {
            var hero = Talents.Owner("Hero");
            var enemy = Talents.Owner("Enemy");
            var prefab = Talents.Prefab("bladeecho", TriggerType.OnHit);
            prefab.enableTimeLimit = true;
            prefab.time = 2f;
            var echoes = Echoes(prefab);

            var talent = hero.Give(prefab);
            Talents.Wire();
            var sword = Talents.Weapon(hero, 10f);
            sword.Hit(enemy);
            Assert.Equal(1, echoes());
            Assert.Same(hero, talent.proxy);

            PlayerLoop.Run(2f, 0.1f);
            Assert.DoesNotContain(talent, hero.talents);
            Assert.False(talent);
            Talents.Weapon(hero, 10f, "axe").Hit(enemy);
            Assert.Equal(1, echoes());
            World.None(errors);
        }

        [Fact]
        public void StacksStopAtMaxStacksAndARefreshableTalentIsRefreshedInstead()
        {
            var hero = Talents.Owner("Hero");
            var rage = Talents.Prefab("rage", TriggerType.OnHit);
            rage.maxStacks = 2;
            var ward = Talents.Prefab("ward");
            ward.isRefreshable = true;
            ward.enableTimeLimit = true;
            ward.time = 2f;

            for (int i = 0; i < 3; i++) hero.Give(rage);
            hero.Give(ward);
            PlayerLoop.Run(1.5f, 0.1f);
            hero.Give(ward);
            PlayerLoop.Run(1f, 0.1f);

            Assert.Equal(2, hero.talents.Count(t => t.id == "rage"));
            Assert.Single(hero.talents, t => t.id == "ward");
            Assert.Equal(2, hero.HasTalentFromWeakReference("ward"));
            PlayerLoop.Run(1.2f, 0.1f);
            Assert.False(hero.HasTalent("ward"));
            World.None(errors);
        }

        [Fact]
        public void CooldownAndTriggerLimitGateTheActions()
        {
            var hero = Talents.Owner("Hero");
            var enemy = Talents.Owner("Enemy");
            var slow = Talents.Prefab("slow", TriggerType.OnHit);
            slow.hasCooldown = true;
            slow.cdAmount = 1f;
            var slows = Echoes(slow);
            var once = Talents.Prefab("once", TriggerType.OnHit);
            once.enableTriggerLimit = true;
            once.triggerLimit = 1;
            once.autoDestructOnReachTriggerLimit = true;
            var onces = Echoes(once);
            hero.Give(slow);
            var limited = hero.Give(once);
            Talents.Wire();
            var sword = Talents.Weapon(hero, 1f);
            sword.afterHitHurtboxToleranceTime = 0f;

            for (int i = 0; i < 4; i++) { sword.Hit(enemy); PlayerLoop.Run(0.4f, 0.1f); }

            Assert.Equal(2, slows());
            Assert.Equal(2, onces());   // as written: acts while the count is not past the limit, then goes
            Assert.False(limited);
            Assert.False(hero.HasTalent("once"));
            World.None(errors);
        }

        [Fact]
        public void AnIntervalTalentActsEveryIntervalAlsoWhenStacked()
        {
            var hero = Talents.Owner("Hero");
            var pulse = Talents.Prefab("pulse", TriggerType.OnInterval);
            pulse.interval = 1f;
            var pulses = Echoes(pulse);

            hero.Give(pulse);
            hero.Give(pulse);
            PlayerLoop.Run(2.05f, 0.05f);

            World.None(errors);
            Assert.Equal(6, pulses());
        }

        [Fact]
        public void EchoAndDynamicTriggersChainTalents()
        {
            var hero = Talents.Owner("Hero");
            var enemy = Talents.Owner("Enemy");
            var spark = Talents.Prefab("spark", TriggerType.OnHit);
            spark.AddAction<EchoAction>(a => a.eventName = "sparked");
            spark.AddAction<DynamicTriggerAction>(a => a.eventName = "sparkhit");
            var thunder = Talents.Prefab("thunder", TriggerType.OnEcho);
            thunder.echo = "sparked";
            var thunders = Echoes(thunder);
            var storm = Talents.Prefab("storm", TriggerType.None);   // acts once when added, then on its dynamic trigger
            storm.dynamicTriggers.Add(new DynamicTrigger { trigger = "sparkhit" });
            var storms = Echoes(storm);
            hero.Give(spark);
            hero.Give(thunder);
            hero.Give(storm);
            Talents.Wire();

            Talents.Weapon(hero, 1f).Hit(enemy);

            Assert.Equal(1, thunders());
            Assert.Equal(2, storms());
            World.None(errors);
        }

        [Fact]
        public void ATalentWhoseTimeEndedNoLongerAnswersItsMessages()
        {
            var hero = Talents.Owner("Hero");
            var greed = Talents.Prefab("greed", TriggerType.OnPickUpXp);
            greed.enableTimeLimit = true;
            greed.time = 1f;
            greed.dynamicTriggers.Add(new DynamicTrigger { trigger = "goldrush" });
            var greeds = Echoes(greed);
            var talent = hero.Give(greed);
            Talents.Wire();
            MessageDispatcher.SendMessage("PickUpXP");
            MessageDispatcher.SendMessage(hero.gameObject, "goldrush", new DynamicTriggerEvent(null, hero));
            Assert.Equal(2, greeds());

            PlayerLoop.Run(1f, 0.1f);
            MessageDispatcher.SendMessage("PickUpXP");
            MessageDispatcher.SendMessage(hero.gameObject, "goldrush", new DynamicTriggerEvent(null, hero));

            Assert.False(talent);
            Assert.Equal(2, greeds());
            World.None(errors);
        }

        [Fact]
        public void GiftsAndKillsRaiseTheGiftAndDeathTriggersOfBothSides()
        {
            var hero = Talents.Owner("Hero");
            var enemy = Talents.Owner("Enemy", hp: 15f);
            var poison = Talents.Prefab("poison");
            poison.isMaleficentEffect = true;
            var venom = Talents.Prefab("venom", TriggerType.OnHit);
            venom.AddAction<GiftEffectAction>(a => { a.talent = poison.gameObject; a.receiver = ActionPointOfView.Target; a.isMaleficent = true; });
            var gifted = Talents.Prefab("gifted", TriggerType.OnGift, from: ActionPointOfView.Target);
            var gifts = Echoes(gifted);
            var reaper = Talents.Prefab("reaper", TriggerType.OnDeath);
            reaper.AddFilter<GiftFilter>(f => f.giftID = new List<string> { "poison" });
            var reaps = Echoes(reaper);
            hero.Give(venom);
            hero.Give(reaper);
            enemy.Give(gifted);
            Talents.Wire();
            var sword = Talents.Weapon(hero, 10f);

            sword.Hit(enemy);
            Assert.True(enemy.HasTalent("poison"));
            Assert.Equal(1, gifts());
            Assert.Equal(0, reaps());
            PlayerLoop.Run(0.2f, 0.1f);
            sword.Hit(enemy);

            Assert.True(enemy.GetComponent<Health>().isDead);
            Assert.Equal(1, reaps());
            World.None(errors);
        }

        [Fact]
        public void LevelUpIsClampedByTypeUnlocksContentAndTheDescriptionFollowsTheLevel()
        {
            GartaRel.Example.Menus.Scene<IntlInstance>("Intl");
            Intl.Set("en");
            GartaRel.Example.World.Scene<GameAssets>("Game", a => { a.enabled = false; a.maxWeaponsCount = 6; });
            var hero = Talents.Owner("Hero");
            var staff = Talents.Prefab("thunder-staff", type: TalentType.Weapon);
            staff.description = "Strikes {n} foes";
            staff.staticVariables.Add(new TalentDescriptionStaticVariable { variable = "{n}", value = new List<float> { 1, 2, 3, 4, 5 } });
            var unlocks = Counter("unlock-lance");
            var held = hero.Give(staff);

            for (int i = 0; i < 6; i++) held.LevelUp();

            Assert.Equal(4, held.talentLevel);
            Assert.True(unlocks() > 0);
            Assert.Equal("Strikes 5 foes", held.ToString());
            Assert.Equal("Strikes 2 foes", held.GetDescription(1));
            World.None(errors);
        }

        // J13: Filter.Validate from the talent decides between the actions' Act and Deny.
        [Fact]
        public void AHitboxFilterLetsTheSwordsHitsActAndDeniesTheOthers()
        {
            var hero = Talents.Owner("Hero");
            var enemy = Talents.Owner("Enemy");
            var guard = Talents.Prefab("bladeguard", TriggerType.OnHit);
            guard.AddFilter<HitboxFilter>(f => { f.useAlias = true; f.aliases = new List<string> { "sword" }; f.aliasToIgnore = new List<string>(); });
            guard.AddAction<StackToStatModifierAction>(a => { a.targetStat = TOSRpg.ExistingStats.Armor; a.value = 10f; a.type = JALMEFEN.Stats.AttributeType.Flat; });
            hero.Give(guard);
            Talents.Wire();
            var armor = hero.GetComponent<JALMEFEN.Stats.Stats>().GetFloatStat("Armor");

            Talents.Weapon(hero, 1f, "sword").Hit(enemy);
            Assert.Equal(10f, armor.Current);
            Talents.Weapon(hero, 1f, "bow").Hit(enemy);
            Assert.Equal(0f, armor.Current);
            World.None(errors);
        }

        [Fact]
        public void DamageFiltersReadTheHit()
        {
            var hero = Talents.Owner("Hero", hp: 100f);
            var enemy = Talents.Owner("Enemy", hp: 1000f);
            var stacker = Talents.Prefab("stacker", TriggerType.OnHit);
            stacker.AddFilter<DamageStackerFilter>(f => f.value = 25f);
            var stacked = Echoes(stacker);
            var every3rd = Talents.Prefab("every3rd", TriggerType.OnHit);
            every3rd.AddFilter<CriticalDamageFilter>(f => { f.stackFilter = true; f.value = 3f; });
            var thirds = Echoes(every3rd);
            var heavy = Talents.Prefab("heavy", TriggerType.OnHit);
            heavy.AddFilter<DamageFilter>(f => { Inspect(f, "compareWithHealth", true); f.compareCurrent = true; f.operation = Signal.GreaterThan; });
            var heavies = Echoes(heavy);
            foreach (var t in new[] { stacker, every3rd, heavy }) hero.Give(t);
            Talents.Wire();
            var sword = Talents.Weapon(hero, 10f);
            sword.afterHitHurtboxToleranceTime = 0f;

            for (int i = 0; i < 6; i++) sword.Hit(enemy);
            Talents.Weapon(hero, 150f, "maul").Hit(enemy);

            Assert.Equal(3, stacked());   // 30, 30 (+150)
            Assert.Equal(2, thirds());
            Assert.Equal(1, heavies());   // more than the hero's own HP
            World.None(errors);
        }

        [Fact]
        public void OwnerStateFiltersReadHealthShellAndStats()
        {
            RunScene.Assets();
            new GameObject("DamageMeters").AddComponent<AlmeTro.Responses.DamageMeterQueue>();   // shows the shell gained
            var hero = Talents.Owner("Hero", hp: 100f);
            var enemy = Talents.Owner("Enemy");
            Talent OnHit(string id) => Talents.Prefab(id, TriggerType.OnHit);
            var lastStand = OnHit("laststand");
            lastStand.AddFilter<HealthCheckFilter>(f => { f.value = 50f; f.operation = Signal.LessThan; });
            var bare = OnHit("bare");
            bare.AddFilter<ShellCheckFilter>(f => f.hasShell = false);
            var shielded = OnHit("shielded");
            shielded.AddFilter<ShellCheckFilter>(f => f.hasShell = true);
            var mighty = OnHit("mighty");
            mighty.AddFilter<StatFilter>(f => { f.targetStat = TOSRpg.ExistingStats.PhysicalPower; f.value = 10; });
            var never = OnHit("never");
            never.AddFilter<ChanceFilter>(f => f.value = 0f);
            var talents = new[] { lastStand, bare, shielded, mighty, never };
            var acts = System.Array.ConvertAll(talents, Echoes);
            foreach (var t in talents) hero.Give(t);
            Talents.Wire();
            var sword = Talents.Weapon(hero, 1f);
            sword.afterHitHurtboxToleranceTime = 0f;
            hero.GetComponent<Health>().AddShell(10f, 0.1f, "ward");   // bare: the hero's first shell has ended
            PlayerLoop.Run(0.2f, 0.02f);

            sword.Hit(enemy);
            Assert.Equal(new[] { 0, 1, 0, 0, 0 }, System.Array.ConvertAll(acts, a => a()));
            var health = hero.GetComponent<Health>();
            health.Attribute.Remove(60f);
            health.AddShell(50f, 10f, "ward");
            hero.GetComponent<JALMEFEN.Stats.Stats>().GetFloatStat("PhysicalPower").AddModifier(new JALMEFEN.Stats.AttributeModifier(10f, "relic", 0, JALMEFEN.Stats.AttributeType.Flat));
            sword.Hit(enemy);

            Assert.Equal(new[] { 1, 1, 1, 1, 0 }, System.Array.ConvertAll(acts, a => a()));
            World.None(errors);
        }

        [Fact]
        public void KillFiltersCountKillsInTheirWindowAndCheckTheVictimsTalents()
        {
            var hero = Talents.Owner("Hero");
            var rush = Talents.Prefab("bloodrush", TriggerType.OnDeath);
            rush.AddFilter<KillTimerFilter>(f => { f.killMin = 1; f.timer = 1f; });
            var frenzy = Talents.Prefab("frenzy", TriggerType.OnDeath);
            frenzy.AddFilter<Timeline>(f => { f.numberOfEvents = 2; f.timeSpan = 1; f.timeUnit = Timeline.TimeUnit.Seconds; });
            var hunter = Talents.Prefab("hunter", TriggerType.OnDeath);
            hunter.AddFilter<TalentCheckFilter>(f => { f.checkEnemy = true; f.talentId = new List<string> { "marked" }; });
            var talents = new[] { rush, frenzy, hunter };
            var acts = System.Array.ConvertAll(talents, Echoes);
            foreach (var t in talents) hero.Give(t);
            var foes = new[] { Talents.Owner("Marked", hp: 1f), Talents.Owner("Foe", hp: 1f), Talents.Owner("Late", hp: 1f) };
            foes[0].Give(Talents.Prefab("marked"));
            Talents.Wire();
            var sword = Talents.Weapon(hero, 10f);

            sword.Hit(foes[0]);
            Assert.Equal(new[] { 0, 0, 1 }, System.Array.ConvertAll(acts, a => a()));
            PlayerLoop.Step(0.1f);
            sword.Hit(foes[1]);
            Assert.Equal(new[] { 1, 1, 1 }, System.Array.ConvertAll(acts, a => a()));   // bloodrush: killMin earlier kills
            PlayerLoop.Run(1.2f, 0.1f);
            sword.Hit(foes[2]);

            Assert.Equal(new[] { 1, 1, 1 }, System.Array.ConvertAll(acts, a => a()));
            World.None(errors);
        }

        [Fact]
        public void WorldStateFiltersReadTheEnemysKindAndTheTimeOfDay()
        {
            var hero = Talents.Owner("Hero");
            var grunt = Talents.Owner("Grunt");
            grunt.gameObject.AddComponent<Enemy>().tier = EnemyTier.Common;
            var elite = Talents.Owner("Elite");
            elite.gameObject.AddComponent<Enemy>().tier = EnemyTier.Elite;
            var clock = GartaRel.Example.World.Scene<JALMEFEN.DayCycle.Time.TimeCounter>("Clock", c => c.enabled = false);   // hours set by hand
            var slayer = Talents.Prefab("slayer", TriggerType.OnHit);
            slayer.AddFilter<EnemyFilter>(f => f.enemyTier = EnemyTier.Elite);
            var stalker = Talents.Prefab("nightstalker", TriggerType.OnHit);
            stalker.AddFilter<DaytimeFilter>(f => f.checkNight = true);
            var slain = Echoes(slayer);
            var stalked = Echoes(stalker);
            hero.Give(slayer);
            hero.Give(stalker);
            Talents.Wire();
            var sword = Talents.Weapon(hero, 1f);
            sword.afterHitHurtboxToleranceTime = 0f;

            clock.timeInFloat = 12f;
            sword.Hit(grunt);
            sword.Hit(elite);
            clock.timeInFloat = 22f;
            sword.Hit(grunt);

            Assert.Equal(1, slain());
            Assert.Equal(1, stalked());
            World.None(errors);
        }
    }
}
