/*
 * A DamageAction subtype that adds no members of its own.
 */
namespace JALMEFEN.HitboxSystem
{
    internal class EffectDamageAction : DamageAction
    {

    }
}
