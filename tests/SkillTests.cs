/*
 * Runs the skill, weapon and mastery systems on a fresh world per test. Each test builds a caster
 * and its targets, equips skill or weapon prefabs, launches casts or sends game messages, then
 * advances the global player loop and checks spawned clones, hitbox fields, positions and health.
 * Time passes only through Run, in fixed 0.02 s steps, so every duration and cooldown in the
 * assertions is counted in those steps. A skill must be equipped, which takes one frame, before it
 * is launched. The mastery tests call MasteryRun before Mastery and Strike, because Mastery looks
 * up the mastery objects that MasteryRun builds. Untouched enemies read 500, so each expected
 * health is 500 minus the damage that landed.
 */
using System.Collections.Generic;
using System.Linq;
using AlmeTro.RPG;
using com.ootii.Messages;
using GartaRel.Masteries;
using GartaRel.Talents;
using JALMEFEN.Language;
using JALMEFEN.Stats;
using TalvoNo;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Skills;
using JALMEFEN.Skills.Data;
using UnityEngine;
using Xunit;

namespace GartaRel.Tests
{
    using GartaRel.Example;

    // skills: Skill.Launch -> cooldown-gated cast of the SkillData's shape; spawned hitboxes carry the skill's damage.
    // weapons: SkillNonRegular casts the weapon's skill per level in its aim mode.
    // masteries: hero hit events -> mastery effects scaled by Faith/Perseverance/Occultism.
    public class SkillTests : WorldTest
    {
        /// <summary>
        /// Advances the loop in fixed 0.02 s steps, so Run(0.6f) is about thirty frames, and no
        /// timing in these tests is finer than one step.
        /// </summary>
        static void Run(float seconds) => PlayerLoop.Run(seconds, 0.02f);

        /// <summary>
        /// Projectile data with the test's speed, lifetime and collision count; at the default
        /// speed of 10, Run(0.1f) carries a shot about one unit.
        /// </summary>
        static ProjectileData Shot(float speed = 10f, float duration = 10f, int hits = 0) =>
            Skills.Data<ProjectileData>(d => { d.speed = speed; d.duration = duration; d.maxCollisions = hits; });

        [Fact]
        public void AProjectileSkillFliesFromItsCasterAndItsHitboxCarriesTheDamage()
        {
            var hero = TestWorld.Owner("Hero");
            var enemy = TestWorld.Enemy(new Vector2(3f, 0f));
            var bolt = Skills.Bolt();
            // The shot allows one collision and lives 2 s. The test expects it gone after 0.6 s,
            // long before its life ends, so its absence rests on the hit.
            var skill = Skills.Prefab("firebolt", Shot(10f, 2f, 1), bolt, damage: 25f)
                .Equip(hero);

            // Launch spawns the shot at once: the next lines find its clone without stepping a
            // frame.
            skill.Launch(Vector2.right, 0f, hero.transform);
            var shot = TestWorld.Spawned(bolt).Single();
            var hitbox = shot.GetComponent<Hitbox>();
            // The spawned hitbox takes the skill's damage, the skill's id as its alias and the
            // caster as its owner.
            Assert.Equal((25f, "firebolt", hero.gameObject), (hitbox.baseDamage, hitbox.alias, hitbox.Owner));
            Assert.Contains(hitbox, hero.hitboxes);

            // At speed 10, 0.1 s covers about one unit, so more than half a unit shows the shot
            // left the caster moving right.
            Run(0.1f);
            Assert.True(shot.transform.position.x > 0.5f);
            Run(0.5f);

            // The enemy at x=3 is reached after about 0.3 s; 500 minus the skill's 25 gives 475.
            Assert.Equal(475f, enemy.Hp());
            Assert.Empty(TestWorld.Spawned(bolt));
        }

