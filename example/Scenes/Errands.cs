// What the player does in a run besides fighting, one step a frame, with the player's own keys: walk to the chest on
// the map, look at its drops and take them (Interact); walk to the smuggler, open its screen (Interact), read its two
// deals, try the first (Selection One) and leave (Back); walk to the vendor, open its shop (Interact), try an offer
// dearer than his hunter points and buy one within them; walk to each mission NPC that comes and do what its mission
// asks; a shop he did not come for, he leaves. He dashes now and then and casts the ultimate when its meter is full; in
// the World Eater's fight he stays in its arena and fights what comes there. Report() reads the HUD, the hero's combat
// state and the masteries.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AlmeTro;
using AlmeTro.RPG;
using com.ootii.Messages;
using Game.Scripts.The_GartaRel.UI.Menu;
using GartaRel.Allies.Mission;
using GartaRel.Relics;
using GartaRel.Talents;
using GartaRel.UI;
using JALMEFEN.Input;
using JALMEFEN.UI;
using TalvoNo;
using TMPro;
using UnityEngine;

namespace GartaRel.Example
{
    public class Errands
    {
        readonly TextWriter _log;
        readonly List<string> _masteries = new List<string>();
        int _step;
        float _since;
        /// <summary>
        /// The first dash comes 5 s into the run, then one every 6 s. _vendorAt starts at 0, so the
        /// first visit to the vendor waits for nothing.
        /// </summary>
        float _dashIn = 5f, _vendorAt, _look;
        bool _refused, _bought, _shopSeen;
        AllyMission _npc;
        Transform _foe;
        bool _npcStarted;
        int _dashes, _leaps, _ultimates;   // the moves made
        int _coins;   // the shining coins he had when he tried the smuggler's first deal

        public Errands(TextWriter log)
        {
            _log = log;
            MessageDispatcher.AddListener("MasteryActivated", m => _masteries.Add((string)m.Data));
        }

        /// <summary>The chest the player walked to is open and its drops are his to take.</summary>
        public bool AtChest => _step is 1 or 2;

        static PXSpacialOrientation Keys => PXInputManager.Input;
        static string Open => UIManager.Instance.current?.ID;
        static bool Busy => UIManager.Instance.UIIsActive;   // a screen is open (`current` may be the menus' gone loading screen)
        static bool Shopping => Open == "levelUp" && LevelUPUIController.Instance.VendorMode;
        bool WantsShop => _step > 6 && !(_refused && _bought) && Time.time >= _vendorAt;   // after the smuggler, until he has tried and bought

