// The mobs of the gameplay scene as the game's prefabs hold them: a body that hurts the hero it touches, its loot and
// its CurseManager; some run by an AI (TALSAREL.AI with its data asset: charger, summoner, tentacle, thief) and sent
// by the spawner's flows among the plain ones; the bosses the spawner calls on their maps (Vorax on the tower,
// Vorgron on the bridge) and the HUD's boss bar they show.
using System;
using System.Linq;
using AlmeTro.RPG;
using AlmeTro.Talents;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Skills;
using JALMEFEN.Skills.Data;
using TALSAREL;
using TALSAREL.Data;
using UnityEngine;

namespace GartaRel.Example
{
    public static class Mobs
    {
        /// <summary>A mob prefab whose body hurts the hero it touches (a hitbox keyed on the hero's hurtbox), on the
        /// "Enemy" layer, dropping XP and gold, with its CurseManager.</summary>
        public static Enemy Mob(string name, float hp, float damage)
        {
            var mob = Hostile(World.MobPrefab(name, hp: hp, stats: ("MoveSpeed", 120f)));
            mob.GetComponent<ScarletLoot>()._lootConfig.xp = RunScene.Drops(100f, RunScene.Orb(CurrencyType.XP).gameObject, 2);
            mob.GetComponent<ScarletLoot>()._lootConfig.gold = RunScene.Drops(50f, RunScene.Orb(CurrencyType.Gold).gameObject, 1);
            var curses = mob.gameObject.AddComponent<CurseManager>();
            curses.hitbox = Claws(mob, damage);
            curses._spriteRenderer = mob.GetComponent<ScarletFollower>().spriteRenderer;
            return mob;
        }

        /// <summary>A mob on the "Enemy" layer whose hurtbox the hero's side hits.</summary>
        public static Enemy Hostile(Enemy mob)
        {
            (mob.tag, mob.gameObject.layer) = ("Enemy", LayerMask.NameToLayer("Enemy"));
            mob.GetComponent<Hurtbox>().keys.Add("enemy");
            return mob;
        }

        /// <summary>The mob's claws: a trigger child reaching past its body, with a hitbox keyed on the hero.</summary>
        public static Hitbox Claws(Component mob, float damage)
        {
            var body = new GameObject(mob.name + "Body");
            body.transform.SetParent(mob.transform, false);
            var reach = body.AddComponent<CircleCollider2D>();
            (reach.isTrigger, reach.radius) = (true, 1.2f);   // the claws reach past the body
            body.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            var hitbox = body.AddComponent<Hitbox>();
            (hitbox.Owner, hitbox.alias, hitbox.baseDamage) = (mob.gameObject, mob.name, damage);
            GameScenes.Keyed(hitbox, "hero");
            hitbox.afterHitHurtboxToleranceTime = 1f;
            return hitbox;
        }

        /// <summary>The mob run by an AI whose data asset `set` fills as the inspector would.</summary>
        static Enemy Run<T>(Enemy mob, Action<T> set) where T : AIData
        {
            var data = ScriptableObject.CreateInstance<T>();
            set?.Invoke(data);
            mob.gameObject.AddComponent<AI>().data = data;
            return mob;
        }

        public static Enemy Charger(Action<ChargerData> set = null) => Run(Mob("Charger", hp: 60f, damage: 5f), set);

        public static Enemy Thief(Action<ThiefData> set = null) => Run(Mob("Thief", hp: 40f, damage: 1f), set);

        /// <summary>The summoner calls imps (plain mobs) around itself.</summary>
        public static Enemy Summoner(Action<SummonData> set = null) =>
            Run<SummonData>(Mob("Summoner", hp: 50f, damage: 3f), d => { d.summonPrefab = Mob("Imp", hp: 15f, damage: 2f).gameObject; set?.Invoke(d); });

        /// <summary>The tentacle rises where it spawns and strikes with its claws, which are off between strikes.</summary>
        public static Enemy Tentacle(Action<TentacleData> set = null)
        {
            var mob = Run(Mob("Tentacle", hp: 80f, damage: 6f), set);
            mob.GetComponent<ScarletFollower>().speed = 0f;
            var ai = mob.GetComponent<AI>();
            ai.isTentacle = true;
            ai.hitCollider = mob.GetComponent<CurseManager>().hitbox.GetComponent<Collider2D>();
            ai.hitCollider.enabled = false;
            return mob;
        }

