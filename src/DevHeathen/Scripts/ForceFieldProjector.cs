using UnityEngine;
using System.Timers;
using Timer = System.Timers.Timer;
using PXUtility;
using GartaRel.Player;
using PXFeedback;
using JALMEFEN.FeedbackNamespace;
using JALMEFEN.WeaponNamespace;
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
