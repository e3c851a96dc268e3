/*
 * Launches homing projectiles. For each of amount shots, Cast's coroutine places a motionless
 * projectile on an arc around the cast point and gives it a manually pulsed RangeSensor2D on the
 * Enemy or Ally layer. It also starts a per-projectile GuideInfo coroutine. That coroutine waits
 * timeIdle seconds, pulses the sensor every frame until something is found, and then steers the
 * projectile toward the nearest hit. When the projectile despawns, its coroutine is stopped and
 * its entry removed.
 */
using System.Collections;
using System.Collections.Generic;
using JALMEFEN.Math;
using JALMEFEN.Skills.Data;
using SensorToolkit;
using UnityEngine;

namespace JALMEFEN.Skills.Instances
{
    public class GuidedInstance : SkillInstance
    {
        private GuidedData _data;

        private readonly List<GuideInfo> _childs = new();

        public override void Init(Skill skill)
        {
            base.Init(skill);
            _data = skill.data as GuidedData;
        }

        public override void Cast(Skill skillRefresher = null)
        {
            StartCoroutine(Behaviour());
        }

        private IEnumerator Behaviour()
        {
            var pos = Position;
            var baseAngle = Skill.Angle;

            for (var i = 0; i < _data.amount; i++)
            {
                var angle = i * (_data.arc / _data.amount);
                // Spreads the shots evenly and centres them on the skill angle plus angle: with
                // arc 90 and amount 3 the step is 30, so shots land at -30, 0 and +30 degrees.
                var angleOffset = baseAngle + _data.angle - (_data.arc / _data.amount) * ((_data.amount - 1) / 2f);

                var direction = PXMath.EulerAngleDecomposition(angle + angleOffset) * _data.spawnRadius;

                var projectile = Launch(pos + direction, Vector2.zero, _data.duration, 1, 0, false, 0, 1);
                var sensor = projectile.gameObject.AddComponent<RangeSensor2D>();
                sensor.SensorRange = _data.detectRange;
                sensor.DetectsOnLayers = LayerMask.GetMask(Skill.type == HitType.Enemy ? "Enemy" : "Ally");
                // In Manual mode, detections only change when Behaviour calls Pulse.
                sensor.SensorUpdateMode = RangeSensor2D.UpdateMode.Manual;
                sensor.EnableTagFilter = true;
                sensor.AllowedTags = new string[] { Skill.type == HitType.Enemy ? "Enemy" : "Player" };

                var info = new GuideInfo(projectile, sensor);
                // The handler stops this projectile's homing coroutine and drops its entry when
                // the projectile despawns.
                projectile.OnDespawn += _ =>
                {
                    StopCoroutine(info.Coroutine);
                    _childs.Remove(info);
                };

                _childs.Add(info);
                info.Coroutine = StartCoroutine(info.Behaviour(_data.timeIdle, _data.speed));

                if (_data.delay > 0) yield return new WaitForSeconds(_data.delay);
            }
        }

        /// <summary>
        /// Pairs one projectile with its sensor, its current target and the coroutine steering it.
        /// </summary>
        private class GuideInfo
        {
            public readonly Projectile Projectile;
            public readonly RangeSensor2D Sensor;

            public GameObject Target;
            public Coroutine Coroutine;


            public GuideInfo(Projectile projectile, RangeSensor2D sensor)
            {
                Projectile = projectile;
                Sensor = sensor;
            }

            public IEnumerator Behaviour(float timeIdle, float speed)
            {
                if (timeIdle > 0) yield return new WaitForSeconds(timeIdle);

                while (Projectile != null)
                {
                    // A target is kept until Unity reports it destroyed, so the projectile does
                    // not switch to nearer enemies in the meantime.
                    if (Target == null)
                    {
                        Sensor.Pulse();

                        var distanceTemp = float.MaxValue;
                        var idTemp = -1;
                        for (var i = 0; i < Sensor.DetectedObjects.Count; i++)
                        {
                            var other = Sensor.DetectedObjects[i];
                            var t = Vector3.Distance(Projectile.transform.position, other.transform.position);
                            // The strict comparison keeps the first of several equally distant
                            // objects.
                            if (!(t < distanceTemp)) continue;

                            idTemp = i;
                            distanceTemp = t;
                        }

                        // If nothing is detected, Target stays null and the projectile keeps its
                        // current velocity (zero at first) and searches again next frame.
                        if (idTemp > -1)
                            Target = Sensor.DetectedObjects[idTemp];
                    }
                    else
                    {
                        var direction = (Vector2)(Target.transform.position - Projectile.transform.position);
                        // The projectile is re-aimed each frame at the target's current position;
                        // if the two positions coincide, normalized is zero and the projectile
                        // stops.
                        Projectile.rb2d.velocity = direction.normalized * speed;
                    }

                    yield return null;
                }
            }
        }
    }
}
