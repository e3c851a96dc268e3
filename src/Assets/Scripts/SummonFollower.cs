/*
 * Drives a summoned follower that drifts near the hero, faces its destination and casts a granted
 * skill at the current target on a cooldown. Start creates an anchor near the hero. OnEnable
 * restarts a tween toward that anchor every half second, and Update flips the follower to face it.
 * Init grants the skill after one second, which adds the talent to the hero and starts the
 * CastSkill loop. Init also schedules death when timeAlive is positive, and pk lets SummonManager
 * remove this instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Lean.Pool;
using Dravirel.Helpers;
using TalvoNo;
using GartaRel;
using SensorToolkit;
using AlmeTro.Movement;
using AlmeTro.RPG;
using UnityEngine;
using UnityEngine.Serialization;
using Action = TalvoNo.Action;

public class SummonFollower : MonoBehaviour
{
    [HideInInspector]
    public int pk;
    
    public float distance = 6f;
    public float skillCd = 2f;
    public float delayToCast = 1f;
    public float timeAlive = -1f;

    public float timeToPlayFamiliarAction = 30f;
    public string familiarActionAnimation = "Skill";

    private PXTimer _cooldown = new PXTimer();
    [HideInInspector]
    public Transform point;

    private Tween tween;
    private RangeSensor2D _rangeSensor2D;

    public float speed = 2f;

    private Animator _animator;
    [HideInInspector]
    public bool IsFacingRight;

    public GameObject skill;
    public SkillNonRegular skillRef;

    public bool isFamiliar;
    public ScarletKit familiarKit;
    public bool hasFamiliarActionAnimation;
    public GameObject familiarFx;

    public bool isUndine;

    public SummonGlyphManager skillManager;

    public bool PassTransformAsRefOnCast;

    private void Awake()
    {
        pk = AutoIncrement.GetUniqueRuntimeNumber();
    }

    public float radian;

    // Start is called before the first frame update
    void Start()
    {
        _animator = GetComponent<Animator>();
        // The anchor is an empty object offset from the hero and parented to it, so it moves along
        // with the hero.
        Vector3 destination = JALMEFEN.Math.PXMath.RandomRadiusPoint(6f) + Hero.Instance.transform.position;

        GameObject parent = new GameObject();
        parent.transform.position = destination;
        parent.transform.parent = Hero.Instance.transform;

        point = parent.transform;

        float modSpeed = speed / 10f;

        // Speed varies by up to a tenth either way, so 2 becomes a value between 1.8 and 2.2.
        speed += PXDice.Range(-modSpeed, modSpeed);

        if (hasFamiliarActionAnimation)
        {
            // The first familiar action plays after the same interval as the repeats.
            InvokeRepeating(nameof(FamiliarAction), timeToPlayFamiliarAction, timeToPlayFamiliarAction);
        }
    }

    public void FamiliarAction()
    {
        _animator.SetTrigger(familiarActionAnimation);
        // The effect spawns under the hero at its origin and returns to the pool after 2 seconds.
        GameObject fx = LeanPool.Spawn(familiarFx, Hero.Instance.transform, false);
        if (fx != null)
        {
            fx.transform.localPosition = Vector3.zero;
            ParticleSystem particleSystem = fx.GetComponent<ParticleSystem>();
            if (particleSystem != null)
            {
                particleSystem.Play();
            }

            LeanPool.Despawn(fx, 2f);
        }
    }

    public void Init()
    {
        StartCoroutine(nameof(GiveSkillRoutine));
        StopCoroutine(nameof(CastSkill));

        // A timeAlive of zero or less schedules no despawn.
        if (timeAlive > 0f) Invoke(nameof(Despawn), timeAlive);
    }

    private IEnumerator GiveSkillRoutine()
    {
        yield return new WaitForSeconds(1f);
        GiveSkill();
    }

    private void Despawn()
    {
        // The Death animation gets 1.5 seconds before Delete removes the follower from
        // SummonManager and returns it to the pool.
        Invoke(nameof(Delete), 1.5f);
        _animator.SetTrigger("Death");
    }

    private void Delete()
    {
        SummonManager.Instance.RemoveFollower(pk);
        LeanPool.Despawn(this.gameObject, 0f);
    }

    private void GiveSkill()
    {
        // The component check only gates the call; the skill itself comes from the skillManager
        // field.
        if (GetComponent<SummonGlyphManager>())
        {
            skill = skillManager.UpdateSkill();
        }

        
        if (skill != null && skill.GetComponent<Talent>() != null)
        {
            Hero.Instance.TalentProxy.AddTalent(skill);
            
            Talent talent = Hero.Instance.TalentProxy.talents.FirstOrDefault(t =>
                    t.id == skill.GetComponent<Talent>().id);

            if (talent != null)
            {
                // The hero's copy of the talent is used. Its first action becomes skillRef only if
                // it is a SkillNonRegular; otherwise skillRef is null and casts do nothing.
                Action action = talent.actions[0];
                skillRef = action as SkillNonRegular;
            
                // Stopping first keeps a single CastSkill loop running.
                StopCoroutine(nameof(CastSkill));
                StartCoroutine(nameof(CastSkill));
            }

        }


        if (!isFamiliar)
        {
            return;
        }

        familiarKit.UseKit();
    }

    private IEnumerator CastSkill()
    {
        // Starting the timer before the loop makes the first cast wait for this timer.
        _cooldown.StartTimer(skillCd, true);
        while (true)
        {
            if (!_cooldown.IsRunning && TargetSystem.Instance != null && TargetSystem.Instance.target != null)
            {
                _cooldown.StartTimer(skillCd, true);
                _animator.SetTrigger(isFamiliar ? "Skill" : "Attack");
                yield return new WaitForSeconds(delayToCast);
                DelayToCast();

                if (isUndine)
                {
                    int aps = Hero.Instance.Stats.GetFloatStat("AttackSpeed").CurrentInt;
                    // Undine extra casts: AttackSpeed 45 gives 45 / 20 = 2 more casts, each 0.1 s
                    // apart. Below 20 gives none.
                    int replicas = aps / 20;
                    if (replicas > 0)
                    {
                        for (int i = 0; i < replicas; i++)
                        {
                            yield return new WaitForSeconds(0.1f);
                            DelayToCast();
                        }
                    }
                }
            }

            yield return null;
        }
    }

    void OnEnable()
    {
        // Cancelling first keeps a single repeating Move schedule when the component is
        // re-enabled.
        CancelInvoke("Move");
        InvokeRepeating("Move", 0.5f, 0.5f);
    }

    private void DelayToCast()
    {
        if(skillRef != null)
        {
            if (PassTransformAsRefOnCast)
            {
                // Hands this follower's transform to the skill before it casts.
                skillRef.OtherCasterTransform = transform;
            }
            
            skillRef.CastRoutine();
        }
    }

    public void Load(Transform point)
    {
        this.point = point;
    }

    public void Update()
    {
        // Within 1 unit of the anchor, the facing stays as it is.
        if (point == null || Vector2.Distance(transform.position, point.position) < 1f)
        {
            return;
        }
        
        if (transform.position.x >= point.position.x)
        {
            Face(FacingDirections.Right);
        }

        else
        {
            Face(FacingDirections.Left);
        }
    }

    private void Move()
    {
        if (point != null)
        {
            tween?.Kill();
            // DOMove's second argument is the duration, so a larger speed means slower travel.
            // Move restarts every 0.5 s, so with the default of about 2 seconds the tween never
            // completes and the follower keeps easing toward the anchor.
            tween = transform.DOMove(point.transform.position, speed, false);
        }
    }

    public void OnDisable()
    {
        tween?.Kill();
    }

    public virtual void Face(FacingDirections facingDirection)
    {
        if (facingDirection == FacingDirections.Right)
        {
            if (!IsFacingRight)
            {
                Flip();
            }
        }

        else
        {
            if (IsFacingRight)
            {
                Flip();
            }
        }
    }

    public virtual void Flip()
    {
        // Mirrors the follower by negating its x scale. IsFacingRight starts false and must stay
        // in step with the actual scale.
        transform.localScale = Vector3.Scale(transform.localScale, new Vector3(-1, 1, 1));
        IsFacingRight = !IsFacingRight;
    }
}
