/*
 * Thin wrappers over Unity's Random for percentage rolls and ranges.
 */
using UnityEngine;

namespace Dravirel.Helpers
{
    public static class PXDice
    {
        public static bool GiveMe(float percentage, int precision = 2)
        {
            if (precision <= 2)
            {
                return (Random.Range(0.00f, 100.00f)) <= percentage;
            }

            var shift = (int) Mathf.Pow(10, precision);
            // With precision 3, shift is 1000 and a draw from 0 to 999 is divided by 10, giving 0
            // to 99.9 in steps of 0.1.
            return (Random.Range(0, shift)) / Mathf.Pow(10, precision - 2) <= percentage;
        }

        public static int Range(int a, int b)
        {
            // The int overload never returns b itself.
            return Random.Range(a, b);
        }

        public static float Range(float a, float b)
        {
            return Random.Range(a, b);
        }
    }
}
