/*
 * Drives a chasing enemy that steers toward the ScarletController instance. A 0.3 s repeating
 * SmartUpdate refreshes the speed multipliers and the move direction, faces the target and
 * schedules a despawn once the enemy has been off camera long enough. FixedUpdate turns that
 * direction into a force on the Rigidbody2D, and casting, exploding, knockback and a short freeze
 * after re-enable all suspend it. Optional modes let the enemy cast skills on a timer (isMage),
 * explode near the target (isVaga) or fire a local skill. Per-activation state is reset in
 * OnEnable and OnDisable so the same object can be disabled and enabled again.
 */
using System;
using DG.Tweening;
using Dravirel.Helpers;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Math;
using JALMEFEN.Skills;
using JALMEFEN.Stats;
using TalvoNo;
using UnityEngine;

namespace GartaRel
{
    public class ScarletFollower : MonoBehaviour
    {
        /// <summary>
        /// When set, Update makes the enemy explode once it is within distanceToExplode of the
        /// target.
        /// </summary>
        [Header("Vagalume")] public bool isVaga;
        public Animator animation;
        
        /// <summary>
        /// Base chase speed and steering strength. CalculateSpeedVariation adds a random offset to
        /// both on Start and on every OnEnable, so the offsets build up across re-enables.
        /// </summary>
        public float speed = 2f;
        public float force = 2f;

        /// <summary>
        /// Despawn tuning. SmartUpdate ignores visibility until
        /// timeToStartExecutingDespawnLogicAfterSpawn has passed since spawn or enable. After that,
        /// an enemy off camera for timeOffCameraToDespawn seconds is despawned only if it is at
        /// least minimumDistanceToDespawn units from the target.
        /// </summary>
        public float timeOffCameraToDespawn = 2f;
        public float timeToStartExecutingDespawnLogicAfterSpawn = 3f;
        public float minimumDistanceToDespawn = 15f;
        private PXTimer _timerToStartCheckForDistance = new PXTimer();

        /// <summary>
        /// Fixed gain in FixedUpdate's force formula, multiplied together with force and
        /// Time.fixedDeltaTime.
        /// </summary>
        private const float ForcePower = 10;

        public bool IsFacingRight = true;
        public bool canFlip = true;

        public Rigidbody2D rigidbody;
        /// <summary>
        /// True while the short timer started in OnEnable is still running. FixedUpdate holds the
        /// velocity at zero during that time.
        /// </summary>
        bool _safeFreeze => _safeFreezeClock.IsRunning;
        public bool hasSpeed;
        public bool onCamera;
        
        /// <summary>
        /// Both curves map distance to the target onto a percentage that SmartUpdate divides by
        /// 100. The default flat value of 100 over 0 to 30 units gives a factor of 1.
        /// </summary>
        [Header("Curves")]
        public AnimationCurve distanceVelocityCurve = new AnimationCurve(
            new Keyframe(0, 100), 
            new Keyframe(30, 100));
        public AnimationCurve distanceForceCurve = new AnimationCurve(
            new Keyframe(0, 100), 
            new Keyframe(30, 100));

        private Vector2 direction;
        /// <summary>
        /// Keeps SmartUpdate from queuing OnOffCamera again while one is already pending.
        /// OnOffCamera clears it, so a call that does not despawn lets SmartUpdate schedule the
        /// next check.
        /// </summary>
        private bool despawnInvokeScheduled = false;

        private AlmeTro.Talents.Enemy _enemy;
        private AlmeTro.RPG.Knockback _knockback;
        public SpriteRenderer spriteRenderer;
        private Stats _stats;

        /// <summary>
        /// Cached factors refreshed by SmartUpdate and read by FixedUpdate. A MoveSpeed stat of 100
        /// gives 1.
        /// </summary>
        public float MoveSpeedMultiplier;
        public float VelocityByDistance;
        public float ForceByDistance;
        
        private Camera _mainCamera;

