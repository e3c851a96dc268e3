/*
 * Parameterless void delegate for talent manipulation events.
 */
namespace TalvoNo
{

    public delegate void TalentManipulationEvent();

}
