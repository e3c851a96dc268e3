/*
 * Settings asset whose Init adds a LaserInstance; that instance hands range and the vfx asset to
 * each Laser it spawns on every cast.
 */
using JALMEFEN.Skills.Instances;
using UnityEngine;
using UnityEngine.VFX;

namespace JALMEFEN.Skills.Data
{
    [CreateAssetMenu(fileName = "New Skill Settings", menuName = "RPG/New Skill/Laser")]
    public class LaserData : SkillData
    {
        public float duration;
        public float range;
        public VisualEffectAsset vfx;

        public override SkillInstance Init(Skill parent)
        {
            var i = parent.gameObject.AddComponent<LaserInstance>();
            i.Init(parent);
            return i;
        }
    }
}
