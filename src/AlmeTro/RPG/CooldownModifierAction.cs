/*
 * Finds the SkillNonRegular component on an action of the owner's talent whose id matches
 * skillTalentID. It then sets, raises or lowers that component's localCooldownModifier by
 * modifier, and Dispose resets the field to zero.
 */
using UnityEngine;
using TalvoNo;
using JALMEFEN.ActionPipelineSystem;

namespace AlmeTro.RPG
{
    public class CooldownModifierAction : TalvoNo.Action
    {
        public float modifier;
        public string skillTalentID;

        enum CdModifierType { Set, Add, Sub }

        [SerializeField] 
        CdModifierType _type;

        SkillNonRegular _skillNonRegular;
        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);   

            // Every talent and action is scanned, so the last SkillNonRegular found wins; a
            // reference cached by an earlier call stays if nothing matches now.
            foreach (Talent talent in OwnerProxy.talents)
            {
                if (talent.id != skillTalentID)
                    continue;

                foreach (Action item in talent.actions)
                {
                    SkillNonRegular skillNonRegular;

                    if (item.TryGetComponent(out skillNonRegular))
                        _skillNonRegular = skillNonRegular;
                }
            }

            // If no matching component has ever been found, the cooldown is left unchanged.
            if (_skillNonRegular == null)
                return;

            switch (_type)
            {
                case CdModifierType.Set:
                    _skillNonRegular.localCooldownModifier = modifier;
                    break;
                case CdModifierType.Add:
                    _skillNonRegular.localCooldownModifier += modifier;
                    break;
                case CdModifierType.Sub:
                    _skillNonRegular.localCooldownModifier -= modifier;
                    break;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Resets to zero rather than to the value before Act, so any other change made to the
            // field is cleared as well.
            if (_skillNonRegular != null)
                _skillNonRegular.localCooldownModifier = 0;
        }
    }
}
