/*
 * Spawns an extra copy of a summon when a "Summon" raw data action passes through. The copy is
 * either the action's GameObject or ScarletSummonManager's last removed ally, placed at the hero's
 * position offset by PXMath.RandomTorusPoint between lowerTorus and higherTorus. It is then
 * registered with ScarletSummonManager, optionally costing no slots. The owning talent's cdAmount
 * can also be set to its level value.
 */
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.Math;
using TalvoNo;
using GartaRel;
using AlmeTro.ActionPipelineActions;
using Unity.Mathematics;
using UnityEngine;
using Hero = AlmeTro.RPG.Hero;

namespace Game.Scripts.Talents.Actions
{
    public class ReplicateSummonAction : Action
    {
        public bool modifyTalentCooldown;
        public bool useLastRemovedSummon;
        public bool freeSlot;
        public float lowerTorus;
        public float higherTorus;
        
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            // Any other action type, compared case-sensitively, leaves the pipeline untouched.
            if (action is not PipelinelessRawDataAction summonAction || !summonAction.GetActionType().Equals("Summon")) return;

            // The Unity.Mathematics quaternion.identity converts implicitly to a UnityEngine
            // Quaternion, so the copy spawns with no rotation.
            GameObject summon = Instantiate(useLastRemovedSummon ? 
                ScarletSummonManager.Instance.lastRemovedAlly : summonAction.GetGameObject(), 
                Hero.Instance.transform.position + PXMath.RandomTorusPoint(lowerTorus,higherTorus), quaternion.identity);

            if (freeSlot)
            {
                // Slots are set to 0 before AddSummon, so the ally is registered already carrying
                // zero slots.
                summon.GetComponent<Ally>().slots = 0;
            }
            
            ScarletSummonManager.Instance.AddSummon(summon.GetComponent<Ally>());

            if (modifyTalentCooldown)
            {
                // This overwrites cdAmount with the level value rather than adjusting it, so each
                // summon sets it to the same figure.
                OwnerTalent.cdAmount = OwnerTalent.LevelValue<float>();
            }
        }
    }
}
