/*
 * Holds a skill's inspector configuration and runs its cast sequence. Start registers the skill in
 * SkillDatabase, creates the cooldown timer and asks data to build the SkillInstance that does the
 * spawning. Launch checks and restarts the cooldown and plays the start feedback and OnStart
 * subskills. After delayToCast it runs InternalLaunch, which casts the instance, plays the cast
 * feedback and fires OnCast subskills. Subskills are pooled copies of other Skill objects,
 * launched after their own delay and ignoring their cooldown.
 */
using DG.Tweening;
using Lean.Pool;
using MoreMountains.Feedbacks;
using Dravirel.Helpers;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Math;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AlmeTro.RPG;
using UnityEngine;

namespace JALMEFEN.Skills
{
    public class Skill : MonoBehaviour
    {
        [Serializable]
        public class FeedbackToggle
        {
            public MMFeedbacks feedback;
            public bool rotate;
            public bool enable;
        }

        [Serializable]
        public class PXImpactToggle
        {
            public PXImpact impact;
            public bool enable;
        }

        #region PRIVATE_FIELDS
        private Vector3 _direction;
        private float _angle;
        private Vector2 _position;
        #endregion

        #region INSPECTOR_PROPERTIES
        /// <summary>
        /// Its ToString names the physics layer given to spawned objects; Enemy selects the Enemy
        /// masks in instances and any other value selects Ally.
        /// </summary>
        public HitType type;
        public HitboxType hitboxType;

        [Space(20)]
        public Sprite icon;
        public GameObject prefab;
        public SkillData data;
        public string id;
        public string fallback;
        public SkillAimType aimType;

        public float cooldown = 1;
        public GameObject owner;
        public float delayToCast = 0;
        public string castFeedbackName;
        public float feedbackMaxDuration = 10;
        /// <summary>
        /// When set, feedbacks are parented to the launch transform and SkillInstance spawns
        /// objects under point.
        /// </summary>
        public bool follow = false;
        public bool pointTo = false;
        public Transform point;
        /// <summary>
        /// SkillInstance adds this to Position before anything is spawned.
        /// </summary>
        public Vector2 offset;
        public bool hitGround = true;
        public float damage;
        public float knockbackForce = 300f;
        public HitboxElement element;
        public bool rotate = true;
        public GameObject giftOnHit;
        public bool giftIsMaleficent;

        public FeedbackToggle startFeedback = new FeedbackToggle();
        public FeedbackToggle castFeedback = new FeedbackToggle();
        public FeedbackToggle endFeedback = new FeedbackToggle();
        public PXImpactToggle hitFeedback = new PXImpactToggle();

        #region SUBSKILLS
        [Space(10)]
        public List<SubSkill> subSkills;
        #endregion
        #endregion

        #region PUBLIC_PROPERTIES
        public Vector3 Direction => _direction;
        public float Angle => _angle;
        /// <summary>
        /// Launch overwrites point with its transform argument, so the stored position is used only
        /// when that argument is null.
        /// </summary>
        public Vector2 Position => point != null ? point.position : _position;
        #endregion

        [HideInInspector]
        public PXTimer timer; // Represents the cooldown of the skill
        private SkillInstance _instance;
        private Coroutine _routine;
        private bool _init;

        /// <summary>
        /// AOEInstance reads this to give each spawned AOE a fixed z rotation.
        /// </summary>
        [HideInInspector]
        public bool aoeRotation = false;
        [HideInInspector]
        public float aoeRotationAngle = 0;

        void Start()
        {
            SkillDatabase.Add(this);
            timer = new PXTimer();
            // A missing start or end feedback disables its toggle, so Launch and
            // SkillInstance.OnEnd skip spawning it.
            if (startFeedback.feedback == null) startFeedback.enable = false;
            if (endFeedback.feedback == null) endFeedback.enable = false;
            Init();
        }

        private void Init()
        {
            if (!Application.isPlaying) return;

            // Destroys the instance a previous Init built. With no data, _init stays false and
            // InternalLaunch stops before casting.
            if (_instance != null) Destroy(_instance);
            if (data == null)
            {
                _init = false;
                return;
            }
            _instance = data.Init(this);
            _init = true;
        }

        private void OnDestroy()
        {
            if (_routine != null) StopCoroutine(_routine);
        }

