// The world events of the gameplay scene beside the EventManager (which turns "default"/"night" to snow): the arena
// trap (a ring of walls around the hero at a random second), the stampede (RunningEvent: AI mobs running past the
// hero), the wall of mobs (WallEvent) and the blood rain, each gated on the corruption level as its code has it.
using UnityEngine;

namespace GartaRel.Example
{
    public static class WorldEvents
    {
        public static void Build()
        {
            Arena();
            World.Scene<RunningEvent>("RunningEvent", e => e.mobPrefab = Mobs.Charger().GetComponent<TALSAREL.AI>());
            World.Scene<WallEvent>("WallEvent", e => e.mobPrefab = Mobs.Mob("Skeleton", hp: 60f, damage: 6f).gameObject);
            BloodRain();
        }

        /// <summary>The arena trap: 12 walls 8 away from the hero for 20 s, every 60 to 120 s.</summary>
        public static ArenaEvent Arena() => World.Scene<ArenaEvent>("ArenaEvent", a =>
        {
            a.wallMob = PlayerLoop.CreatePrefab("ArenaWall", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D));
            a.wallMob.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            (a.radius, a.enemies, a.duration, a.minFrequency, a.maxFrequency) = (8f, 12, 20f, 60, 120);
        });

        /// <summary>The blood rain: its particles and sound.</summary>
        public static BloodRainEvent BloodRain() => World.Scene<BloodRainEvent>("BloodRain", b =>
        {
            b.bloodRainParticle = RunScene.Child(b.gameObject, "Rain").AddComponent<ParticleSystem>();
        }, typeof(AudioSource));
    }
}
