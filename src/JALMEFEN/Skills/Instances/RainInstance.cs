/*
 * Drops a row of projectiles that all travel the same way. Each cast spawns amount of them, one
 * per slot along a line perpendicular to their motion and centred on the cast position. Slots are
 * filled in order, or in shuffled order without repeats when random is set.
 */
using System.Collections;
using System.Collections.Generic;
using JALMEFEN.Math;
using JALMEFEN.Skills.Data;
using UnityEngine;

namespace JALMEFEN.Skills.Instances
{
    public class RainInstance : SkillInstance
    {
        private RainData _data;

        private readonly List<int> _register = new();

        public override void Init(Skill skill)
        {
            base.Init(skill);
            _data = skill.data as RainData;
        }

        public override void Cast(Skill skillRefresher = null)
        {
            _register.Clear();
            StartCoroutine(Behaviour());
        }

        public IEnumerator Behaviour()
        {
            var pos = Position;
            var angle = Skill.Angle;

            for (var i = 0; i < _data.amount; i++)
            {
                Spawn(i, pos, angle);
                if (_data.delay > 0) yield return new WaitForSeconds(_data.delay);
            }
        }

        public void Spawn(int i, Vector2 pos, float angle)
        {
            if (_data.random)
            {
                int id;
                // Clearing a full register stops the do-while from looping forever; with amount 3
                // one cast might fill slots 2, 0, 1.
                if (_register.Count >= _data.amount) _register.Clear();
                do id = Random.Range(0, _data.amount);
                while (_register.Contains(id));

                _register.Add(id);
                i = id;
            }

            var velocity = PXMath.EulerAngleDecomposition(_data.angle + angle + 90) * _data.speed;
            var offset = PXMath.EulerAngleDecomposition(_data.angle + angle + 180) * _data.distance;

            // Slots are centred: with amount 3 and distance 1 they sit at -1, 0 and +1 along
            // offset, which points 90 degrees from the velocity.
            Launch(pos - offset * ((_data.amount - 1) / 2f) + offset * i, velocity, _data.duration,
                _data.maxCollisions, 0, _data.boomerang, _data.backSpeed, 1);
        }
    }
}
