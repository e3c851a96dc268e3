/*
 * Keeps up to amount projectiles circling Position at radius. Cast extends the survivors by
 * duration and launches only the missing ones. Update turns a shared angle by speed degrees per
 * second and spaces the children by 360 / _lastCount. After a loss, _lastCount eases down so the
 * gap closes gradually. OnDestroy despawns every child.
 */
using System.Collections;
using System.Collections.Generic;
using JALMEFEN.Skills.Data;
using UnityEngine;

namespace JALMEFEN.Skills.Instances
{
    public class OrbitInstance : SkillInstance
    {
        private OrbitData _data;

        private readonly List<Projectile> _childs = new();

        private float _angle;
        private float _lastCount;

        public override void Init(Skill skill)
        {
            base.Init(skill);
            _data = skill.data as OrbitData;
        }

        public override void Cast(Skill skillRefresher)
        {
            var i = 0;
            // i ends at the number still alive, so Behaviour launches only the difference: amount
            // 4 with 3 alive adds one, and more alive than amount adds none.
            for (; i < _childs.Count; i++) _childs[i].ExtendDuration(_data.duration);

            StartCoroutine(Behaviour(i));
        }

        private IEnumerator Behaviour(int i = 0)
        {
            while (i < _data.amount)
            {
                Launch(Position, Vector2.right * _data.speed, _data.duration, _data.maxCollisions);
                if (_data.delay > 0) yield return new WaitForSeconds(_data.delay);
                i++;
            }
        }

        protected override Projectile Launch(Vector2 position, Vector2 velocity = default, float duration = 0f,
            int maxCollisions = 1, float startDelay = 0, bool boomerang = false, float backSpeed = 0,
            float backDuration = 1, Skill skillRefresher = null)
        {
            var projectile = base.Launch(position, velocity, duration, maxCollisions, startDelay, boomerang,
                backSpeed, backDuration);
            projectile.OnDespawn += Despawn;
            _childs.Add(projectile);

            // Spacing snaps to the new count at once; only shrinking is eased in Update.
            _lastCount = _childs.Count;
            return projectile;
        }

        private void Despawn(Projectile obj)
        {
            _childs.Remove(obj);
        }

        private void Update()
        {
            _angle += _data.speed * Time.deltaTime;
            _angle %= 360f;

            for (var i = 0; i < _childs.Count; i++)
            {
                // Sin for x and cos for y put angle 0 straight above Position and turn clockwise;
                // with _lastCount 4 the children sit 90 degrees apart.
                var tempAngle = _angle + (i * (360f / _lastCount));
                tempAngle *= Mathf.Deg2Rad;

                var offsetPoslitn = new Vector2(Mathf.Sin(tempAngle), Mathf.Cos(tempAngle)) * _data.radius;

                _childs[i].transform.position = Position + offsetPoslitn;
            }

            // After a loss, say from 4 to 3, _lastCount drops by adjustSpeed per second before
            // snapping to 3 (half a second at adjustSpeed 2), so the gap closes smoothly.
            if (_lastCount > _childs.Count) _lastCount -= Time.deltaTime * _data.adjustSpeed;
            else _lastCount = _childs.Count;
        }

        private void OnDestroy()
        {
            // A copy is iterated so _childs can shrink during the loop.
            foreach (var child in _childs.ToArray()) child.Despawn();
            _childs.Clear();
        }
    }
}