        /// <summary>
        /// Method to launch to skill to be casted
        /// </summary>
        /// <param name="direction">The direction of the skill</param>
        /// <param name="t">The transform parent of the skill</param>
        /// <param name="position">The position of the skill, will not work if the point is not null</param>
        public void Launch(Vector2 direction, float angle = 0, Transform t = null, Vector2 position = default, bool ignoreCooldown = false)
        {
            // ignoreCooldown skips this check, but the next line still restarts the timer.
            if (timer.IsRunning && ignoreCooldown == false) return;

            timer.StartTimer(cooldown);

            _position = position;
            // point is replaced even by null, which makes Position fall back to the position
            // argument.
            point = t;
            if (startFeedback.enable)
            {
                var feedbackInstance = LeanPool.Spawn(startFeedback.feedback, Position, Quaternion.identity, follow ? t : null);
                feedbackInstance.InitializationMode = MMFeedbacks.InitializationModes.Script;
                feedbackInstance.Initialization();
                feedbackInstance.PlayFeedbacks();
                if (rotate)
                {
                    var l = feedbackInstance.transform.localRotation;
                    feedbackInstance.transform.localRotation = Quaternion.Euler(l.x, l.y, angle);
                }
                LeanPool.Despawn(feedbackInstance.gameObject, feedbackMaxDuration);
            }

            // OnStart subskills and the start feedback run before delayToCast, even when no
            // instance exists.
            CallAll(SubType.OnStart, point);

            if (delayToCast > 0)
            {
                StartCoroutine(DelayedLaunch(direction, angle, t, position));
                return;
            }

            InternalLaunch(direction, angle, t, position);
        }

        IEnumerator DelayedLaunch(Vector2 direction, float angle = 0, Transform t = null, Vector2 position = default)
        {
            yield return new WaitForSeconds(delayToCast);
            InternalLaunch(direction, angle, t, position);
        }

        void InternalLaunch(Vector2 direction, float angle = 0, Transform t = null, Vector2 position = default)
        {
            _direction = direction;
            _angle = angle;
            _position = position;
            if (!_init) return;
            if (t != null) point = t;
            // Passes this skill so instances that refresh their Skill reference can take it.
            _instance.Cast(this);
            if (castFeedback.enable)
            {
                var feedbackInstance = LeanPool.Spawn(castFeedback.feedback, Position, Quaternion.identity, follow ? t : null);
                feedbackInstance.InitializationMode = MMFeedbacks.InitializationModes.Script;
                feedbackInstance.Initialization();
                feedbackInstance.PlayFeedbacks();
                if (rotate)
                {
                    var l = feedbackInstance.transform.localRotation;
                    feedbackInstance.transform.localRotation = Quaternion.Euler(l.x, l.y, angle);
                }
                LeanPool.Despawn(feedbackInstance.gameObject, feedbackMaxDuration);
            }
            CallAll(SubType.OnCast, point);
        }

        /// <summary>
        /// Method to call a set of subskills.
        /// </summary>
        public void CallAll(SubType type, Transform t)
        {
            // Each matching SubSkill spawns an unparented pooled copy of its Skill and schedules
            // that copy's despawn after feedbackMaxDuration. The copy gets this owner and is
            // launched at t after its delay.
            var subs = subSkills.FindAll(s => s.type == type).ToList();
            foreach (var s in subs)
            {
                var skill = LeanPool.Spawn(s.skill, null);
                if (skill == null) continue;
                LeanPool.Despawn(skill.gameObject, feedbackMaxDuration);
                skill.owner = owner;
                StartCoroutine(Call(s.delay, skill, t, this));
            }
        }

        private static IEnumerator Call(float delay, Skill skill, Transform t, Skill parent)
        {
            yield return new WaitForSeconds(delay);
            // Zero direction and angle with no position, ignoring cooldown, so the subskill is
            // placed by t or by its own point and offset.
            skill.Launch(Vector2.zero, 0, t, default, true);
        }
    }

    /// <summary>
    /// Pairs a trigger moment with a delay and the Skill to launch; CallAll reads it.
    /// </summary>
    [Serializable]
    public class SubSkill
    {
        public SubType type;
        public float delay;
        public Skill skill;
    }
}