        [Fact]
        public void CircleRainAndOrbitPlaceTheirProjectilesAroundTheCaster()
        {
            var hero = TestWorld.Owner("Hero");
            hero.transform.position = new Vector3(1f, 1f);
            Vector2 at = hero.transform.position;
            GameObject ring = Skills.Bolt("Ring"), rain = Skills.Bolt("Rain"), orbit = Skills.Bolt("Orbit");
            // Four ring projectiles at radius 1 around the caster at (1,1), each moving at speed
            // 5.
            var ringSkill = Skills.Prefab("ring", Skills.Data<CircleData>(d => { d.amount = 4; d.radius = 1f; d.speed = 5f; d.duration = 0.1f; }), ring).Equip(hero);
            var rainSkill = Skills.Prefab("rain", Skills.Data<RainData>(d => { d.amount = 3; d.distance = 2f; d.speed = 5f; d.duration = 0.1f; }), rain).Equip(hero);
            // Cooldown 0 lets the orbit be cast again 0.8 s later.
            var orbitSkill = Skills.Prefab("orbit", Skills.Data<OrbitData>(d => { d.amount = 2; d.radius = 2f; d.speed = 90f; d.duration = 1f; d.maxCollisions = 0; }), orbit, cooldown: 0f).Equip(hero);
            ringSkill.Launch(Vector2.right, 0f, hero.transform);
            rainSkill.Launch(Vector2.right, 0f, hero.transform);

            var rings = TestWorld.Spawned(ring);
            Assert.Equal(4, rings.Count);
            Assert.All(rings, r => Assert.Equal(1f, Vector2.Distance(r.transform.position, at), 3));
            // The offset from the centre is one unit long, so its dot product with an outward
            // velocity of speed 5 is 5. A value above 4.9 shows each projectile moves straight
            // away from the caster.
            Assert.All(rings, r => Assert.True(Vector2.Dot((Vector2)r.transform.position - at, r.GetComponent<Rigidbody2D>().velocity) > 4.9f));
            var drops = TestWorld.Spawned(rain).OrderBy(r => r.transform.position.y).ToList();
            // Three drops spaced by distance 2 and centred on the caster's y of 1 give -1, 1 and
            // 3.
            Assert.Equal(new[] { -1f, 1f, 3f }, drops.Select(r => (float)System.Math.Round(r.transform.position.y, 3)));
            Assert.Single(drops.Select(r => r.GetComponent<Rigidbody2D>().velocity).Distinct());

            // The ring and rain shots live 0.1 s, so they have run out before the orbit part
            // starts.
            Run(0.2f);
            orbitSkill.Launch(Vector2.zero, 0f, hero.transform);
            Run(0.8f);
            // The first pair was cast at about t=0.2 with a 1 s life. This second cast comes at
            // about t=1.0, and by t=1.6 the first pair's life has passed.
            orbitSkill.Launch(Vector2.zero, 0f, hero.transform);
            hero.transform.position = new Vector3(5f, 5f);
            Run(0.6f);
            var orbs = TestWorld.Spawned(orbit);
            Assert.Equal(2, orbs.Count);
            // Both orbs are still 2 units from the moved hero, so the orbit follows its caster's
            // current position, not the point of the cast.
            Assert.All(orbs, o => Assert.Equal(2f, Vector2.Distance(o.transform.position, hero.transform.position), 3));
        }

        [Fact]
        public void AGrenadeLandsOnItsMarkWhereItsEndSubSkillBlasts()
        {
            var hero = TestWorld.Owner("Hero");
            var enemy = TestWorld.Enemy(new Vector2(4f, 2f));
            GameObject grenade = Skills.Bolt("Grenade"), blast = Skills.Area(1f, "Blast");
            var explosion = Skills.Prefab("explosion", Skills.Data<AOEData>(d => d.duration = 0.1f), blast, damage: 40f);
            var skill = Skills.Prefab("bomb", Skills.Data<GrenadeData>(d => d.duration = 0.5f), grenade).Equip(hero);
            // The OnEnd sub-skill casts the 40-damage explosion 0.05 s after the grenade's 0.5 s
            // flight ends.
            skill.subSkills.Add(new SubSkill { type = SubType.OnEnd, delay = 0.05f, skill = explosion });

            skill.Launch(new Vector2(4f, 2f), 0f, hero.transform);
            var shell = TestWorld.Spawned(grenade).Single();
            Run(0.3f);
            // At 0.3 s the grenade is still in flight, so the enemy is untouched.
            Assert.Equal(500f, enemy.Hp());
            Run(0.3f);

            Near(new Vector2(4f, 2f), shell.transform.position, 0.05f);
            // 500 minus the blast's 40.
            Assert.Equal(460f, enemy.Hp());
        }

