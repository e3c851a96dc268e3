/*
 * Settings read by ProjectileInstance: amount shots fire at speed along the skill direction, delay
 * seconds apart. Duration, maxCollisions and the boomerang values go to Launch, and
 * refreshSkillOnEachLaunch lets a cast swap in the refreshing skill.
 */
using JALMEFEN.Skills.Instances;
using UnityEngine;

namespace JALMEFEN.Skills.Data
{
    [CreateAssetMenu(fileName = "New Skill Settings", menuName = "RPG/New Skill/Projectile")]
    public class ProjectileData : SkillData
    {
        public float duration;
        public float speed;
        public int maxCollisions;
        public bool boomerang;
        public bool refreshSkillOnEachLaunch;
        public float backSpeed;
        public float backDuration;
        
        [Min(1)] public int amount = 1;

        public float delay;

        public override SkillInstance Init(Skill parent)
        {
            var i = parent.gameObject.AddComponent<ProjectileInstance>();
            i.Init(parent);
            return i;
        }
    }
}