        public void Step(float dt)
        {
            _since += dt;
            Moves(dt);
            var hero = Hero.Instance.transform.position;
            // An unwanted shop is closed before anything else, and nothing else happens that
            // frame.
            if (Shopping && !WantsShop)   // an Interact meant for another thing opened the vendor's shop
            {
                Menus.Tap(Keys.UI.Back);
                _log.WriteLine($"[run] {Time.time:0.0} s: leaves the vendor's shop, which he did not come for");
                return;
            }
            // During the World Eater's fight the arena replaces every errand, as long as no screen
            // is open.
            if (GameManager.Instance.bossFightIsHappening && !Busy)
            {
                Arena();
                return;
            }
            // A case whose condition holds does its step, then advances _step and resets _since.
            // Otherwise default runs and nothing advances.
            switch (_step)
            {
                // He starts 3 s into the run. Step 1 then waits for the chest screen, which opens
                // when he reaches it.
                case 0 when _since > 3f:
                    Walk(GameScenes.ChestAt - (Vector2)hero);
                    break;
                case 1 when Open == "chest":
                    Walk(Vector2.zero);
                    var drops = ChestUIController.Instance.drops.Where(d => d.gameObject.activeSelf).Select(d => d.talent.id);
                    _log.WriteLine($"[run] {Time.time:0.0} s: opens a chest: {ChestUIController.Instance.gold.text} gold, drops {string.Join(", ", drops)}");
                    break;
                case 2 when _since > 1.5f:
                    Menus.Tap(Keys.Player.Interact);
                    _log.WriteLine($"[run] {Time.time:0.0} s: takes the drops; talents {Hero.Instance.TalentProxy.talents.Count}, gold {GameManager.Instance.gold:0}");
                    break;
                case 3 when Open == null:
                    var way = GameScenes.SmugglerAt - (Vector2)hero;
                    // Within 1 u he stops and the step advances; further away he keeps walking and
                    // the step stays.
                    Walk(way.magnitude > 1f ? way : Vector2.zero);
                    if (way.magnitude > 1f) return;
                    break;
                case 4 when _since > 0.5f:
                    Menus.Tap(Keys.Player.Interact);
                    break;
                case 5 when Open == "smuggler" && _since > 1f:
                    var deals = (DealViewer[])World.Get(SmugglerUIController.Instance, "viewers");
                    _log.WriteLine($"[run] {Time.time:0.0} s: the smuggler offers {string.Join(" / ", deals.Select(d => Text(d, "descriptionTmp")))}; " +
                                   $"shining coins {Text(SmugglerUIController.Instance, "shiningAmountTmp")}");
                    _coins = ScarletSave.Instance.shiningCoin;
                    Menus.Tap(Keys.UI.SelectionOne);
                    break;
                case 6 when _since > 0.5f:
                    var bought = ScarletSave.Instance.shiningCoin < _coins;   // a coin spent; a level-up may have opened meanwhile
                    // Back is pressed only on the smuggler's screen, so it never closes a level-up
                    // that opened meanwhile.
                    if (Open == "smuggler") Menus.Tap(Keys.UI.Back);
                    _log.WriteLine($"[run] {Time.time:0.0} s: {(bought ? "buys the first deal" : "has no shining coin for it and leaves")}; " +
                                   $"Armor {Hero.Instance.Stats.GetFloatStat("Armor").Current:0}");
                    break;
                default:   // no step's turn yet: after the smuggler, the vendor and the missions
                    if (_step == 1 && _since > 15f) (_step, _since) = (3, 0f);   // the chest opened on his way (a push): on to the smuggler
                    if (_step == 5 && _since > 3f && !Busy) (_step, _since) = (3, 0f);   // his Interact met another screen (a level-up): again
                    // An NPC that came takes him before the vendor, unless the shop is already
                    // open.
                    if (_step > 6 && (Shopping || !Mission())) Vendor();   // a mission's NPC first
                    return;
            }
            _step++;
            _since = 0f;
        }

        /// <summary>A dash every 6 s (Vylat's leaps with it when ready) and the ultimate whenever its meter is full.</summary>
        void Moves(float dt)
        {
            var hero = Hero.Instance;
            if (Busy || hero.Health.isDead) return;
            // The ultimate is logged only when the tap spent the meter.
            if (hero.CanUseUltimate && !ScarletController.Instance.CastingUlt)
            {
                Menus.Tap(Keys.Player.Ult);
                if (!hero.CanUseUltimate) _log.WriteLine($"[run] {Time.time:0.0} s: casts the ultimate (cast {++_ultimates})");
            }
            if ((_dashIn -= dt) > 0f) return;
            _dashIn = 6f;
            Menus.Tap(Keys.Player.Dash);
            if (++_dashes == 1) _log.WriteLine($"[run] {Time.time:0.0} s: dashes (Dash, every 6 s)");
            // A leap counts when the hero is intangible right after the dash; only the first three
            // are logged.
            if (hero.GetComponent<GartaRel.VampiricLeap>() != null && hero.TalentProxy.HasTalent("vampiricleap") && hero.GetComponent<JALMEFEN.HitboxSystem.Hurtbox>().intangible && ++_leaps <= 3)
                _log.WriteLine($"[run] {Time.time:0.0} s: dashes and leaps (vampiricleap, intangible): leap {_leaps}");
        }

