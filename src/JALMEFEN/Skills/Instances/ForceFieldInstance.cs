/*
 * Spawns amount pooled force fields at the skill's Position, one every delay seconds, and tracks
 * them until they despawn. Cast despawns the previous cast's fields first, and disabling or
 * destroying this component despawns the rest. Unlike AOEInstance, no hitbox is set on the spawned
 * object; the field only receives the target layer mask and the force settings.
 */
using Lean.Pool;
using JALMEFEN.Skills.Data;
using PXForce;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace JALMEFEN.Skills.Instances
{
    public class ForceFieldInstance : SkillInstance
    {
        private ForceFieldData _data;

        private readonly List<ForceField> _instances = new();

        public override void Init(Skill skill)
        {
            base.Init(skill);
            _data = skill.data as ForceFieldData;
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
            // Position is re-read for each spawn, so if a followed point moves between delays,
            // later fields move with it.
            var pos = Position;
            var spawn = LeanPool.Spawn(Skill.prefab, pos, Quaternion.identity, Parent);
            var ff = spawn.GetComponent<ForceField>();
            ff.Init(_data.type, _data.pull, TargetLayer, _data.range, _data.startDelay, _data.duration, _data.endDelay, _data.force, _data.vortexForce);
            ff.gameObject.layer = LayerMask.NameToLayer(Skill.type.ToString());
            ff.OnDespawn += OnEndForceField;
            ff.OnDespawn += ForceFieldOnDespawn;
            _instances.Add(ff);
        }

        private void ForceFieldOnDespawn(ForceField forceField)
        {
            _instances.Remove(forceField);
        }

        private void Clear()
        {
            // Loops over a copy since a despawn can raise OnDespawn, whose ForceFieldOnDespawn
            // handler edits the list.
            foreach (var ff in _instances.ToArray())
            {
                ff.StartCoroutine(ff.Despawn());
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
