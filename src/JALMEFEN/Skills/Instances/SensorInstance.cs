/*
 * Strikes nearby targets directly without spawning projectiles. Init configures the Hitbox on this
 * GameObject from the skill, adding a HitboxImpact when the skill has an impact. It also places a
 * RangeSensor2D under the owner. Update ranks the detected objects that have a TOSRpg by distance
 * to the owner. Cast, if anything is detected, runs a coroutine that hits up to maxHits times
 * through the Hitbox, nearest first, with hitDelay seconds between hits.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dravirel.Helpers;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Skills.Data;
using SensorToolkit;
using AlmeTro.RPG;
using UnityEngine;

namespace JALMEFEN.Skills.Instances
{
    public class SensorInstance : SkillInstance
    {
        private SensorData _data;

        private RangeSensor2D _sensor;
        private Hitbox _hitbox;

        private bool _isActive;

        private List<GameObject> _targetCache = new();

        public override void Init(Skill skill)
        {
            base.Init(skill);

            _data = skill.data as SensorData;

            _hitbox = GetComponent<Hitbox>();

            _hitbox.alias = Skill.id;
            _hitbox.baseDamage = Skill.damage;
            _hitbox.element = Skill.element;
            _hitbox.Owner = Skill.owner;

            if (Skill.hitFeedback.impact != null)
            {
                var trigger = GetComponent<HitboxImpact>();
                if (trigger == null)
                    trigger = gameObject.AddComponent<HitboxImpact>();
                trigger.impact = Skill.hitFeedback.impact;
            }

            var go = new GameObject();

            go.AddComponent<RangeSensor2D>();
            // The copy is parented to the owner so the sensor follows it; range and layers are set
            // on this copy.
            _sensor = Instantiate(go, Skill.owner.transform).GetComponent<RangeSensor2D>();

            _sensor.SensorRange = _data.range;
            _sensor.DetectsOnLayers = LayerMask.GetMask(Skill.type == HitType.Enemy ? "Enemy" : "Ally");
        }

        public override void Cast(Skill skillRefresher = null)
        {
            if (_sensor.DetectedObjects.Count <= 0) return;
            StartCoroutine(Behaviour());
        }

        private void Update()
        {
            if (!_sensor || _sensor.DetectedObjects.Count <= 0)
                return;

            // The list is rebuilt every frame, nearest to the owner first; since this keeps
            // running during Behaviour, targets can change between hits.
            _targetCache =
                _sensor.DetectedObjects
                    .Where(g => g.GetComponent<TOSRpg>())
                    .OrderBy(m =>
                        Vector2.Distance(m.transform.position, Skill.owner.transform.position))
                    .ToList();
        }

        private IEnumerator Behaviour()
        {
            _isActive = true;

            for (var i = 0; i < _data.maxHits; i++)
            {
                if (_targetCache.Count == 0)
                    break;

                // Once the ranked targets run out, extra hits go to targets picked by
                // PXDice.Range: with maxHits 5 and 2 targets, the nearest and second nearest are
                // hit, then three picks follow.
                if (i >= _targetCache.Count)
                {
                    var hurtbox = _targetCache[PXDice.Range(0, _targetCache.Count)].GetComponent<Hurtbox>();
                    _hitbox.HitHurtbox(hurtbox);
                    OnHit(hurtbox, _hitbox);
                }
                else
                {
                    var hurtbox = _targetCache[i].GetComponent<Hurtbox>();
                    _hitbox.HitHurtbox(hurtbox);
                    OnHit(hurtbox, _hitbox);
                }

                if (_data.hitDelay > 0)
                    yield return new WaitForSeconds(_data.hitDelay);
            }

            _isActive = false;
        }

        private void OnDestroy()
        {
            StopCoroutine(Behaviour());
            // Removes the sensor component from the object under the owner.
            Destroy(_sensor);
        }
    }
}
