using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MoreMountains.Feedbacks;
using Dravirel.Helpers;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Math;
using JALMEFEN.Skills;
using JALMEFEN.Stats;
using SensorToolkit;
using AlmeTro;
using AlmeTro.RPG;
using AlmeTro.Talents;
using UnityEngine;

namespace GartaRel
{
    /// <summary>
    /// Controls the World Eater
    /// </summary>
    public class DevourerManager : MonoBehaviour
    {
        /// <summary>
        /// # of food are required to evolve
        /// </summary>
        public int foodCountForEvolution = 200;
        
        /// <summary>
        /// # of food are required to evolve
        /// </summary>
        public int foodCountForLastLevel = 5000;
    
        /// <summary>
        /// Sensor attached to the Boss, this will be used to detect enemies to eat
        /// </summary>
        public RangeSensor2D rangeSensor;

        /// <summary>
        /// Current food the Devourer has eaten
        /// </summary>
        public int currentFoodCount = 0;

        /// <summary>
        /// The hitbox to be used by the World Eater if it isn't null
        /// </summary>
        public Hitbox hitbox;

        /// <summary>
        /// Current evolution stage of the Devourer
        /// </summary>
        public EvolutionStage currentEvolutionStage = EvolutionStage.Small;
        
        /// <summary>
        /// Follower script attached to the Boss
        /// </summary>
        ScarletFollower _follower;

        /// <summary>
        /// Health script of the World Eater
        /// </summary>
        public Health health;

        [Header("Containers")] 
        /// <summary>
        /// Gameobject that contains Small state graphics of the World Eater
        /// </summary>
        public GameObject SmallContainer;

        /// <summary>
        /// Gameobject that contains Medium state graphics of the World Eater
        /// </summary>
        public GameObject MediumContainer;

        /// <summary>
        /// Gameobject that contains Big state graphics of the World Eater
        /// </summary>
        public GameObject BigContainer;

        /// <summary>
        /// Enemies in this list won't be eaten
        /// </summary>
        [Header("Ignore List")]
        public List<string> ignoreList;

        /// <summary>
        /// Base values cached in Start. Update scales from these, so the multipliers never
        /// compound.
        /// </summary>
        float _sensorRange;
        float _mainColliderRadius;
        Rigidbody2D _rigidbody2D;

        [Header("Arena Debuff")] 
        /// <summary>
        /// Damage dealt to the player per tick if out of arena
        /// </summary>
        public float healthPercentageDamageOnArena = 10f;
        
        [SerializeField]
        float _arenaDamageTick = 1f;

        /// <summary>
        /// This is used to create the Arena fight
        /// </summary>
        public GameObject arenaPrefab;
        /// <summary>
        /// TriggerSensor attached to the arenaPrefab, this is used to used to detect if the player is out of the arena
        /// </summary>
        public TriggerSensor2D arenaSensor;
        /// <summary>
        /// Set by StartBattle. It stops eating, turns the contact hitbox off each frame and enables
        /// the out-of-arena damage.
        /// </summary>
        bool _arenaMode;
        /// <summary>
        /// Started in Start, so the first out-of-arena hit can happen only after one tick has
        /// elapsed.
        /// </summary>
        PXTimer _arenaDamageTimer;

        /// <summary>
        /// Counts every mob eaten across all stages and is never reset. At battle start it sets the
        /// health modifier: 50 mobs give +500.
        /// </summary>
        int _totalMobsAte;

        [Header("Brain")]
        public float delayToStartArenaLogic = 5f;
        /// <summary>
        /// Minion wave spawn cooldown
        /// </summary>
        public float minionWaveCooldown = 5f;

        /// <summary>
        /// Amount of landings per intimidate
        /// </summary>
        public int landingAmount = 5;

        /// <summary>
        /// Time in seconds to come back to the initial position after a landing
        /// </summary>
        public float timeBetweenLandings = 2f;

        /// <summary>
        /// Time in seconds to do the landing
        /// </summary>
        public float timeLanding = 2f;

        /// <summary>
        /// Total time landed
        /// </summary>
        public float landedDuration = 2f;

