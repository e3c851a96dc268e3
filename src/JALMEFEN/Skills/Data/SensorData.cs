/*
 * Settings read by SensorInstance: range sizes the detection sensor, and each cast strikes up to
 * maxHits times with hitDelay seconds between strikes.
 */
using JALMEFEN.Skills.Instances;
using UnityEngine;

namespace JALMEFEN.Skills.Data
{
    [CreateAssetMenu(fileName = "New Skill Settings", menuName = "RPG/New Skill/Sensor")]
    public class SensorData : SkillData
    {
        public float range;

        public int maxHits;
        public float hitDelay;

        public override SkillInstance Init(Skill parent)
        {
            var i = parent.gameObject.AddComponent<SensorInstance>();
            i.Init(parent);
            return i;
        }
    }
}
