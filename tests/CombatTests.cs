using System;
using System.Collections.Generic;
using System.Linq;
using AlmeTro;
using AlmeTro.ActionPipelineActions;
using AlmeTro.FX;
using AlmeTro.Responses;
using AlmeTro.RPG;
using AlmeTro.Talents;
using Dravirel.Helpers;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using GartaRel.Results;
using JALMEFEN.Language;
using JALMEFEN.Settings;
using JALMEFEN.Stats;
using TalvoNo;
using TMPro;
using UnityEngine;
using Xunit;

namespace GartaRel.Tests
{
    using GartaRel.Example;

    // hits, damage, health, healing, combat state.
    public class CombatTests : WorldTest, IDisposable
    {
        /// <summary>
        /// Errors logged from the start of each test are gathered, and most tests end by asserting
        /// none.
        /// </summary>
        readonly List<string> _errors;
        public CombatTests()
        {
            _errors = TestWorld.Errors();
            // Clearing the settings keeps one test's settings out of the next.
            SettingsController.Data = null; // no Settings.json loaded unless a test loads one
        }
        /// <summary>
        /// The settings are cleared again before the base clean-up.
        /// </summary>
        void IDisposable.Dispose() { SettingsController.Data = null; Dispose(); }

        // the sword's trigger touches the ghoul; a pooled DamageAction goes through the pipeline with the damage the
        // calculator the talent proxy gave the sword made (power, element, crit, armour); the ghoul's health drops, OnHit fires.
        [Fact]
        public void ASwordTouchingAnEnemyDamagesItThroughThePipeline()
        {
            var hero = TestWorld.TalentFighter("Hero", Vector2.zero, 500f, ("PhysicalPower", 50f), ("CriticalChance", 100f), ("CriticalDamage", 50f));
            var proxy = hero.GetComponent<TOSTalentProxy>();
            var ghoul = TestWorld.Fighter("Ghoul", new Vector2(3f, 0f), 500f, ("Armor", 10f));
            var sword = TestWorld.Weapon(hero, 20f, new Vector2(3f, 0f));
            // Once registered, the sword's damage comes from the proxy's calculator, so power,
            // crit and element apply.
            proxy.RegisterHitbox(sword);
            var hits = new List<DamageAction>();
            // Only OnComplete is counted, so each hit is seen once.
            proxy.AddListener(TriggerType.OnHit, p => { if (p.hook == LifeCycleHook.OnComplete) hits.Add((DamageAction)p.action); });
            float applied = 0f;
            sword.OnDamageApplied += (h, hurt, amount) => applied = amount;

            PlayerLoop.Run(0.1f, 0.02f);

            // 20 x (1 + 50%) power, x2 element, +50% crit, -10% armour = 81
            Assert.Equal(500f - 81f, ghoul.Attribute.Current);
            Assert.Equal(81f, applied, 3);
            var hit = Assert.Single(hits);
            Assert.True(hit.IsCriticalDamage);
            Assert.Same(ghoul.GetComponent<Hurtbox>(), hit.target);
            // The action has been released by the time the test reads it.
            Assert.False(hit.InUse); // back in the pool
            Assert.Equal(500f, hero.Attribute.Current);
            TestWorld.None(_errors);
        }

        // a shell soaks the first hit and the rest comes off the health, with a damage number; the killing hit goes
        // through a DeathAction on the pipeline: the killer's OnDeath talents fire, the kill is counted, OnPreDeath/OnDeath.
        [Fact]
        public void ShellsSoakHitsAndTheKillingHitGoesThroughADeathAction()
        {
            SettingsController.Data = new SettingsData();
            RunScene.Services();
            var hero = TestWorld.Hero(Vector2.zero);
            var game = TestWorld.Game();
            var ghoul = TestWorld.TalentFighter("Ghoul", new Vector2(3f, 0f), 100f);
            // The sword starts 9 units off and is moved in range only after the listeners and the
            // wiring.
            var sword = TestWorld.Weapon(hero.Health, 70f, new Vector2(9f, 0f));
            var kills = new List<IAction>();
            hero.TalentProxy.AddListener(TriggerType.OnDeath, p => kills.Add(p.action));
            var events = new List<string>();
            ghoul.OnPreDeath += () => events.Add("pre-death");
            ghoul.OnDeath += () => events.Add("death");
            // Wire runs after every listener is added, so the pipeline sees them.
            TestWorld.Wire();

            ghoul.AddShell(30f, 10f, "ward");
            sword.transform.localPosition = new Vector3(3f, 0f);
            PlayerLoop.Run(0.2f, 0.02f);

            Assert.Equal(60f, ghoul.Attribute.Current);        // 70 - 30 of shell
            Assert.Equal(0f, ghoul.Shell);
            // The damage number shows the whole 70, the shell's share included.
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<TextMeshPro>(), t => t.text == "70");
            Assert.Empty(kills);

