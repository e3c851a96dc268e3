/*
 * Force field modes: Explosion (0) and Continuous (1), with Explosion as the default.
 */
using UnityEngine;
using System.Timers;
using Timer = System.Timers.Timer;
using UnityEngine.UI;
using JALMEFEN.Utility;
using GartaRel;
using JALMEFEN.HitboxSystem;

namespace PXForce
{
    public enum FFType
    {
        Explosion, Continuous
    }
}
