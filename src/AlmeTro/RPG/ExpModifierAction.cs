/*
 * Either adds a modifier to the LevelManager XP rate or grants a one-off amount of XP, depending
 * on xpModifierType.
 */
using UnityEngine;
using TalvoNo;
using JALMEFEN.ActionPipelineSystem;
using GartaRel;
using JALMEFEN.Stats;

namespace AlmeTro.RPG
{
    public class ExpModifierAction : TalvoNo.Action
    {
        public bool canScale;
        public float value;
        public XpModifierType xpModifierType;
        public JALMEFEN.Stats.AttributeType type;
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);

            // Scaling overwrites value with the level value.
            if(canScale)
                value = OwnerTalent.LevelValue<float>();

            // Any type other than Multiply sends value as XP, floored to an int, so 12.7 sends 12.
            if(xpModifierType == XpModifierType.Multiply)
                LevelManager.Instance.xpRate.AddModifier(new AttributeModifier(value, talentId, 0, type));
            else
                LevelManager.Instance.SendXP(Mathf.FloorToInt(value));
        }
    }
}