            // The second 70 is more than the 60 left, so it kills.
            sword.HitHurtbox(ghoul.GetComponent<Hurtbox>());

            Assert.True(ghoul.isDead);
            Assert.Equal(new[] { "pre-death", "death" }, events);
            Assert.Equal(1, game.commonKillCount);
            Assert.Contains(kills, k => k is DeathAction d && d._health == ghoul);
            TestWorld.None(_errors);
        }

        // the hero's heals: Spirit scales them, a heal reduction cuts them, regen ticks each
        // second, a heal-block area stops them; DirectDamage never kills; Revive fills the pool.
        [Fact]
        public void HeroHealsScaleReduceClampRegenAndBlock()
        {
            var hero = TestWorld.Hero(Vector2.zero, 500f);
            hero.Stats.GetFloatStat("Spirit").SetBase(20f);
            hero.Stats.GetFloatStat("HPRegen").SetBase(5f);
            var health = hero.Health;
            health.checkForAntiHealTalent = true;
            // One frame passes before the first change to the health.
            PlayerLoop.Step(0.02f);

            health.Remove(300f);
            health.Add(50f);
            // 500 - 300 = 200, then 50 x 1.2 = 60 gives 260.
            Assert.Equal(260f, health.Attribute.Current);       // +50 x 1.2 Spirit
            health.reduceHealing = true;
            health.healReductionAmount = 50f;
            health.Add(50f);
            // 50 halved to 25, x 1.2 = 30, so 260 becomes 290.
            Assert.Equal(290f, health.Attribute.Current);       // halved, then Spirit
            health.reduceHealing = false;
            // Removing more than is left kills the hero, so the revive that follows fills the pool
            // from zero.
            health.Remove(1000f);
            health.Revive();
            Assert.Equal(500f, health.Attribute.Current);
            health.Remove(100f);
            PlayerLoop.Run(1.1f, 0.02f);
            // 400 + 5 = 405.
            Assert.Equal(405f, health.Attribute.Current);       // one regen tick of HPRegen (no Spirit)
            // 405 would empty the pool and leaves it as it is; the 5 after it brings 405 to 400.
            health.DirectDamage(405f);
            health.DirectDamage(5f);
            Assert.Equal(400f, health.Attribute.Current);       // DirectDamage never takes the last point
            health.SetHealBlockByArea();
            PlayerLoop.Run(0.8f, 0.02f);                         // heal block is checked at most every 0.85 s
            health.Add(50f);
            // The 50 is blocked, and 400 stays.
            Assert.Equal(400f, health.Attribute.Current);
            health.Remove(1000f);
            health.Revive();
            Assert.Equal(500f, health.Attribute.Current);       // a revive is no heal: the block leaves it
            TestWorld.None(_errors);
        }

