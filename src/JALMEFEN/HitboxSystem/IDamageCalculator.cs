using System;
using UnityEngine;
using Sirenix.OdinInspector;
using DG.Tweening;
using PXForce;
using GartaRel.Talents;
using UnityEngine.UI;

namespace JALMEFEN.HitboxSystem
{
    #region Interfaces

    /// <summary>
    /// This provides a interface so we can specify custom damage calculations on the fly.
    /// </summary>
    public interface IDamageCalculator
    {
        /// <summary>
        /// Item1 becomes the damage amount of the action, and Item2 is passed as the last argument
        /// of DamageAction.Setup.
        /// </summary>
        Tuple<float, bool> CalculateDamage(Hitbox hitbox, Hurtbox hurtbox, float baseDamage);
    }

    #endregion
}
