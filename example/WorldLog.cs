// What a run of the start meets of the world, for its log: the spawner's mobs and the AI of each kind at work, the
// events and their corruption gates, the chunks streamed and the vendor, day and night, the loyalty missions, the
// allies (and what their hits take from the foes) and the familiar, the first laser beams, the World Eater's minions
// that fall, the minimap's spots, the off-screen pointers and the parallax. It only reads the scene; each change is
// printed once, in the log's style.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlmeTro.Talents;
using GartaRel.Allies.Mission;
using GartaRel.Talents;
using JALMEFEN.DayCycle.DayCycle;
using JALMEFEN.DayCycle.Time;
using TALSAREL;
using TalvoNo;
using UnityEngine;

namespace GartaRel.Example
{
    /// <summary>
    /// Reads the scene on every Watch call and keeps the last state it saw, so each change is
    /// written once. It never alters the world.
    /// </summary>
    public class WorldLog
    {
        readonly TextWriter _log;
        /// <summary>
        /// Holds both the lines already printed and the instance ids of objects already reported.
        /// It is never cleared, so each text appears at most once per WorldLog.
        /// </summary>
        readonly HashSet<string> _seen = new HashSet<string>();
        readonly HashSet<Chunk> _chunks = new HashSet<Chunk>();
        string _event;
        /// <summary>
        /// _rainArmed starts true, so the first Watch already reports a rain that is neither
        /// pending nor falling.
        /// </summary>
        bool _day, _rainArmed = true;
        /// <summary>
        /// _scan is the time of the next half-second scan. _alliesAt is the earliest time the
        /// allies line may be repeated.
        /// </summary>
        float _arena, _scan, _alliesAt;
        string _fights;
        readonly Dictionary<GartaRel.Ally, float> _hits = new Dictionary<GartaRel.Ally, float>();   // what each ally's hits took from the foes
        int _allies, _missions, _curses, _minions, _beams;
        readonly List<string> _heroParts;
        List<string> _effects = new List<string>();

        public WorldLog(TextWriter log)
        {
            _log = log;
            var spawner = ScarletSpawner.Instance;
            // Distinct keeps a mob that appears in several flows to a single mention.
            var mobs = spawner.nightpineFlows.SelectMany(f => f.mobConfig).Select(m => m.mobPrefab.name).Distinct();
            Line($"spawner on {ScarletScale.CurrentMapId}: {string.Join(", ", mobs)}; bosses {spawner.voraxPrefab.name} (gartarel1), {spawner.vorgronPrefab.name} (scarletbridge)");
            string Armed(MonoBehaviour e) => e.IsInvoking("StartTimerOnTimerEnd") ? "armed" : "off";
            Line($"events at corruption {ScarletScale.Instance.currentCorruptionLevel}: {EventManager.Instance.currentEvent}, arena trap armed, " +
                 $"running {Armed(Object.FindObjectOfType<RunningEvent>())}, wall {Armed(Object.FindObjectOfType<WallEvent>())}");
            var familiar = Object.FindObjectsOfType<SummonFollower>().FirstOrDefault(f => f.isFamiliar);
            Line(familiar != null ? $"familiar {familiar.name} follows the hero" : "no familiar chosen in the profile");
            _day = TimeCounter.Instance.IsDay;
            _event = EventManager.Instance.currentEvent;
            _arena = ArenaEvent.Instance._timer;
            // A snapshot of the hero's own feedbacks. Later lists subtract it by name, so a
            // spawned feedback that shares a prefab feedback's name is never reported.
            _heroParts = Effects();
        }

        // The feedbacks playing on the hero (its prefab's own and those spawned on it).
        static List<string> Effects() => AlmeTro.RPG.Hero.Instance.GetComponentsInChildren<MoreMountains.Feedbacks.MMFeedbacks>().Select(Plain).ToList();

