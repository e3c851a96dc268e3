// What the player does in a run besides fighting, one step a frame, with the player's own keys: walk to the chest on
// the map, look at its drops and take them (Interact); walk to the smuggler, open its screen (Interact), read its two
// deals, try the first (Selection One) and leave (Back). Report() reads the HUD, the hero's combat state and the masteries.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AlmeTro;
using AlmeTro.RPG;
using com.ootii.Messages;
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

        public Errands(TextWriter log)
        {
            _log = log;
            MessageDispatcher.AddListener("MasteryActivated", m => _masteries.Add((string)m.Data));
        }

        /// <summary>The chest the player walked to is open and its drops are his to take.</summary>
        public bool AtChest => _step is 1 or 2;

        static PXSpacialOrientation Keys => PXInputManager.Input;
        static string Open => UIManager.Instance.current?.ID;

        public void Step(float dt)
        {
            _since += dt;
            var hero = Hero.Instance.transform.position;
            switch (_step)
            {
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
                    Menus.Tap(Keys.UI.SelectionOne);
                    break;
                case 6 when _since > 0.5f:
                    var bought = Open == null;
                    if (!bought) Menus.Tap(Keys.UI.Back);
                    _log.WriteLine($"[run] {Time.time:0.0} s: {(bought ? "buys the first deal" : "has no shining coin for it and leaves")}; " +
                                   $"Armor {Hero.Instance.Stats.GetFloatStat("Armor").Current:0}");
                    break;
                default: return;
            }
            _step++;
            _since = 0f;
        }

        static void Walk(Vector2 way) => Keys.Player.Move.SetValue(way.normalized);

        static string Text(object ui, string field) => ((TextMeshProUGUI)World.Get(ui, field)).text;

        /// <summary>The HUD as the player sees it, and the hero's combat state and masteries.</summary>
        public string Report()
        {
            var hp = Object.FindObjectOfType<GartaRel.HPUIController>();
            var slots = Object.FindObjectOfType<WeaponUIController>().weapons;   // the HUD's slots, each with its cooldown as the slot fills
            var weapons = slots.Select(w => (t: (Talent)World.Get(w, "_talent"), cd: ((SkillNonRegular)World.Get(w, "_skill"))?.cooldownTimerHandler)).Where(w => w.t != null)
                .Select(w => $"{w.t.id} {w.t.talentLevel + 1}" + (w.cd != null && w.cd.IsRunning && !w.t.GetComponentInChildren<SkillNonRegular>().castOnPlayerBasicAttack ? $" ({w.cd.RemainTime / w.cd.Countdown:0.#} s)" : ""));
            var corrupted = slots.Count(w => ((UnityEngine.UI.Image)World.Get(w, "bg")).sprite == (Sprite)World.Get(w, "corruptedBg"));
            var ultimate = (UnityEngine.UI.Image)World.Get(Object.FindObjectOfType<UltimateUIController>(), "progressBar");
            var combat = Hero.Instance.GetComponent<CombatCheck>();
            var bleeding = Object.FindObjectOfType<GartaRel.Masteries.Bleeding>();   // the mastery of the dagger's blacksmith hits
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
        /// their base; and the healing by source (as the results count it), the summon slots and the wallet.</summary>
        static string HeroReport()
        {
            var hero = Hero.Instance;
            var talents = hero.TalentProxy.talents.Where(t => t != null).GroupBy(t => t.id).Select(g => $"{g.Key} {g.Max(t => t.talentLevel) + 1}" +
                (g.Count() > 1 ? $" x{g.Count()}" : "") + (g.First().enableTimeLimit ? $" ({g.Max(t => t.buffClock.RemainTime):0.0} s)" : ""));
            var stats = RunScene.HeroStats.Select(s => (s.name, stat: hero.Stats.GetFloatStat(s.name)))
                .Where(s => System.Math.Abs(s.stat.Current - s.stat.Base) > 0.01f).Select(s => $"{s.name} {s.stat.Current:0} ({s.stat.Base:0})");
            var healed = ((Dictionary<string, float>)World.Get(GartaRel.Ambulance.Instance, "_healSources")).Select(h => $"{h.Key} {h.Value:0}");
            var summons = GartaRel.ScarletSummonManager.Instance;
            return $"[hero] talents {string.Join(", ", talents)}; stats off base: {string.Join(", ", stats.DefaultIfEmpty("none"))}; " +
                   $"healed by {string.Join(", ", healed.DefaultIfEmpty("none"))}; summon slots {summons.CurrentSize(GartaRel.AllyType.Summon).Current}/" +
                   $"{summons.MaxSize(GartaRel.AllyType.Summon).Current:0}; wallet {AlmeTro.Currency.WalletSystem.Instance.Gold} gold";
        }
    }
}
