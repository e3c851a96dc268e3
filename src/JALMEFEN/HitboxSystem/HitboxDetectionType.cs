/*
 * Hitbox detection modes: OnEnter (0) and OnStay (1).
 */
namespace JALMEFEN.HitboxSystem
{
    public enum HitboxDetectionType
    {
        OnEnter, OnStay
    }
}