        /// <summary>Prints what changed in the world since the last frame.</summary>
        public void Watch()
        {
            if (EventManager.Instance.currentEvent != _event) Line($"event {_event = EventManager.Instance.currentEvent}");
            // Any drop of the arena timer since the last call is taken as the trap having fired.
            if (ArenaEvent.Instance._timer < _arena)
            {
                var walls = Object.FindObjectsOfType<Transform>().Count(t => t.name == "ArenaWall");   // none: a boss fight or a special monster held it off
                Line(walls > 0 ? $"arena trap: {walls} walls ring the hero" : "arena trap: held off");
            }
            _arena = ArenaEvent.Instance._timer;
            var rain = BloodRainEvent.Instance;
            // This prints on the step from pending or falling to neither. Afterwards _rainArmed
            // stays false, unless the rain is scheduled again.
            if (_rainArmed && !rain.IsInvoking("StartBloodRain") && !rain.IsBloodRainHappening) Line("the blood rain held off and is over for this run");
            if (rain.IsBloodRainHappening) Once("blood rain falls");
            _rainArmed = rain.IsInvoking("StartBloodRain") || rain.IsBloodRainHappening;
            if (TimeCounter.Instance.IsDay != _day)
            {
                _day = TimeCounter.Instance.IsDay;
                // Passing true also finds inactive objects. The activeSelf filter then keeps only
                // those that are switched on themselves.
                var lit = Object.FindObjectsOfType<DynamicTimeObject>(true).Where(d => d.gameObject.activeSelf).Select(d => d.name);
                Line($"{TimeCounter.Instance.currentHour.Hours}:00, {(_day ? "day" : "night")} comes: {string.Join(", ", lit)} on");
            }
            // Everything above runs on every call. Everything below runs at most every 0.5 s.
            if (Time.time < _scan) return;
            _scan = Time.time + 0.5f;

            foreach (var ai in Object.FindObjectsOfType<AIInstance>())
                if (World.Get(ai, "_current") is AIState { Running: true } state && !(state is TALSAREL.States.Chasing || state is TALSAREL.States.Wandering))
                    Once($"{ai.name} {state.GetType().Name.ToLowerInvariant()}");
            var chunks = Object.FindObjectsOfType<Chunk>().ToList();
            // SetEquals ignores order, so only a real change in the set of chunks reprints the map
            // line.
            if (!_chunks.SetEquals(chunks))
            {
                var props = chunks.SelectMany(c => c.GetComponentsInChildren<Spawnables>()).Count(s => s.current != null);
                Line($"map: {chunks.Count(c => !_chunks.Contains(c))} chunks streamed in, {_chunks.Count(c => !chunks.Contains(c))} out; {props} props on them");
                _chunks.Clear();
                _chunks.UnionWith(chunks);
            }
            if (VendorManager.Instance.HasVendor) Once($"a vendor stands at {((GameObject)World.Get(VendorManager.Instance, "_vendor")).transform.position}");
            foreach (var loyalty in LoyaltySystem.Instance.Loyalties.Where(l => l.Active && l.NpcPrefab != null)) Once($"{loyalty.type} loyalty: its {loyalty.NpcPrefab.name} is on the way");
            // _seen.Add inside Where reports each mission NPC once, keyed by its instance id.
            foreach (var npc in Object.FindObjectsOfType<AllyMission>().Where(n => _seen.Add(n.GetInstanceID().ToString())))
                Line($"{npc.name} waits {Vector2.Distance(npc.transform.position, AlmeTro.RPG.Hero.Instance.transform.position):0} u away with its mission");
            if (MissionManager.Instance.count != _missions) Line($"missions done: {_missions = MissionManager.Instance.count}");
            if (AffixHandler.Instance.currentCurseLevel != _curses)
                Line($"curses: {string.Join(", ", AffixHandler.Instance.currentCurses.Select(c => c.curseID))}; curse level {_curses = AffixHandler.Instance.currentCurseLevel}");
            var allies = ScarletSummonManager.Instance.allies.Where(a => a != null).ToList();
            // The listener is added once per ally. Damage is summed only at the OnComplete hook of
            // a DamageAction.
            foreach (var ally in allies.Where(a => !_hits.ContainsKey(a)))   // its hits, as its talents hear them
            {
                _hits[ally] = 0f;
                ally.GetComponent<TalentProxy>().AddListener(TriggerType.OnHit, p =>
                    { if (p.hook == LifeCycleHook.OnComplete && p.action is JALMEFEN.HitboxSystem.DamageAction hit) _hits[ally] += hit.damage.Current; });
            }
            var fights = $"allies: {allies.Count} ({string.Join(", ", allies.Select(a => $"{a.name} took {_hits[a]:0} HP from the foes"))})";
            // && binds before ||, so a change in the ally count prints at once. If only the text
            // changed, it waits: with a line at t = 0 and a change at t = 3, the next line comes
            // at t = 10.
            if (allies.Count != _allies || Time.time >= _alliesAt && fights != _fights)   // at most every 10 s while they fight
            {
                Line(_fights = fights);
                (_allies, _alliesAt) = (allies.Count, Time.time + 10f);
            }
            // Except works as a set difference by name, so duplicates collapse.
            var effects = Effects().Except(_heroParts).ToList();   // what the talents spawn on the hero, what they sound, the hero's immunity
            foreach (var fx in effects.Except(_effects)) Once($"{fx} shows on the hero");
            // Because this goes through Once, an effect that shows and ends a second time is not
            // printed again.
            foreach (var fx in _effects.Except(effects)) Once($"{fx} ends on the hero");
            _effects = effects;
            foreach (var sound in Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying && a.GetComponentInParent<Talent>() != null)) Once($"sound {sound.clip.name} plays");
            if (AlmeTro.RPG.Hero.Instance.GetComponent<JALMEFEN.HitboxSystem.Hurtbox>().intangible) Once("the hero turns intangible");
            if (LoyaltySystem.Instance.temporalFlaw) Once("temporal flaw: the next damage over time lands at once");
            foreach (var spot in global::MiniMap.Instance.spots.Where(m => m != null)) Once($"minimap: a spot for the {Plain(spot)}");
            foreach (var pointer in JALMEFEN.Utility.PXObjectPointer.Instance.parent.GetComponentsInChildren<JALMEFEN.Utility.PXObjectViewer>().Where(p => p.target != null))
                Once($"pointers: one points to the {Plain(pointer.target)} off screen");
            foreach (var layer in Object.FindObjectsOfType<JALMEFEN.Parallax.PXParallax>().Where(l => l.transform.position != Vector3.zero))
                Once($"parallax: the {layer.name} layer drifts behind the camera");
            const string leaves = "parallax: leaves drift around the hero";
            // _seen is checked first so that, once printed, the scan of every Transform is
            // skipped.
            if (!_seen.Contains(leaves) && Object.FindObjectsOfType<Transform>().Any(t => t.name.StartsWith("Leaf"))) Once(leaves);
            if (AlmeTro.GameManager.Instance.worldEaterLoopMusic.isPlaying) Once("the World Eater's loop music plays");
            var beams = Object.FindObjectsOfType<JALMEFEN.Skills.Laser>();
            // && short-circuits, so when three beams have been logged no more ids are added. Where
            // is lazy and sees _beams rise inside the loop.
            foreach (var beam in beams.Where(b => _beams < 3 && _seen.Add(b.GetInstanceID().ToString())))   // the first laser beams
            {
                var (line, ray) = (beam.GetComponent<LineRenderer>(), beam.GetComponent<SensorToolkit.RaySensor2D>());
                Line($"{Plain(beam)} beam {++_beams}: {Vector3.Distance(line.GetPosition(0), line.GetPosition(1)):0.0} u from the hero to " +
                     $"{(ray.ObstructedBy != null ? Plain(ray.ObstructedBy) : "nothing")}; beams alive {beams.Length}");
            }
            foreach (var minion in Object.FindObjectsOfType<WorldEaterMinion>().Where(m => _seen.Add(m.GetInstanceID().ToString())))
                minion.GetComponent<AlmeTro.RPG.Health>().OnDeath += () => Line($"a World Eater's minion falls ({++_minions} so far)");
            if (VoraxHealthBar.Instance != null && ((GameObject)World.Get(VoraxHealthBar.Instance, "obj")).activeSelf)
                Once($"boss bar: {((TMPro.TextMeshProUGUI)World.Get(VoraxHealthBar.Instance, "tmp")).text}");
        }

        /// <summary>A scene object's name as its prefab has it.</summary>
        internal static string Plain(Object o) => o.name.Replace("(Clone)", "");

        void Once(string what)
        {
            // HashSet.Add returns false for a text already present, so repeats are dropped.
            if (_seen.Add(what)) Line(what);
        }

        void Line(string what) => _log.WriteLine($"[world] {Time.time:0.0} s: {what}");
    }
}
