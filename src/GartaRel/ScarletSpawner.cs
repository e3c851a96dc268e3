/*
 * Spawns enemies around the player in one of two modes, chosen in Start from ScarletScale. In
 * normal mode, the map's flow assets are queued. Each Update, when the cooldown is idle and the
 * live count is below the current flow's desiredAmount, a cooldown taken from the flow curves
 * starts and a coroutine spawns a batch picked from a chance-weighted index pool. It then moves to
 * the next flow once the flow timer has stopped. Enemies are tracked by pk in dictionaries that
 * Despawn clears. In endless mode, each TimeCounter minute change weighs entities by hour curves
 * and spawns them with HP and power modifiers that grow with elapsed time, and DespawnEndless
 * drops loot by tier.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.ootii.Messages;
using DebuggingEssentials;
using DG.Tweening.Plugins.Core.PathCore;
using Lean.Pool;
using MoreMountains.Feedbacks;
using Dravirel.Helpers;
using JALMEFEN.DayCycle;
using JALMEFEN.DayCycle.Time;
using JALMEFEN.Math;
using JALMEFEN.Stats;
using GartaRel.Allies.Mission;
using GartaRel.Mission;
using GartaRel.Results;
using AlmeTro;
using AlmeTro.RPG;
using AlmeTro.Talents;
using UnityEngine;
using Unity.Mathematics;

namespace GartaRel
{
    public class ScarletSpawner : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; the static SkipWave console command reaches the spawner through it.
        /// </summary>
        public static ScarletSpawner Instance;
        public bool useDelay;
        public MinMax spawnRange;
        /// <summary>
        /// Percent chances passed to PXDice.GiveMe: one biases the spawn direction toward the
        /// player's movement, the other places a mob near the last one spawned.
        /// </summary>
        public float chanceToSpawnTowardsMovingDirection = 30;
        public float chanceToNextMobSpawnNearPreviousSpawnedMob = 15;
        
        // ELITES
        public float maxEliteAmount = 1;
        /// <summary>
        /// Caps on live elites and bosses, compared with the counts of _elitesDictionary and
        /// _bossDictionary; with 1, a second elite is refused until the first is despawned.
        /// </summary>
        public float maxBossAmount = 1;

        // BOSSES
        public Enemy worldEaterPrefab;
        public Enemy voraxPrefab;
        public Enemy vorgronPrefab;
        /// <summary>
        /// Minutes: InitNormal invokes the Vorgron spawn after vorgronDelay * 60 seconds, so 8
        /// gives 480 seconds.
        /// </summary>
        public float vorgronDelay = 8;

        /// <summary>
        /// GetFlow picks one of these per-map lists by ScarletScale.CurrentMapId; nightpineFlows is
        /// used for any map id not listed.
        /// </summary>
        [Space(10)]
        public List<ScarletSpawnFlow> nightpineFlows = new List<ScarletSpawnFlow>();
        public List<ScarletSpawnFlow> plaguelandsFlows = new List<ScarletSpawnFlow>();
        public List<ScarletSpawnFlow> oceanFlow = new List<ScarletSpawnFlow>();
        public List<ScarletSpawnFlow> bridgeFlow = new List<ScarletSpawnFlow>();
        public List<ScarletSpawnFlow> towerFlow = new List<ScarletSpawnFlow>();

        /// <summary>
        /// CurrentEndless picks one per-map list; EvaluateEndless adds corruptionEndless to it on
        /// every map.
        /// </summary>
        public List<EndlessEntity> nightpineEndless = new List<EndlessEntity>();
        public List<EndlessEntity> plaguelandsEndless = new List<EndlessEntity>();
        public List<EndlessEntity> oceanEndless = new List<EndlessEntity>();
        public List<EndlessEntity> bridgeEndless = new List<EndlessEntity>();
        public List<EndlessEntity> towerEndless = new List<EndlessEntity>();
        public List<EndlessEntity> corruptionEndless = new List<EndlessEntity>();
        
        /// <summary>
        /// EvaluateRange finds entries by id and samples their hourCurve at the current time of day
        /// to get an entity's spawn weight.
        /// </summary>
        public List<EndlessRange> endlessSpawnRanges = new List<EndlessRange>();
        /// <summary>
        /// endlessMobLimit is sampled at timeInFloat; endlessHP, endlessPower and endlessFlow are
        /// sampled at a step index that rises by one every 180 units of TotalTime.
        /// </summary>
        public AnimationCurve endlessMobLimit;
        public AnimationCurve endlessHP;
        public AnimationCurve endlessPower;
        public AnimationCurve endlessFlow = new AnimationCurve(new Keyframe(0, 1), new Keyframe(100, 5));
        public VerticalMapGenerator verticalMap;
        public BridgeMission bridgeMission;
        public List<MobLootConfig> endlessLoot;
        /// <summary>
        /// Overwritten in Start from ScarletScale.Instance.Vertical; when true, GetPosition keeps
        /// spawn directions between 70 and 110 degrees and turns off clustering near the last mob.
        /// </summary>
        public bool spawnInNorthField;

        /// <summary>
        /// Valid mob configs of the current flow; _mobPool holds indices into this list.
        /// </summary>
        private readonly List<PXSpawnSystem.MobConfig> _mobSource = new List<PXSpawnSystem.MobConfig>();
        /// <summary>
        /// Each config index appears chance times, so a uniform pick is weighted: chances 3 and 1
        /// give four entries, three of them 0, so the first mob is picked 75% of the time.
        /// </summary>
        private readonly List<int> _mobPool = new List<int>();
        /// <summary>
        /// Flows still to play, in list order; the current flow has already been dequeued.
        /// </summary>
        private readonly Queue<ScarletSpawnFlow> _flowQueue = new Queue<ScarletSpawnFlow>();
        /// <summary>
        /// Live normal-mode enemies by pk; the count is checked against desiredAmount and feeds
        /// towardsDesiredAmountCurve.
        /// </summary>
        private readonly Dictionary<int, Enemy> _enemyDictionary = new Dictionary<int, Enemy>();
        /// <summary>
        /// Runs for the current flow's flowDurationInSeconds; GetNextFlow only advances after it
        /// stops.
        /// </summary>
        private readonly PXTimer _currentFlowTimer = new PXTimer();
        
        private readonly Dictionary<int, Enemy> _elitesDictionary = new Dictionary<int, Enemy>();
        private readonly Dictionary<int, Enemy> _bossDictionary = new Dictionary<int, Enemy>();
        /// <summary>
        /// Cleared whenever a new flow starts, which allows at most one elite and one boss per
        /// flow, on top of the global caps.
        /// </summary>
        private bool _eliteSpawnedThisWave;
        private bool _bossSpawnedThisWave;
        
        /// <summary>
        /// Endless-mode live instances, pruned at the start of each EvaluateEndless.
        /// </summary>
        private readonly List<Enemy> _enemyInstances = new List<Enemy>();

        private ScarletSpawnFlow _currentSpawnFlow;
        /// <summary>
        /// Created only in InitNormal; while it runs, UpdateNormal starts no new batch.
        /// </summary>
        private PXTimer _cooldown;
        
        /// <summary>
        /// The anchor point for clustered spawns; it is only used while its object is still active.
        /// </summary>
        private Enemy _lastSpawnedMob = null;
        
        public int SpecialMonsterAmount => _elitesDictionary.Count + _bossDictionary.Count;
        private bool EliteMax => _elitesDictionary.Count >= maxEliteAmount;
        private bool BossMax => _bossDictionary.Count >= maxBossAmount;

        /// <summary>
        /// The player's transform; UpdateNormal does nothing while it is null.
        /// </summary>
        private Transform Pivot => ScarletController.Instance.transform;

        private void Awake()
        {
            Instance = this;
        }

        public void Start()
        {
            // Read before the mode branch, because GetPosition uses it in both modes.
            spawnInNorthField = ScarletScale.Instance.Vertical;
            
            // Endless returns before InitNormal, so _cooldown and the flow queue stay unset;
            // Update checks the same flag so that UpdateNormal never runs in that case.
            if (ScarletScale.Instance.Endless)
            {
                InitEndless();
                return;
            }

            InitNormal();
        }

        private void Update()
        {
            if (ScarletScale.Instance.Endless) return;
                UpdateNormal();
        }

        // NORMAL MODE

        private void InitNormal() {

            // Must exist before the first Update, which reads IsRunning on it.
            _cooldown = new PXTimer();

            foreach (ScarletSpawnFlow flow in GetFlow().Where(f => f != null))
            {
                _flowQueue.Enqueue(flow);
            }

            // The first flow is dequeued without refilling the pool; FillMobPool follows because
            // it reads _currentSpawnFlow.
            GetNextFlow(true);
            
            FillMobPool();

            // Pools are created up front for the mobs of every flow on the map, not only the
            // current one.
            foreach (ScarletSpawnFlow flow in GetFlow().Where(f => f != null))
            {
                foreach (var mob in flow.mobConfig.Where(mob => mob != null))
                {
                    mob.CreatePool();
                }
            }

            // The World Eater is always scheduled; SpawnWorldEaterDelayed itself decides whether
            // it appears.
            Invoke(nameof(SpawnWorldEaterDelayed), 1.25f);

            switch (ScarletScale.CurrentMapId)
            {
                case "scarletbridge":
                    Invoke(nameof(SpawnVorgronDelayed), vorgronDelay * 60);
                    // The map is assigned before Init is called.
                    MissionManager.Instance.AddMission(bridgeMission);
                    bridgeMission.map = verticalMap;
                    bridgeMission.Init();
                    break;
                case "gartarel1":
                    Invoke(nameof(SpawnVoraxDelayed), 1.25f);
                    break;
            }
        }

        private void UpdateNormal()
        {
            // A batch starts only when the player exists, no boss fight is running, the cooldown
            // is idle and the live count is below desiredAmount.
            if (Pivot == null || GameManager.Instance.bossFightIsHappening ||
                _cooldown.IsRunning || _enemyDictionary.Count >= _currentSpawnFlow.desiredAmount) return;

            // The cooldown starts before the coroutine, so later frames skip until it ends even
            // while the batch is still spawning.
            _cooldown.StartTimer(GetFlowSpawnTime(), true);
            StartCoroutine(SpawnRoutine());
        }
        
        private List<ScarletSpawnFlow> GetFlow() =>
            ScarletScale.CurrentMapId switch
            {
                "plaguelands" => plaguelandsFlows,
                "ocean" => oceanFlow,
                "scarletbridge" => bridgeFlow,
                "gartarel1" => towerFlow,
                _ => nightpineFlows
            };

        private void SpawnWorldEaterDelayed()
        {
            if (ScarletScale.Instance == null) return;
            // Needs a corruption level above 9, and never appears on the bridge or tower maps.
            if (ScarletScale.Instance.currentCorruptionLevel <= 9 || 
                ScarletScale.CurrentMapId == "scarletbridge" ||
                ScarletScale.CurrentMapId == "gartarel1") return;

            Transform player = ScarletController.Instance.transform;
            bool towardsMovingDirection = ScarletController.Instance.IsMoving && PXDice.GiveMe(chanceToSpawnTowardsMovingDirection, 2);
            Vector3 temporaryRandomPoint = PXMath.RandomRadiusPoint(1).normalized;

            // Mirrors the random unit direction into the quadrant of the movement vector: (-0.6,
            // 0.8) with movement (1, -1) becomes (0.6, -0.8). Mathf.Sign returns 1 for 0, so a
            // zero component counts as positive.
            if (towardsMovingDirection) temporaryRandomPoint = new Vector3(Mathf.Abs(temporaryRandomPoint.x) * Mathf.Sign(ScarletController.Instance.MovementVector.x),
                Mathf.Abs(temporaryRandomPoint.y) * Mathf.Sign(ScarletController.Instance.MovementVector.y));

            Vector3 randomPoint = temporaryRandomPoint * spawnRange.GetValue;
            Vector3 pos = player.position + new Vector3(randomPoint.x, randomPoint.y, 0);


            // Clustering is tried only when no direction bias was applied; the point lies one unit
            // from the last mob and is used only if it is off-screen.
            if (!towardsMovingDirection && PXDice.GiveMe(chanceToNextMobSpawnNearPreviousSpawnedMob, 2))
            {
                if (_lastSpawnedMob != null && _lastSpawnedMob.gameObject.activeInHierarchy)
                {
                    Vector3 newPos = _lastSpawnedMob.transform.position + PXMath.RandomRadiusPoint(1).normalized;

                    if (!IsVisibleToCamera(newPos))
                    {
                        pos = newPos;
                    }
                }
            }
            
            
            // Not added to _enemyDictionary, so it does not count toward desiredAmount.
            LeanPool.Spawn(worldEaterPrefab, pos, quaternion.identity).Spawn(this);
        }

        private void SpawnVorgronDelayed()
        {
            // The x position is fixed and the point is 200 units below the hero; the instance is
            // stored on bridgeMission.
            bridgeMission.vorgron = Instantiate(vorgronPrefab, new Vector3(11.15f, Hero.Instance.transform.position.y - 200), Quaternion.identity);
        }

        private void SpawnVoraxDelayed()
        {
            Instantiate(voraxPrefab, Hero.Instance.transform.position + new Vector3(0, 10), Quaternion.identity);
        }
        
        /// <summary>
        /// The first call only dequeues. Later calls wait for the flow timer and also refill the
        /// mob pool. With an empty queue, the last flow stays active for good.
        /// </summary>
        private void GetNextFlow(bool first = false) {
            if (first) {
                if (_flowQueue.Count <= 0) return;

                _eliteSpawnedThisWave = false;
                _bossSpawnedThisWave = false;
                _currentSpawnFlow = _flowQueue.Dequeue();
                _currentFlowTimer.StartTimer(_currentSpawnFlow.flowDurationInSeconds, true);
                return;
            }
            if (_currentFlowTimer.IsRunning || _flowQueue.Count <= 0) return;
            
            _eliteSpawnedThisWave = false;
            _bossSpawnedThisWave = false;
            _currentSpawnFlow = _flowQueue.Dequeue();
            _currentFlowTimer.StartTimer(_currentSpawnFlow.flowDurationInSeconds, true);
            FillMobPool();
        }

        /// <summary>
        /// Same as a later GetNextFlow, but it ignores the flow timer.
        /// </summary>
        private void SkipFlow() {
            if (_flowQueue.Count <= 0) return;
            
            _eliteSpawnedThisWave = false;
            _bossSpawnedThisWave = false;
            _currentSpawnFlow = _flowQueue.Dequeue();
            _currentFlowTimer.StartTimer(_currentSpawnFlow.flowDurationInSeconds, true);
            FillMobPool();
        }
        
        private void FillMobPool() {
            _mobSource.Clear();
            _mobPool.Clear();

            foreach (PXSpawnSystem.MobConfig mob in _currentSpawnFlow.mobConfig.Where(m => m != null))
            {
                // Only configs whose prefab has an Enemy component enter the source list.
                if (mob.mobPrefab != null && mob.mobPrefab.GetComponent<Enemy>() != null)
                {
                    _mobSource.Add(mob);
                }
            }

            for (var i = 0; i < _mobSource.Count; i++) {
                PXSpawnSystem.MobConfig mob = _mobSource[i];
                if (mob == null) continue;
                // A chance of 0 adds no entries, so that mob is never picked.
                for (int j = 0; j < mob.chance; j++) {
                    _mobPool.Add(i);
                }
            }
            
            PXShuffle.Shuffle(_mobPool);
        }
        
        /// <summary>
        /// Spawns one mob per frame. Picks that SpawnMob rejects still use up a slot in the batch.
        /// </summary>
        private IEnumerator SpawnRoutine() {
            for (int i = 0; i < _currentSpawnFlow.numberOfMobsToBeSpawnedTogether; i++) {
                SpawnMob();
                yield return null;
            }
            // After each batch, the flow advances if its timer has stopped.
            GetNextFlow(false);
        }
        
        /// <summary>
        /// With baseRate 0.1, flowCurve giving 1 and no live enemies (towardsDesiredAmountCurve 3
        /// at 0 by default), the cooldown is 0.1 / 1 / 3 ≈ 0.033 s; it gets longer as the live
        /// count grows and the curve falls.
        /// </summary>
        private float GetFlowSpawnTime()
        {
            return _currentSpawnFlow.baseRate / _currentSpawnFlow.flowCurve.Evaluate(_currentFlowTimer.NormalizedTime)
                   / _currentSpawnFlow.towardsDesiredAmountCurve.Evaluate(_enemyDictionary.Count);
        }
        
        private void SpawnMob() {
            // A uniform index into the weighted pool, mapped back to its config.
            var mobId = _mobPool[PXDice.Range(0, _mobPool.Count)];
            PXSpawnSystem.MobConfig mobPick = _mobSource[mobId];

            if (ScarletScale.Instance == null || mobPick == null || mobPick.mobPrefab == null) return;
            
            // A prefab without ScarletLoot is never spawned; one with it is skipped while the
            // corruption level is below its minimum.
            if (mobPick.mobPrefab.GetComponent<ScarletLoot>() is { } lootData) {
                if (mobPick.minimumCorruptionLevel > ScarletScale.Instance.currentCorruptionLevel) return;
            }
            else return;

            // Mobs that list events appear only during one of those events, and never during the
            // default or night event.
            if (mobPick.possibleEvents.Count > 0) {
                if (EventManager.Instance.currentEvent == EventManager.Instance.defaultEvent || 
                    EventManager.Instance.currentEvent == EventManager.Instance.nightEvent ||
                    !mobPick.possibleEvents.Contains(EventManager.Instance.currentEvent)) return;
            }

            // Elites and bosses are refused when the global cap is reached or one already spawned
            // in this flow.
            switch (lootData.tier)
            {
                case LootTier.Elite when EliteMax || _eliteSpawnedThisWave:
                case LootTier.Boss when BossMax || _bossSpawnedThisWave:
                    return;
            }

                // Affixes are injected and the position is set before registration and Spawn.
                Enemy mobInstance = LeanPool.Spawn(mobPick.mobPrefab.GetComponent<Enemy>());
                AffixHandler.Instance.InjectMobAffixes(mobInstance.gameObject);
                mobInstance.transform.position = GetPosition(mobInstance);
            
                switch (lootData.tier)
                {
                    case LootTier.Elite:
                        _eliteSpawnedThisWave = true;
                        _elitesDictionary[mobInstance.pk] = mobInstance;
                        break;
                    case LootTier.Boss:
                        _bossSpawnedThisWave = true;
                        _bossDictionary[mobInstance.pk] = mobInstance;
                        break;
                }
            
                // Every tier is registered here, so elites and bosses also count toward
                // desiredAmount.
                _enemyDictionary[mobInstance.pk] = mobInstance;
                _lastSpawnedMob = mobInstance;
            
                // Called after registration, so the mob is already tracked by pk when its own
                // Spawn runs.
                mobInstance.Spawn(this);
        }
        
        private Vector3 GetPosition(Enemy enemy)
        {
            // In north-field mode the angle is drawn between 70 and 110 degrees, which is an
            // upward cone: 90 gives (0, 1).
            Vector3 temporaryRandomPoint = spawnInNorthField ?
                (new Vector3(Mathf.Cos(PXDice.Range(70, 110) * Mathf.Deg2Rad), Mathf.Sin(PXDice.Range(70, 110) * Mathf.Deg2Rad))).normalized
                :
                PXMath.RandomRadiusPoint(1).normalized;

            if (ScarletController.Instance.IsMoving && PXDice.GiveMe(chanceToSpawnTowardsMovingDirection, 2)) 
                temporaryRandomPoint = new Vector3(Mathf.Abs(temporaryRandomPoint.x) * Mathf.Sign(ScarletController.Instance.MovementVector.x), Mathf.Abs(temporaryRandomPoint.y) * Mathf.Sign(ScarletController.Instance.MovementVector.y));
            
            // The unit direction is scaled by a spawnRange sample and kept in the XY plane around
            // the player.
            Vector3 toRadiusClamp = temporaryRandomPoint * spawnRange.GetValue;
            Vector3 pos = Pivot.position + new Vector3(toRadiusClamp.x, toRadiusClamp.y, 0);

            // Clustering happens only outside north-field mode and while the player stands still;
            // the point is offset up to the spawnRange radius from the last mob and is used only
            // off-screen.
            if (!spawnInNorthField && !ScarletController.Instance.IsMoving && PXDice.GiveMe(chanceToNextMobSpawnNearPreviousSpawnedMob, 2))
            {
                if (_lastSpawnedMob != null && _lastSpawnedMob.gameObject.activeInHierarchy)
                {
                    Vector3 newPos = _lastSpawnedMob.transform.position + PXMath.RandomRadiusPoint(spawnRange.GetValue);

                    if (!IsVisibleToCamera(newPos))
                    {
                        pos = newPos;
                    }
                }
            }
            
            return pos;
        }

        private bool IsVisibleToCamera(Vector3 position)
        {
            Vector3 viewportPoint = Camera.main.WorldToViewportPoint(position);

            // On-screen means both viewport coordinates are in 0..1; depth is not checked.
            return viewportPoint is { x: >= 0 and <= 1, y: >= 0 and <= 1 };
        }

        /// <summary>
        /// Removes the pk from each tracking dictionary where it is present, then returns the
        /// object to LeanPool; unknown pks only skip the removals.
        /// </summary>
        public void Despawn(int pk, GameObject mob) {
            
            if (_enemyDictionary.ContainsKey(pk)) _enemyDictionary.Remove(pk);

            if (_elitesDictionary.ContainsKey(pk)) {
                _elitesDictionary.Remove(pk);
            }

            if (_bossDictionary.ContainsKey(pk)) {
                _bossDictionary.Remove(pk);
            }
            
            LeanPool.Despawn(mob);
        }

        /// <summary>
        /// An admin console command that forwards to SkipFlow on the singleton.
        /// </summary>
        [ConsoleCommand("SkipWave", "", AccessLevel.Admin)]
        public static void SkipWave()
        {
            Instance.SkipFlow();
        }
        
        // ENDLESS
        
        private void InitEndless()
        {
            // EvaluateEndless runs on every minute change; OnNight gets the day/night flag on each
            // period change.
            TimeCounter.Instance.OnMinuteChanged += EvaluateEndless;
            TimeCounter.Instance.OnPeriodChanged += OnNight;

            foreach (var lootConfig in endlessLoot.Where(mob => mob != null))
            {
                lootConfig.Init();
            }
        }

        /// <summary>
        /// On the switch to night, sends a_endlessdamage if the hero's hurtbox has not taken
        /// damage; on the switch to day, sends a_endlessday if the hero is alive.
        /// </summary>
        private void OnNight(bool isDay)
        {
            if (!isDay && !Hero.Instance.Hurtbox.alreadyTakeDamage)
            {
                MessageDispatcher.SendMessage("a_endlessdamage", 0);
            }

            if (isDay && !Hero.Instance.Health.isDead)
            {
                MessageDispatcher.SendMessage("a_endlessday", 0);
            }
        }
        
        private void EvaluateEndless(TimeData time)
        {
            _enemyInstances.RemoveAll(e => e == null || !e.gameObject.activeSelf || !e.gameObject.activeInHierarchy || e.Health.isDead);

            float sum = 0;

            // The total weight of all non-unique entities, used to normalize each one's spawn
            // chance.
            sum += CurrentEndless.Where(entity => !entity.unique).Sum(entity => EvaluateRange(entity.spawnRangeId)) +
                   corruptionEndless.Where(entity => !entity.unique).Sum(entity => EvaluateRange(entity.spawnRangeId));

            foreach (EndlessEntity entity in CurrentEndless.Concat(corruptionEndless))
            {
                // Unique entities appear only at their set hour. They skip the chance roll and the
                // global cap, but only one copy may be alive.
                if (entity.unique && time.Hours != entity.hour) continue;
                if (entity.enemy.intlID == "corruption-tentacles" 
                    && ScarletScale.CurrentMapId == "scarletbridge") continue;
                // Percent chance = 100 * weight * endlessFlow / sum: weights 2 and 6 (sum 8) with
                // endlessFlow 1 give 25% and 75%; with endlessFlow 3 they give 75% and 225%, which
                // is a certain spawn.
                if (!entity.unique
                    && !PXDice.GiveMe(
                        100 * EvaluateRange(entity.spawnRangeId) *
                        endlessFlow.Evaluate((int)(TimeCounter.Instance.TotalTime / 180)) / sum, 2))
                    continue;
                // The global cap on live endless enemies grows with time of day through
                // endlessMobLimit.
                if (!entity.unique && _enemyInstances.Count >= endlessMobLimit.Evaluate(TimeCounter.Instance.timeInFloat)) continue;

                // Per-type cap by intlID: 1 for unique entities, otherwise the entity's mobLimit.
                if (_enemyInstances.Count(e => e.intlID == entity.enemy.intlID) >= (entity.unique  ? 1 : entity.mobLimit)) continue;

                Enemy instance = LeanPool.Spawn(entity.enemy);
                
                instance.transform.position = GetPosition(instance);

                // Off
                instance.Loot.enabled = false;
                // The Loot component is turned off; endless drops come from endlessLoot in
                // DespawnEndless.
                instance.Spawn(this);
                _enemyInstances.Add(instance);

                FloatStat physical = instance.Stats.GetFloatStat("PhysicalPower");
                FloatStat magical = instance.Stats.GetFloatStat("MagicPower");

                // The same 180-unit step index used for endlessFlow picks the HP and power
                // scaling.
                float id = (int)(TimeCounter.Instance.TotalTime / 180);

                // Old endless modifiers are removed first, so pooled instances that are reused do
                // not stack scaling.
                instance.Health.Attribute.RemoveModifier("endless");
                physical.RemoveModifier("endless");
                magical.RemoveModifier("endless");

                instance.Health.Attribute.AddModifier(new AttributeModifier(endlessHP.Evaluate(id), "endless", 0, AttributeType.FlatPercentage));

                // One modifier instance is shared by both the physical and magical power stats.
                AttributeModifier powerModifier =
                    new AttributeModifier(endlessPower.Evaluate(id), "endless", 0, AttributeType.FlatPercentage);
                physical.AddModifier(powerModifier);
                magical.AddModifier(powerModifier);
            }
        }
        
        public void DespawnEndless(Enemy enemy) {
            // Uses the first loot config whose tier matches; with no match, the method returns
            // before dropping or despawning anything.
            MobLootConfig mobLootConfig = endlessLoot.FirstOrDefault(l => l.tier == enemy.Loot.tier);
            if (mobLootConfig == null) return;
            
            SpawnDropable(enemy, mobLootConfig.xp);
            SpawnDropable(enemy, mobLootConfig.gold);

            // Night shards drop only while TimeCounter reports night.
            if (TimeCounter.Instance.IsNight) {
                SpawnDropable(enemy, mobLootConfig.nightShard);
            }
            
            SpawnDropable(enemy, mobLootConfig.others);
            SpawnDropable(enemy, mobLootConfig.chest);
            SpawnDropable(enemy, mobLootConfig.items);
            
            transform.position = new Vector3(-30000, -30000);
            LeanPool.Despawn(enemy);
        }

        /// <summary>
        /// Spawns nothing without loot or a pickup prefab. All copies appear at one point within
        /// one unit of the enemy, and a fractional amount rounds up: 2.5 runs the loop 3 times.
        /// </summary>
        private void SpawnDropable(Enemy enemy, LootClassConfig config)
        {
            if (!config.HasLoot) return;

            Vector3 pos = enemy.transform.position + PXMath.RandomRadiusPoint(1);
            LootData dropData = config.Loot;
            
            if (dropData.pickUp == null) return;

            float amount = dropData.range.GetValue;
            
            for (int i = 0; i < amount; i++)
            {
                // Spawned objects without XPPickUp stay in the scene but are not activated or
                // initialized.
                XPPickUp pickup = LeanPool.Spawn(dropData.pickUp, pos, Quaternion.identity).GetComponent<XPPickUp>();
                
                if (pickup == null) continue;
                
                pickup.activated = true; 
                pickup.Init(1);
            }
        }
        
        /// <summary>
        /// The first spawn range with a matching id, with its hourCurve sampled at the current time
        /// of day.
        /// </summary>
        private float EvaluateRange(string id) => 
            endlessSpawnRanges.FirstOrDefault(r => r.id.Equals(id)).hourCurve.Evaluate(TimeCounter.Instance.timeInFloat);

        /// <summary>
        /// Uses the same map-id mapping as GetFlow, with nightpine as the fallback.
        /// </summary>
        private List<EndlessEntity> CurrentEndless =>
            ScarletScale.CurrentMapId switch
            {
                "plaguelands" => plaguelandsEndless,
                "ocean" => oceanEndless,
                "scarletbridge" => bridgeEndless,
                "gartarel1" => towerEndless,
                _ => nightpineEndless
            };
    }
}
