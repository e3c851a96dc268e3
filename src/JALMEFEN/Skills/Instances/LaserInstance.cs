/*
 * Each Cast spawns Skill.prefab from LeanPool at the cast position under Parent and initialises
 * its Laser with the skill point, skill direction, target layer, vfx asset and range.
 */
using Lean.Pool;
using JALMEFEN.Skills.Data;
using UnityEngine;
using UnityEngine.VFX;

namespace JALMEFEN.Skills.Instances
{
    public class LaserInstance : SkillInstance
    {
        private LaserData _data;

        public override void Init(Skill skill)
        {
            base.Init(skill);
            _data = skill.data as LaserData;
        }

        public override void Cast(Skill refreshSkill = null)
        {
            var pos = Position;
            var direction = (Vector2)Skill.Direction;

            var spawned = LeanPool.Spawn(Skill.prefab, pos, Quaternion.identity, Parent);
            var laser = spawned.GetComponent<Laser>();
            laser.Init(Skill.point, direction, TargetLayer, _data.vfx, _data.range);
        }
    }
}
