/*
 * Three exchangeable coins; their names also appear in CurrencyType, but with different numeric
 * values.
 */
using PXWorld;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.UI
{
    public enum ExchangeCoin
    {
        Gold, Nightshard, Bloodgem
    }
}
