/*
 * Adds up damage per weapon id during play and records when each id first dealt damage, then,
 * once, sends each weapon's total, its share of all damage and its first-hit time to the results
 * screen, highest damage first.
 */
using System.Collections.Generic;
using System.Linq;
using GartaRel.Results;
using UnityEngine;

namespace GartaRel
{
    public class ScarletTracker : MonoBehaviour
    {
        public static ScarletTracker Instance;
        public bool populated;
        
        public Dictionary<string, float> damageByWeapon = new Dictionary<string, float>();
        /// <summary>
        /// Time.time of the first hit for each id, written only when TrackDamage first sees that
        /// id.
        /// </summary>
        private Dictionary<string, float> damageByWeaponFirstTimeDamage = new Dictionary<string, float>();

        public void Awake()
        {
            Instance = this;
            populated = false;
        }

        public void Populate()
        {
            // Awake clears this guard, so the results screen gets the breakdown at most once per
            // tracker instance.
            if (populated) return;
            populated = true;

            List<KeyValuePair<string, float>> damage = damageByWeapon.OrderByDescending(o => o.Value).ToList();
            float totalDamage = 0;

            foreach (KeyValuePair<string, float> pair in damageByWeapon)
            {
                totalDamage += pair.Value;
            }
            
            foreach (KeyValuePair<string, float> pair in damage)
            {
                float timeFirstTime = 0;
                if(damageByWeaponFirstTimeDamage.ContainsKey(pair.Key))
                    timeFirstTime = damageByWeaponFirstTimeDamage[pair.Key];
                // Share is this weapon's damage over the total: 30 out of 120 gives 0.25.
                ResultsUIController.Instance.AddGamePlayStat(pair.Key, pair.Value, pair.Value / totalDamage, timeFirstTime, GameplayStatsType.Damage);
            }
        }

        public void TrackDamage(string id, float amount)
        {
            if (damageByWeapon.ContainsKey(id))
            {
                float temporaryDamage = damageByWeapon[id];
                damageByWeapon[id] = temporaryDamage + amount;
                
                return;
            }
            
            damageByWeapon.Add(id, amount);
            damageByWeaponFirstTimeDamage.Add(id, Time.time);
        }
    }
}
