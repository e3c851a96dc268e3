/*
 * Inspector-created settings asset for an area skill. Init adds an AOEInstance component to the
 * skill's GameObject, initialises it with that skill and returns it. The Min attribute keeps
 * amount at 1 or more in the inspector.
 */
using JALMEFEN.Skills.Instances;
using UnityEngine;

namespace JALMEFEN.Skills.Data
{
    [CreateAssetMenu(fileName = "New Skill Settings", menuName = "RPG/New Skill/AOE")]
    public class AOEData : SkillData
    {
        public enum AOEType
        {
            Line,
            Random
        }

        public AOEType type;

        public float range;
        public float duration;
        public float startDelay;
        public float tickRate;
        public float endDelay;

        [Min(1)] public int amount = 1;

        public float delay;

        public override SkillInstance Init(Skill parent)
        {
            var i = parent.gameObject.AddComponent<AOEInstance>();
            i.Init(parent);
            return i;
        }
    }
}
