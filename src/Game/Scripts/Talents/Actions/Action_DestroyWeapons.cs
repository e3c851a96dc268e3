/*
 * Removes the hero's weapon talents that dealt the least and/or most tracked damage. Execute
 * copies ScarletTracker's damage-per-weapon entries and keeps only ids that match a hero talent of
 * type Fusion or Weapon usable by all heroes. It sorts the remaining entries both ways and records
 * the id order in the serialized lists. It then takes matching talents out of OwnerProxy, disposes
 * them and destroys their GameObjects.
 */
using System.Collections.Generic;
using System.Linq;
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using GartaRel;
using UnityEngine;
using Hero = AlmeTro.RPG.Hero;

namespace Game.Scripts.Talents.Actions
{
    public class DestroyWeaponsAction : Action
    {
        public bool destroyLeastDamage;
        public bool destroyMostDamage;
        private string _leastDmg;
        private string _mostDmg;
        /// <summary>
        /// Serialized so the last computed order shows in the inspector; Execute rebuilds both
        /// lists on every run.
        /// </summary>
        [SerializeField] private List<string> ascending = new();
        [SerializeField] private List<string> descending = new();

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            Execute();
        }

        private void Execute()
        {
            var weaponsDmg = ScarletTracker.Instance.damageByWeapon.ToList();
            // The `is Fusion or Weapon` pattern binds before &&, so a talent qualifies only if it
            // has one of those two types and possibleHeroes is All.
            var fusions = Hero.Instance.TalentProxy.talents.FindAll(t =>
                t != null && t.talentType is TalentType.Fusion or TalentType.Weapon && t.possibleHeroes == PossibleHeroes.All);

            // The loop iterates over a copy because entries are removed from weaponsDmg inside it.
            foreach (var KVP in weaponsDmg.ToList())
            {
                var weaponID = KVP.Key;
                    
                if (!fusions.Exists(t => t != null && t.id == weaponID))
                {
                    weaponsDmg.Remove(KVP);
                }
            }

            // OrderBy is stable, so weapons with equal damage keep the tracker's enumeration
            // order, and that order decides which one lands first.
            var ascendingOrdered = weaponsDmg.OrderBy(o => o.Value).ToList();
            var descOrdered = weaponsDmg.OrderByDescending(o => o.Value).ToList();
            
            descending.Clear();
            foreach (KeyValuePair<string, float> KVP in descOrdered.ToList())
                descending.Add(KVP.Key);
            
            ascending.Clear();
            foreach (KeyValuePair<string, float> KVP in ascendingOrdered.ToList())
                ascending.Add(KVP.Key);
            
            // With no tracked weapon left after filtering there is nothing to pick, so nothing is
            // removed.
            if (descending.Count == 0 || ascending.Count == 0) return;

            _leastDmg = ascending[0];
            _mostDmg = descending[0];
            // Matches are collected before RemoveAll runs so they can still be disposed and
            // destroyed afterwards. With a single tracked weapon, least and most are the same id.
            var destroyed = OwnerProxy.talents.FindAll(t => t != null && (destroyLeastDamage && t.id == _leastDmg || destroyMostDamage && t.id == _mostDmg));

            if (destroyLeastDamage)
            {
                OwnerProxy.talents.RemoveAll(t => t != null && t.id == _leastDmg);
            }
            if (destroyMostDamage)
            {
                OwnerProxy.talents.RemoveAll(t => t != null && t.id == _mostDmg);
            }
            destroyed.ForEach(t => { t.Dispose(); Destroy(t.gameObject); });
        }

        /// <summary>
        /// Runs the same selection and removal directly, without going through the action pipeline.
        /// </summary>
        public void Test()
        {
            Execute();
        }

    }
}
