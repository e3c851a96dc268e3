/*
 * Scales base damage up by the attacker's power percent, then down by the defender's armor
 * percent. It uses magic stats for the Magical element and physical stats otherwise, and never
 * reports a critical. Both Owners need a Stats component.
 */
using JALMEFEN.Stats;
using System;

namespace JALMEFEN.HitboxSystem
{
    public class SimpleHitboxDamageCalculator : IDamageCalculator
    {
        public Tuple<float, bool> CalculateDamage(Hitbox hitbox, Hurtbox hurtbox, float baseDamage)
        {
            float damage = baseDamage;

            Stats.Stats hurtboxStats = hurtbox.Owner.GetComponent<Stats.Stats>();
            Stats.Stats hitboxStats = hitbox.Owner.GetComponent<Stats.Stats>();

            FloatStat hitboxPower = hitbox.element == HitboxElement.Magical ? hitboxStats.GetFloatStat("MagicPower") : hitboxStats.GetFloatStat("PhysicalPower");
            FloatStat hurtboxArmor = hitbox.element == HitboxElement.Magical ? hurtboxStats.GetFloatStat("MagicArmor") : hurtboxStats.GetFloatStat("Armor");
            
            // Example: base 10 with power 50 gives 15; armor 20 removes 3, leaving 12. Armor of
            // 100 gives 0.
            float amplifier = damage + (damage * (hitboxPower.Current / 100));
            return new Tuple<float, bool>(amplifier - (amplifier * (hurtboxArmor.Current / 100)), false);
        }
    }
}
