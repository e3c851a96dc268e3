/*
 * Two-way choice, Lost (0) or Current (1); distinct from AlmeTro.Talents.CheckType.
 */
namespace AlmeTro.RPG
{
    public enum CheckType { Lost, Current }
}
