/*
 * Lowers the shuffler's weapon limit by value. When the hero's Weapon and Fusion talents usable by
 * all heroes already fill the limit, the last of them in list order is disposed first. On destroy
 * the limit gets value back and the owner talent is disposed.
 */
using System;
using System.Linq;
using TalvoNo;
using GartaRel;
using AlmeTro.RPG;
using UnityEngine;
using Action = TalvoNo.Action;

namespace Game.Scripts.Talents.Actions
{
    public class WeaponSlotReduce : Action
    {
        public int value;
        public override void Act(string talentId, JALMEFEN.ActionPipelineSystem.IAction action, TalentProxy proxy, bool isEmitter,
            JALMEFEN.ActionPipelineSystem.IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);
            // The pattern reads as a type of Fusion or Weapon, together with possibleHeroes being
            // All.
            if (Hero.Instance.TalentProxy.talents.FindAll(t =>
                    t != null && t.talentType is TalentType.Fusion or TalentType.Weapon &&
                    t.possibleHeroes == PossibleHeroes.All).Count >= Shuffler.Instance.maxWeapons)
            {
                var heroWeps = Hero.Instance.TalentProxy.talents.FindAll(t =>
                    t != null && t.talentType is TalentType.Fusion or TalentType.Weapon &&
                    t.possibleHeroes == PossibleHeroes.All).ToList();
                // Picks the last index. Example: three such talents give index 2.
                var toRemove = Mathf.Clamp(heroWeps.Count - 1, 0, heroWeps.Count);
                var removingWeapon = heroWeps[toRemove];
                if (removingWeapon != null)
                    removingWeapon.Dispose();
            }
            Shuffler.Instance.maxWeapons -= value;
            
        }

        public void OnDestroy()
        {
            Shuffler.Instance.maxWeapons += value;
            OwnerTalent.Dispose();
        }
    }
}
