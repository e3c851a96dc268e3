/*
 * Keeps one instance alive across scenes to carry the chosen map and corruption level into a run.
 * Cache evaluates the reward curves and each enemy tier's curves at a level and stores the results
 * for readers. Start and SetCorruptionLevel call Cache, and in endless mode Update calls it again
 * whenever the time-derived level changes. After a won run, IncrementCorruptionState writes
 * unlocks back through ScarletSave. InjectCursesOnMapBasedOnCorruptionLevel pushes the configured
 * curse ids into AffixHandler for the two maps that have curse tables.
 */
using System;
using System.Collections.Generic;
using JALMEFEN.DayCycle.Time;
using JALMEFEN.Language;
using GartaRel.UI.Maps;
using UnityEngine;

namespace GartaRel
{
    /// <summary>
    /// The curses a map brings at one corruption level (ids of AffixHandler's curses).
    /// </summary>
    [Serializable]
    public class CorruptionCurses
    {
        /// <summary>
        /// GetCurse matches this exactly; a level with no entry brings no curses.
        /// </summary>
        public int corruptionLevel = 1;
        public List<string> curses = new List<string>();
    }

    /// <summary>
    /// Carries the map and the corruption level chosen on the map menu into the run,
    /// and the enemy and reward scales that come from that corruption level.
    /// </summary>
    public class ScarletScale : MonoBehaviour
    {
        public static ScarletScale Instance;
        /// <summary>
        /// Static, so it holds a value even before an instance exists; SetCurrentMap updates it.
        /// </summary>
        public static string CurrentMapId = MapList.nightpine.ToString();

        //corruption 11 is the endless mode, every 3 minutes in it counts as one more level
        private const int EndlessLevel = 11;
        /// <summary>
        /// Seconds of play per extra endless level.
        /// </summary>
        private const float EndlessLevelDuration = 180f;

        [Header("Enemies (%)")]
        public ScarletScaleData Common = new ScarletScaleData();
        public ScarletScaleData Elite = new ScarletScaleData();
        public ScarletScaleData Boss = new ScarletScaleData();

        [Header("Rewards (%)")]
        [SerializeField] private AnimationCurve xpScale = new AnimationCurve();
        [SerializeField] private AnimationCurve goldScale = new AnimationCurve();
        [SerializeField] private AnimationCurve nightshardScale = new AnimationCurve();

        [Header("Curses")]
        public List<CorruptionCurses> scarletBridge = new List<CorruptionCurses>();
        public List<CorruptionCurses> gartaRel = new List<CorruptionCurses>();

        [NonSerialized] public MapState currentMap;
        public int currentCorruptionLevel = 1;

        /// <summary>
        /// Zero until the first Cache call from Start or SetCorruptionLevel.
        /// </summary>
        public float CachedXPScale { get; private set; }
        public float CachedGoldScale { get; private set; }
        public float CachedNightshardScale { get; private set; }

        /// <summary>
        /// 1 while no map state is loaded.
        /// </summary>
        public int unlockedCorruptionLevel => currentMap != null ? currentMap.unlockedCorruptionLevel : 1;
        public bool Endless => currentCorruptionLevel >= EndlessLevel;
        public bool Vertical => CurrentMapId == MapList.scarletbridge.ToString();

        /// <summary>
        /// The level last handed to Cache; Update compares against it so the curves are evaluated
        /// only when the endless level changes.
        /// </summary>
        private float _cachedLevel = -1;