        // the hero's sword hit (with the effects the start's weapons carry) pushes a ghoul (as the start's) away from the
        // hitbox, leaves a slash and an impact FX at the ghoul and flashes its sprite; a claw on the hero flashes the hero
        // and plays its freeze feedback: time slows, then resumes.
        [Fact]
        public void AHitKnocksBackSlashesFlashesAndFreezes()
        {
            // With start false, the hero's hurt setup and the FX are added before the scene
            // starts.
            TestWorld.Play(start: false);
            Combat.HeroHurt(Hero.Instance.gameObject);
            Combat.Fx();
            TestWorld.Start();
            var hero = Hero.Instance;
            var prefab = World.MobPrefab("Ghoul", hp: 500f).gameObject;
            Combat.HurtEffects(prefab, prefab.GetComponentInChildren<SpriteRenderer>());   // as the start's scene gives its mobs
            var ghoul = UnityEngine.Object.Instantiate(prefab, new Vector3(6f, 0f), Quaternion.identity);
            var sprite = ghoul.GetComponent<ScarletFollower>().spriteRenderer;
            var flash = ghoul.GetComponent<Flash>().flashMaterial;
            // The sword starts 20 units off, so nothing is hit until it is moved beside the ghoul.
            var sword = TestWorld.Weapon(hero.Health, 10f, new Vector2(20f, 0f));
            Combat.HitEffects(sword.gameObject);
            PlayerLoop.Step(0.02f);

            var at = ghoul.transform.position;
            // The sword sits half a unit on the ghoul's left, so the push is toward +x.
            sword.transform.position = at - new Vector3(0.5f, 0f);
            PlayerLoop.Run(0.16f, 0.02f);

            Assert.True(ghoul.GetComponent<Knockback>().knockbacking);
            Assert.True(ghoul.transform.position.x > at.x + 0.2f);
            Assert.Equal(at, GameObject.Find("Slash").transform.position);
            Assert.True(UnityEngine.Object.FindObjectOfType<PXImpact>().GetComponent<ParticleSystem>().isPlaying);
            Assert.Same(flash, sprite.sharedMaterial);
            // The sword is moved off, so no new hit restarts the knockback, slash or flash during
            // the wait.
            sword.transform.localPosition = new Vector3(20f, 0f);
            PlayerLoop.Run(2.1f, 0.02f);
            Assert.False(ghoul.GetComponent<Knockback>().knockbacking);
            Assert.Null(GameObject.Find("Slash"));             // despawned after slashTimeAlive
            Assert.NotSame(flash, sprite.sharedMaterial);

            TestWorld.Weapon(ghoul.GetComponent<Health>(), 5f, new Vector2(20f, 0f)).HitHurtbox(hero.Hurtbox);
            // The freeze slows time at once, on the hit itself.
            Assert.Equal(0.01f, Time.timeScale);
            PlayerLoop.Run(0.12f, 0.02f);
            // By 0.12 s the freeze is over and time runs at full speed.
            Assert.Equal(1f, Time.timeScale);
            PlayerLoop.Run(0.08f, 0.02f);
            Assert.Same(hero.GetComponent<Flash>().flashMaterial, hero.transform.Find("Body").GetComponent<SpriteRenderer>().sharedMaterial);
            TestWorld.None(_errors);
        }

