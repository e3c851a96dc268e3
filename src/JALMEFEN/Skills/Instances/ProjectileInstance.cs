/*
 * Fires a burst of straight-flying projectiles. Cast may first swap in the refreshing skill. A
 * coroutine then launches amount shots from the position and direction read when it starts, with
 * delay seconds between them.
 */
using System.Collections;
using JALMEFEN.Skills.Data;
using UnityEngine;

namespace JALMEFEN.Skills.Instances
{
    public class ProjectileInstance : SkillInstance
    {
        private ProjectileData _data;

        public override void Init(Skill skill)
        {
            base.Init(skill);
            _data = skill.data as ProjectileData;
        }

        public override void Cast(Skill refreshSkill = null)
        {
            if (refreshSkill != null && _data != null && _data.refreshSkillOnEachLaunch)
                Skill = refreshSkill;

            StartCoroutine(Behaviour());
        }

        private IEnumerator Behaviour()
        {
            // Read once, so later shots in a delayed burst leave from the original point and
            // direction even if the owner moves.
            var pos = Position;
            var dir = (Vector2)Skill.Direction;

            for (var i = 0; i < _data.amount; i++)
            {
                // Velocity is speed times Skill.Direction as given; the direction is not
                // normalized here.
                Launch(pos, _data.speed * dir, _data.duration, _data.maxCollisions, 0, _data.boomerang,
                    _data.backSpeed, _data.backDuration, _data.refreshSkillOnEachLaunch ? Skill : null);

                if (_data.delay > 0) yield return new WaitForSeconds(_data.delay);
            }
        }
    }
}
