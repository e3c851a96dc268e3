/*
 * Wires an ally to its sibling components in Awake and fights through one coroutine at a time.
 * UseWeapon (re)starts WeaponRoutine, which waits out an optional delay and then checks each frame
 * for an active target in range and a weapon whose timer is not running. When both hold, it
 * triggers the Attack animation, launches the weapon and keeps attacking true for attackDuration.
 * The follower's target is used whenever no explicit target was passed. On Health.OnDeath the
 * routine stops and the ally goes to ScarletSummonManager.RemoveSummon, and allies that call does
 * not take are destroyed.
 */
using System.Collections;
using JALMEFEN.Math;
using JALMEFEN.Skills;
using JALMEFEN.Stats;
using JALMEFEN.Utility;
using GartaRel.Allies;
using GartaRel.Minimap;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel
{
    /// <summary>
    /// An ally of the hero (champion, summon or sentry): its data, its parts and its weapon.
    /// It follows the hero through AllyFollower and fights the target it chases.
    /// </summary>
    [RequireComponent(typeof(AllyFollower))]
    public class Ally : MonoBehaviour
    {
        public AllyType type;
        public string intlID;
        public string defaultName;
        public string defaultDescription;
        [SerializeField] private int level = 1;
        public Sprite portrait;
        public int slots = 1;

        [Header("Weapon")]
        public Skill weapon;
        public float attackRange = 3f;
        public float attackDuration = .5f;

        [HideInInspector] public Hero hero;
        [HideInInspector] public AllyFollower follower;
        [HideInInspector] public Health health;
        [HideInInspector] public Stats stats;
        [HideInInspector] public Animator animator;
        [HideInInspector] public Rigidbody2D rb2d;
        [HideInInspector] public SpriteRenderer spriteRenderer;
        [HideInInspector] public Collider2D col2D;
        [HideInInspector] public MiniMapSpot miniMapSpot;
        [HideInInspector] public PXFeedbacker feedbacker;
        [HideInInspector] public bool attacking;

        public int Level => level;
        /// <summary>
        /// Falls back to Physical when no weapon is set.
        /// </summary>
        public HitboxType damageType => weapon != null ? weapon.hitboxType : HitboxType.Physical;
        public Vector2 HeroPosition => hero.transform.position;

        private Coroutine _weaponRoutine;
        /// <summary>
        /// Hashed once and shared by all allies, so SetTrigger avoids a string lookup on each
        /// attack.
        /// </summary>
        private static readonly int Attack = Animator.StringToHash("Attack");

        private void Awake()
        {
            follower = GetComponent<AllyFollower>();
            health = GetComponent<Health>();
            stats = GetComponent<Stats>();
            animator = GetComponent<Animator>();
            rb2d = GetComponent<Rigidbody2D>();
            spriteRenderer = GetComponent<SpriteRenderer>();
            col2D = GetComponent<Collider2D>();
            miniMapSpot = GetComponent<MiniMapSpot>();
            feedbacker = GetComponentInChildren<PXFeedbacker>();
            hero = Hero.Instance;

            if (weapon != null)
            {
                // The weapon skill gets this GameObject as its owner before it is ever launched.
                weapon.owner = gameObject;
            }

            health.OnDeath += OnDeath;
        }

        /// <summary>
        /// Starts fighting with the weapon after delay: the target given, or when null the enemy the follower chases.
        /// </summary>
        public void UseWeapon(Transform target, float delay)
        {
            // Only one weapon routine runs per ally; a new call replaces the old one, including
            // any delay it was still waiting out.
            if (_weaponRoutine != null)
            {
                StopCoroutine(_weaponRoutine);
            }

            // The stopped routine may have been mid-attack, so the flag is cleared here rather
            // than left true.
            attacking = false;
            _weaponRoutine = StartCoroutine(WeaponRoutine(target, delay));
        }

        private IEnumerator WeaponRoutine(Transform target, float delay)
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }

            while (weapon != null && !health.isDead)
            {
                // Re-read on every pass, so without an explicit target the ally picks up each
                // change of the follower's target.
                var t = target != null ? target : follower.target;
                // Waits a frame when there is no active target, the follower is heading for the
                // hero, the target is out of range (e.g. 3.5 units away with attackRange 3) or the
                // weapon timer is missing or still running.
                if (t == null || !t.gameObject.activeInHierarchy || follower.TargetIsHero ||
                    Vector2.Distance(transform.position, t.position) > attackRange || weapon.timer == null || weapon.timer.IsRunning)
                {
                    yield return null;
                    continue;
                }

                attacking = true;
                Vector2 look = (t.position - transform.position).normalized;
                spriteRenderer.flipX = look.x > 0;
                animator.SetTrigger(Attack);
                weapon.Launch(look, PXMath.AngleFromCoordinate(look.x, look.y), transform, transform.position);

                // The cooldown comes from weapon.timer; this wait only keeps attacking true for
                // the swing.
                yield return new WaitForSeconds(attackDuration);
                attacking = false;
            }

            attacking = false;
            _weaponRoutine = null;
        }

        private void OnDeath()
        {
            attacking = false;
            if (_weaponRoutine != null)
            {
                // Stopping here means a routine sleeping in WaitForSeconds does not finish its
                // wait before the death takes effect.
                StopCoroutine(_weaponRoutine);
                _weaponRoutine = null;
            }

            // a summoned ally is kept by the manager (as lastRemovedAlly); any other one leaves the scene
            if (ScarletSummonManager.Instance != null && ScarletSummonManager.Instance.RemoveSummon(this))
            {
                // The manager has deactivated the ally and keeps it, so it must not be destroyed
                // here.
                return;
            }

            Destroy(gameObject);
        }
    }
}
