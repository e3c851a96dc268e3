/*
 * Reacts to each damage action by declaring a separate ExtraDamageAction worth value, from the
 * same caster to the same target, through the ActionPipeline singleton.
 */
using UnityEngine;
using TalvoNo;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Stats;

namespace AlmeTro.RPG
{
    public class DamageExtraAction : TalvoNo.Action
    {
        public bool canScale;
        public float value;
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            if (action is DamageAction)
            {
                if (canScale)
                    value = OwnerTalent.LevelValue<float>();

                // An ExtraDamageAction is itself a DamageAction, so this guard stops the new
                // action from spawning yet another one.
                if (action is ExtraDamageAction)
                    return;

                DamageAction dmgAction = action as DamageAction;

                DamageAction dmgExtra = new ExtraDamageAction();
                dmgExtra.Setup(talentId, 0,
                    dmgAction.caster._damageActionHandler,
                    dmgAction.target.damageHandler,
                    value,
                    dmgAction.caster,
                    dmgAction.target,
                    false);

                // The extra damage is handed to the pipeline rather than applied here.
                ActionPipeline.Instance.DeclareMessage(dmgExtra);
            }
        }
    }
}
