/*
 * Seven aim choices, valued 0 (Owner) through 6 (Hero) in declaration order.
 */
namespace AlmeTro.RPG
{
    public enum AimType
    {
        Owner, FaceDirection, Random, Target, TargetAOE, DeathPoint, Hero
    }
}
