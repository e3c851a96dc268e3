/*
 * Parameterless void delegate type for chamber events that carry no data.
 */
namespace AlmeTro.Chamber
{
    public delegate void VoidChamberEventHandler();
}
