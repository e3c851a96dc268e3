using GartaRel;
using JALMEFEN.Stats;
using AlmeTro.RPG;
using UnityEngine;

namespace TALSAREL
{
    /// <summary>
    /// The host of an enemy's AI: its data builds the AIInstance that runs the states, which move the mob through these parts.
    /// </summary>
    public class AI : MonoBehaviour
    {
        public AIData data;
        public bool isTentacle;
        public Collider2D hitCollider;
        public Collider2D bodyCollider;

        [HideInInspector] public ScarletFollower follower;
        [HideInInspector] public Rigidbody2D rb2d;
        [HideInInspector] public Animator animator;
        [HideInInspector] public Stats stats;
        [HideInInspector] public Knockback knockback;

        private bool _hasTarget;
        private Vector3 _target;

        internal bool HasTarget => _hasTarget;
        internal Vector3 TargetPosition => _target;

        /// <summary>
        /// The Animator is looked up on children too, since it may sit on a child object.
        /// </summary>
        private void Awake()
        {
            follower = GetComponent<ScarletFollower>();
            rb2d = GetComponent<Rigidbody2D>();
            animator = GetComponentInChildren<Animator>();
            stats = GetComponent<Stats>();
            knockback = GetComponent<Knockback>();
        }

        private void Start()
        {
            // Without data, no AIInstance is added and the mob has no AI.
            if (data != null)
            {
                data.Init(this);
            }
        }

        private void OnDisable()
        {
            // Clearing on disable means a pooled mob comes back heading for the hero, not an old
            // point.
            ClearTarget();
        }

        /// <summary>
        /// Makes the mob go to a point instead of the hero, until it gets there.
        /// </summary>
        public void SetTarget(Vector3 target)
        {
            // The point stays until ClearTarget runs, which here happens only in OnDisable.
            _target = target;
            _hasTarget = true;
        }

        internal void ClearTarget()
        {
            _hasTarget = false;
        }
    }
}