        [Fact]
        public void AreasHitWhatIsInsideEachTickAndARecastEndsThePreviousOnes()
        {
            var hero = TestWorld.Owner("Hero");
            var enemy = TestWorld.Enemy(new Vector2(5f, 0f));
            GameObject area = Skills.Area(1f), holy = Skills.Area(1f, "Holy"), field = Skills.Field();
            // Two areas, 4 units apart, with a 0.8 s life and a tick every 0.5 s.
            var ticking = Skills.Prefab("consecration", Skills.Data<AOEData>(d => { d.amount = 2; d.range = 4f; d.duration = 0.8f; d.tickRate = 0.5f; }), area).Equip(hero);
            var lasting = Skills.Prefab("sanctuary", Skills.Data<AOEData>(d => { d.amount = 2; d.range = 4f; d.duration = 5f; d.tickRate = 1f; }), holy, cooldown: 0f).Equip(hero);
            var vortex = Skills.Prefab("vortex", Skills.Data<ForceFieldData>(d => { d.type = PXForce.FFType.Continuous; d.pull = true; d.range = 10f; d.duration = 5f; d.force = 20f; }), field, cooldown: 0f).Equip(hero);

            // No caster transform is passed; the last argument places the cast on the enemy at
            // (5,0).
            ticking.Launch(Vector2.zero, 0f, null, new Vector2(5f, 0f));
            // The areas stand at y 0 and 4: the second is offset by the range of 4, so only the
            // first covers the enemy.
            Assert.Equal(new[] { 0f, 4f }, TestWorld.Spawned(area).Select(a => a.transform.position.y).OrderBy(y => y));
            Run(1.2f);
            // The enemy loses 20 over the area's 0.8 s life with ticks 0.5 s apart, and the areas
            // are gone once that life ends.
            Assert.Equal(480f, enemy.Hp());
            Assert.Empty(TestWorld.Spawned(area));

            lasting.Launch(Vector2.zero, 0f, null, new Vector2(-5f, 0f));
            lasting.Launch(Vector2.zero, 0f, null, new Vector2(-5f, 0f));
            // Two casts of amount 2 leave only 2 areas, so the recast ended the first cast's pair.
            Assert.Equal(2, TestWorld.Spawned(holy).Count);
            vortex.Launch(Vector2.zero, 0f, null, Vector2.zero);
            Run(0.5f);
            vortex.Launch(Vector2.zero, 0f, null, Vector2.zero);
            Assert.Single(TestWorld.Spawned(field));
            // Pulled from x=5 toward the vortex at the origin by more than half a unit in 0.5 s.
            Assert.True(enemy.transform.position.x < 4.5f);
        }

