/*
 * Settings read by OrbitInstance: up to amount projectiles circle the caster at radius, turning
 * speed degrees per second. adjustSpeed sets how fast the spacing closes after one is lost, and
 * each recast extends the survivors by duration.
 */
using JALMEFEN.Skills.Instances;
using UnityEngine;

namespace JALMEFEN.Skills.Data
{
    [CreateAssetMenu(fileName = "New Skill Settings", menuName = "RPG/New Skill/Orbit")]
    public class OrbitData : SkillData
    {
        public float duration;
        
        public float speed;
        public float adjustSpeed;
        
        public float radius;
        
        public int maxCollisions = 1;

        [Min(1)] public int amount = 1;

        public float delay;

        public override SkillInstance Init(Skill parent)
        {
            var i = parent.gameObject.AddComponent<OrbitInstance>();
            i.Init(parent);
            return i;
        }
    }
}
