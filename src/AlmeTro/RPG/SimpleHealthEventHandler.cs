/*
 * Parameterless delegate for health events that pass no values to handlers.
 */
namespace AlmeTro.RPG
{
    public delegate void SimpleHealthEventHandler();
}
