/*
 * Adds a fixed or talent-level-scaled amount to the game manager's gold or nightShards when its
 * owning talent fires.
 */
using System;
using JALMEFEN.ActionPipelineSystem;
using Dravirel.Helpers;
using TalvoNo;
using AlmeTro.Talents;
using UnityEngine;
using IAction = JALMEFEN.ActionPipelineSystem.IAction;

namespace AlmeTro.RPG
{
    public class LootGoldAction : TalvoNo.Action
    {
        public bool canScale;
        public bool isGold;
        public float changeValue;
        
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            if (canScale)
            {
                // When scaling is on, changeValue is overwritten from the talent's scaling list at
                // its current level, so talentLevel must be a valid index.
                changeValue = OwnerTalent.scaling[OwnerTalent.talentLevel];
            }
            
            if (isGold)
            {
                // When isGold is false, the same amount goes to nightShards instead.
                GameManager.Instance.gold += changeValue;
            }
            else
            {
                GameManager.Instance.nightShards += changeValue;
            }
        }
    }
}
