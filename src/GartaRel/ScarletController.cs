/*
 * Player character controller: Update reads move, look and fire input, runs attacks and the
 * ultimate and picks walk or idle animations, while FixedUpdate turns the same state into
 * Rigidbody2D velocity and a smoothed camera follow. Dashes start from input callbacks and end
 * through a timed Invoke, and with HasBatMode a dash ends in a timed bat form that raises
 * MoveSpeed through a stat modifier. The flags _dashing, _attacking and _lockMovement, together
 * with CastingUlt, are shared by these paths and decide which step may run. Death stops input
 * handling and opens the results screen after a short delay.
 */
using DG.Tweening;
using MoreMountains.Feedbacks;
using JALMEFEN.Input;
using JALMEFEN.SpacialOrientation;
using JALMEFEN.Stats;
using System.Collections;
using System.Collections.Generic;
using Dravirel.Helpers;
using AlmeTro.Movement;
using AlmeTro.RPG;
using UnityEngine;
using JALMEFEN.UI;
using com.ootii.Messages;
using TalvoNo;
using JALMEFEN.Settings;
using UnityEngine.InputSystem;
using Lean.Pool;
using JALMEFEN.Animation;
using AlmeTro;
using AlmeTro.ActionPipelineActions;
using JALMEFEN.ActionPipelineSystem;
using AlmeTro.Talents;
using AlmeTro.UI;

namespace GartaRel
{
    public class ScarletController : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; any later instance destroys its GameObject.
        /// </summary>
        public static ScarletController Instance;
        
        public PXAnimator heroAnimator;
        public PXAnimator shadowAnimator;
        public PXAnimator legsAnimator;
        
        public string walkAnimation, idleAnimation, attackAnimation, dashAnimation;
        public event OnDashDelegate OnPreDash;
        public float dashSpeedMultiplier = 1.4f;
        public float dashCooldown = 1f;
        public float timeDashing = 0.3f;
        public Transform cameraRig;
        public float cameraSmoothFactor;
        public List<Transform> flippers = new List<Transform>();
        public float attackCooldown = 2f;
        /// <summary>
        /// Attack cooldown, restarted by AttackLogic with a length shortened by the AttackSpeed
        /// stat.
        /// </summary>
        public readonly PXTimer AttackTimer = new PXTimer();
        public float deadZone = 0.325f;
        
        public MMFeedbacks deathFeedback;
        public string deathAnimation;
        
        private const float TimeToLoadGameOverScreen = 0.8f;
        /// <summary>
        /// Last horizontal aim component, reused when auto-aim has no target.
        /// </summary>
        private float _lastDirectionDelta;

        public float timeOnPreUltimateAnimation = 0.3f;
        public float timeCastingUltimateSkill = 0.5f;
        public float timeLeavingUltimateState = 0.5f;
        public AnimationCurve dashForce;
        public MMFeedbacks dashFeedback;
        
        public SpriteRenderer legMimic;

        public SpacialOrientation cursor;

        private TargetSystem _targetSystem;
        private SuperSpriteTrail _trail;
        private Rigidbody2D _rb2d;
        private Health _health;
        private Stats _stats;

        /// <summary>
        /// Percentage added to the dash force curve value in FixedUpdate.
        /// </summary>
        public float DashBonus { get; set; }
        public bool HasBatMode { get; set; }
        public bool IsInBatMode { get; private set; }
        public FloatStat TimeInBatForm { get; private set; }
        public FloatStat BatSpeedBonus { get; private set; }

        private bool _fastAiming;
        public bool AutoAim
        {
            // On keyboard and mouse the autoAim setting decides; on a gamepad or joystick auto-aim
            // holds unless the look stick is pushed past deadZone.
            get => !IsController ? SettingsController.Data.autoAim == 1 : !_fastAiming;
        }
        private static bool IsController
        {
            get
            {
                var t = PXInputManager.PlayerInput.currentControlScheme;
                return t == "Gamepad" || t == "Joystick";
            }
        }
        private static bool AutoAttack => SettingsController.Data.autoAttack == 1;

        public float ultimateCastFreeze = 0f;
        public float ultimateSlowDuration = 0f;

        public bool CastingUlt { get; private set; }

        /// <summary>
        /// Any of these stops FixedUpdate from applying walking velocity.
        /// </summary>
        private bool MovementRestricted => _dashing || _lockMovement || CastingUlt;

        private GameObject _ultFxInstance;
        
