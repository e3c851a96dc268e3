using System;
using UnityEngine;
using JALMEFEN.WeaponNamespace;
using Sirenix.OdinInspector;
using DG.Tweening;
using PXUtility;
using JALMEFEN.FeedbackNamespace;
using PXFeedback;
using JALMEFEN.EnemyManager;
using PXForce;
using JALMEFEN.PlayerSystem;
using JALMEFEN.SkillNamespace;
using GartaRel.Feedback;
using GartaRel.Player;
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
        Tuple<float, bool> CalculateDamage(Hitbox hitbox, Hurtbox hurtbox, float baseDamage);
    }

    #endregion
}