        /// <summary>
        /// Caches components, and then creates the skill instances and makes this enemy their
        /// owner. OnEnable runs before Start on the first activation, so on that pass _knockback is
        /// still null and the freeze is skipped.
        /// </summary>
        void Start()
        {
            _mainCamera = Camera.main;
            _enemy = GetComponent<AlmeTro.Talents.Enemy>();
            _stats = GetComponent<Stats>();
            rigidbody = GetComponent<Rigidbody2D>();
            _knockback = GetComponent<AlmeTro.RPG.Knockback>();
            _health = GetComponent<AlmeTro.RPG.Health>();
            MoveSpeedMultiplier = _stats.GetFloatStat("MoveSpeed").Current / 100;
            
            CreateCheckDistanceTimer();
            CalculateSpeedVariation();
            
            // In vaga mode, skillPrefab is instantiated without a null check. If isMage is also
            // set, a second instance replaces skill.
            if(isVaga)
            {
                GameObject go = Instantiate(skillPrefab);
                skill = go.GetComponent<Skill>();

                if (skill != null)
                {
                    skill.owner = gameObject;
                }
            }

            if (isMage && skillPrefab != null)
            {
                GameObject go = Instantiate(skillPrefab);
                skill = go.GetComponent<Skill>();

                if (skill != null)
                {
                    skill.owner = gameObject;
                }
            }
            
            if (localSkillPrefab != null)
            {
                GameObject go = Instantiate(localSkillPrefab);
                localSkill = go.GetComponent<Skill>();

                if (localSkill != null)
                {
                    localSkill.owner = gameObject;
                }
            }
        }
        
        public Skill skill;
        public Skill localSkill;
        public GameObject skillPrefab;
        
        public GameObject localSkillPrefab;
        
        private AlmeTro.RPG.Health _health;
        public string AttackParameter = "Cast";
        
        [Header("Is Mage")]
        public bool isMage;
        public Transform castPoint;
        public bool isProjectile;
        public float cooldown;
        public bool casting;
        public float timeCasting = 1;

        /// <summary>
        /// Called repeatedly every cooldown seconds in mage mode. The main skill fires only within
        /// 15 units of the target. It sets casting, which freezes movement in FixedUpdate until
        /// ExitCast runs timeCasting seconds later. The local skill fires on every call, whatever
        /// the distance.
        /// </summary>
        void Cast()
        {
            if (skill != null && Vector2.Distance(transform.position, ScarletController.Instance.transform.position) <= 15)
            {
                casting = true;
                if (animation != null)
                {
                    animation.SetBool(AttackParameter, true);
                }

                // Cancelling first makes a new cast extend the casting window rather than letting
                // an earlier ExitCast end it early.
                CancelInvoke("ExitCast");
                Invoke("ExitCast", timeCasting);
                if (isProjectile)
                {
                    Vector3 look = (ScarletController.Instance.transform.position - transform.position).normalized;
                    
                    // Projectiles are aimed along the normalized vector toward the target, and
                    // spawn from castPoint or from the enemy itself when castPoint is unset.
                    skill.Launch(look, PXMath.AngleFromCoordinate(look.x, look.y), castPoint == null ? transform : castPoint,
                        castPoint == null ? transform.position : castPoint.position);
                }
                else
                {
                    // Non-projectile skills are placed directly at the target's current position.
                    skill.Launch(Vector2.zero, 0, null, ScarletController.Instance.transform.position);
                }
            }

            if (localSkill != null)
            {
                localSkill.Launch(Vector2.zero, 0, localSkillPoint, localSkillPoint.position);
            }
        }

        public Transform localSkillPoint;
        
        void ExitCast()
        {
            if (animation != null)
            {
                animation.SetBool(AttackParameter, false);
            }

            casting = false;
        }

        /// <summary>
        /// Runs timeOffCameraToDespawn seconds after the enemy leaves the camera. It despawns only
        /// when the enemy is far enough from the target. Otherwise it only clears the pending flag,
        /// so the next SmartUpdate schedules another check if the enemy is still off camera.
        /// </summary>
        void OnOffCamera()
        {
            despawnInvokeScheduled = false;
            
            var distance = Vector2.Distance(transform.position, ScarletController.Instance.transform.position);
            if (distance >= minimumDistanceToDespawn)
            {
                _enemy.UnloadAndDespawn();
            }
        }

