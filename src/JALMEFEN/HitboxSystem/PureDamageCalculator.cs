using com.ootii.Messages;
using Dravirel.Helpers;
using JALMEFEN.Stats;
using System;

namespace JALMEFEN.HitboxSystem
{
    public class PureDamageCalculator : IDamageCalculator
    {
        public Tuple<float, bool> CalculateDamage(Hitbox hitbox, Hurtbox hurtbox, float baseDamage)
        {
            bool wasCrit = false;

            Stats.Stats hitboxStats = hitbox.Owner.GetComponent<Stats.Stats>();
            if (PXDice.GiveMe(hitboxStats.GetFloatStat("CriticalChance").Current, 2))
            {
                wasCrit = true;
                baseDamage += (baseDamage * (hitboxStats.GetFloatStat("CriticalDamage").Current / 100));
#if !DEMO_BUILD
                try
                {
                    if(hitbox.Owner.CompareTag("Player"))
                        MessageDispatcher.SendMessage("HeroCriticalDamage", 0f);
                }
                catch (Exception e)
                {
                    
                    UnityEngine.Debug.LogError(e);
                }
#endif
            }

            return new Tuple<float, bool>(baseDamage, wasCrit);
        }
    }
}
