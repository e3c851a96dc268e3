/*
 * Summons a copy of the configured ally prefab near the hero each time the talent's action runs.
 * If the summon manager reports no room for that ally, one existing minion whose id is either
 * "skeletonAlly" or the prefab's own id is killed first to make space, and when no such minion
 * exists the action stops without summoning. The new instance is placed at a random point in a
 * ring around the hero and registered with the summon manager.
 */
using System;
using System.Linq;
using JALMEFEN.Math;
using JALMEFEN.Skills;
using JALMEFEN.Stats;
using TalvoNo;
using GartaRel;
using GartaRel.Masteries;
using GartaRel.Relics;
using AlmeTro.RPG;
using Unity.Mathematics;
using UnityEngine;
using Random = System.Random;
using static UnityEngine.Mathf;
using Action = TalvoNo.Action;

namespace Game.Scripts.Talents.Actions
{
    public class ScarletSummonAction : Action
    {
        public GameObject allyToSummon;
        /// <summary>
        /// The two radius bounds passed to PXMath.RandomTorusPoint, which set how near to and how
        /// far from the hero the summon may appear.
        /// </summary>
        public float lowerTorus, higherTorus;
        string allyID;
        
        
        public override void Act(string talentId, JALMEFEN.ActionPipelineSystem.IAction action, TalentProxy proxy, bool isEmitter,
            JALMEFEN.ActionPipelineSystem.IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);

            // Cached so the minion filter below can match allies of the same kind as the prefab.
            allyID = allyToSummon.GetComponent<Ally>().intlID;
            if (!ScarletSummonManager.Instance.CanSummonAlly(allyToSummon.GetComponent<Ally>()))
            {
                // Only the first match in Relationships order is killed below, so exactly one slot
                // is freed per summon.
                var minions = Hero.Instance.TalentProxy.Relationships.FindAll(s=>s!= null && (s.gameObject.GetComponent<Ally>().intlID == "skeletonAlly" || s.gameObject.GetComponent<Ally>().intlID == allyID)).ToList();

                if (minions.Count < 1) return;
                minions[0].gameObject.GetComponent<Health>().Kill();
            }
            
            // The summon spawns with no rotation, offset from the hero's current position.
            var summon = Instantiate(allyToSummon, Hero.Instance.transform.position + PXMath.RandomTorusPoint(lowerTorus, higherTorus), quaternion.identity);
            
            ScarletSummonManager.Instance.AddSummon(summon.GetComponent<Ally>());
           
        }
        
    }
}
