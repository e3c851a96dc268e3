/*
 * Asset that builds the SkillInstance behaviour for a Skill during Skill.Init.
 */
using UnityEngine;

namespace JALMEFEN.Skills
{
    public abstract class SkillData : ScriptableObject
    {
        public abstract SkillInstance Init(Skill parent);
    }
}