        private float _safeFreezeTime = 0.04f;
        PXTimer _safeFreezeClock = new PXTimer();
        /// <summary>
        /// Resets per-activation state. It freezes movement for 0.04 s and pauses knockback,
        /// disables the tentacle hitbox, clears the explode and cast animator flags, restarts the
        /// cast loop in mage mode and the 0.3 s SmartUpdate loop, and restarts the spawn grace
        /// timer.
        /// </summary>
        void OnEnable()
        {
            
            try
            {

                if (_knockback != null)
                {
                    _safeFreezeClock.StartTimer(_safeFreezeTime);
                    _knockback.PauseKnockback();
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
            
            try
            {
                if (tentacleHitbox != null)
                {
                    tentacleHitbox.DisableCollider();   
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }

            if (isVaga)
            {
                if (animation != null)
                { 
                    animation.SetBool("Explode", false);
                }
            }
            
            if (isMage)
            {
                if (animation != null)
                { 
                    animation.SetBool(AttackParameter, false);
                }

                casting = false;
                
                CancelInvoke("Cast");
                InvokeRepeating("Cast", cooldown, cooldown);
            }

            vagaDead = false;
            CreateCheckDistanceTimer();
            CalculateSpeedVariation();
            // Cancelling before InvokeRepeating keeps a second enable from running two SmartUpdate
            // loops at once.
            CancelInvoke("SmartUpdate");
            InvokeRepeating("SmartUpdate", 0.3f, 0.3f);
        }

        void OnDisable()
        {
            try
            {

            if (tentacleHitbox != null)
            {
                tentacleHitbox.DisableCollider();   
            }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
            
            vagaDead = false;
            CancelInvoke("SmartUpdate");
        }

        /// <summary>
        /// Does the slower, periodic work. It refreshes the stat and distance factors first, so
        /// that FixedUpdate has current values even during knockback. It then returns early during
        /// knockback, and otherwise updates visibility-based despawn scheduling and the chase
        /// direction.
        /// </summary>
        private void SmartUpdate()
        {
            MoveSpeedMultiplier = _stats.GetFloatStat("MoveSpeed").Current / 100;
            // Example: with the default curves at any distance from 0 to 30, Evaluate returns 100,
            // so the factor is 1.
            VelocityByDistance = distanceVelocityCurve.Evaluate(Vector2.Distance(transform.position, ScarletController.Instance.transform.position) ) / 100;
            ForceByDistance = distanceForceCurve.Evaluate(Vector2.Distance(transform.position, ScarletController.Instance.transform.position) ) / 100;
            
            if (_knockback != null)
            {
                if (_knockback.knockbacking)
                {
                    return;
                }
            }
            if (!_timerToStartCheckForDistance.IsRunning)
            {
                bool cameraResult = IsVisibleToCamera();
                // Only a change in visibility schedules or cancels the despawn check. Coming back
                // on camera cancels a pending OnOffCamera.
                if (onCamera != cameraResult)
                {
                    onCamera = cameraResult;
                    if (!onCamera)
                    {
                        despawnInvokeScheduled = true;
                        CancelInvoke("OnOffCamera");  
                        Invoke("OnOffCamera", timeOffCameraToDespawn);
                    }
                    else
                    {
                        despawnInvokeScheduled = false;
                        CancelInvoke("OnOffCamera");  
                    }
                }

                // Catches the enemy that is still off camera after OnOffCamera ran without
                // despawning, and queues another check.
                if (!onCamera && !despawnInvokeScheduled)
                {
                    despawnInvokeScheduled = true;

                    CancelInvoke("OnOffCamera");  
                    Invoke("OnOffCamera", timeOffCameraToDespawn);
                }
            }
                    
            var look = ((Vector2)(ScarletController.Instance.transform.position - transform.position)).normalized;
            MoveTo(look);

            // A look.x of exactly 0 counts as left.
            if (look.x > 0)
            {
                Face(FacingDirections.Right);
            }
            else
            {
                Face(FacingDirections.Left);
            }
        }

        public void FaceTarget()
        {
            if (ScarletController.Instance == null)
            {
                return;
            }
            var look = ((Vector2)(ScarletController.Instance.transform.position - transform.position)).normalized;

            if (look.x > 0)
            {
                Face(FacingDirections.Right);
            }
            else
            {
                Face(FacingDirections.Left);
            }
        }
        
        

        /// <summary>
        /// Visible means the position's viewport x and y both lie in the range 0 to 1. The depth
        /// component is not checked.
        /// </summary>
        public bool IsVisibleToCamera()
        {
            var viewportPos = _mainCamera.WorldToViewportPoint(transform.position);
            return viewportPos.x >= 0 && viewportPos.y >= 0 && viewportPos.x <= 1 && viewportPos.y <= 1;
        }

        private void CreateCheckDistanceTimer()
        {
            _timerToStartCheckForDistance.StartTimer(timeToStartExecutingDespawnLogicAfterSpawn);
        }

        private void CalculateSpeedVariation()
        {
            // Example: speed 2 gives a variation of about 0.057, so speed moves within about 1.943
            // to 2.057 on this call.
            var speedVariation = speed / 35;
            speed += PXDice.Range(-speedVariation, speedVariation);

            var forceVariation = force / 35;
            force += PXDice.Range(-forceVariation, forceVariation);
        }

        /// <summary>
        /// Only stores the direction. FixedUpdate applies it on the next physics step.
        /// </summary>
        public void MoveTo(Vector2 direction)
        {
            this.direction = direction;
        }

        public void Stop()
        {
            MoveTo(Vector2.zero);
        }

        /// <summary>
        /// In vaga mode, reaching distanceToExplode starts the explode animation, launches the
        /// skill at the enemy's own position and sets vagaDead. vagaDead stops movement and blocks
        /// a second trigger. Explode then runs after delayToExplode. hasSpeed requires animation to
        /// be assigned.
        /// </summary>
        private void Update()
        {
            if (isVaga)
            {
                if (!vagaDead)
                {
                    if (Vector2.Distance(transform.position, ScarletController.Instance.transform.position) <=
                        distanceToExplode)
                    {
                        if (animation != null)
                        {
                            animation.SetBool("Explode", true);
                        }
                        vagaDead = true;
                        if (skill != null)
                        {
                            skill.Launch(Vector2.zero, 0, transform, transform.position);
                        }
                        
                        CancelInvoke("Explode");
                        Invoke("Explode", delayToExplode);
                    }
                }
            }

            if (hasSpeed)
            {
                animation.SetFloat("Speed", rigidbody.velocity.magnitude);
            }
        }

        /// <summary>
        /// Ends the explode animation and kills the enemy through Health 0.25 s later.
        /// </summary>
        private void Explode()
        {
            if (animation != null)
            {
                animation.SetBool("Explode", false);
            }
            
            Invoke("DIE", 0.25f);
        }

        private void DIE()
        {
            _health.Kill();
        }

        /// <summary>
        /// Order matters: knockback leaves the rigidbody alone entirely, while casting, exploding,
        /// the post-enable freeze and a near-zero MoveSpeed each pin the velocity to zero before
        /// any steering.
        /// </summary>
        private void FixedUpdate()
        {

            if (_knockback != null)
            {
                if (_knockback.knockbacking)
                {
                    return;
                }
            }

            if (casting || vagaDead)
            {
                rigidbody.velocity = Vector2.zero;
                return;
            }
            
            if (_safeFreeze)
            {
                rigidbody.velocity = Vector2.zero;
                return;
            }
            
            if (MoveSpeedMultiplier < 0.01)
            {
                rigidbody.velocity = Vector2.zero;
                return;
            }
            
            // Proportional steering. The force is (target velocity minus current velocity) times a
            // gain. Example: direction (1,0), speed 2, all factors 1 and velocity 0 give a target
            // of (2,0). The gain is 2·10·0.02 = 0.4, so the force is (0.8,0), and it shrinks as
            // the velocity nears the target.
            Vector3 forceVector = (Vector3) (((direction * speed * MoveSpeedMultiplier * VelocityByDistance) -
                                        rigidbody.velocity) *
                                       ((force * MoveSpeedMultiplier * ForceByDistance) * ForcePower * Time.fixedDeltaTime));

            rigidbody.AddForce(forceVector);
        }

        /// <summary>
        /// Any direction other than Right is treated as left. It flips only when the requested side
        /// differs from the current one.
        /// </summary>
        public virtual void Face(FacingDirections facingDirection)
        {
            if (!canFlip)
            {
                return;
            }
            
            if (facingDirection != FacingDirections.Right)
            {
                if (IsFacingRight)
                {
                    Flip();
                }
            }
            else
            {
                if (!IsFacingRight)
                {
                    Flip();
                }
            }
        }

        public virtual void Flip()
        {
            if (!canFlip)
            {
                return;
            }
            
            IsFacingRight = !IsFacingRight;

            // flipX is true exactly when facing right.
            spriteRenderer.flipX = IsFacingRight;
        }

        public Hitbox tentacleHitbox;
        
        public bool isOctopus;
        /// <summary>
        /// Set when the explosion starts. It is cleared on enable and disable so a reused enemy can
        /// explode again.
        /// </summary>
        bool vagaDead;
        public float distanceToExplode = 2f;
        public float delayToExplode = 1f;
    }
}
