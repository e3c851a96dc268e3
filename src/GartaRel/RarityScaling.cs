/*
 * Rarity odds come from a scene singleton: RarityValues registers itself in Awake, and the static
 * constructor of RarityDictionary copies its five integers into Odds the first time
 * RarityDictionary is touched. RarityValues must therefore have woken before that first access,
 * and later edits to its fields never reach Odds. A second RarityValues destroys its own
 * GameObject and the first one stays.
 */
using System.Collections.Generic;
using AlmeTro.Currency;
using UnityEngine;

namespace GartaRel
{
    public abstract class RarityDictionary
    {
        public static readonly Dictionary<Rarity, int> Odds;

        static RarityDictionary()
        {
            var dic = new Dictionary<Rarity, int>();

            dic.Add(Rarity.Common, RarityValues.Instance.common);
            dic.Add(Rarity.Uncommon, RarityValues.Instance.uncommon);
            dic.Add(Rarity.Rare, RarityValues.Instance.rare);
            dic.Add(Rarity.Epic, RarityValues.Instance.epic);
            dic.Add(Rarity.Legendary, RarityValues.Instance.legendary);

            Odds = dic;
        }
    }
    public class RarityValues : MonoBehaviour
    {
        public static RarityValues Instance;
        
        public int common;
        public int uncommon;
        public int rare;
        public int epic;
        public int legendary;

        private void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
            }
        }
    }
}
