/*
 * Holds the shared per-tier loot tables and builds each one's pool once at Start. ScarletLoot
 * looks them up by tier through the static Instance when an enemy dies.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GartaRel
{
    public class ScarletLootConfig : MonoBehaviour
    {
        public static ScarletLootConfig Instance;
        
        public List<MobLootConfig> mobLootConfig = new List<MobLootConfig>();
        
        void Start()
        {
            Instance = this;

            foreach (var d in mobLootConfig.Where(mob => mob != null))
            {
                d.Init();
            }
        }
    }
}
