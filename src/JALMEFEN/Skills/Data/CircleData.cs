/*
 * Settings asset for a circle skill, created from the RPG/New Skill menu. Init adds a
 * CircleInstance to the skill's GameObject, initialises it with the skill and returns it. In the
 * inspector, angle is limited to 0–360 degrees, amount is held at 1 or more, and arc starts at a
 * full 360.
 */
using JALMEFEN.Skills.Instances;
using UnityEngine;

namespace JALMEFEN.Skills.Data
{
    [CreateAssetMenu(fileName = "New Skill Settings", menuName = "RPG/New Skill/Circle")]
    public class CircleData : SkillData
    {
        public float duration;
        public bool increaseDurationByMoveSpeed;
        public float moveSpeedBonusPercentage = 5;

        public float speed;

        public float radius;

        public bool refreshSkillRefOnEachCast;

        [Range(0, 360)] public float angle;

        public float arc = 360f;

        public int maxCollisions = 1;

        public bool boomerang;
        public float backSpeed;
        public float backDuration = 1;

        [Min(1)] public int amount = 1;

        public bool random;

        public float delay;

        public bool refreshPosition;

        public override SkillInstance Init(Skill parent)
        {
            var i = parent.gameObject.AddComponent<CircleInstance>();
            i.Init(parent);
            return i;
        }
    }
}