        /// <summary>
        /// total number of minions to spawn per wave
        /// </summary>
        public int minionAmount = 10;

        /// <summary>
        /// Time in seconds to spawn in between minions
        /// </summary>
        public float cooldownBetweenMinionSpawns = 1f;

        /// <summary>
        /// % healed per minion eaten
        /// </summary>
        public float percentageHealedPerMinion = 5f;

        /// <summary>
        /// Prefab spawned at the start of the fight
        /// </summary>
        public GameObject worldEaterMinion;

        /// <summary>
        /// Sensor representing the point that the World Eater throws the minions to;
        /// </summary>
        public RangeSensor2D minionPoint;

        /// <summary>
        /// Position that the world eater lands on after eating minions;
        /// </summary>
        public Transform landingPoint;
        
        /// <summary>
        /// Holds the sprites, the values in local position which will be moved too after throwing the minions
        /// </summary>
        public GameObject spriteContainer;

        /// <summary>
        /// Point that the minions will run too before being eaten
        /// </summary>
        public GameObject minionPointPrefab;
        
        /// <summary>
        /// Point where the World Eater throws the minions towards the minionPoint
        /// </summary>
        public GameObject minionPointSpawnPoint;

        /// <summary>
        /// Prefab with skill used to visually tell that the minion was eaten
        /// </summary>
        public GameObject minionEatSkillPrefab;

        /// <summary>
        /// Created in StartBattle, null before it.
        /// </summary>
        Skill minionEatSkill;
        
        /// <summary>
        ///  the feedback triggered when the last minion is destroyed 
        /// </summary>
        public MMFeedbacks minionHealFeedback;

        /// <summary>
        /// Time in seconds for the tentacle to create an impact after spawned
        /// </summary>
        public float tentaclesCooldown = 3f;

        /// <summary>
        /// All points where the tentacle can spawn
        /// </summary>
        public List<Transform> tentacleSpawnPoints;
        
        /// <summary>
        /// Skill spawned in a tentacle spawnPoint, this has a VFX and a hitbox.
        /// The VFX shows an impact tent the end of the timer and then destroys another prefab called tentacleMob
        /// </summary>
        public GameObject tentacleImpactSkillPrefab;
        /// <summary>
        /// Created in StartBattle, null before it.
        /// </summary>
        Skill tentacleSkill;

        /// <summary>
        /// Delay to spawn tentacles mob after the impact
        /// </summary>
        public float delayToSpawnTentaclesAfterImpact = 1f;

        /// <summary>
        /// Prefab of the tentacle mob that is spawned after the impact
        /// </summary>
        public GameObject tentacleMob;
    
        /// <summary>
        /// Hitbox that is activate when the world eater lands on the place where the minions were eaten
        /// </summary>
        public GameObject landingHitbox;

        CircleCollider2D _mainCollider;

        /// <summary>
        /// Sum of all damage taken through the Hurtbox, both before and after the battle starts.
        /// </summary>
        public float damagePool;
        Hurtbox _hurtbox;

        /// <summary>
        /// Position where the player will spawn when the fight begins 
        /// </summary>
        public Transform playerSpawnPoint;

        /// <summary>
        /// Captured when ArenaLogic begins. Every landing tweens back here.
        /// </summary>
        Vector3 _startPosition;

        /// <summary>
        /// Requires CircleCollider2D, Rigidbody2D, Health and Hurtbox on this object. The landing
        /// hitbox stays off until a landing.
        /// </summary>
        private void Start()
        {
            rangeSensor.OnDetected.AddListener(OnEnter);
            _sensorRange = rangeSensor.SensorRange;
            GameManager.Instance.devourer = this;

            _mainCollider = GetComponent<CircleCollider2D>();
            _mainColliderRadius = _mainCollider.radius;

            _follower = GetComponent<ScarletFollower>();
            _rigidbody2D = GetComponent<Rigidbody2D>();

            health = GetComponent<Health>();
            
            landingHitbox.SetActive(false);

            _arenaDamageTimer = new PXTimer();
            _arenaDamageTimer.StartTimer(_arenaDamageTick,true);

            _hurtbox = GetComponent<Hurtbox>();
            _hurtbox.OnTakeDamage += HurtboxOnOnTakeDamage;
        }
        private void HurtboxOnOnTakeDamage(Hurtbox hurtbox, float hitvalue)
        {
            damagePool += hitvalue;
        }
    

