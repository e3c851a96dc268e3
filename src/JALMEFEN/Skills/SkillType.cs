using UnityEngine;
using Sirenix.OdinInspector;
using GartaRel.Skills;

namespace JALMEFEN.Skills
{
    /// <summary>
    /// This enum provides identifier data for a target for a skill.
    /// </summary>
    public enum HitType
    {
        /// <summary>
        /// Ally is 0, so an unset HitType targets allies.
        /// </summary>
        Ally, Enemy
    }
    
    /// <summary>
    /// This enum provides identifier data of a skill hitbox
    /// </summary>
    public enum HitboxType
    {
        Physical, Magical
    }
    
    /// <summary>
    /// This enum provides identifier data for Skill Aim Types. 
    /// </summary>
    public enum SkillAimType
    {
        /// <summary>
        /// None is 0, so an unset SkillAimType means no aiming.
        /// </summary>
        None, Projectile, Aim
    }
    
    /// <summary>
    /// These are Program Meaningful names for indicating SkillTypes
    /// </summary>
    public enum SkillDataTypes
    {
        AOE, Circle, Projectile, Chain, Orbit, Guided, Rain, Sensor
    }
    
    public enum SubType
    {
        /// <summary>
        /// Values ascend in listed order, OnStart 0 to OnEnd 3, so numeric comparison follows this
        /// order.
        /// </summary>
        OnStart, OnCast, OnHit, OnEnd
    }
}
