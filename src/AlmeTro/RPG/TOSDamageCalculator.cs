using OpenAI_API.Moderation;
using Dravirel.Helpers;
using JALMEFEN.HitboxSystem;
using System;
using UnityEngine;

namespace AlmeTro.RPG
{
    /// <summary>
    /// Calculateur de dégâts commun partagé entre le potentiellement hitbox et hurtbox
    /// Doit implémenter IDamageCalculator pour en faire partie
    /// </summary>
    public class TOSDamageCalculator : IDamageCalculator
    {
        /// <summary>
        /// Calcule les dégâts en fonction des stats du hitbox et de la hurtbox
        /// </summary>
        /// <param name="hitbox"></param>
        /// <param name="hurtbox"></param>
        /// <param name="baseDamage"></param>
        /// <returns></returns>
        public Tuple<float, bool> CalculateDamage(Hitbox hitbox, Hurtbox hurtbox, float baseDamage)
        {
            // Missing boxes give zero damage and no crit.
            if (hitbox == null || hurtbox == null)
            {
                return new Tuple<float, bool>(0, false);
            }

            JALMEFEN.Stats.Stats hitboxStats = hitbox.Owner.GetComponent<JALMEFEN.Stats.Stats>();
            JALMEFEN.Stats.Stats hurtboxStats = hurtbox.Owner.GetComponent<JALMEFEN.Stats.Stats>();

            // Si jamais il n'y a pas de Stats dans l'objet hitbox, tant pis, aucun dégâts...
            if (hitboxStats == null || hurtboxStats == null)
            {
                return new Tuple<float, bool>(0, false);
            }

            bool isCriticalHit = false;
            // PhysicalPower is a percentage: 50 turns 20 base damage into 20 * 1.5 = 30.
            float totalDamage = baseDamage * (1f + (hitboxStats.GetFloatStat("PhysicalPower").Current / 100));

            // Si la hitbox a un élément, cela boost les dégâts de la hurtbox
            // Le plafond ne repose que sur la puissance de l'elément
            // On ne prend pas en compte les resistances en cas d'élément
            if (hitbox.element != HitboxElement.Base)
            {
                // Any element other than Base doubles the running total, so 30 becomes 60. This
                // runs before the crit, so a crit scales the doubled value.
                totalDamage += totalDamage * 1;
            }

            // On vérifie si le hit est un Critique
            // S'il l'es, on booste les dégâts actuels
            if (PXDice.GiveMe(hitboxStats.GetFloatStat("CriticalChance").Current, 2))
            {
                isCriticalHit = true;
                // CriticalDamage is a percentage added on top: 50 turns 60 into 90.
                totalDamage += totalDamage * (hitboxStats.GetFloatStat("CriticalDamage").Current / 100f);
                // A failing UI listener is only logged, so the hit still returns its damage.
                try
                {
                    // On envoie le message critique touché pour l'UI
                    if (hitbox.Owner.CompareTag("Player"))
                    {
                        com.ootii.Messages.MessageDispatcher.SendMessage("HeroCriticalDamage", 0);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }

            // Only Magical hits meet MagicArmor; every other element, Base included, is cut by
            // Armor.
            JALMEFEN.Stats.FloatStat armorType = hitbox.element == HitboxElement.Magical ? hurtboxStats.GetFloatStat("MagicArmor") : hurtboxStats.GetFloatStat("Armor");

            // On réduit les dégâts par l'armure d'en face (valeur est en pourcentage)
            totalDamage -= totalDamage * (armorType.Current / 100f);
            // An armor of 25 removes a quarter: 90 becomes 67.5.
            return new Tuple<float, bool>(totalDamage, isCriticalHit);
        }
    }
}
