/*
 * Combat check modes; same name as AlmeTro.RPG.CheckType, so qualify it when both namespaces are
 * imported.
 */
namespace AlmeTro.Talents
{
    public enum CheckType
    {
        OnCombat, OutOfCombat, OutCombatTimer, InCombatTimer
    }
}
