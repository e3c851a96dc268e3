/*
 * Spawns a batch of pooled area-of-effect objects for one cast and tracks them until they despawn.
 * Cast first despawns whatever the previous cast left behind. A coroutine then calls Spawn once
 * per amount, waiting delay seconds between spawns. Each AOE reports hits and its end back through
 * the SkillInstance base handlers, and its own despawn event removes it from the tracking list.
 */
using Lean.Pool;
using JALMEFEN.Math;
using JALMEFEN.Skills.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static JALMEFEN.Skills.Data.AOEData;

namespace JALMEFEN.Skills.Instances
{
    public class AOEInstance : SkillInstance
    {
        private AOEData _data;
        private List<AOE> _instances = new();

        public override void Init(Skill skill)
        {
            base.Init(skill);
            _data = skill.data as AOEData;
        }

        public override void Cast(Skill skillRefresher = null)
        {
            Clear();
            StartCoroutine(Behaviour());
        }

        private IEnumerator Behaviour()
        {
            for (int i = 0; i < _data.amount; i++)
            {
                Spawn(i);
                if (_data.delay > 0) yield return new WaitForSeconds(_data.delay);
            }
        }

        private void Spawn(int i)
        {
            var pos = Position;
            switch (_data.type)
            {
                case AOEType.Line:
                    // Line spreads spawns evenly along the vector derived from Skill.Angle + 90
                    // times range. With amount 3 the fractions are 0, 0.5 and 1, so the first AOE
                    // sits at Position and the last at the far end. A single spawn takes fraction
                    // 0, which avoids dividing by zero.
                    var range = PXMath.EulerAngleDecomposition(Skill.Angle + 90) * _data.range;
                    pos += range * (_data.amount > 1 ? (float)i / (_data.amount - 1) : 0);
                    break;
                case AOEType.Random:
                    // t and b are picked so that t² + b² ≤ 1, keeping the point inside the unit
                    // disk; scaling by range / 2 places it within a circle of diameter range
                    // around Position.
                    var t = Random.Range(-1f, 1f);
                    var b = Random.Range(-Mathf.Sqrt(1 - Mathf.Pow(t, 2)), Mathf.Sqrt(1 - Mathf.Pow(t, 2)));
                    pos += _data.range / 2 * new Vector2(t, b);
                    break;
            }
            var spawn = LeanPool.Spawn(Skill.prefab, pos, Quaternion.identity, Parent);
            var aoe = spawn.GetComponent<AOE>();
            if(Skill.aoeRotation)
                aoe.transform.eulerAngles = new Vector3(0, 0, Skill.aoeRotationAngle);
            aoe.Init(_data.startDelay, _data.duration, _data.tickRate, _data.endDelay);
            aoe.gameObject.layer = LayerMask.NameToLayer(Skill.type.ToString());
            aoe.OnHit += OnHit;
            aoe.OnDespawn += OnEndAOE;
            aoe.OnDespawn += AoeOnDespawn;
            _instances.Add(aoe);
            SetHitbox(aoe.gameObject);
        }

        private void AoeOnDespawn(AOE aoe)
        {
            _instances.Remove(aoe);
        }

        private void Clear()
        {
            // Iterates a copy because despawning can raise OnDespawn, whose AoeOnDespawn handler
            // removes entries from the list being looped.
            foreach (var aoe in _instances.ToArray())
            {
                aoe.StartCoroutine(aoe.Despawn());
            }

            _instances.Clear();
        }

        private void OnDisable()
        {
            Clear();
        }

        private void OnDestroy()
        {
            Clear();
        }
    }
}
