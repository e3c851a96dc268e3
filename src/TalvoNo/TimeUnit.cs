/*
 * Each value is the number of seconds in its unit, so (int)unit * amount gives seconds; 3 Minutes
 * is 180.
 */
namespace TalvoNo
{
    public enum TimeUnit
    {
        Seconds = 1,
        Minutes = 60
    }
}
