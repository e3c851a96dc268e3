/*
 * Settings asset for a chain skill, created from the RPG/New Skill menu. Init attaches a new
 * ChainInstance component to the skill's GameObject, initialises it with that skill and returns
 * it, so each call adds another component.
 */
using JALMEFEN.Skills.Instances;
using UnityEngine;

namespace JALMEFEN.Skills.Data
{
    [CreateAssetMenu(fileName = "New Skill Settings", menuName = "RPG/New Skill/Chain")]
    public class ChainData : SkillData
    {
        public float duration;
        
        public float speed;
        public float detectRange;
        public float delayToTarget;
        public int maxChain;
        
        public bool canHitAgain;

        [Min(1)] public int amount = 1;
        public float variation = .5f;

        public float delay;

        public override SkillInstance Init(Skill parent)
        {
            var i = parent.gameObject.AddComponent<ChainInstance>();
            i.Init(parent);
            return i;
        }
    }
}