        // From the run's hero, whose body, hurtbox and loot sensor stand at the cast point: its shapes, on "Enemy", pass it by.
        [Fact]
        public void AChainRetargetsTheNearestEnemyItHasNotHitYet()
        {
            var hero = TestWorld.Gameplay().TalentProxy;
            var first = TestWorld.Enemy(new Vector2(3f, 0f), "First");
            var second = TestWorld.Enemy(new Vector2(3f, 3f), "Second");
            var third = TestWorld.Enemy(new Vector2(-3f, 3f), "Third");
            var spark = Skills.Bolt("Spark");
            // Detect range 5, at most two chain jumps.
            var chain = Skills.Prefab("lightning", Skills.Data<ChainData>(d => { d.speed = 10f; d.detectRange = 5f; d.maxChain = 2; d.duration = 3f; }), spark).Equip(hero);

            chain.Launch(Vector2.right, 0f, hero.transform);
            Run(2f);

            // First at (3,0) is hit, then Second, 3 units away. Third at (-3,3) is 6 from Second,
            // beyond the detect range of 5, so it stays at 500, and the hero keeps its 100.
            Assert.Equal(new[] { 489f, 489f, 500f, 100f }, new[] { first.Hp(), second.Hp(), third.Hp(), hero.Hp() });   // 10 and the hero's power
            Assert.Empty(TestWorld.Spawned(spark));
        }

        [Fact]
        public void GuidedSeekersFromTheRunsHeroIdleThenHomeOnTheNearestEnemy()
        {
            var hero = TestWorld.Gameplay().TalentProxy;
            var near = TestWorld.Enemy(new Vector2(0f, 4f), "Near");
            var far = TestWorld.Enemy(new Vector2(6f, 6f), "Far");
            var seeker = Skills.Bolt("Seeker");
            // Two seekers spawn 1 unit from the hero, idle 0.2 s, then home on targets within 10
            // units.
            var guided = Skills.Prefab("seekers", Skills.Data<GuidedData>(d => { d.amount = 2; d.speed = 10f; d.detectRange = 10f; d.timeIdle = 0.2f; d.spawnRadius = 1f; d.duration = 3f; }), seeker).Equip(hero);

            guided.Launch(Vector2.right, 0f, hero.transform);
            Run(0.1f);   // idling where they spawned
            // One unit below and one above the hero, the spawn radius.
            Assert.Equal(new[] { -1f, 1f }, TestWorld.Spawned(seeker).Select(g => (float)System.Math.Round(g.transform.position.y, 3)).OrderBy(y => y));
            Run(1.5f);

            // Near, 4 units away, is the nearest target and loses 22: two hits of 11 each, the
            // same per-hit loss as in the chain test. Far is untouched.
            Assert.Equal(new[] { 478f, 500f }, new[] { near.Hp(), far.Hp() });
            Assert.Empty(TestWorld.Spawned(seeker));
        }

        [Fact]
        public void ASensorStrikeHitsTheNearestTargetsWithTheSkillsOwnHitbox()
        {
            var hero = TestWorld.Owner("Hero");
            // The enemies are created out of order (x 3, 1, 2), so the hits have to follow
            // distance, not creation order.
            var enemies = new[] { 3f, 1f, 2f }.Select(x => TestWorld.Enemy(new Vector2(x, 0f), "Mob" + x)).ToList();
            // No projectile prefab: the extra Hitbox component gives the skill the hitbox it
            // strikes with.
            var smite = Skills.Prefab("smite", Skills.Data<SensorData>(d => { d.range = 5f; d.maxHits = 2; }), null, damage: 30f, extra: typeof(Hitbox)).Equip(hero);
            Run(0.02f);

            smite.Launch(Vector2.zero, 0f, hero.transform);

            // The two nearest, at x 1 and 2, lose 30 each; the one at x 3 is left out by maxHits
            // 2.
            Assert.Equal(new[] { 500f, 470f, 470f }, enemies.Select(e => e.Hp()));
        }

        [Fact]
        public void ALaserRunsToTheFirstEnemyInItsWayOrToItsRange()
        {
            var hero = TestWorld.Owner("Hero");
            var beam = Skills.Beam();
            // Cooldown 0, so both launches below fire.
            var laser = Skills.Prefab("ray", Skills.Data<LaserData>(d => d.range = 10f), beam, cooldown: 0f).Equip(hero);

            // Cast upward before any enemy exists, this beam runs its full range of 10.
            laser.Launch(Vector2.up, 90f, hero.transform);
            // The enemy is created between the two casts, so only the second beam meets it.
            TestWorld.Enemy(new Vector2(4f, 0f));
            laser.Launch(Vector2.right, 0f, hero.transform);
            Run(0.02f);

            // Position 1 of each beam's line renderer is the end of the beam.
            var ends = TestWorld.Spawned(beam).Select(b => b.GetComponent<LineRenderer>().GetPosition(1)).ToList();
            Near(new Vector2(0f, 10f), ends[0]);
            // The beam stops at 3.5, short of the enemy's centre at 4, where it meets the enemy's
            // body.
            Near(new Vector2(3.5f, 0f), ends[1]);
        }

