/*
 * Runs a timed recruitment task for the ally on this object. Start moves the ally to a random
 * offset from the hero and idles its follower. Update waits until the hero comes within
 * missionStartDistance, then OnStart registers the mission with MissionManager and starts the
 * countdown, which each later frame evaluates. Subclasses add their goal by overriding OnStart,
 * Update and OnComplete and calling the base; the base completion restores the follower, unlocks
 * the ally and disables this component. When the countdown ends OnFailed kills the ally, and the
 * ally's death runs OnDeathFailed.
 */
using System;
using com.ootii.Messages;
using JALMEFEN.Math;
using JALMEFEN.UI;
using JALMEFEN.Utility;
using Dravirel.Helpers;
using GartaRel.Allies;
using GartaRel.Minimap;
using SensorToolkit;
using AlmeTro.RPG;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GartaRel.Allies.Mission
{
    [RequireComponent(typeof(MiniMapSpot))]
    [RequireComponent(typeof(AllyFollower))]
    public abstract class AllyMission : GameMission
    {
        [SerializeField] protected float spawnProtectionRange = 10f;
        [SerializeField] private float minimumStartDistance = 50f;
        [SerializeField] private float maximumStartDistance = 75f;
        [SerializeField] private float missionStartDistance = 5f;
        [SerializeField] private float timeLimit = 2f;
        [SerializeField] public string id;
        [SerializeField] protected string defaultId;
        [SerializeField] protected string defaultDescription;
        
        [SerializeField] protected RangeSensor2D waterSensor;
        [SerializeField] protected RangeSensor2D treeSensor;

        private const string TitleColor = "#FED831";
        private const string DescriptionColor = "#C27E00";

        protected Vector3 Position
        {
            get => transform.position;
        }

        /// <summary>
        /// Planar distance from the hero to this ally; converting to Vector2 drops z.
        /// </summary>
        protected float Distance => Vector2.Distance(Ally.hero.transform.position, Position);

        protected Ally Ally;
        private readonly PXTimer _timer = new PXTimer();

        protected bool Started;

        protected bool Pause;

        /// <summary>
        /// The sensor copies are kept so that completion and failure can destroy them; they are
        /// created only in Start, hence the null checks before each Destroy.
        /// </summary>
        private RangeSensor2D _wsInstance;
        private RangeSensor2D _tsInstance;

        protected virtual void Awake()
        {
            Ally = GetComponent<Ally>();
        }

        protected virtual void Start()
        {
            var hPos = Ally.hero.transform.position;
            transform.position = hPos + PXMath.RandomTorusPoint(minimumStartDistance, maximumStartDistance);
            SpawnSensors(transform, spawnProtectionRange);
            
            Ally.follower.battleMode = false;
            Ally.follower.moveMode = false;
            Ally.follower.target = null;

            // Failure is driven by these two events: the countdown ending and the ally's death.
            _timer.OnTimerEnd += OnFailed;
            
            Ally.health.OnDeath += OnDeathFailed;
        }

        protected virtual void Update()
        {
            // While paused, neither the start check nor the timer runs, so a paused mission can
            // neither start nor time out.
            if (Pause)
            {
                return;
            }
            
            if (Started)
            {
                _timer.Evaluate();
            }
            else
            {
                if (Distance < missionStartDistance)
                {
                    OnStart();
                }
            }
        }

        protected void SpawnSensors(Transform parent, float range)
        {
            void Call(GameObject arg0, Sensor sensor)
            {
                foreach (GameObject col in sensor.DetectedObjects)
                {
                }
            }

            // Instantiated without a parent at the given position, so the sensors stay where they
            // spawned if the ally later moves.
            _wsInstance = Instantiate(waterSensor, parent.transform.position, Quaternion.identity);
            _tsInstance = Instantiate(treeSensor, parent.transform.position, Quaternion.identity);

            // Both sensors share one range; Start passes spawnProtectionRange.
            _wsInstance.SensorRange = _tsInstance.SensorRange = range;

            _wsInstance.OnDetected.AddListener(Call);
            _tsInstance.OnDetected.AddListener(Call);
        }

        protected virtual void OnStart()
        {
            Started = true;
            // timeLimit is in minutes: the default 2 becomes a 120 second countdown.
            _timer.StartTimer(timeLimit * 60, true);

            // The collider and follower sensors stay off for the whole mission and are switched
            // back on in OnComplete.
            Ally.col2D.enabled = false;
            Ally.follower.UseSensors = false;

            MissionManager.Instance.AddMission(this);
        }

        protected virtual void OnComplete()
        {
            MissionManager.Instance.RemoveMission(this);

            // Sends an immediate message named after id; for example, an id of smith sends
            // unlock-smith.
            MessageDispatcher.SendMessage("unlock-" + id, 0f);
            
            Ally.follower.battleMode = true;
            Ally.follower.moveMode = true;
            
            Ally.col2D.enabled = true;
            
            Ally.follower.UseSensors = true;
            
            Ally.follower.target = Ally.hero.transform;

            if (_wsInstance!=null)
            {
                Destroy(_wsInstance.gameObject);
            }

            if (_tsInstance != null)
            {
                Destroy(_tsInstance.gameObject);
            }
            
            ScarletSummonManager.Instance.AddSummon(Ally);
            
            MiniMap.Instance.RemoveSpot(Ally.miniMapSpot);
            
            _timer.ClearTimer();
            
            Ally.UseWeapon(null, 0f);
            
            // Disabling the component stops Update, so neither the start check nor the timer runs
            // again after completion.
            enabled = false;
        }

        protected virtual void OnFailed()
        {
            MissionManager.Instance.RemoveMission(this, false);
            
            if (_wsInstance!=null)
            {
                Destroy(_wsInstance.gameObject);
            }

            if (_tsInstance != null)
            {
                Destroy(_tsInstance.gameObject);
            }
            
            Ally.health.Kill();
        }

        /// <summary>
        /// Death cleanup reports the mission as failed and destroys the sensors but, unlike
        /// OnFailed, does not kill the ally.
        /// </summary>
        protected virtual void OnDeathFailed()
        {
            MissionManager.Instance.RemoveMission(this, false);
            
            if (_wsInstance!=null)
            {
                Destroy(_wsInstance.gameObject);
            }

            if (_tsInstance != null)
            {
                Destroy(_tsInstance.gameObject);
            }
        }

        /// <summary>
        /// Rich text for MissionManager's list: the title is localized under id with defaultId as
        /// the fallback and is followed by the remaining time from SecondsToClockString, then the
        /// description is localized under id plus -description.
        /// </summary>
        public override string ToString() =>
            $"<uppercase><color={TitleColor}>{JALMEFEN.Language.Intl.Get(id, defaultId)} ({_timer.RemainTime.SecondsToClockString()})</uppercase>" +
            $"\n<size=14> - <color={DescriptionColor}>{JALMEFEN.Language.Intl.Get(id+"-description", defaultDescription)}";
    }
}