        /// <summary>The World Eater's fight: he keeps in its arena, going for the nearest tentacle or minion in it.</summary>
        void Arena()
        {
            var eater = GameManager.Instance.devourer;
            var hero = (Vector2)Hero.Instance.transform.position;
            var spot = (Vector2)eater.playerSpawnPoint.position;
            if (Time.time >= _look)   // a look around now and then
            {
                // The nearest foe is looked for every 0.25 s, not every frame.
                _look = Time.time + 0.25f;
                _foe = Object.FindObjectsOfType<WorldEaterMinion>().Select(m => m.transform)
                    .Concat(Object.FindObjectsOfType<AlmeTro.Talents.Enemy>().Where(e => e.name.StartsWith("Tentacle")).Select(e => e.transform))
                    .Where(f => Vector2.Distance(f.position, eater.transform.position) < 14f).OrderBy(f => Vector2.Distance(f.position, hero)).FirstOrDefault();
            }
            // A foe gone or inactive sends him back to the arena's player spawn point.
            var way = (_foe != null && _foe.gameObject.activeInHierarchy ? (Vector2)_foe.position : spot) - hero;
            Walk(way.magnitude > 1f ? way : Vector2.zero);
        }

        /// <summary>The vendor's shop: he walks to the vendor, opens it, tries an offer dearer than his hunter points
        /// (refused) and buys one within them, coming back every 20 s until both happened.</summary>
        void Vendor()
        {
            if (!WantsShop) return;
            var shop = LevelUPUIController.Instance;
            if (!Shopping)
            {
                if (Busy || !VendorManager.Instance.HasVendor) return;
                var way = (Vector2)((GameObject)World.Get(VendorManager.Instance, "_vendor")).transform.position - (Vector2)Hero.Instance.transform.position;
                // On a long way he walks 3 s out of every 6, so followers catch up and are fought.
                Walk(way.magnitude > 1f && Time.time % 6f < 3f ? way : Vector2.zero);   // a long way: he stops to fight what follows him
                // Interact is tapped at most every 0.5 s.
                if (way.magnitude <= 1f && _since > 0.5f)
                {
                    Menus.Tap(Keys.Player.Interact);
                    _since = 0f;
                }
                return;
            }
            Walk(Vector2.zero);
            var cards = shop.talents.Where(c => c.gameObject.activeSelf && c.talent != null && c.Button.interactable).ToList();
            // He acts only when every card is shown, has a talent and is clickable, and 0.5 s
            // after his last action.
            if (cards.Count < shop.talents.Count || _since < 0.5f) return;   // the cards come in
            _since = 0f;
            int Price(LevelTalentViewer card) => int.Parse(((TextMeshProUGUI)World.Get(card, "price")).text);
            var points = GameManager.Instance.hunterPoints;
            if (!_shopSeen)
                _log.WriteLine($"[run] {Time.time:0.0} s: the vendor offers {string.Join(", ", cards.Select(c => $"{c.talent.id} for {Price(c)}"))}; hunter points {points}");
            _shopSeen = true;
            // `dear` is the dearest offer he cannot pay; `within` is the dearest he can pay.
            var dear = cards.Where(c => Price(c) > points).OrderByDescending(Price).FirstOrDefault();
            var within = cards.Where(c => Price(c) > 0 && Price(c) <= points).OrderByDescending(Price).FirstOrDefault();   // not a free gold bag
            if (!_refused && dear != null)
            {
                Menus.Click(dear.Button);
                // A refused purchase leaves the shop open; a sale closes it.
                _refused = Open == "levelUp";
                _log.WriteLine($"[run] {Time.time:0.0} s: tries {dear.talent.id} for {Price(dear)}: {(_refused ? "refused" : "sold")}, hunter points {GameManager.Instance.hunterPoints}");
            }
            else if (!_bought && within != null)
            {
                var talents = Hero.Instance.TalentProxy.talents.Count;
                Menus.Click(within.Button);
                // A purchase counts when no screen is open after the click.
                _bought = !Busy;
                _log.WriteLine($"[run] {Time.time:0.0} s: buys {within.talent.id} for {Price(within)} hunter points: {GameManager.Instance.hunterPoints} left, " +
                               $"talents {talents} -> {Hero.Instance.TalentProxy.talents.Count}");
            }
            else
            {
                // With nothing left to try he leaves and returns in 20 s.
                Menus.Tap(Keys.UI.Back);
                _vendorAt = Time.time + 20f;
                _shopSeen = false;
                _log.WriteLine($"[run] {Time.time:0.0} s: leaves the vendor; back in 20 s");
            }
            if (!_refused || !_bought) return;
            if (Shopping) Menus.Tap(Keys.UI.Back);   // a refusal keeps the shop open: he leaves it
            _log.WriteLine($"[run] {Time.time:0.0} s: done with the vendor");
        }