        /// <summary>
        /// Ignored once the arena fight starts.
        /// </summary>
        private void OnEnter(GameObject obj, Sensor sensor)
        {
            if(_arenaMode)
                return;
        
            if (obj != null && obj.GetComponent<Enemy>() != null)
            {
                foreach (var ignore in ignoreList)
                {
                    // Matches by substring of the object name, so "Slime" also skips
                    // "Slime(Clone)".
                    if(obj.name.Contains(ignore))
                        return;
                }
                
                var mobHealth = obj.GetComponent<Health>();
                if (mobHealth != null)
                {
                    currentFoodCount++;
                    _totalMobsAte++;

                    if (currentEvolutionStage == EvolutionStage.Small)
                    {
                        // Strictly greater, so with 200 the 201st meal evolves to Medium and
                        // restarts the count.
                        if (currentFoodCount > foodCountForEvolution)
                        {
                            currentEvolutionStage = EvolutionStage.Medium;
                            currentFoodCount = 0;
                        }
                    }
                    else
                    {
                        // Covers both Medium and Big. In Big the count resets past the threshold
                        // while the stage stays Big.
                        if (currentFoodCount > foodCountForLastLevel)
                        {
                            currentEvolutionStage = EvolutionStage.Big;
                            currentFoodCount = 0;
                        }
                    }

                    // Each meal heals the Devourer, then kills the mob with overwhelming damage
                    // credited to this hitbox.
                    health.Add(10000,false,false,true);
                    mobHealth.ManualCallOnDamage(9999999,null,hitbox);
                }
            }
        }
    

        public void StartBattle()
        {
            var player = Hero.Instance;
            _arenaMode = true;
            player.transform.position = playerSpawnPoint.position;
            // Large heal, with immunity and a movement lock, so the player starts the fight at
            // full strength without being hit at once.
            player.Health.Add(100000,false,false,true);

            player.SetImmuneForSeconds(5);
            player.ScarletController.LockMovementForSeconds(3);

            _follower.enabled = false;
        
            _rigidbody2D.velocity = Vector2.zero;
            // Huge mass so collisions cannot push the boss while it holds position.
            _rigidbody2D.mass = 99999;
            
            // Forced to Big no matter how much was eaten.
            currentEvolutionStage = EvolutionStage.Big;

            var arenaGo = Instantiate(arenaPrefab,transform.position,Quaternion.identity);
            // The arena prefab's first child must carry the TriggerSensor2D.
            arenaSensor = arenaGo.transform.GetChild(0).gameObject.GetComponent<TriggerSensor2D>();
            
            var minionPointGo = Instantiate(minionPointPrefab, minionPointSpawnPoint.transform.position, Quaternion.identity);
            // The minion point prefab needs a RangeSensor2D on child 0 and the landing point as
            // child 1.
            minionPoint = minionPointGo.transform.GetChild(0).GetComponent<RangeSensor2D>();
            landingPoint = minionPointGo.transform.GetChild(1);

            var minionEatGo = Instantiate(minionEatSkillPrefab,transform.position,Quaternion.identity);
            minionEatSkill = minionEatGo.GetComponent<Skill>();
            if (minionEatSkill != null)
            {
                minionEatSkill.owner = gameObject;
            }
        
            var tentacleImpactGo = Instantiate(tentacleImpactSkillPrefab,transform.position,Quaternion.identity);
            tentacleSkill = tentacleImpactGo.GetComponent<Skill>();
            if (tentacleSkill != null)
            {
                tentacleSkill.owner = gameObject;
            }

            // A Knockback component is added to the hero on every call.
            var knockback = Hero.Instance.gameObject.AddComponent<Knockback>();
            knockback.timeKnockbacking = 0.25f; 
        
            // add a modifier to the health of the World Eater proportionally to the number of mobs eaten
            health.Attribute.AddModifier(new AttributeModifier(10 * _totalMobsAte,"worldeater"));

            // A tenth of the pooled damage lands at once. For example, 3000 taken removes 300.
            health.Remove(damagePool * 0.1f);
            
            InvokeRepeating(nameof(PassiveHealing),2,2);
            StartCoroutine(ArenaLogic());
            StartCoroutine(ArenaTentacleLogic());
        }