        private void Awake()
        {
            // A later copy, such as one in a newly loaded scene, destroys itself so the first
            // instance and its state stay.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        private void Start()
        {
            if (currentMap == null && ScarletSave.Instance != null)
            {
                SetCurrentMap(CurrentMapId);
            }

            Cache(currentCorruptionLevel);
        }

        private void Update()
        {
            if (!Endless || TimeCounter.Instance == null)
            {
                return;
            }

            // Example: 400 s of play gives 11 + floor(400 / 180) = 13, so the curves are evaluated
            // past the clamped maximum of 11.
            var level = EndlessLevel + Mathf.Floor(TimeCounter.Instance.TotalTime / EndlessLevelDuration);
            if (!Mathf.Approximately(level, _cachedLevel))
            {
                Cache(level);
            }
        }

        public void SetCurrentMap(string id)
        {
            CurrentMapId = id;
            currentMap = ScarletSave.Instance.GetMapById(id);
        }

        public void SetCorruptionLevel(int level, bool debug = false)
        {
            // Example: 0 becomes 1 and 15 becomes 11; levels above 11 come only from Update's
            // endless count.
            currentCorruptionLevel = Mathf.Clamp(level, 1, EndlessLevel);
            Cache(currentCorruptionLevel);

            if (debug)
            {
                Debug.Log($"[ScarletScale] {CurrentMapId} corruption {currentCorruptionLevel}: xp {CachedXPScale}% gold {CachedGoldScale}% nightshard {CachedNightshardScale}% " +
                          $"enemy hp {Common.CachedHPScale}% speed {Common.CachedSpeedScale}% damage {Common.CachedDamageScale}%");
            }
        }

        private void Cache(float level)
        {
            _cachedLevel = level;

            CachedXPScale = xpScale.Evaluate(level);
            CachedGoldScale = goldScale.Evaluate(level);
            CachedNightshardScale = nightshardScale.Evaluate(level);

            Common.Cache(level);
            Elite.Cache(level);
            Boss.Cache(level);
        }

        /// <summary>
        /// Called when the run is won: the next corruption level of this map and the next map open up.
        /// </summary>
        public void IncrementCorruptionState()
        {
            if (currentMap == null || ScarletSave.Instance == null)
            {
                return;
            }

            // Example: winning level 3 opens 4; winning 11 keeps 11.
            var next = Mathf.Min(currentCorruptionLevel + 1, EndlessLevel);
            // Only raises the unlocked level, so winning a lower level never takes away a higher
            // one.
            if (next > currentMap.unlockedCorruptionLevel)
            {
                currentMap.unlockedCorruptionLevel = next;
            }

            currentMap.unlocked = true;
            ScarletSave.Instance.SaveMapState(currentMap);
            ScarletSave.Instance.IncrementMapProgressOnRedundancy(currentMap.id, currentCorruptionLevel);

            // The next map is the MapList value after this one; this works only when the map id
            // parses as a MapList name, and the last value has no successor.
            if (Enum.TryParse(currentMap.id, out MapList map) && (int) map + 1 < Enum.GetValues(typeof(MapList)).Length)
            {
                var nextMap = ScarletSave.Instance.GetMapById(((MapList) ((int) map + 1)).ToString());
                // A map that is already open is neither changed nor saved again.
                if (nextMap != null && !nextMap.unlocked)
                {
                    nextMap.unlocked = true;
                    ScarletSave.Instance.SaveMapState(nextMap);
                }
            }
        }

        public string GetMapString() => Intl.Get(CurrentMapId, CurrentMapId);

        public List<string> GetCurse(List<CorruptionCurses> map, int corruptionLevel)
        {
            // Null entries are skipped and the first exact match wins; a match returns the
            // configured list itself, while a miss gets a new empty list.
            var set = map.Find(c => c != null && c.corruptionLevel == corruptionLevel);
            return set != null ? set.curses : new List<string>();
        }

        /// <summary>
        /// The bridge and the tower bring curses with their corruption level (shown on the map menu).
        /// </summary>
        public void InjectCursesOnMapBasedOnCorruptionLevel()
        {
            // Endless runs get no curses from these tables.
            if (Endless || AffixHandler.Instance == null)
            {
                return;
            }

            List<CorruptionCurses> map = null;
            // Only the bridge and gartarel1 have curse tables; any other map returns below.
            if (CurrentMapId == MapList.scarletbridge.ToString())
                map = scarletBridge;
            else if (CurrentMapId == MapList.gartarel1.ToString())
                map = gartaRel;

            if (map == null)
            {
                return;
            }

            foreach (var curseId in GetCurse(map, currentCorruptionLevel))
            {
                AffixHandler.Instance.AddCurseToCurrents(curseId);
            }
        }

        public bool IsPlaguelandsUnlocked() => IsUnlocked(MapList.plaguelands);
        public bool IsOceanUnlocked() => IsUnlocked(MapList.ocean);
        public bool IsScarletBridgeUnlocked() => IsUnlocked(MapList.scarletbridge);
        public bool IsGartaRelUnlocked() => IsUnlocked(MapList.gartarel1);

        private bool IsUnlocked(MapList map)
        {
            // False when there is no save or no state for that map.
            var state = ScarletSave.Instance != null ? ScarletSave.Instance.GetMapById(map.ToString()) : null;
            return state != null && state.unlocked;
        }
    }
}
