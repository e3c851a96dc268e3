/*
 * Runs the Vorax boss. Init finds its skills, projectile point and shadow by child index, hooks
 * the death handlers, builds four states and starts in the petrified state. While that state runs,
 * Update picks nothing else. Afterwards Update tries a jump first, then a projectile, each gated
 * by its own cooldown and a shared global cooldown. It chases only when neither attack is chosen
 * and the target is farther than followMinimumDistance.
 */
using TALSAREL.Data;
using JALMEFEN.Audio;
using JALMEFEN.DayCycle.Time;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Skills;
using Dravirel.Helpers;
using TALSAREL.States;
using GartaRel;
using GartaRel.Allies.Mission;
using GartaRel.Minimap;
using GartaRel.Mission;
using SensorToolkit;
using AlmeTro.RPG;
using UnityEngine;

namespace TALSAREL.Instances
{
    public class VoraxInstance : AIInstance
    {
        private VoraxData _data;

        private VoraxPetrified _petrifiedState;
        private VoraxProjectile _projectileState;
        private VoraxJump _jumpState;
        private VoraxChasing _chasing;
        
        private Sensor _sensor;
        /// <summary>
        /// These skills are taken from child objects 1 to 4 in Init, so the child order must match.
        /// </summary>
        private Skill _skillMeteor, _skillLanding, _skillBat, _skillProjectile;
        private Transform _projectilePoint;
        private SpriteRenderer _shadow;
        private int _drainCounter;

        /// <summary>
        /// There is one cooldown per attack, plus _globalTimer, which every attack also starts so
        /// that no two attacks follow each other within globalCooldown.
        /// </summary>
        private PXTimer _timerProjectile, _timerJump, _globalTimer;
        private MiniMapSpot _spot;

        private VoraxMission _mission;
        private Health _health;

        /// <summary>
        /// These public fields are refreshed every Update from the petrified state's drain count
        /// and the current drain limit.
        /// </summary>
        public int drainCounter;
        public int maxHits;
        
        private float Distance => Vector2.Distance(Target, transform.position);
        
        public override void Init(AI ai)
        {
            base.Init(ai);
            _data = ai.data as VoraxData;

            // Children are read by fixed index: 1 landing, 2 meteor, 3 bat, 4 projectile skill, 5
            // projectile point and 6 shadow renderer. Reordering the children changes what is
            // found here.
            _skillLanding = transform.GetChild(1).GetComponent<Skill>();
            _skillMeteor = transform.GetChild(2).GetComponent<Skill>();
            _skillBat = transform.GetChild(3).GetComponent<Skill>();
            _skillProjectile = transform.GetChild(4).GetComponent<Skill>();
            _projectilePoint = transform.GetChild(5);
            _shadow = transform.GetChild(6).GetComponent<SpriteRenderer>();

            _timerProjectile = new PXTimer();
            _spot = GetComponent<MiniMapSpot>();
            _timerJump = new PXTimer();
            _globalTimer = new PXTimer();

            _mission = GetComponent<VoraxMission>();
            _health = GetComponent<Health>();

            _health.OnDeath += OnDeath;
            // Because this also subscribes to the hero's death, OnDeath runs when the player dies
            // too. OnDestroy removes this handler.
            Hero.Instance.Health.OnDeath += OnDeath;

            SetValues();
            
            // SetValues must run before this line, since it creates _petrifiedState.
            DefaultState = _petrifiedState;
            
            Run(_petrifiedState, true);
            
            AffixHandler.Instance.InjectMobAffixes(gameObject);
        }

        private void OnDeath()
        {
            AudioManager.Stop("vorax-music");
            ScarletMusicChanger.Instance.Play();
            MiniMap.Instance.RemoveSpot(_spot);
            // Music and minimap cleanup run on either death, but the death sound and the message
            // are sent only when the boss itself is dead.
            if (_health.isDead)
            {
                JALMEFEN.Audio.AudioManager.Play("vorax-death", "sfx");
                com.ootii.Messages.MessageDispatcher.SendMessage("a-vorax");   
            }
        }

        private void OnDestroy()
        {
            if (Hero.Instance != null)
            {
                Hero.Instance.Health.OnDeath -= OnDeath;
            }
        }
        
        public override void SetValues()
        {
            // The drain limit is evaluated once here, at the corruption level current during Init.
            // Update re-evaluates the curve every frame for maxHits.
            _petrifiedState = new VoraxPetrified(_data.drainPrefab, _mission, _health, _data.drainLimitPerCorruption.Evaluate(ScarletScale.Instance.currentCorruptionLevel), _data.shakingDuration, _data.timeToExitPetrified, this, true);
            _jumpState = new VoraxJump(_data.startJumpDuration, _data.onAirDuration, _data.fallingDuration, _data.endFallingDuration, _skillMeteor, _skillLanding, _skillBat, ai.hitCollider, ai.bodyCollider, _shadow, _spot, this, true);
            _projectileState = new VoraxProjectile(_data.startProjectileDuration, _data.projectileDuration, _data.endProjectileDuration, _skillProjectile, _projectilePoint, this, true);
            _chasing = new VoraxChasing(ai.stats.GetFloatStat("MoveSpeed"), this);
        }

        protected override void Update()
        {
            // The null-conditional keeps the count at 0 until the petrified state has been built.
            drainCounter = _petrifiedState?.DrainCounter ?? 0;
            maxHits = (int)_data.drainLimitPerCorruption.Evaluate(ScarletScale.Instance.currentCorruptionLevel);
            
            base.Update();

            // No attack or chase is chosen while the petrified state is running.
            if (!CanRun || _petrifiedState.Running)
            {
                return;
            }

            if (!_timerJump.IsRunning && !_globalTimer.IsRunning)
            {
                // The jump takes priority when its own cooldown and the global timer are idle. The
                // timers start only if Run reports that the state started, so a refused attempt is
                // retried on the next frame.
                if (Run(_jumpState, true))
                {
                    _timerJump.StartTimer(_data.jumpingCooldown);
                    _globalTimer.StartTimer(_data.globalCooldown);
                }
            }
            else if (!_timerProjectile.IsRunning && !_globalTimer.IsRunning) 
            {
                // This branch is reached only when the jump is on cooldown or the global timer is
                // running. Because _globalTimer is checked again, projectiles also wait out
                // globalCooldown: with the defaults, a jump at 0 s allows a projectile from 10 s.
                if (Run(_projectileState,true))
                {
                    _timerProjectile.StartTimer(_data.projectileCooldown);
                    _globalTimer.StartTimer(_data.globalCooldown);
                }
            }
            else if (Distance > _data.followMinimumDistance) 
            {
                // When the target is within followMinimumDistance and no attack is ready, no new
                // state is requested here.
                Run(_chasing);
            }
        }
    }
}
