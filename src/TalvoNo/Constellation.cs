/*
 * Six constellations valued 0 to 5, with Any last at 6.
 */
namespace TalvoNo
{
    public enum Constellation
    {
        Agony,
        Destruction,
        Harmony,
        Lust,
        Reason,
        Serenity,
        Any
    }
}
