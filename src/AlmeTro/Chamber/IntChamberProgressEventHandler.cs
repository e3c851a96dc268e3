/*
 * Delegate type for handlers that take one int value and return nothing.
 */
namespace AlmeTro.Chamber
{
    public delegate void IntChamberProgressEventHandler(int value);
}
