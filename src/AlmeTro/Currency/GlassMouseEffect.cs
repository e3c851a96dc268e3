/*
 * Component that only holds a discount percentage set in the Inspector.
 */
using UnityEngine;

namespace AlmeTro.Currency
{
    public class GlassMouseEffect : MonoBehaviour
    {
        public float discountPercentage;
    }
}