        [Fact]
        public void ABuffSkillGiftsTheCasterAndAHitGiftsTheTargetAndLaunchesTheHitSubSkill()
        {
            var hero = TestWorld.Owner("Hero");
            // A BuffSkillData skill whose prefab is the warcry talent, launched right away, gifts
            // that talent to its caster.
            Skills.Prefab("warcry", Skills.Data<BuffSkillData>(), Talents.Prefab("warcry").gameObject).Equip(hero).Launch(Vector2.zero, 0f, hero.transform);
            Assert.True(hero.HasTalent("warcry"));

            var enemy = TestWorld.Enemy(new Vector2(3f, 0f));
            var blast = Skills.Area(1f, "Blast");
            var skill = Skills.Prefab("firebolt", Shot(10f, 2f, 1), Skills.Bolt(), damage: 25f).Equip(hero);
            skill.giftOnHit = Talents.Prefab("burning").gameObject;
            // The OnHit sub-skill casts a 15-damage blast 0.05 s after the bolt hits.
            skill.subSkills.Add(new SubSkill { type = SubType.OnHit, delay = 0.05f, skill = Skills.Prefab("blast", Skills.Data<AOEData>(d => d.duration = 0.1f), blast, damage: 15f) });

            skill.Launch(Vector2.right, 0f, hero.transform);
            Run(0.6f);

            Assert.True(enemy.HasTalent("burning"));
            // 500 minus the bolt's 25 and the blast's 15.
            Assert.Equal(460f, enemy.Hp());
        }

        // Weapons: the hero at rest with GameAssets (the weapon slots AddTalent checks); the weapons from the catalogue.
        static Hero Armed()
        {
            RunScene.Assets();
            return TestWorld.Hero();
        }

        [Fact]
        public void AWeaponCastsItsSkillTheWayTheHeroFacesOnEachBasicAttack()
        {
            var hero = Armed();
            var bolt = TalentCatalogue.Shot("dagger");
            hero.TalentProxy.Give(TalentCatalogue.Get("dagger"));
            // One frame so the held weapon has started before the first attack.
            Run(0.02f);

            MessageDispatcher.SendMessage("PlayerBasicAttack");
            // Two attacks in the same frame give a single shot, so the weapon's cooldown blocks
            // the second.
            MessageDispatcher.SendMessage("PlayerBasicAttack");
            var shot = TestWorld.Spawned(bolt).Single();
            var hitbox = shot.GetComponent<Hitbox>();
            Assert.Equal(("dagger", 25f, hero.gameObject), (hitbox.alias, hitbox.baseDamage, hitbox.Owner));
            // The hero at rest faces left, so the dagger flies left at speed 12.
            Assert.Equal(Vector2.left * 12f, shot.GetComponent<Rigidbody2D>().velocity);
            Run(0.7f);
            // After 0.7 s a further attack fires again, so there are two shots.
            MessageDispatcher.SendMessage("PlayerBasicAttack");
            Assert.Equal(2, TestWorld.Spawned(bolt).Count);
        }

