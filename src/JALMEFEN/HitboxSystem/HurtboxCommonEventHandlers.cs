/*
 * Hurtbox delegates that all take the hurtbox and hit value first; the variants add the IAction,
 * and the specific one adds the Hitbox as well.
 */
using JALMEFEN.ActionPipelineSystem;
using UnityEngine;

namespace JALMEFEN.HitboxSystem
{
    public delegate void HurtboxSpecificEventHandler(Hurtbox hurtbox, float hitValue, IAction action, Hitbox hitbox);

    
    public delegate void HurtboxSimpleEventHandler(Hurtbox hurtbox, float hitValue);
    
    public delegate void HurtboxActionEventHandler(Hurtbox hurtbox, float hitValue, IAction action);
}
