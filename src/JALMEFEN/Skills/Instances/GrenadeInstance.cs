/*
 * Throws grenades along tweened arcs. Cast starts a coroutine that launches each of amount
 * grenades as a motionless projectile at the cast position. DOTween then moves it to that position
 * plus the skill direction and a random offset, easing x and y differently to bend the path, while
 * its scale pulses up and back. Despawned grenades leave the tracking list through OnDespawn.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using JALMEFEN.Math;
using JALMEFEN.Skills.Data;
using UnityEngine;

namespace JALMEFEN.Skills.Instances
{
    public class GrenadeInstance : SkillInstance
    {
        private readonly List<Projectile> _grenades = new();

        private GrenadeData _data;

        public override void Init(Skill skill)
        {
            base.Init(skill);
            _data = skill.data as GrenadeData;
        }

        public override void Cast(Skill skillRefresher)
        {
            StartCoroutine(Behaviour());
        }

        private IEnumerator Behaviour()
        {
            var pos = Position;
            for (var i = 0; i < _data.amount; i++)
            {
                // The landing point is the start plus this vector, so the throw distance follows
                // the length of Skill.Direction rather than a fixed range.
                var direction = (Vector2)(Skill.Direction + PXMath.RandomRadiusPoint(_data.randomRadius));
                var grenade = Launch(pos, Vector2.zero, _data.duration, 0, _data.duration, false, 0, 1, Skill);
                grenade.OnDespawn += Despawn;
                _grenades.Add(grenade);

                var t = grenade.transform;
                var start = (Vector2)t.position;

                // Opposite eases on the two axes curve the path: on a downward throw x slows while
                // y speeds up, dropping into the target, and an upward throw does the reverse.
                t.DOMoveX(start.x + direction.x, _data.duration)
                    .SetEase(direction.y <= 0 ? Ease.OutQuad : Ease.InQuad);
                t.DOMoveY(start.y + direction.y, _data.duration)
                    .SetEase(direction.y <= 0 ? Ease.InQuad : Ease.OutQuad);
                // Two yoyo loops of half the duration each: the scale reaches 1 + scaleIncrease at
                // mid-flight and returns to its starting value as the move ends.
                t.DOScale(1 + _data.scaleIncrease, _data.duration / 2f)
                    .SetLoops(2, LoopType.Yoyo)
                    .SetEase(direction.y <= 0 ? Ease.InQuad : Ease.OutQuad);
                
                if (_data.delay > 0) yield return new WaitForSeconds(_data.delay);
            }
        }

        private void Despawn(Projectile obj)
        {
            _grenades.Remove(obj);
        }
    }
}