        private Vector2 _dashDirection;
        private float _startTime;
        private bool _dashing;
        private bool _attacking;
        private bool _lockMovement;

        private float AttackSpeed
        {
            // The stat is a percentage, so a value of 25 becomes 0.25.
            get => _stats.GetFloatStat("AttackSpeed").Current / 100f;
        }

        private float Speed => _stats.GetFloatStat("MoveSpeed").Current;

        public TalentActionHandler TalentActionHandler { get; private set; }
        public Vector2 MovementVector { get; private set; }

        private readonly PXTimer _dashCooldown = new PXTimer();
        
        public bool IsFacingRight { get; private set; }
        
        public bool IsMoving { get; private set; }
        
        private static PXSpacialOrientation Input => PXInputManager.Input;

        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;

            _attacking = false;
            
            BatSpeedBonus = new FloatStat("SpeedPercentageBonus", 0f, 0f, 999f);
            TimeInBatForm = new FloatStat("TimeInBatForm", 0f, 0f, 999f);

            _stats = GetComponent<Stats>();
            _targetSystem = GetComponent<TargetSystem>();
            _rb2d = GetComponent<Rigidbody2D>();
            _trail = GetComponent<SuperSpriteTrail>();
            _health = GetComponent<Health>();

            TalentActionHandler = new TalentActionHandler("hero", "hero");

