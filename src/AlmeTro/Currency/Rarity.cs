/*
 * Rarity levels with explicit integer values, so a cast yields 500, 350, 70, 50 or 30 rather than
 * the declaration index.
 */
using UnityEngine;

namespace AlmeTro.Currency
{
    public enum Rarity
    {
        Common = 500, Uncommon = 350, Rare = 70, Epic = 50, Legendary = 30,
    }
}
