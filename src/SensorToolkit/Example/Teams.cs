/*
 * Example team values, with None last at 2, so the default is Yellow.
 */
using UnityEngine;

namespace SensorToolkit.Example
{
    public enum Teams
    {
        Yellow, Magenta, None
    }
}