            heroAnimator.Init();
            // Clearing _attacking when the attack clip ends lets Update return to walk and idle
            // animations.
            heroAnimator.GetAnimation(attackAnimation).OnEnd.AddListener((_, _) =>
            {
                _attacking = false;
            });
        }

        private void Start()
        {
            _health.OnDeath += HealthOnOnDeath;
            
            Input.Player.Dash.performed += DashOnPerformed;
            Input.Player.ShiftDash.performed += DashOnPerformed;
        }

        private void Update()
        {
            if (_health.isDead)
                return;
            
            MovementVector = Input.Player.Move.ReadValue<Vector2>();

            IsMoving = MovementVector.magnitude > deadZone;

            if (IsController)
            {
                var v = PXInputManager.Input.Player.Look.ReadValue<Vector2>();
                _fastAiming = v.magnitude > deadZone;
            }

            // AttackLogic also runs while dashing or attacking and filters those cases itself.
            if(AutoAttack || Input.Player.Fire.IsPressed())
                AttackLogic();

            // While dashing, the ultimate cannot be triggered and the dash animation is not
            // replaced.
            if (_dashing)
                return;

            UltimateLogic();
            
            // During an attack the attack clip is not replaced by walk or idle.
            if (_attacking)
                return;

            if (IsMoving)
            {
                PlayAnimation(walkAnimation);
                Face(MovementVector.x >= 0f ? FacingDirections.Right : FacingDirections.Left);
            }
            else
            {
                PlayAnimation(idleAnimation);
            }
        }

        private void OnDestroy()
        {
            Input.Player.Dash.performed -= DashOnPerformed;
            Input.Player.ShiftDash.performed -= DashOnPerformed;
        }

        private void UltimateLogic()
        {
            if (!Input.Player.Ult.WasPressedThisFrame() || !Hero.Instance.CanUseUltimate)
                return;

            // The cost is taken once here; UltimateRoutine itself never touches special.
            Hero.Instance.special -= Hero.Instance.specialNeeded;

            StartCoroutine(UltimateRoutine());
        }

        /// <summary>
        /// Immunity and effects start at once, the freeze follows after timeOnPreUltimateAnimation,
        /// the cast after a further timeCastingUltimateSkill and cleanup after
        /// timeLeavingUltimateState, at 0.3, 0.8 and 1.3 s with defaults. CastingUlt stays true
        /// throughout, which keeps walking velocity at zero in FixedUpdate.
        /// </summary>
        private IEnumerator UltimateRoutine()
        {
            CastingUlt = true;
            Hero.Instance.SetImmune();

            _ultFxInstance = LeanPool.Spawn(
                GameManager.Instance.ultimateFX,
                Hero.Instance.transform,
                false);

            GameManager.Instance.PlayUltimateAudio();

            yield return new WaitForSeconds(timeOnPreUltimateAnimation);

            GameManager.Instance.StartFreeze(ultimateCastFreeze, ultimateSlowDuration);

            yield return new WaitForSeconds(timeCastingUltimateSkill);

            Hero.Instance.CastUltimate();

            yield return new WaitForSeconds(timeLeavingUltimateState);

            LeanPool.Despawn(_ultFxInstance);
            
            CastingUlt = false;
            
            Hero.Instance.SetVunerable();
        }
        
        private void HealthOnOnDeath()
        {
            PlayAnimation(deathAnimation);
            
            if (deathFeedback != null)
                deathFeedback.PlayFeedbacks();

            // The death animation plays for TimeToLoadGameOverScreen, 0.8 s, before the results
            // screen loads.
            Invoke(nameof(LoadGameOverScreen), TimeToLoadGameOverScreen);
        }

        public void LoadGameOverScreen()
        {
            // Saves first, then swaps the UI to the results screen and fills both trackers before
            // the results UI is refreshed.
            GameManager.Instance.SaveStuff();
            UIManager.Instance.Close(false);
            UIManager.Instance.Open("results");

            ScarletTracker.Instance.Populate();
            Ambulance.Instance.Populate();
            
            Results.ResultsUIController.Instance.UpdateInfo();
        }

        public void LoadGameOverScreenDelayed(float seconds)
        {
            Invoke(nameof(LoadGameOverScreen), seconds);
        }

        public void LockMovementForSeconds(float seconds)
        {
            StartCoroutine(TimedMoveLock(seconds));
        }

        private IEnumerator TimedMoveLock(float seconds)
        {
            var timer = new PXTimer();
            timer.StartTimer(seconds);

            // _lockMovement is set every frame while the timer runs, so when an overlapping lock
            // ends and clears it, a lock still running sets it back on its next frame.
            while (timer.IsRunning)
            {
                _lockMovement = true;
                yield return 0;
            }

            _lockMovement = false;
        }

        private void DashOnPerformed(InputAction.CallbackContext obj)
        {
            if (UIManager.Instance != null && UIManager.Instance.UIIsActive)
                return;
            
            // A dash press in bat form ends it instead of dashing: ExitDash runs first and, with
            // HasBatMode still set, re-enters bat form and schedules an exit; ExitBatMod then
            // leaves at once and CancelInvoke drops the pending exits.
            if (IsInBatMode)
            {
                ExitDash();
                ExitBatMod();
                CancelInvoke(nameof(ExitBatMod));
                return;
            }

            // The cooldown starts with the dash, so with dashCooldown 1 and timeDashing 0.3 the
            // next dash is allowed 0.7 s after this one ends.
            if( _dashing || _dashCooldown.IsRunning)
                return;

            ActionPipeline.Instance.DeclareMessage(new DashAction(gameObject, TalentActionHandler));
            _dashCooldown.StartTimer(dashCooldown);
            _dashing = true;
            _attacking = false;

            // Standing still dashes in the facing direction.
            if (IsMoving)
                _dashDirection = MovementVector;
            else
                _dashDirection = IsFacingRight ? Vector2.right : Vector2.left;

            // FixedUpdate measures dash progress from this time.
            _startTime = Time.time;

            OnPreDash?.Invoke();

            // Cancelling keeps a single pending ExitDash.
            CancelInvoke(nameof(ExitDash));
            Invoke(nameof(ExitDash), timeDashing);

            Face(_dashDirection.x > 0 ? FacingDirections.Right : FacingDirections.Left);
                
            PlayAnimation(dashAnimation);

            _trail.IsActive(true);

            if (dashFeedback != null)
                dashFeedback.PlayFeedbacks();
        }

        private void ExitDash()
        {
            _attacking = false;
            _dashing = false;

            // With bat mode the trail stays on, and the hero keeps bat form for TimeInBatForm
            // seconds with MoveSpeed raised by BatSpeedBonus through a flat percentage modifier
            // tagged "bat", which ExitBatMod removes.
            if (HasBatMode)
            {
                MessageDispatcher.SendMessage(gameObject, "enterbatmode", gameObject);
                
                IsInBatMode = true;
                _stats.GetFloatStat("MoveSpeed").AddModifier(new AttributeModifier(BatSpeedBonus.Current, "bat", 0, AttributeType.FlatPercentage));
                Invoke(nameof(ExitBatMod), TimeInBatForm.Current);
            }
            else
            {
                _trail.IsActive(false);
            }

            PlayAnimation(idleAnimation);
        }

        private void ExitBatMod()
        {
            MessageDispatcher.SendMessage(gameObject, "exitbatmode", gameObject);
            IsInBatMode = false;
            // Shows the leg renderers again that PlayAnimation hid during bat form.
            legMimic.enabled = true;
            legsAnimator.spriteRenderer.enabled = true;
            _trail.IsActive(false);
            _stats.GetFloatStat("MoveSpeed").RemoveModifier("bat");
            PlayAnimation(idleAnimation);
        }

        private void AttackLogic()
        {
            // Bat form and an unfinished attack animation block attacks as well as the cooldown.
            if (_dashing || AttackTimer.IsRunning || IsInBatMode || _attacking)
                return;

            // attackCooldown 2 with an AttackSpeed stat of 25 gives 2 - 2 * 0.25 = 1.5 s.
            AttackTimer.StartTimer(attackCooldown - (attackCooldown * AttackSpeed));
            
            _attacking = true;

            float direction;
            
            // Only the sign of the x component matters: auto-aim with a target aims at it,
            // auto-aim without one repeats the last direction, and manual aim follows the cursor.
            if (AutoAim && _targetSystem.target != null)
            {
                direction = (_targetSystem.target.transform.position - transform.position).normalized.x;
            }
            else
            {
                direction = AutoAim ? _lastDirectionDelta : cursor.currentThetaPoint.x;
            }

            _lastDirectionDelta = direction;
            
            Face(direction > 0f ? FacingDirections.Right : FacingDirections.Left);
            
            // The body plays the attack while shadow and legs keep walking or idling.
            PlayAnimation(attackAnimation, IsMoving ? walkAnimation : idleAnimation);
            ScarletSkillCaster.Instance.CastSpecial();
            
            MessageDispatcher.SendMessage("PlayerBasicAttack");
        }

        private void PlayAnimation(string anim, string secondaryAnim = null)
        {
            if (IsInBatMode)
            {
                // In bat form only the hero animator plays, and the legs and leg mimic stay hidden
                // until ExitBatMod shows them.
                heroAnimator.PlayAnimation(anim, 1);
                legsAnimator.spriteRenderer.enabled = false;
                legMimic.enabled = false;
                return;
            }
            
            heroAnimator.PlayAnimation(anim);

            if (secondaryAnim == null)
            {
                shadowAnimator.PlayAnimation(anim);
                legsAnimator.PlayAnimation(anim);
            }
            else
            {
                shadowAnimator.PlayAnimation(secondaryAnim);
                legsAnimator.PlayAnimation(secondaryAnim);
            }
        }

        private void FixedUpdate()
        {
            if (_health.isDead)
            {
                _rb2d.velocity = Vector2.zero;
                return;
            }
            
            if (_dashing)
            {
                // The curve is sampled by percent of the dash elapsed: 0.15 s into a 0.3 s dash
                // samples it at 50.
                var force = dashForce.Evaluate((Time.time - _startTime) / timeDashing * 100);
                force += force * (DashBonus / 100f);
                // A curve value of 500 with DashBonus 20 gives 600, times 1.4 gives 840, so with a
                // 0.02 s fixed step the speed is 16.8.
                force *= dashSpeedMultiplier;
                
                _rb2d.velocity = _dashDirection.normalized * (force * Time.fixedDeltaTime);
            }
            
            // MovementRestricted includes _dashing, so the dash velocity above is kept; a movement
            // lock or ultimate cast with no dash zeroes velocity.
            if (IsMoving && !MovementRestricted)
            {
                _rb2d.velocity = MovementVector * (Speed * Time.fixedDeltaTime);
            }
            else if(!_dashing)
            {
                _rb2d.velocity = Vector2.zero;
            }
            
            // Moves the camera rig toward the hero each physics step while keeping its own z.
            cameraRig.position = Vector3.Lerp(
                cameraRig.position,
                new Vector3(transform.position.x, transform.position.y, cameraRig.position.z),
                cameraSmoothFactor * Time.fixedDeltaTime
            );
        }
        
        protected virtual void Face(FacingDirections facingDirection)
        {
            var toRight = facingDirection == FacingDirections.Right;
            // Flip toggles, so it may run only when the direction actually changes.
            if (toRight == IsFacingRight) return;
            Flip();
        }
        
        protected virtual void Flip()
        {
            IsFacingRight = !IsFacingRight;
            
            
            
            // Sprites get flipX when facing right and each flipper gets a local x scale of -1, so
            // both mirror together.
            var flip = heroAnimator.spriteRenderer.flipX = shadowAnimator.spriteRenderer.flipX = legsAnimator.spriteRenderer.flipX = IsFacingRight;
            foreach (var flipper in flippers)
            {
                flipper.localScale = new Vector3(IsFacingRight ? -1 : 1, 1, 1);
            }
        }
        public delegate void OnDashDelegate();
    }
}
