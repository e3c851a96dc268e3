/*
 * Delegate for knockback events that receives the direction as a Unity Vector2.
 */
using UnityEngine;

namespace AlmeTro.RPG
{
    public delegate void KnockbackEventHandler(Vector2 direction);
}