        [Fact]
        public void AWeaponsLevelSetsItsSkillAndItsDescription()
        {
            Intl.currentLanguage = Intl.MainLanguage = new PXLanguage("en", "English", "EN");
            var hero = Armed();
            var bolt = TalentCatalogue.Shot("dagger");
            var weapon = TalentCatalogue.Get("dagger");
            Assert.Equal("Throws a dagger for 30.", weapon.GetDescription(1));

            var held = hero.TalentProxy.Give(weapon);
            // The weapon goes up one level before it casts.
            held.LevelUp();
            Run(0.02f);
            MessageDispatcher.SendMessage("PlayerBasicAttack");

            // After the level-up the cast deals 30, while the held copy's text reads 35.
            Assert.Equal(30f, TestWorld.Spawned(bolt).Single().GetComponent<Hitbox>().baseDamage);
            Assert.Equal("Throws a dagger for 35.", held.ToString());
        }

        // The run's hero (its target system), a mob to drop the pages on.
        [Fact]
        public void AnAutoCastWeaponCastsOnItsCooldownCutBySpellAcceleration()
        {
            var hero = TestWorld.Gameplay();
            TestWorld.Enemy(new Vector2(3f, 0f));
            // A flat +50 SpellAcceleration shortens the bible's cooldown.
            hero.Stats.GetFloatStat("SpellAcceleration").AddModifier(new AttributeModifier(50f, "test", type: AttributeType.Flat));
            var page = TalentCatalogue.Shot("bible");
            hero.TalentProxy.Give(TalentCatalogue.Get("bible"));

            // Nothing is cast in the first 3.9 s.
            Run(3.9f);
            Assert.Empty(TestWorld.Spawned(page));
            Run(5.2f);
            // By 9.1 s in total, three pages have been cast.
            Assert.Equal(3, TestWorld.Spawned(page).Count);
            Assert.All(TestWorld.Spawned(page), p => Assert.Equal(new Vector3(3f, 0f), p.transform.position));   // on the target
        }

        [Fact]
        public void AWeaponTriggeredByAKillCastsAtTheDeathPoint()
        {
            var hero = Armed();
            World.Scene<ScarletTracker>("Tracker");
            var enemy = TestWorld.Enemy(new Vector2(3f, 2f));
            enemy.GetComponent<Health>().managedDeath = false;
            var burst = TalentCatalogue.Shot("soulburst");
            hero.TalentProxy.Give(TalentCatalogue.Get("soulburst"));
            TestWorld.Wire();

            // A 600-damage hit kills the enemy, which starts at 500.
            TestWorld.Weapon(hero.TalentProxy, 600f).Hit(enemy);

            // The burst spawns exactly where the enemy died.
            Assert.Equal(new Vector3(3f, 2f), TestWorld.Spawned(burst).Single().transform.position);
        }

        // Masteries: the hero with the start's masteries, their loyalty system and the damage tally, a target; a test sets a mastery's inspector values.
        static (Hero hero, AlmeTro.Talents.TOSTalentProxy enemy) MasteryRun(string stat, float value)
        {
            Intl.currentLanguage = Intl.MainLanguage = new PXLanguage("en", "English", "EN");
            var hero = TestWorld.Hero();
            // A flat modifier on the chosen stat gives the mastery's scaling a value to read.
            hero.Stats.GetFloatStat(stat).AddModifier(new AttributeModifier(value, "test", type: AttributeType.Flat));
            Masteries.Join(Masteries.Build());
            World.Scene<ScarletTracker>("Tracker");
            return (hero, TestWorld.Enemy(new Vector2(1f, 0f)));
        }

        static Mastery Mastery(System.Type type, params (string field, object value)[] inspector)
        {
            // Single throws if the scene holds no mastery of the type or more than one.
            var mastery = Object.FindObjectsOfType<Mastery>().Single(m => m.GetType() == type);   // the start's scene holds one a class
            // Each inspector field is written by name before the strike reads it.
            foreach (var (field, value) in inspector) World.Set(mastery, field, value);
            return mastery;
        }

        static Hitbox Strike(Hero hero, HitboxFaction faction, AlmeTro.Talents.TOSTalentProxy enemy)
        {
            TestWorld.Wire();
            var weapon = TestWorld.Weapon(hero.TalentProxy, 10f, faction.ToString());
            // The weapon's faction is set before the hit, because the mastery under test reacts to
            // hits of that faction.
            weapon.faction = faction;
            weapon.Hit(enemy);
            return weapon;
        }