        /// <summary>
        /// Heal passively the world eater while not in arena mode
        /// </summary>
        void PassiveHealing()
        {
            if(_arenaMode == false)
                health.Add(99999,false,false,true);
        }
        
        /// <summary>
        /// Controls the behaviors that should be executed each evo stage
        /// </summary>
        private void Update()
        {
            // Forced off every frame in arena mode, overriding anything that turns it back on.
            if (_arenaMode)
            {
                hitbox.isActive = false;
            }

            ArenaDebuffsHandler();
            
            switch (currentEvolutionStage)
            {
                case EvolutionStage.Small: 
                {
                    SmallContainer.SetActive(true);
                    MediumContainer.SetActive(false);
                    BigContainer.SetActive(false);
                    rangeSensor.SensorRange = _sensorRange;
                    _mainCollider.radius = _mainColliderRadius;
                    break;
                }
                case EvolutionStage.Medium:
                {
                    SmallContainer.SetActive(false);
                    MediumContainer.SetActive(true);
                    BigContainer.SetActive(false);
                    // Always scaled from the cached base values. For example, a base range of 4
                    // becomes 5.8 in Medium and 10 in Big.
                    rangeSensor.SensorRange = _sensorRange * 1.45f;
                    _mainCollider.radius = _mainColliderRadius * 1.25f;
                    break;
                }
                case EvolutionStage.Big:
                {
                    SmallContainer.SetActive(false);
                    MediumContainer.SetActive(false);
                    BigContainer.SetActive(true);
                    rangeSensor.SensorRange = _sensorRange * 2.5f;
                    _mainCollider.radius = _mainColliderRadius * 2f;
                    break;
                }
            }
        }
        

        /// <summary>
        /// Aplies damage to the player if out of the Arena area
        /// </summary>
        void ArenaDebuffsHandler()
        {
            // Fires when the arena sensor detects nothing, at most once per _arenaDamageTick
            // seconds. It deals a flat 20 and blocks healing.
            if (_arenaMode && arenaSensor != null && arenaSensor.DetectedObjects.Count < 1 && _arenaDamageTimer.IsRunning == false)
            {
                _arenaDamageTimer.StartTimer(_arenaDamageTick, true);
                var health = Hero.Instance.Health;
                health.ManualCallOnDamage(20, null, hitbox);
                health.SetHealBlockByArea();
            }
        }

        /// <summary>
        /// Handles the basic World Eater routine
        /// </summary>
        /// <returns></returns>
        IEnumerator ArenaLogic()
        {
            _startPosition = transform.position;
            
            yield return new WaitForSeconds(delayToStartArenaLogic);

            while (true)
            {
                // Each cycle waits, then starts a wave that runs alongside the landings, which
                // begin one second later. With defaults, five landings take 5 × (2 + 2 + 2) = 30
                // s.
                yield return new WaitForSeconds(minionWaveCooldown);

                StartCoroutine(MinionWave());
                
                // wait for the last minion spawn
                yield return new WaitForSeconds(1);
                
                for (int i = 0; i < landingAmount; i++)
                {
                    transform.DOMove(landingPoint.transform.position, timeLanding);

                    yield return new WaitForSeconds(timeLanding);
                    landingHitbox.SetActive(true);
                    
                    EatMinions();

                    yield return new WaitForSeconds(landedDuration);
                    landingHitbox.SetActive(false);
                    
                    // With equal timeLanding and timeBetweenLandings, the return tween ends just
                    // as the next landing starts.
                    transform.DOMove(_startPosition, timeLanding);
                    yield return new WaitForSeconds(timeBetweenLandings);
                }
                
                yield return null;
            }
        }
        
        
        /// <summary>
        /// Handles the basic World Eater tentacle routine
        /// </summary>
        /// <returns></returns>
        IEnumerator ArenaTentacleLogic()
        {
            yield return new WaitForSeconds(delayToStartArenaLogic);

            while (true)
            {
                // Runs independently of ArenaLogic, once every tentaclesCooldown seconds after the
                // shared start delay.
                yield return new WaitForSeconds(tentaclesCooldown);

                SpawnTentacle();
                
                yield return null;
            }
        }
        
