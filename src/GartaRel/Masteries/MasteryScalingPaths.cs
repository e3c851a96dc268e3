/*
 * Three mastery paths; HitboxElement has members with the same names but different numeric values.
 */
namespace GartaRel.Masteries
{
    public enum MasteryScalingPaths
    {
        Faith, Occultism, Perseverance
    }
}
