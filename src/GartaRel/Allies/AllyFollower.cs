/*
 * Moves an ally each frame by writing its Rigidbody2D velocity toward a target. In battle mode it
 * picks that target itself: the hero once the ally strays past targetMaxDistance, otherwise the
 * hero's closest enemy, with a teleport back near the hero beyond twice that range. With
 * UseSensors on, ray sensors bend the heading away from hits and along clear rays before the
 * direct pull is added. Awake fetches the Ally that Start and Update rely on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravirel.Helpers;
using JALMEFEN.Math;
using JALMEFEN.Stats;
using SensorToolkit;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel.Allies
{
    public class AllyFollower:MonoBehaviour
    {
        [SerializeField] private List<RaySensor2D> sensors = new List<RaySensor2D>();
        public float targetMaxDistance = 15;
        public float targetMinDistance = 2;
        [SerializeField] private float targetDirectionWeight = 1;
        [SerializeField] private float freePathDirectionWeight = 1;
        [SerializeField] private float collisionDistanceWeight = 1;
        [SerializeField]
        public bool moveMode = true;
        [SerializeField]
        public bool battleMode = true;

        public GameObject sensorContainer;
        [SerializeField]
        public Transform target;
        private Ally _ally;
        private FloatStat _allyMoveSpeed;
        private float _heroDistance;

        public bool UseSensors { get; set; }
        /// <summary>
        /// An existing but inactive target counts as none, so battle mode can pick a new enemy in
        /// its place.
        /// </summary>
        public bool HasTarget => target != null && target.gameObject.activeInHierarchy;

        private float TargetDistance => Vector3.Distance(transform.position, target.position);
        
        public bool TargetIsHero => target == _ally.hero.transform;

        private float MoveSpeed => _ally.stats.GetFloatStat("MoveSpeed").Current / 100f;
        
        /// <summary>
        /// Current over base MoveSpeed, e.g. 110 / 100 gives 1.1; only scales the animator value.
        /// </summary>
        private float MoveSpeedMultiplier => _ally.stats.GetFloatStat("MoveSpeed").Current / _ally.stats.GetFloatStat("MoveSpeed").Base;
        
        private static readonly int Speed = Animator.StringToHash("Speed");

        private void Awake()
        {
            _ally = GetComponent<Ally>();
        }

        private void Start()
        {
            _ally.hero = Hero.Instance;
            _allyMoveSpeed = _ally.stats.GetFloatStat("MoveSpeed");
            // Adds a random 0 to 5 FlatPercentage modifier to MoveSpeed once per ally, so allies
            // sharing a base stat end up with slightly different speeds.
            _allyMoveSpeed.AddModifier(new AttributeModifier(PXDice.Range(0f, 5f), "random-variation", 0, AttributeType.FlatPercentage));
        }

        private void Update()
        {
            // Normalized velocity has magnitude 1 while moving and 0 at rest, so Speed is either 0
            // or the multiplier.
            _ally.animator.SetFloat(Speed, _ally.rb2d.velocity.normalized.magnitude * MoveSpeedMultiplier);
            // Keeps the previous facing when horizontal velocity is exactly zero.
            _ally.spriteRenderer.flipX = _ally.rb2d.velocity.x == 0 ? _ally.spriteRenderer.flipX : _ally.rb2d.velocity.x > 0;
            if (!moveMode)
            {
                _ally.rb2d.velocity = Vector2.zero;
                return;
            }

            if (battleMode)
            {
                _heroDistance = Vector3.Distance(transform.position, _ally.hero.transform.position);
                // With targetMaxDistance 15 the ally teleports once past 30 units, landing 3 to 5
                // units from the hero; the distance is recomputed so the checks below use the new
                // spot.
                if (_heroDistance > targetMaxDistance*2)
                {
                    transform.position = _ally.hero.transform.position + PXMath.RandomTorusPoint(3, 5);
                    _heroDistance = Vector3.Distance(transform.position, _ally.hero.transform.position);
                    _ally.feedbacker.Play("teleport");
                }
                
                if (_heroDistance > targetMaxDistance)
                {
                    target = _ally.hero.transform;
                }
                else if (!HasTarget || TargetIsHero)
                {
                    GameObject enemy = _ally.hero.closestEnemy;
                    if (enemy != null)
                    {
                        target = enemy.transform;
                    }
                }
            }

            // Stops when there is nothing to follow, the target is within targetMinDistance, or
            // the ally is attacking.
            if (!HasTarget || TargetDistance <= targetMinDistance || _ally.attacking)
            {
                _ally.rb2d.velocity = Vector2.zero;
                return;
            }
            
            Vector2 position = transform.position;
            Vector2 newDirection = Vector2.zero;
            Vector2 directionToTarget = ((Vector2) target.position - position).normalized;
            if (UseSensors)
            {
                foreach (RaySensor2D sensor in sensors.Where(s=>s.gameObject.activeInHierarchy))
                {
                    sensor.Pulse();
                    float sensorAngle = PXMath.VectorToEulerAngle(sensor.Direction);
                    float targetAngle = PXMath.VectorToEulerAngle(directionToTarget);
                    Vector2 sensorDirection = new Vector2(
                        Mathf.Cos(sensorAngle * Mathf.Deg2Rad),
                        Mathf.Sin(sensorAngle * Mathf.Deg2Rad)
                    );

                    if (sensor.DetectedObjects.Count > 0)
                    {
                        float MaxDistanceWeight = 1;
                        // Hit closeness from 0 to 1: a hit 3 units away on a 6-unit ray gives 0.5,
                        // raised to collisionDistanceWeight and subtracted along the ray, so
                        // nearer obstacles push harder.
                        var percentualDistance = MaxDistanceWeight
                                                 - (sensor.SingleHit.point - position).magnitude /
                                                 sensor.Length;
                        newDirection -= sensorDirection * Mathf.Pow(percentualDistance, collisionDistanceWeight);
                    }
                    else
                    {
                        // Angles over 180 are reflected, so 270 becomes 90; with sensor 90 and
                        // target 0 the score is (360 - 90) / 360 = 0.75, weighting the pull along
                        // that clear ray.
                        if (sensorAngle > 180) sensorAngle = 180 - (sensorAngle - 180);
                        if (targetAngle > 180) targetAngle = 180 - (targetAngle - 180);
                        float approximation = (360 - Mathf.Abs(sensorAngle - targetAngle)) / 360;
                        newDirection += sensorDirection * Mathf.Pow(approximation, freePathDirectionWeight);
                    }
                }
            }

            // The sum is normalized so only its direction counts; speed is Current MoveSpeed
            // divided by 100.
            newDirection += directionToTarget * targetDirectionWeight;
            _ally.rb2d.velocity = newDirection.normalized *  (_ally.stats.GetFloatStat("MoveSpeed").Current / 100f);
        }

        private void OnDisable()
        {
            _ally.rb2d.velocity = Vector2.zero;
            _ally.animator.SetFloat(Speed, 0);
        }
    }
}
