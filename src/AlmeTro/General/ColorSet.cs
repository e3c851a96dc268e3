/*
 * Asset holding a rarity color palette and an HP color. Rarities maps a rarity index to its color.
 */
using UnityEngine;

namespace AlmeTro.General
{
    [System.Serializable]
    public struct Rarities
    {
        [SerializeField] public Color common;
        [SerializeField] public Color uncommon;
        [SerializeField] public Color rare;
        [SerializeField] public Color epic;
        [SerializeField] public Color legendary;
        
        /// <summary>
        /// Indices 0 to 3 map to common through epic. Every other value, including negatives and
        /// anything from 4 up, falls through to legendary.
        /// </summary>
        public Color ById(int i)
        {
            return i switch
            {
                0 => common,
                1 => uncommon,
                2 => rare,
                3 => epic,
                _ => legendary
            };
        }
    }
    
    [CreateAssetMenu(fileName = "New Color Set", menuName = "General/Color/ColorSet")]
    public class ColorSet : ScriptableObject
    {
        [SerializeField] public Rarities rarities;
        [SerializeField] public Color hp;
    }
}
