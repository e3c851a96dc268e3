/*
 * An ally mission that spawns demonAmount demons around one random point in a ring around the
 * mission position. The demons stand still until the hero comes within 20 units, and the mission
 * completes once they are all dead. Each demon removes itself from the tracked list when it dies,
 * and failing the mission destroys the ones left. Starting also removes the ally's minimap spot
 * and turns it into a fighter that follows the hero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALMEFEN.Math;
using GartaRel.Allies.Mission;
using AlmeTro.RPG;
using AlmeTro.Talents;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Game.Scripts.The_GartaRel.UI.Menu
{
    public class TemplarMission : AllyMission
    {
        [SerializeField]
        private int demonAmount = 5;

        [SerializeField]
        private float demonSpawnMinimumDistance = 50f;

        [SerializeField]
        private float demonSpawnMaximumDistance = 75f;

        [SerializeField]
        private float demonSpawnArea = 10f;

        [SerializeField]
        private Enemy demonPrefab;
        private readonly List<Enemy> _demonInstances = new List<Enemy>();

        protected override void Update()
        {
            base.Update();
            if (!Started)
                return;
            // Integer division makes this 1 only when the list is empty. With 5 demons and one
            // left, 4 / 5 is 0; with none left, 5 / 5 is 1.
            if ((demonAmount - _demonInstances.Count) / demonAmount == 1)
                OnComplete();
            // Demons spawn at speed 0. Any demon within 20 units of the hero gets speed 1.
            foreach (var enemy in _demonInstances.Where(enemy => Vector2.Distance(enemy.transform.position, Ally.hero.transform.position) < 20f))
            {
                enemy.Follower.speed = 1;
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            var spawnPoint = Position + PXMath.RandomTorusPoint(demonSpawnMinimumDistance, demonSpawnMaximumDistance);

            for (var i = 0; i < demonAmount; i++)
            {
                var demon = Instantiate(demonPrefab, spawnPoint + PXMath.RandomRadiusPoint(demonSpawnArea), Quaternion.identity);
                // The very large despawn limits stop the follower from despawning the demons when
                // they are off camera or far away.
                demon.Follower.timeOffCameraToDespawn = 9999f;
                demon.Follower.minimumDistanceToDespawn = 9999f;
                demon.Follower.speed = 0f;
                // This death handler keeps the list matching the demons still alive, which the
                // completion check and ToString rely on.
                demon.Health.OnDeath += () => _demonInstances.Remove(demon);
                _demonInstances.Add(demon);
            }

            MiniMap.Instance.RemoveSpot(Ally.miniMapSpot);
            Ally.follower.moveMode = true;
            Ally.follower.battleMode = true;
            Ally.follower.target = Ally.hero.transform;
            Ally.col2D.enabled = true;
            Ally.follower.UseSensors = true;
        }

        protected override void OnFailed()
        {
            foreach (var demonInstance in _demonInstances)
                Destroy(demonInstance.gameObject);
            _demonInstances.Clear();
            base.OnFailed();
        }

        public override string ToString()
        {
            // Shows kills over the total, such as 3/5 when two demons remain.
            return base.ToString() + $"\n - {demonAmount - _demonInstances.Count}/{demonAmount}";
        }
    }
}
