/*
 * Settings asset with no fields of its own: Init adds a BuffSkillInstance to the skill's
 * GameObject, initialises it and returns it.
 */
using JALMEFEN.Skills.Instances;
using UnityEngine;

namespace JALMEFEN.Skills.Data
{
    [CreateAssetMenu(fileName = "New Skill Settings", menuName = "RPG/New Skill/Buff")]
    public class BuffSkillData : SkillData
    {
        public override SkillInstance Init(Skill parent)
        {
            var i = parent.gameObject.AddComponent<BuffSkillInstance>();
            i.Init(parent);
            return i;
        }
    }
}