        /// <summary>Vorax, the tower's boss: petrified until the hero's hits drain into it or it loses 40 % of its health,
        /// then it jumps (bats, meteors, landing) and shoots; its skills are children 1-4, then its projectile point and
        /// its shadow, as VoraxInstance reads them; its mission and minimap spot.</summary>
        public static Enemy Vorax(Action<VoraxData> set = null)
        {
            var vorax = Hostile(World.MobPrefab("Vorax", LootTier.Boss, hp: 4000f, ("MoveSpeed", 150f), ("PhysicalPower", 20f)));
            foreach (var skill in new[]
                     {
                         Skill("vorax-landing", Skills.Data<AOEData>(d => d.duration = 0.3f), Skills.Area(3f, "VoraxLanding"), 30f),
                         Skill("vorax-meteor", Skills.Data<AOEData>(d => d.duration = 0.3f), Skills.Area(1.5f, "VoraxMeteor"), 15f),
                         Skill("vorax-bats", Skills.Data<ProjectileData>(d => { d.speed = 8f; d.duration = 2f; }), Skills.Bolt("VoraxBat"), 8f),
                         Skill("vorax-projectile", Skills.Data<ProjectileData>(d => { d.speed = 10f; d.duration = 3f; }), Skills.Bolt("VoraxBolt"), 20f),
                     })
            {
                skill.transform.SetParent(vorax.transform, false);
                skill.owner = vorax.gameObject;
            }
            new GameObject("ProjectilePoint").transform.SetParent(vorax.transform, false);
            var shadow = new GameObject("Shadow");
            shadow.transform.SetParent(vorax.transform, false);
            shadow.AddComponent<SpriteRenderer>().enabled = false;
            var ai = Run<VoraxData>(vorax, d =>
            {
                d.drainPrefab = PlayerLoop.CreatePrefab("VoraxDrain", typeof(ParticleSystem));
                d.drainLimitPerCorruption = new AnimationCurve(new Keyframe(1f, 10f), new Keyframe(10f, 30f));
                set?.Invoke(d);
            }).GetComponent<AI>();
            (ai.hitCollider, ai.bodyCollider) = (Claws(vorax, 25f).GetComponent<Collider2D>(), vorax.GetComponent<Collider2D>());
            vorax.gameObject.AddComponent<GartaRel.Minimap.MiniMapSpot>().priority = GartaRel.Minimap.SpotPriority.High;
            var mission = vorax.gameObject.AddComponent<GartaRel.Mission.VoraxMission>();
            foreach (var (f, v) in new (string, object)[] { ("id", "vorax-mission"), ("defaultId", "Vorax, The Immortal"),
                         ("defaultDescription", "Drain it before the night"), ("normalHits", Color.white), ("dangerousHits", Color.red) })
                World.Set(mission, f, v);
            return vorax;
        }

        /// <summary>A skill of a boss: it hits the hero's side only.</summary>
        static Skill Skill(string id, SkillData data, GameObject spawns, float damage)
        {
            GameScenes.Keyed(spawns.GetComponent<Hitbox>(), "hero");
            var skill = Skills.Prefab(id, data, spawns, damage);
            skill.type = HitType.Ally;
            return skill;
        }

        /// <summary>Vorgron, the bridge's boss: it rises from below the hero and keeps climbing after it.</summary>
        public static Enemy Vorgron(Action<VorgronData> set = null)
        {
            var vorgron = Run(Hostile(World.MobPrefab("Vorgron", LootTier.Boss, hp: 6000f, ("MoveSpeed", 250f), ("PhysicalPower", 20f))), set);
            Claws(vorgron, 30f);
            return vorgron;
        }

        /// <summary>The spawner as the scene holds it: the AI mobs among the plain ones in every flow of the start's map,
        /// a flow for each other map, the bosses and the boss bar.</summary>
        public static void Build(ScarletSpawner spawner)
        {
            PXSpawnSystem.MobConfig Config(Enemy mob, int chance) => new PXSpawnSystem.MobConfig { mobPrefab = mob.gameObject, chance = chance, poolsize = 4 };
            var ai = new[] { Config(Charger(), 10), Config(Thief(), 6), Config(Summoner(), 4), Config(Tentacle(), 6) };
            foreach (var flow in spawner.nightpineFlows) flow.mobConfig.AddRange(ai);
            foreach (var flows in new[] { spawner.plaguelandsFlows, spawner.oceanFlow, spawner.bridgeFlow, spawner.towerFlow })
                flows.Add(RunScene.Wave(12, ai.Prepend(Config(Mob("Ghoul", hp: 40f, damage: 6f), 100)).ToArray()));
            (spawner.voraxPrefab, spawner.vorgronPrefab) = (Vorax(), Vorgron());
            World.BossBar();
        }
    }
}