        /// <summary>
        /// Initializes a tentacle
        /// </summary>
        void SpawnTentacle()
        {
            try
            {
                // A copy, so removing picks leaves tentacleSpawnPoints intact and the three chosen
                // points never repeat.
                var mixedPoints = new List<Transform>();
                foreach (var spawnPoint in tentacleSpawnPoints)
                {
                    mixedPoints.Add(spawnPoint);
                }

                var selectedPoints = new List<Transform>();
                // With fewer than three spawn points the copy runs empty and indexing throws. The
                // catch logs it and that round spawns nothing.
                for (int i = 0; i < 3; i++)
                {
                    var randomNum = PXDice.Range(0, mixedPoints.Count);
                    var point = mixedPoints[randomNum];
                    selectedPoints.Add(point);
                    mixedPoints.RemoveAt(randomNum);
                }

                foreach (var selectedPoint in selectedPoints)
                {
                    // The single impact skill is launched once per chosen point.
                    tentacleSkill.Launch(Vector2.zero,0,null,selectedPoint.transform.position,true);
                }

                StartCoroutine(SpawnTentacles(selectedPoints));
                
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Spawns the tentacle after an impact cooldown  
        /// </summary>
        /// <param name="spawnPoints"></param>
        /// <returns></returns>
        IEnumerator SpawnTentacles(List<Transform> spawnPoints)
        {
            // Mobs appear this long after the impact skills launch.
            yield return new WaitForSeconds(delayToSpawnTentaclesAfterImpact);
            
            foreach (var spawnPoint in spawnPoints)
            {
                Instantiate(tentacleMob, spawnPoint.position, Quaternion.identity);
            }
        }
        
        /// <summary>
        /// Let the World Eater "eat" the minions
        /// </summary>
        void EatMinions()
        {
            try
            {
                minionEatSkill.Launch(Vector2.zero, 0, null, minionEatSkill.transform.position, false);
           
                if (minionPoint.DetectedObjects.Count > 0)
                {
                    if (minionHealFeedback != null)
                    {
                        minionHealFeedback.PlayFeedbacks();
                    }
                    
                    // Each minion heals a share of max health. For example, 5% of 10000 is 500,
                    // and 4 minions give 2000.
                    foreach (var minion in minionPoint.DetectedObjects)
                    {
                        health.Add(health.Attribute.Max * (percentageHealedPerMinion / 100),true,false,true);
                        
                        Destroy(minion);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Spawns the minions
        /// </summary>
        /// <returns></returns>
        IEnumerator MinionWave()
        {
            for (int i = 0; i < minionAmount; i++)
            {
                yield return new WaitForSeconds(cooldownBetweenMinionSpawns);
                
                // Normalised then scaled, so each minion spawns 20 units from minionPoint in a
                // random direction.
                var randomDirection = PXMath.RandomRadiusPoint(1).normalized * 20; 
                Vector3 spawnPoint = minionPoint.transform.position + new Vector3(randomDirection.x,randomDirection.y,0);

                var wem = Instantiate(worldEaterMinion, spawnPoint, Quaternion.identity).GetComponent<WorldEaterMinion>();
                wem.Init(this);
            }
        }

        /// <summary>
        /// Stages only advance Small, then Medium, then Big. No code here moves back.
        /// </summary>
        public enum EvolutionStage
        {
            Small,
            Medium,
            Big,
        }
    }
}