        // a priest's healing aura touching the hero heals it through the Ambulance (the hero's OnReceiveHealing and
        // the priest's OnDealHealing fire); heals and the hero's sword damage are tallied per source and, at the end of the
        // run (ScarletController calls Populate), become the rows of the results screen.
        [Fact]
        public void HealsAndDamageAreTalliedPerSourceIntoTheResults()
        {
            Menus.Scene<IntlInstance>("Intl");
            // The language is set before the results rows are made, so their text is in English.
            Intl.Set("en");                                      // as SettingsController picks the language
            var results = Menus.Results();
            var ambulance = GartaRel.Example.World.Scene<Ambulance>("Ambulance");
            var tracker = GartaRel.Example.World.Scene<ScarletTracker>("Tracker");
            var hero = TestWorld.Hero(Vector2.zero);
            var priest = TestWorld.TalentFighter("Priest", new Vector2(9f, 0f));
            var priestProxy = priest.GetComponent<TOSTalentProxy>();
            var aura = TestWorld.Weapon(priest, 40f, new Vector2(-9f, 0f));
            (aura.isHealingHitbox, aura.alias) = (true, "aura");
            var ghoul = TestWorld.Fighter("Ghoul", new Vector2(0f, 3f));
            var sword = TestWorld.Weapon(hero.Health, 10f, new Vector2(0f, 3f));
            float received = 0f, dealt = 0f;
            hero.TalentProxy.AddListener(TriggerType.OnReceiveHealing, p => received += ((PipelinelessRawDataAction)p.action).GetNumber());
            priestProxy.AddListener(TriggerType.OnDealHealing, p => dealt += ((PipelinelessRawDataAction)p.action).GetNumber());
            // The hero is hurt first, so the heals that follow have room.
            hero.Health.Remove(100f);

            PlayerLoop.Run(0.2f, 0.02f);
            aura.HitHurtbox(hero.Hurtbox);
            sword.HitHurtbox(ghoul.GetComponent<Hurtbox>());
            ambulance.DealHealing(15f, "potion", hero.gameObject, hero.gameObject);

            // 80 from the aura and 15 from the potion make 95.
            Assert.Equal(95f, hero.Health.Attribute.Current);
            Assert.Equal(80f, dealt);
            Assert.Equal(95f, received);
            // The 10 sword dealt 20, so 500 becomes 480.
            Assert.Equal(480f, ghoul.Attribute.Current);
            tracker.Populate();
            ambulance.Populate();
            var rows = UnityEngine.Object.FindObjectsOfType<GameplayStatsViewer>().Select(r => (r.transform.parent.name, r.id.text, r.value.text)).ToList();
            Assert.Contains(rows, r => r.Item1 == "damageStatsContainer" && r.Item2 == "sword" && r.Item3.StartsWith("<color=#E1C8A7>20</color>"));
            Assert.Contains(rows, r => r.Item1 == "healingStatsContainer" && r.Item2 == "aura" && r.Item3.StartsWith("<color=#E1C8A7>80</color>"));
            Assert.Contains(rows, r => r.Item1 == "healingStatsContainer" && r.Item2 == "potion");
            // Exactly three rows: the sword's damage, and the aura's and the potion's heals.
            Assert.Equal(3, rows.Count);
            TestWorld.None(_errors);
        }

        // a hit taken puts the hero (its CombatCheck, as the start's hero holds it) in combat for combatCooldownMin
        // seconds; out of combat for 3 s with the "meteorcharge" talent, the meteor charge FX shows on the hero.
        [Fact]
        public void TheHeroIsInCombatAfterAHitAndChargesMeteorsOutOfIt()
        {
            TestWorld.Play();
            var hero = Hero.Instance;
            var check = hero.GetComponent<CombatCheck>();
            hero.TalentProxy.Give(Talents.Prefab("meteorcharge"));
            var meteor = hero.GetComponentsInChildren<ParticleSystem>().Single(p => p.name.StartsWith("MeteorCharge"));
            var ghoul = TestWorld.Fighter("Ghoul", new Vector2(9f, 0f));

            TestWorld.Weapon(ghoul, 5f, new Vector2(-9f, 0f)).HitHurtbox(hero.Hurtbox);
            PlayerLoop.Run(1f, 0.02f);
            // One second after the hit, the hero is still in combat.
            Assert.True(check.isOnCombat);
            Assert.False(meteor.isPlaying);
            PlayerLoop.Run(1.5f, 0.02f);
            // By 2.5 s the combat time is over, yet the meteor waits its own 3 s out of combat.
            Assert.False(check.isOnCombat);
            Assert.False(meteor.isPlaying);
            PlayerLoop.Run(3f, 0.02f);
            Assert.True(meteor.isPlaying);
            TestWorld.None(_errors);
        }

