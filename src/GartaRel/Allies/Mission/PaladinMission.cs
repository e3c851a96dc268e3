/*
 * Recruits the ally by purifying a set of NPCs. On start, one PaladinNPC is spawned per prefab
 * slot, each offset from the previous one, and the ally follows the hero. Each NPC purifies itself
 * while the hero stays near it and reports back through OnNPCComplete. When the list is empty,
 * Update completes the mission, and failure clears the remaining NPCs.
 */
using System.Collections.Generic;
using JALMEFEN.Math;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel.Allies.Mission
{
    public class PaladinMission : AllyMission
    {
        [SerializeField] private PaladinNPC[] npcPrefabs = new PaladinNPC[3];
        [SerializeField] private float npcSpawnMinimumDistance = 25f;
        [SerializeField] private float npcSpawnMaximumDistance = 50f;

        [SerializeField] private float npcStayDuration = 5f;
        [SerializeField] private float npcStayRange = 5f;

        private readonly List<PaladinNPC> _npcInstances = new List<PaladinNPC>();

        protected override void OnStart()
        {
            base.OnStart();
            
            var spawnPoint = transform.position;

            foreach (var npcPrefab in npcPrefabs)
            {
                var randomPos = spawnPoint + PXMath.RandomTorusPoint(npcSpawnMinimumDistance, npcSpawnMaximumDistance);
                var npcInstance = Instantiate(npcPrefab, randomPos, Quaternion.identity);
                npcInstance.Init(this, npcStayDuration, npcStayRange);
                _npcInstances.Add(npcInstance);
                // The next NPC is offset from this one, not from the ally.
                spawnPoint = randomPos;
            }

            Ally.follower.target = Ally.hero.transform;
            Ally.follower.moveMode = true;

            MiniMap.Instance.RemoveSpot(Ally.miniMapSpot);
        }

        protected override void Update()
        {
            base.Update();

            if (!Started) return;
            
            // With an empty npcPrefabs array this is true in the same frame that OnStart runs.
            if (_npcInstances.Count==0)
            {
                OnComplete();
            }
        }

        public void OnNPCComplete(PaladinNPC npc)
        {
            _npcInstances.Remove(npc);
        }

        protected override void OnFailed()
        {
            foreach (var npcInstance in _npcInstances)
            {
                npcInstance.Clear();
            }
            _npcInstances.Clear();

            base.OnFailed();
        }

        /// <summary>
        /// The total is fixed at 3; for example, one NPC left prints 2/3.
        /// </summary>
        public override string ToString() =>
            base.ToString() + $"\n - {3 - _npcInstances.Count}/3";
    }
}
