/*
 * Parameterless void delegate for timed modifier events.
 */
namespace JALMEFEN.Stats
{
    public delegate void TimedModifierEventHandler();
}