        // each calculator's rule (default Simple: magic power/armour; Pure: crit only; TOS: no element, magic armour).
        [Fact]
        public void EachDamageCalculatorAppliesItsOwnRule()
        {
            var mage = TestWorld.Fighter("Mage", Vector2.zero, 500f, ("PhysicalPower", 100f), ("MagicPower", 50f), ("CriticalChance", 100f), ("CriticalDamage", 100f));
            var golem = TestWorld.Fighter("Golem", new Vector2(9f, 0f), 1000f, ("Armor", 50f), ("MagicArmor", 20f)).GetComponent<Hurtbox>();
            var bolt = TestWorld.Weapon(mage, 10f, new Vector2(-9f, 0f), HitboxElement.Magical);
            float dealt = 0f;
            bolt.OnDamageApplied += (h, hurt, amount) => dealt = amount;

            bolt.HitHurtbox(golem);
            // 10 x 1.5 = 15, x 0.8 = 12.
            Assert.Equal(10f * 1.5f * 0.8f, dealt, 3);          // Simple: magic power, magic armour, never crits
            bolt.InjectDamageCalculator(new PureDamageCalculator());
            // With no tolerance, the same hitbox may hit the golem again at once.
            bolt.afterHitHurtboxToleranceTime = 0f;
            bolt.HitHurtbox(golem);
            // 10 doubled by the 100 % crit is 20.
            Assert.Equal(20f, dealt, 3);                        // Pure: base + crit, no power, no armour
            bolt.InjectDamageCalculator(new TOSDamageCalculator());
            // With no element, the TOS result shows no element bonus.
            bolt.element = HitboxElement.None;
            bolt.HitHurtbox(golem);
            // 10 x 2 x 2 x 0.5 = 20.
            Assert.Equal(10f * 2f * 2f * 0.5f, dealt, 3);       // TOS: physical power, crit, armour (no element bonus)
            TestWorld.None(_errors);
        }

        // a hitbox hits the same hurtbox once per tolerance window; a hurtbox made intangible by a hit takes none.
        [Fact]
        public void HitCacheAndIntangibilityStopRepeatedHits()
        {
            var hero = TestWorld.Fighter("Hero", Vector2.zero);
            var ghoul = TestWorld.Fighter("Ghoul", new Vector2(9f, 0f), 100f);
            var hurtbox = ghoul.GetComponent<Hurtbox>();
            var sword = TestWorld.Weapon(hero, 10f, new Vector2(-9f, 0f));
            var dagger = TestWorld.Weapon(hero, 5f, new Vector2(-9f, 0f));

            sword.HitHurtbox(hurtbox);
            sword.HitHurtbox(hurtbox);                         // same frame: in the hit cache
            // 100 - 10 = 90: the second touch did nothing.
            Assert.Equal(90f, ghoul.Attribute.Current);
            hurtbox.intangibleAfterTakeDamage = true;
            hurtbox.intangibleTimeAfterTakeDamage = 0.5f;
            PlayerLoop.Run(0.2f, 0.02f);
            sword.HitHurtbox(hurtbox);                         // past the tolerance: hits, then intangible for 0.5 s
            // The dagger's 5 is refused while the ghoul is intangible.
            dagger.HitHurtbox(hurtbox);
            Assert.Equal(80f, ghoul.Attribute.Current);
            PlayerLoop.Run(0.6f, 0.02f);
            dagger.HitHurtbox(hurtbox);
            // After 0.6 s, past the 0.5 s, the dagger lands: 80 - 5 = 75.
            Assert.Equal(75f, ghoul.Attribute.Current);
        }

        // a talent of the target that cancels the DamageAction (a block) makes the hit rejected: no damage.
        [Fact]
        public void ACancelledDamageActionIsRejected()
        {
            var hero = TestWorld.Fighter("Hero", Vector2.zero);
            var knight = TestWorld.TalentFighter("Knight", new Vector2(9f, 0f), 100f);
            var proxy = knight.GetComponent<TOSTalentProxy>();
            var block = Talents.Prefab("block", TriggerType.OnTakeDamage, hook: LifeCycleHook.OnPreExecute, from: ActionPointOfView.Target);
            // The cancel runs at OnPreExecute, before any damage is applied.
            block.AddAction<CancelAction>();
            proxy.Give(block);
            TestWorld.Wire();
            var sword = TestWorld.Weapon(hero, 10f, new Vector2(-9f, 0f));
            float rejected = 0f;
            sword.OnDamageRejected += (h, hurt, amount) => rejected = amount;

            sword.HitHurtbox(knight.GetComponent<Hurtbox>());

            Assert.Equal(100f, knight.Attribute.Current);
            // The rejected hit still reports the 10 it carried.
            Assert.Equal(10f, rejected);
            TestWorld.None(_errors);
        }
    }
}
