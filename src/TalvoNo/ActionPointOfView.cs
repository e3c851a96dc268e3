/*
 * Viewpoint choices; Self aliases Caster, so both are 0 and Target is 1.
 */
namespace TalvoNo
{
    public enum ActionPointOfView
    {
        Caster,Target, Self = Caster
    }
}
