// What GameManager's inspector holds for its console commands and its boss fight (J02, J03, J28, J33): the debug
// prefabs SpawnWaterTotem, SpawnEarthTotem and SpawnChest place by the hero (no script of the game is a totem: the
// totems are their blank art and body), the Dummy ally MockSummon summons, and `devourer`, the World Eater waiting in
// its lair with its arena parts (World.WorldEater), its KillAchievement (the run is won when it dies), the HUD's boss
// bar (VoraxHealthBar) and the game-win unlocks handler, for StartWE.
using AlmeTro;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel.Example
{
    public static class ConsoleTargets
    {
        /// <summary>Where the World Eater waits until its fight.</summary>
        public static readonly Vector2 Lair = new Vector2(0f, 40f);

        /// <summary>Sets GameManager's debug prefabs and its World Eater as the inspector would (GameManager inactive).</summary>
        public static void Inspect(GameManager game)
        {
            game.waterTotem = Totem("WaterTotem");
            game.groundTotem = Totem("EarthTotem");
            game.testChest = ChestPrefab();
            game.Dummy = World.AllyPrefab("Dummy", hp: 200f).gameObject;

            var eater = World.WorldEater("WorldEater", "Tentacle");   // it eats neither itself, its minions nor its tentacles
            // Win marks its KillAchievement as the World Eater's, so that death alone ends the run
            // as won.
            Win(eater).isWorldEater = true;
            // tentacleMob is read as World.WorldEater built it, before it is replaced by
            // Mobs.Tentacle below.
            foreach (var body in new[] { eater.gameObject, eater.GetComponent<DevourerManager>().tentacleMob })
                body.GetComponent<JALMEFEN.HitboxSystem.Hurtbox>().keys.Add("enemy");   // the hero's weapons hit them
            eater.GetComponent<ScarletFollower>().enabled = false;   // it waits in its lair: it neither chases nor leaves
            var devourer = eater.GetComponent<DevourerManager>();
            devourer.tentacleMob = Mobs.Tentacle().gameObject;   // its tentacles rise and strike the hero near them
            var minion = devourer.worldEaterMinion.AddComponent<JALMEFEN.Stats.Stats>();   // its minions claw the hero on their way to it
            foreach (var stat in Talents.CombatStats) minion.inspectorStats.Add(new JALMEFEN.Stats.FloatStat(stat, 0f));
            // A minion has 30 HP.
            minion.gameObject.AddComponent<Health>().baseValue = 30f;   // and fall to his hits, as a mob does (Enemy: gone when it dies)
            minion.gameObject.AddComponent<JALMEFEN.HitboxSystem.Hurtbox>();
            minion.gameObject.AddComponent<AlmeTro.Talents.TOSTalentProxy>();
            Mobs.Hostile(minion.gameObject.AddComponent<AlmeTro.Talents.Enemy>());
            Mobs.Claws(minion, 4f);
            // GameManager holds a copy placed at the lair; `eater` stays the prefab it was copied
            // from.
            game.devourer = Object.Instantiate(eater.gameObject, Lair, Quaternion.identity).GetComponent<DevourerManager>();
        }

        /// <summary>The scene's game-win unlocks handler and the last boss's KillAchievement: its death wins the run (the
        /// results screen on its way) and sends `triggers`.</summary>
        public static KillAchievement Win(AlmeTro.Talents.Enemy boss, params string[] triggers)
        {
            World.Scene<GameWinUnlockablesHandler>("WinUnlocks");
            var win = boss.gameObject.AddComponent<KillAchievement>();
            // The kill calls the game-over screen, which leads to the results.
            win.callGameOverScreenWhenEnd = true;
            win.triggers.AddRange(triggers);
            return win;
        }

        // A totem's art and body, blank.
        static GameObject Totem(string name)
        {
            var totem = PlayerLoop.CreatePrefab(name, typeof(SpriteRenderer), typeof(CircleCollider2D));
            // Totems share a fixed 0.5 radius body.
            totem.GetComponent<CircleCollider2D>().radius = 0.5f;
            return totem;
        }

        // A map chest: the hero's loot sensor opens it (ChestUIController shows its drops).
        static GameObject ChestPrefab()
        {
            var chest = PlayerLoop.CreatePrefab("Chest", typeof(SpriteRenderer), typeof(Animator), typeof(CircleCollider2D));
            // A trigger collider lets the loot sensor find the chest without blocking the hero.
            chest.GetComponent<CircleCollider2D>().isTrigger = true;
            var c = chest.AddComponent<Chest>();
            (c.time, c.animator) = (0.5f, chest.GetComponent<Animator>());
            return chest;
        }
    }
}
