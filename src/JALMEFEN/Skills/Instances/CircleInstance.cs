/*
 * Fires amount projectiles fanned over an arc and pushed outward by radius, one every delay
 * seconds. Cast may swap in the caller's Skill and resets the random-order register before the
 * coroutine starts.
 */
using Lean.Pool;
using JALMEFEN.Math;
using JALMEFEN.Skills.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AlmeTro.RPG;
using UnityEngine;

namespace JALMEFEN.Skills.Instances
{
    public class CircleInstance : SkillInstance
    {
        private CircleData _data;

        private readonly List<int> _register = new();

        public override void Init(Skill skill)
        {
            base.Init(skill);
            _data = skill.data as CircleData;
        }

        public override void Cast(Skill skillRefresher = null)
        {
            if(_data != null && _data.refreshSkillRefOnEachCast) Skill = skillRefresher;
            _register.Clear();
            StartCoroutine(Behaviour());
        }

        private IEnumerator Behaviour()
        {
            // The angle is captured once per cast; the position is too, unless refreshPosition
            // re-reads it before each spawn.
            var pos = Position;
            var angle = Skill.Angle;
            for (int i = 0; i < _data.amount; i++)
            {
                if (_data.refreshPosition) pos = Position;
                Spawn(i, pos, angle);
                if (_data.delay > 0) yield return new WaitForSeconds(_data.delay);
            }
        }

        public void Spawn(int i, Vector2 pos, float angle)
        {
            int index;
            if (_data.random)
            {
                // In random mode each index 0..amount-1 is drawn once before any repeats. The
                // register empties when full, so the rejection loop can find a free index.
                if (_register.Count >= _data.amount) _register.Clear();
                while (_register.Contains(index = Random.Range(0, _data.amount))) { }
                _register.Add(index);
                i = index;
            }
            var step = i * (_data.arc / (float)_data.amount);
            // Centres the fan on angle + _data.angle: with arc 90 and amount 3 the step is 30 and
            // the start is offset by -30, giving -30, 0 and +30.
            var strtingAngle = angle + _data.angle - _data.arc / _data.amount * ((_data.amount - 1) / 2f);



            var vector = PXMath.EulerAngleDecomposition(step + strtingAngle) * _data.speed;

            var dur = _data.duration;

            if (_data.increaseDurationByMoveSpeed && Hero.Instance.Stats != null)
            {
                var moveSpeed = Hero.Instance.Stats.GetFloatStat("MoveSpeed").Current;
                // Adds moveSpeedBonusPercentage percent of the hero's MoveSpeed, so a speed of 5
                // at 20 gives 1 extra.
                dur += moveSpeed * (_data.moveSpeedBonusPercentage / 100f);
            }

            Launch((pos + (vector.normalized * _data.radius)), vector, dur, _data.maxCollisions, 0, _data.boomerang, _data.backSpeed, _data.backDuration, _data.refreshSkillRefOnEachCast ? Skill : null);
        }
    }
}
