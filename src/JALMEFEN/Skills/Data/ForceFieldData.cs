/*
 * Settings asset for a force-field skill whose type field reuses the PXForce.FFType enum. Init
 * adds a ForceFieldInstance to the skill's GameObject, initialises it with the skill and returns
 * the new component.
 */
using JALMEFEN.Skills.Instances;
using UnityEngine;

namespace JALMEFEN.Skills.Data
{
    [CreateAssetMenu(fileName = "New Skill Settings", menuName = "RPG/New Skill/Force Field")]
    public class ForceFieldData : SkillData
    {
        public PXForce.FFType type;

        public float duration;

        public bool pull;

        public float startDelay;
        public float endDelay;

        public float range;

        public float force;

        public float vortexForce;

        [Min(1)] public int amount = 1;

        public float delay;

        public override SkillInstance Init(Skill parent)
        {
            var i = parent.gameObject.AddComponent<ForceFieldInstance>();
            i.Init(parent);
            return i;
        }
    }
}
