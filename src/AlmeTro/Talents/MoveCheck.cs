/*
 * Movement check modes: Moving, Standing and a timed variant of each, valued 0 to 3.
 */
namespace AlmeTro.Talents
{
    public enum MoveCheck
    {
        Moving, Standing, MovingTimer, StandingTimer
    }
}