        [Fact]
        public void BleedingBleedsWhatASmithWeaponHitsWithMoreStacksPerFaith()
        {
            var (hero, enemy) = MasteryRun("Faith", 10f);
            var bleed = TalentCatalogue.Get("bleeding");
            // A 100 chance keeps the test from resting on the seeded roll. Faith 10 at one extra
            // stack per 5 units gives 2 units, so 2 extra stacks.
            Mastery(typeof(Bleeding), ("bleedTalent", bleed.gameObject), ("baseChanceToActivate", 100f), ("faithScaling", new MasteryScaling { unit = 5, perUnitIncrease = 1f }));
            var heard = TestWorld.Listen("MasteryActivated");

            Strike(hero, HitboxFaction.Smith, enemy);
            Assert.True(enemy.HasTalent("bleeding"));
            // One MasteryActivated message for the one strike.
            Assert.Single(heard);
            Run(1.1f);
            // The catalogue's bleeding talent now reads its base 3 stacks plus the 2 from Faith.
            Assert.Equal(3 + 2, bleed.maxStacks);
        }

        [Fact]
        public void FrostfireBurnLengthensTheFreezeOfWhatAnElementalistHitsAndTellsItsScaledChance()
        {
            var (hero, enemy) = MasteryRun("Perseverance", 10f);
            var freeze = enemy.Give(TalentCatalogue.Get("freeze"));
            freeze.time = 3f;
            // Perseverance 10 at 5 per 5 units adds 10 to a base of 100, which {curPers} shows as
            // 110%.
            var frostfire = Mastery(typeof(FrostfireBurn), ("frostfireTalent", TalentCatalogue.Get("frostfire").gameObject), ("baseChanceToActivate", 100f),
                ("perseveranceScaling", new MasteryScaling { unit = 5, perUnitIncrease = 5f }), ("description", "Chance: {curPers}"));
            Run(1.1f);

            Strike(hero, HitboxFaction.Elementalist, enemy);

            Assert.True(enemy.HasTalent("frostfire"));
            // The freeze set to 3 s now lasts 10.
            Assert.Equal(10f, freeze.time);
            Assert.Equal("Chance: <color=#C3EA00>110%</color>", frostfire.ToString());
        }

        [Fact]
        public void TheAlchemicalMirrorSpendsAChargeToRepeatAnotherMasterysActivation()
        {
            // Faith 0 gives no scaling, so each activation puts exactly one bleed on the enemy.
            var (hero, enemy) = MasteryRun("Faith", 0f);
            Mastery(typeof(Bleeding), ("bleedTalent", TalentCatalogue.Get("bleeding").gameObject), ("baseChanceToActivate", 100f));
            // The mirror class is looked up by its full name in the masteries assembly and given
            // one charge.
            var mirror = Mastery(typeof(Bleeding).Assembly.GetType("GartaRel.Masteries.AlchemicalMirror"), ("charges", 1),
                ("buffTalent", TalentCatalogue.Get("alchemicalmirrorbuffviewer").gameObject));

            Strike(hero, HitboxFaction.Smith, enemy);
            Run(0.6f);

            // Two bleeding talents: the mastery's own activation and the mirror's repeat.
            Assert.Equal(2, enemy.talents.Count(t => t.id == "bleeding"));
            // The mirror's single charge is spent.
            Assert.Equal(0, World.Get(mirror, "charges"));
        }

        /// <summary>
        /// The Vector3 is read as a Vector2, so only x and y are compared, within 1e-3 unless a
        /// tolerance is given.
        /// </summary>
        static void Near(Vector2 expected, Vector3 actual, float tolerance = 1e-3f) =>
            Assert.True(Vector2.Distance(expected, actual) <= tolerance, $"{actual} is not at {expected}");
    }
}
