/*
 * Casts a buff by declaring one GiftAction on the ActionPipeline that grants Skill.prefab under
 * Skill.id from the owner to itself.
 */
using Lean.Pool;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.Skills.Data;
using TalvoNo;
using AlmeTro.ActionPipelineActions;
using AlmeTro.Talents;
using UnityEngine;

namespace JALMEFEN.Skills.Instances
{
    public class BuffSkillInstance : SkillInstance
    {
        private BuffSkillData _data;

        public override void Init(Skill skill)
        {
            base.Init(skill);
            _data = skill.data as BuffSkillData;
        }

        public override void Cast(Skill skillRefresher = null)
        {
            // The owner must carry a TOSTalentProxy; it fills both sender and receiver slots, with
            // false where SkillInstance.OnHit passes giftIsMaleficent.
            var owner = Skill.owner.GetComponent<TOSTalentProxy>();
            ActionPipeline.Instance.DeclareMessage(
               new GiftAction(
                   Skill.prefab,
                   Skill.id,
                   0,
                   TalentRarity.Common,
                   owner,
                   owner,
                   owner.giftActionHandler,
                   owner.giftActionHandlerReceiver,
                   false,
                   Skill.id
               )
            );
        }
    }
}
