/*
 * Runtime component for an enemy that gathers its sibling components, scales its stats, and hands
 * the object back to a spawner or destroys it when it dies. Awake assigns a unique runtime number
 * and caches components, subscribing to the Health death event; Start finds the player transform
 * and schedules AddMods half a second later. Spawn revives a dead enemy and raises OnSpawn. A
 * death runs UnloadAndDespawn, which disposes talents before Despawn either destroys the object,
 * uses endless despawn, or moves it to (-30000, -30000) and passes it with pk to the spawner.
 * Pulse probes for Ground colliders around the enemy.
 */
using System;
using System.Collections.Generic;
using JALMEFEN.ActionPipelineSystem;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Stats;
using Dravirel.Helpers;
using AlmeTro.RPG;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace AlmeTro.Talents
{
    /// <summary>
    /// The Enemy/Monster class.
    /// </summary>
    public class Enemy : MonoBehaviour
    {
        /// <summary>
        /// Set from AutoIncrement in Awake and passed to the spawner in Despawn to identify this
        /// instance.
        /// </summary>
        public int pk;
        private AlmeTro.RPG.Health _health;
        public int xp = 100;
        
        public EnemyTier tier;
        public EnemyClass enemyClass;
        public EnemyType type;

        [Header("Intl")] 
        public string intlID;
        public string intlDefault;
        
        
        [Header("Health Bar")]
        public Transform hpPivot;
        public GameObject customBar;

        [Header("Plaguelands")]
        public bool getPlaguelandsExtraBuff;
        public ParticleSystem target;
        
        
        public float extraHpPercentage = 15f;
        public float extraDamagePercentage = 10f;
        public float extraSpeedPercentage = 3f;

        /// <summary>
        /// Stays null unless assigned or set by Spawn; Despawn destroys the object while it is
        /// null.
        /// </summary>
        public GartaRel.ScarletSpawner spawnManager;
        private Transform playerReference;

        private TOSTalentProxy _talentProxy;
        private AlmeTro.RPG.TOSRpg _rpg;
        private Hitbox _hitbox;
        private Stats _stats;
        private GartaRel.ScarletLoot _loot;
        private GartaRel.ScarletFollower _follower;
        private SpriteRenderer _spriteRenderer;
        private Animator _animator;
        private SensorToolkit.RangeSensor2D _safeSensor;

        public AlmeTro.RPG.TOSRpg Rpg => _rpg;

        public Hitbox Hitbox => _hitbox;

        public AlmeTro.RPG.Health Health => _health;

        public Stats Stats => _stats;

        public SpriteRenderer SpriteRenderer => _spriteRenderer;

        public Animator Animator => _animator;

        public GartaRel.ScarletFollower Follower => _follower;

        public GartaRel.ScarletLoot Loot => _loot;

        private void Awake()
        {
            pk = AutoIncrement.GetUniqueRuntimeNumber();
            Init();
        }
        

        /// <summary>
        /// Every lookup assumes a Health component on the same object, because its OnDeath is
        /// subscribed without a null check; each call adds one more subscription.
        /// </summary>
        public void Init()
        {
            _rpg = GetComponent<AlmeTro.RPG.TOSRpg>();
            _hitbox = GetComponent<Hitbox>();
            _health = GetComponent<AlmeTro.RPG.Health>();
            _health.OnDeath += HealthOnOnDeath;
            _talentProxy = GetComponent<TOSTalentProxy>();
            _loot = GetComponent<GartaRel.ScarletLoot>();
            _stats = GetComponent<Stats>();
            _follower = GetComponent<GartaRel.ScarletFollower>();
            
            //caching
            _spriteRenderer = _follower == null ? null : _follower.spriteRenderer;
            // The animator is read from the sprite renderer's object, so it is null whenever the
            // follower or its sprite renderer is missing.
            _animator = _spriteRenderer == null ? null : _spriteRenderer.GetComponent<Animator>();
        }

        private void Start()
        {
            var scarletController = GartaRel.ScarletController.Instance;
            if (scarletController != null)
            {
                playerReference = scarletController.transform;
            }
            
            //pending scale manager
            Invoke(nameof(AddMods), 0.5f);
        }

        /// <summary>
        /// Does nothing unless loot, health, stats and the ScarletScale instance all exist. The
        /// loot tier picks the scale data, with General sharing Common's. Health and move speed get
        /// flat-percentage modifiers and physical power a simple one, all tagged corruption.
        /// </summary>
        private void AddMods()
        {
            if (_loot != null && _health != null && GartaRel.ScarletScale.Instance != null && _stats != null)
            {
                //get scale
                GartaRel.ScarletScaleData scale = null;
                switch (_loot.tier)
                {
                    case GartaRel.LootTier.Common:
                        scale = GartaRel.ScarletScale.Instance.Common;
                        break;

                    case GartaRel.LootTier.Elite:
                        scale = GartaRel.ScarletScale.Instance.Elite;
                        break;

                    case GartaRel.LootTier.Boss:
                        scale = GartaRel.ScarletScale.Instance.Boss;
                        break;

                    case GartaRel.LootTier.General:
                        scale = GartaRel.ScarletScale.Instance.Common;
                        break;
                }

                _health.Attribute.AddModifier(new AttributeModifier(scale.CachedHPScale, "corruption", 0, AttributeType.FlatPercentage));
                //for revive influences we will use a waaay biggger number
                _health.Add(10000000, false, false, true);

                _stats.GetFloatStat("MoveSpeed")
                    .AddModifier(new AttributeModifier(scale.CachedSpeedScale, "corruption", 0,
                        AttributeType.FlatPercentage));

                _stats.GetFloatStat("PhysicalPower")
                    .AddModifier(new AttributeModifier(scale.CachedDamageScale, "corruption", 0,
                        AttributeType.Simple));
            }
        }
        

        public event SpawnEvent OnSpawn;

        /// <summary>
        /// Stores the spawner so Despawn can return the enemy to it, revives a dead enemy, and
        /// raises OnSpawn; an exception from a subscriber is logged rather than thrown.
        /// </summary>
        public void Spawn(GartaRel.ScarletSpawner spawnManager)
        {
            this.spawnManager = spawnManager;
            
            if (_health.isDead)
            {
                _health.Revive();
            }

            try
            {
                OnSpawn?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        public delegate void SpawnEvent();

        private void HealthOnOnDeath()
        {
            UnloadAndDespawn();
        }

        /// <summary>
        /// Errors from talent disposal are logged so that Despawn still runs.
        /// </summary>
        public void UnloadAndDespawn()
        {
            try
            {
                DisposeTalents();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }

            Despawn();
        }

        /// <summary>
        /// Copies the proxy's talent list first, so the loop is unaffected if disposing a talent
        /// changes the proxy's list; null entries are skipped.
        /// </summary>
        private void DisposeTalents()
        {
            var dispTalents = new List<TalvoNo.Talent>();
            dispTalents.AddRange(_talentProxy.talents);
            foreach (var t in dispTalents)
            {
                if (t != null)
                {
                    t.Dispose();
                }
            }
        }


        public void Despawn()
        {
            //just destroy it
            if (spawnManager == null)
            {
                Destroy(gameObject);
                return;
            }
            
            // Endless mode hands the enemy to DespawnEndless and skips the off-screen move.
            if (GartaRel.ScarletScale.Instance.Endless)
            {
                spawnManager.DespawnEndless(this);
                return;
            }
            
            // The object is moved far out of view before the spawner receives it together with its
            // pk.
            transform.position = new Vector3(-30000, -30000);
            spawnManager.Despawn(pk, gameObject);
        }

        /// <summary>
        /// Returns true when no Ground-layer collider is detected within range 1 of the enemy. The
        /// sensor child is created on first use and reconfigured for a manual pulse on every call.
        /// </summary>
        public bool Pulse()
        {
            if (_safeSensor == null)
            {
                var ss = Instantiate(new GameObject("Sensor"), transform);
                _safeSensor = ss.AddComponent<SensorToolkit.RangeSensor2D>();
            }

            _safeSensor.SensorUpdateMode = SensorToolkit.RangeSensor2D.UpdateMode.Manual;
            _safeSensor.EnableTagFilter = false;
            _safeSensor.SensorRange = 1;
            _safeSensor.DetectsOnLayers = LayerMask.GetMask("Ground");
            _safeSensor.Pulse();

            return _safeSensor.DetectedObjects.Count <= 0;
        }
    }
}
