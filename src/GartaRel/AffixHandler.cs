/*
 * Holds the run's curses: curses has every config and currentCurses the active ones. Add and
 * remove move configs by curseID, give or take the hero's curse talent and recompute the level.
 * InjectMobAffixes gives new mobs the active affixes. The level is a FloatStat whose base is the
 * sum of active levels, so modifiers survive recomputes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravirel.Helpers;
using JALMEFEN.Stats;
using TalvoNo;
using AlmeTro.RPG;
using AlmeTro.Talents;
using UnityEngine;

namespace GartaRel
{
    /// <summary>
    /// One curse of the run: it weighs curseLevel on the curse level, may put a curse talent on the hero
    /// and an affix talent on every mob spawned while it is active.
    /// </summary>
    [Serializable]
    public class AffixConfig
    {
        public string curseID;
        public int curseLevel = 1;
        public Talent curse;
        public Talent mobAffix;
    }

    /// <summary>
    /// Keeps the curses active on the run and the curse level they make up.
    /// </summary>
    public class AffixHandler : MonoBehaviour
    {
        public static AffixHandler Instance;

        public List<AffixConfig> curses = new List<AffixConfig>();
        public List<AffixConfig> currentCurses = new List<AffixConfig>();

        public int currentCurseLevel;

        private readonly FloatStat _curseLevel = new FloatStat("CurseLevel", 0, 0, float.MaxValue);

        private void Awake()
        {
            Instance = this;
        }

        public void UpdateCurseLevel()
        {
            _curseLevel.SetBase(currentCurses.Sum(c => c.curseLevel));
            // The cached value changes only when UpdateCurseLevel runs. For example, active curses
            // of level 1 and 2 set base 3, before modifiers.
            currentCurseLevel = _curseLevel.CurrentInt;
        }

        public void IncreaseCurseLevelModifier(int value, string source, AttributeType type)
        {
            // Recomputing after the add makes the cached level include the modifier at once.
            _curseLevel.AddModifier(new AttributeModifier(value, source, 0, type));
            UpdateCurseLevel();
        }

        public AffixConfig GetRandomCurseFromAll()
        {
            // An empty list gives null; the drawn config stays in the list.
            return curses.Count > 0 ? curses[PXDice.Range(0, curses.Count)] : null;
        }

        public AffixConfig GetRandomCurseFromCurrent()
        {
            return currentCurses.Count > 0 ? currentCurses[PXDice.Range(0, currentCurses.Count)] : null;
        }

        public void AddCurseToCurrents(string curseID)
        {
            var config = curses.FirstOrDefault(c => c != null && c.curseID == curseID);
            // An unknown id or an already active curse is ignored, so a curse's talent and level
            // are never added twice.
            if (config == null || currentCurses.Contains(config))
            {
                return;
            }

            currentCurses.Add(config);

            if (config.curse != null && Hero.Instance != null)
            {
                // With no hero, the curse still counts toward the level, but this class never
                // gives its talent later.
                Hero.Instance.TalentProxy.AddTalent(config.curse.gameObject);
            }

            UpdateCurseLevel();
        }

        public void RemoveCurseFromCurrents(string curseID)
        {
            var config = currentCurses.FirstOrDefault(c => c != null && c.curseID == curseID);
            if (config == null)
            {
                return;
            }

            currentCurses.Remove(config);

            if (config.curse != null && Hero.Instance != null)
            {
                var proxy = Hero.Instance.TalentProxy;
                // FindAll returns a new list, so destroying inside the loop is fine. Every talent
                // with the curse's id goes, whatever source gave it.
                foreach (var talent in proxy.talents.FindAll(t => t != null && t.id == config.curse.id))
                {
                    talent.Dispose();
                    Destroy(talent.gameObject);
                }

                proxy.RemoveTalentFromProxyLists(config.curse.id, 0, true);
            }

            UpdateCurseLevel();
        }

        /// <summary>
        /// Gives a spawned mob the affixes of the curses active now.
        /// </summary>
        public void InjectMobAffixes(GameObject mob)
        {
            var proxy = mob.GetComponent<TOSTalentProxy>();
            if (proxy == null)
            {
                return;
            }

            // Only curses active at spawn are given; later curse changes do not reach mobs already
            // spawned.
            foreach (var config in currentCurses.Where(c => c.mobAffix != null))
            {
                proxy.AddTalent(config.mobAffix.gameObject);
            }
        }
    }
}
