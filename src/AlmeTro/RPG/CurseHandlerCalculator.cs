/*
 * Computes hit damage as an IDamageCalculator. Damage is scaled up by the attacker's PhysicalPower
 * percentage and then down by the defender's Armor percentage. When the defender is tagged Player
 * and the curse is Blazing, each calculated hit also gives the defender the curse director's
 * blazing talent.
 */
using System;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Stats;
using GartaRel;
using Sirenix.OdinInspector;
using AlmeTro.Chamber;
using AlmeTro.Talents;
using UnityEngine;

namespace AlmeTro.RPG
{
    public class CurseHandlerCalculator : IDamageCalculator 
    {
        public CurseTypes curseType;
        string PlayerTag = "Player";
        
        public CurseHandlerCalculator(CurseTypes curseType)
        {
            this.curseType = curseType;
        }
        
        public System.Tuple<float, bool> CalculateDamage(Hitbox hitbox, Hurtbox hurtbox, float baseDamage)
        {
            float damageValue = baseDamage;
            Stats defense = hurtbox.Owner.GetComponent<Stats>();
            Stats attack = hitbox.Owner.GetComponent<Stats>();
            // Example: base 100 with PhysicalPower 20 gives 120, and Armor 25 then cuts that by 30
            // to 90. Both owners must have a Stats component with these stats.
            float firstCalc = damageValue + (damageValue * (attack.GetFloatStat("PhysicalPower").Current / 100));
            float total = firstCalc - (firstCalc * (defense.GetFloatStat("Armor").Current / 100));
            
            if (defense.CompareTag(PlayerTag) && curseType == CurseTypes.Blazing)
            {
                TOSTalentProxy proxy = defense.GetComponent<TOSTalentProxy>();
                // This runs on every calculated hit against the player, so the talent is added
                // once per hit.
                proxy.AddTalent(CurseDirector.Instance.blazingTalent, proxy.gameObject);
            }

            // The second tuple element is always false here.
            return new Tuple<float, bool>(total, false);
        }
    }
}
