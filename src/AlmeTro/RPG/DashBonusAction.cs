/*
 * Adds the talent's level value to the hero's ScarletController dash bonus, logging any exception
 * instead of letting it escape.
 */
using UnityEngine;
using TalvoNo;
using GartaRel;

namespace AlmeTro.RPG
{
    public class DashBonusAction : TalvoNo.Action
    {
        public override void Act(string talentId, JALMEFEN.ActionPipelineSystem.IAction action, TalentProxy proxy, bool isEmitter, JALMEFEN.ActionPipelineSystem.IActionPipelineHandler handler, LifeCycleHook hook)
        {
            float bonus = OwnerTalent.LevelValue<float>();

            try
            {

                // Additive: each Act raises DashBonus again, and nothing in this class lowers it.
                Hero.Instance.GetComponent<ScarletController>().DashBonus += bonus;


            }catch(System.Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
}
