/*
 * Two dice kinds: Reroll is 0 and Banish is 1.
 */
using UnityEngine;

namespace AlmeTro
{
    public enum DiceType { Reroll, Banish }
}
