/*
 * Picks one random ability talent of the hero that is still at level 0 and levels it up repeatedly
 * until its talentLevel reaches at least 19.
 */
using System.Linq;
using JALMEFEN.ActionPipelineSystem;
using Dravirel.Helpers;
using TalvoNo;
using UnityEngine;

namespace Game.Scripts.Talents.Actions
{
    public class GreedBookAction : Action
    {
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            
            var talents = AlmeTro.RPG.Hero.Instance.TalentProxy.talents.FindAll(t => t != null && t.talentType == TalentType.Ability && t.talentLevel == 0).ToList();
            // With no unlevelled ability there is nothing to pick, so the method returns before
            // choosing an index.
            if (talents.Count == 0) return;
            var count = talents.Count;
            var randomTalent = PXDice.Range(0, count);

            while (talents[randomTalent].talentLevel < 19)
            {
                talents[randomTalent].LevelUp();
            }
        }
    }
}
