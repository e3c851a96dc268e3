/*
 * Settings read by GuidedInstance: amount projectiles are placed spawnRadius from the cast point,
 * spread over arc degrees and turned by angle. Each waits timeIdle seconds, then homes at speed on
 * the nearest target within detectRange, and duration is passed to Launch.
 */
using JALMEFEN.Skills.Instances;
using UnityEngine;

namespace JALMEFEN.Skills.Data
{
    [CreateAssetMenu(fileName = "New Skill Settings", menuName = "RPG/New Skill/Guided")]
    public class GuidedData : SkillData
    {
        public float duration = 10;

        public float speed = 10;
        public float detectRange = 10;

        public float timeIdle = 1;

        public float spawnRadius = 3;
        [Range(0, 360)] public float angle;
        public float arc = 360;
        [Min(1)] public int amount = 1;

        public float delay;

        public override SkillInstance Init(Skill parent)
        {
            var i = parent.gameObject.AddComponent<GuidedInstance>();
            i.Init(parent);
            return i;
        }
    }
}
