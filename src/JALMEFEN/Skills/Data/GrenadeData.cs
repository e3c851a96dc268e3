/*
 * Settings read by GrenadeInstance: each of amount grenades flies for duration toward the cast
 * direction plus an offset within randomRadius. It swells to 1 + scaleIncrease at half time and
 * shrinks back, with delay seconds between throws.
 */
using JALMEFEN.Skills.Instances;
using UnityEngine;

namespace JALMEFEN.Skills.Data
{
    [CreateAssetMenu(fileName = "New Skill Settings", menuName = "RPG/New Skill/Grenade")]
    public class GrenadeData : SkillData
    {
        public float duration;

        public float scaleIncrease = .25f;
        [Min(1)] public int amount = 1;
        public float randomRadius;
        
        public float delay;

        public override SkillInstance Init(Skill parent)
        {
            var i = parent.gameObject.AddComponent<GrenadeInstance>();
            i.Init(parent);
            return i;
        }
    }
}
