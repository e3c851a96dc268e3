/*
 * Fires homing projectiles that jump from target to target. Behaviour launches amount projectiles,
 * gives each a manually pulsed RangeSensor2D and wraps it in a ChainProjectile. FixedUpdate then
 * asks each wrapper whose timer has stopped to pick a target and steer toward it. Each hit records
 * the target, drops it and restarts the delay timer, so the next search prefers a different nearby
 * object. A wrapper leaves the list when its projectile despawns.
 */
using Lean.Pool;
using Dravirel.Helpers;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Skills.Data;
using SensorToolkit;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static JALMEFEN.Skills.Instances.ChainInstance;

namespace JALMEFEN.Skills.Instances
{
    public class ChainInstance : SkillInstance
    {
        public class ChainProjectile
        {
            public Projectile Current;
            private GameObject _target;
            private readonly RangeSensor2D _sensor;
            private readonly ChainData _data;
            /// <summary>
            /// Public so FixedUpdate can skip steering while it runs; it is started at creation and
            /// after every hit when delayToTarget is positive.
            /// </summary>
            public PXTimer Timer = new();
            private bool HasTarget => _target != null;
            public event Action<ChainProjectile> OnDespawn;

            /// <summary>
            /// Represent a part of a chain
            /// </summary>
            public ChainProjectile(Projectile current, RangeSensor2D sensor, ChainData data)
            {
                this.Current = current;
                this._sensor = sensor;
                this._data = data;
                if (_data.delayToTarget > 0)
                {
                    Timer.StartTimer(_data.delayToTarget);
                }
                Current.OnDespawn += (a) => { OnDespawn?.Invoke(this); };
                Current.OnHit += OnHit;
            }

            /// <summary>
            /// Objects already struck, which the nearest-target search excludes; entries may
            /// repeat, which Contains tolerates.
            /// </summary>
            private List<GameObject> _hit = new();

            public void SearchTarget()
            {
                // An active current target is kept, so the sensor is pulsed only when there is no
                // target or it was deactivated.
                if (HasTarget && _target.activeInHierarchy)
                {
                    return;
                }

                _sensor.Pulse();
                var distanceMax = float.MaxValue;
                var index = -1;
                // Picks the nearest detected object not yet hit, storing its index in
                // DetectedObjects rather than in the filtered list.
                foreach (var obj in _sensor.DetectedObjects.FindAll(t => !_hit.Contains(t)))
                {
                    var dist = Vector3.Distance(Current.transform.position, obj.transform.position);
                    if (dist < distanceMax)
                    {
                        index = _sensor.DetectedObjects.IndexOf(obj);
                        distanceMax = dist;
                    }
                }

                if (index > -1)
                {
                    _target = _sensor.DetectedObjects[index];
                    return;
                }

                // When every detected object is already hit, canHitAgain falls back to the nearest
                // one regardless. Otherwise _target stays null and Follow leaves the velocity
                // unchanged.
                if (_data.canHitAgain)
                {
                    var objects = _sensor.DetectedObjects.OrderBy(p => Vector3.Distance(Current.transform.position, p.transform.position)).ToList();
                    if (objects.Count > 0) _target = objects[0];
                }
            }

            public void Follow()
            {
                if (!HasTarget)
                {
                    return;
                }

                Vector2 dir = _target.transform.position - Current.transform.position;
                Current.rb2d.velocity = dir.normalized * _data.speed;
            }

            private void OnHit(Hurtbox target, Hitbox sender)
            {
                _hit.Add(target.gameObject);
                _target = null;
                _sensor.Pulse();
                // When canHitAgain is set and nothing unhit remains in range, the history resets.
                // The next line re-adds the object just struck, so the next search still avoids
                // bouncing straight back to it.
                if (_sensor.DetectedObjects.FindAll(t => !_hit.Contains(t)).Count == 0 && _data.canHitAgain)
                {
                    _hit.Clear();
                }
                _hit.Add(target.gameObject);
                if (_data.delayToTarget > 0)
                {
                    Timer.StartTimer(_data.delayToTarget);
                }
            }
        }

        private ChainData _data;
        private List<ChainProjectile> instances = new();
        public override void Init(Skill skill)
        {
            base.Init(skill);
            _data = skill.data as ChainData;
        }

        public override void Cast(Skill skillRefresher = null)
        {
            StartCoroutine(Behaviour());
        }

        private IEnumerator Behaviour()
        {
            var mockupX = new Vector3(0.1f, 0);
            var mockupY = new Vector3(0, 0.1f);
            for (int i = 0; i < _data.amount; i++)
            {
                // Spreads the shots by adding an offset of 0.1 per step across the aim: along y
                // when Direction.x > Direction.y, else along x. With amount 3, i - Floor(1.5)
                // gives -1, 0 and 1, so the middle shot flies along Direction. maxChain becomes
                // the projectile's collision limit.
                var proj = Launch(Position, _data.speed * (Skill.Direction + (i - Mathf.Floor(_data.amount / 2f)) * (Skill.Direction.x > Skill.Direction.y ? mockupY : mockupX)).normalized, _data.duration, _data.maxChain, 0f, false, 0f, 1f, null);

                var sensor = proj.gameObject.AddComponent<RangeSensor2D>();
                // Enemy skills search the Enemy layer and tag; any other type searches the Ally
                // layer but the Player tag.
                sensor.DetectsOnLayers = LayerMask.GetMask(Skill.type == HitType.Enemy ? "Enemy" : "Ally");
                // Manual mode means detection refreshes only when SearchTarget or OnHit call
                // Pulse.
                sensor.SensorUpdateMode = RangeSensor2D.UpdateMode.Manual;
                sensor.SensorRange = _data.detectRange;
                sensor.EnableTagFilter = true;
                sensor.AllowedTags = new string[] { Skill.type == HitType.Enemy ? "Enemy" : "Player" };
                var el = new ChainProjectile(proj, sensor, _data);
                instances.Add(el);
                el.OnDespawn += OnDespawn;
                if (_data.delay > 0) yield return new WaitForSeconds(_data.delay);
            }
        }

        private void FixedUpdate()
        {
            foreach (var i in instances)
            {
                if (i.Timer.IsRunning) continue;
                i.SearchTarget();
                i.Follow();
            }
        }

        private void OnDespawn(ChainProjectile obj)
        {
            instances.Remove(obj);
        }
    }
}