        /// <summary>The mission NPC that came: he walks to it (the mission starts within 5 u), then does what it asks.</summary>
        bool Mission()
        {
            // While a screen is open, an NPC he was following still counts, so the vendor waits.
            if (Busy) return _npc != null;
            var hero = (Vector2)Hero.Instance.transform.position;
            var npc = _npc;
            // An NPC is looked for every 0.5 s. _look is shared with the arena's look-around.
            if ((npc == null || !npc.enabled) && Time.time >= _look)   // a look around now and then
            {
                _look = Time.time + 0.5f;
                npc = Object.FindObjectsOfType<AllyMission>().FirstOrDefault(m => m.enabled);
            }
            if (npc == null || !npc.enabled)
            {
                if (_npc != null) Walk(Vector2.zero);
                _npc = null;
                return false;
            }
            if (npc != _npc)
                _log.WriteLine($"[run] {Time.time:0.0} s: walks to the {WorldLog.Plain(npc)} ({Vector2.Distance(npc.transform.position, hero):0} u away)");
            (_npc, var started) = (npc, (bool)World.Get(npc, "Started"));
            if (started && !_npcStarted)
                _log.WriteLine($"[run] {Time.time:0.0} s: the {WorldLog.Plain(npc)}'s mission starts: {Regex.Replace(npc.ToString(), "<[^>]+>", "").Replace("\n", " ")}");
            _npcStarted = started;
            var goal = (Vector2)npc.transform.position;
            // A mission part may be a Transform, a Component or a GameObject.
            Transform To(object part) => part as Transform ?? (part as Component)?.transform ?? (part as GameObject)?.transform;
            if (started)
            {
                // The started missions that send him somewhere: the nearest demon, the graveyard,
                // the next soul, the moon potion then the sun potion.
                var target = npc switch
                {
                    TemplarMission => ((List<AlmeTro.Talents.Enemy>)World.Get(npc, "_demonInstances")).Where(d => d != null).OrderBy(d => Vector2.Distance(d.transform.position, hero)).FirstOrDefault()?.transform,
                    NecromancerMission => To(World.Get(npc, "_graveyardInstance")),
                    PaladinMission => ((List<PaladinNPC>)World.Get(npc, "_npcInstances")).FirstOrDefault()?.transform,
                    AlchemistMission => To(!(bool)World.Get(npc, "_moonCollected") ? World.Get(npc, "_moonPickupInstance") : !(bool)World.Get(npc, "_sunCollected") ? World.Get(npc, "_sunPickupInstance") : null),
                    _ => null,   // the others want him by the NPC
                };
                if (target != null) goal = target.position;
            }
            var way = goal - hero;
            // Within 1.5 u he stands still.
            Walk(way.magnitude > 1.5f ? way : Vector2.zero);
            return true;
        }

        /// <summary>
        /// The move is normalized, so only its direction counts; a zero way stops him.
        /// </summary>
        static void Walk(Vector2 way) => Keys.Player.Move.SetValue(way.normalized);

        static string Text(object ui, string field) => ((TextMeshProUGUI)World.Get(ui, field)).text;

