/*
 * Another DamageAction subtype with nothing beyond the base class.
 */
namespace JALMEFEN.HitboxSystem
{
    internal class ExtraDamageAction : DamageAction
    {

    }
}
