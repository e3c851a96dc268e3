/*
 * Delegates whose first parameter is the hitbox; the second variant also carries a float damage.
 */
namespace JALMEFEN.HitboxSystem
{
    public delegate void HitboxEventHandler(Hitbox hitbox, Hurtbox hurtbox);
    
    public delegate void HitboxEventHandlerWithDamage(Hitbox hitbox, Hurtbox hurtbox, float damage);
}