        /// <summary>The HUD as the player sees it, and the hero's combat state and masteries.</summary>
        public string Report()
        {
            var hp = Object.FindObjectOfType<GartaRel.HPUIController>();
            var slots = Object.FindObjectOfType<WeaponUIController>().weapons;   // the HUD's slots, each with its cooldown as the slot fills
            var weapons = slots.Select(w => (t: (Talent)World.Get(w, "_talent"), cd: ((SkillNonRegular)World.Get(w, "_skill"))?.cooldownTimerHandler)).Where(w => w.t != null)
                .Select(w => $"{w.t.id} {w.t.talentLevel + 1}" + (w.cd != null && w.cd.IsRunning && !w.t.GetComponentInChildren<SkillNonRegular>().castOnPlayerBasicAttack ? $" ({w.cd.RemainTime / w.cd.Countdown:0.#} s)" : ""));
            // Slots showing the corrupted background sprite are counted.
            var corrupted = slots.Count(w => ((UnityEngine.UI.Image)World.Get(w, "bg")).sprite == (Sprite)World.Get(w, "corruptedBg"));
            var ultimate = (UnityEngine.UI.Image)World.Get(Object.FindObjectOfType<UltimateUIController>(), "progressBar");
            var combat = Hero.Instance.GetComponent<CombatCheck>();
            var bleeding = Object.FindObjectOfType<GartaRel.Masteries.Bleeding>();   // the mastery of the Smith weapons' hits (the axe's)
            var panel = ((List<MasteryUISet>)World.Get(Object.FindObjectOfType<MasteryUIController>(), "loyaltyList"))
                .Where(l => l.masteryViewer != null).Select(l => $"{l.type} ({LoyaltySystem.Instance.Loyalties.First(m => m.type == l.type).Mastery.defaultName})").DefaultIfEmpty("empty");
            var shell = Hero.Instance.Health.Shell;   // the HP bar's shell bar
            return $"[hud] {Text(hp, "heroNameText")} level {Text(hp, "levelText")}, {Text(hp, "hpText")}</color>{(shell > 0f ? $", shell {shell:0}" : "")}, ultimate {ultimate.fillAmount:P0}, " +
                   $"weapons {string.Join(", ", weapons)}{(corrupted > 0 ? $", {corrupted} slots corrupted" : "")}, buffs {Object.FindObjectsOfType<BuffViewer>().Length}, hunter points {Object.FindObjectOfType<GartaRel.HunterPointsTextView>().GetComponent<TextMeshProUGUI>().text}\n" +
                   $"[combat] {(combat.isOnCombat ? "in combat" : $"out of combat for {combat.outOfCombatTime:0.0} s")}\n" +
                   $"[masteries] {bleeding.defaultName}: {Regex.Replace(bleeding.ToString(), "<[^>]+>", "").TrimEnd('.')}; activated " +
                   $"{(_masteries.Count == 0 ? "none" : string.Join(", ", _masteries.GroupBy(m => m).Select(g => $"{g.Key} x{g.Count()}")))}; panel {string.Join(", ", panel)}\n" + HeroReport();
        }

        /// <summary>What the status screen tells of the hero: the talents held (level, stacks, time left), the stats off
        /// their base; and the healing by source (as the results count it, before a cut), the summon slots and the wallet.</summary>
        static string HeroReport()
        {
            var hero = Hero.Instance;
            // Talents are grouped by id: the highest level + 1, a count when held more than once,
            // and the longest time left for timed ones.
            var talents = hero.TalentProxy.talents.Where(t => t != null).GroupBy(t => t.id).Select(g => $"{g.Key} {g.Max(t => t.talentLevel) + 1}" +
                (g.Count() > 1 ? $" x{g.Count()}" : "") + (g.First().enableTimeLimit ? $" ({g.Max(t => t.buffClock.RemainTime):0.0} s)" : ""));
            // Only stats off their base by more than 0.01 are listed, each with its base.
            var stats = RunScene.HeroStats.Select(s => (s.name, stat: hero.Stats.GetFloatStat(s.name)))
                .Where(s => System.Math.Abs(s.stat.Current - s.stat.Base) > 0.01f).Select(s => $"{s.name} {s.stat.Current:0} ({s.stat.Base:0})");
            var healed = ((Dictionary<string, float>)World.Get(GartaRel.Ambulance.Instance, "_healSources")).Select(h => $"{h.Key} {h.Value:0}");
            var summons = GartaRel.ScarletSummonManager.Instance;
            return $"[hero] talents {string.Join(", ", talents)}; stats off base: {string.Join(", ", stats.DefaultIfEmpty("none"))}; " +
                   $"healed by {string.Join(", ", healed.DefaultIfEmpty("none"))}{(hero.Health.reduceHealing ? $" (heals cut by {hero.Health.healReductionAmount:0} %)" : "")}; summon slots {summons.CurrentSize(GartaRel.AllyType.Summon).Current}/" +
                   $"{summons.MaxSize(GartaRel.AllyType.Summon).Current:0}; wallet {AlmeTro.Currency.WalletSystem.Instance.Gold} gold";
        }
    }
}
