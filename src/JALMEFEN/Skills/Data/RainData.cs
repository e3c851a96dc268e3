/*
 * Settings read by RainInstance: amount projectiles spawn distance apart in a row and all move at
 * speed, heading at angle plus the skill angle plus 90 degrees. The random flag shuffles slot
 * order, and with amount 0 or less nothing spawns.
 */
using JALMEFEN.Skills.Instances;
using UnityEngine;

namespace JALMEFEN.Skills.Data
{
    [CreateAssetMenu(fileName = "New Skill Settings", menuName = "RPG/New Skill/Rain")]
    public class RainData : SkillData
    {
        public float duration;
        public float speed;
        public float distance;
        public int maxCollisions = 1;
        [Range(0f, 360f)] public float angle = 270;
        public bool boomerang;
        public float backSpeed;
        public int amount = 1;
        public bool random;

        public float delay;

        public override SkillInstance Init(Skill parent)
        {
            var i = parent.gameObject.AddComponent<RainInstance>();
            i.Init(parent);
            return i;
        }
    }
}
