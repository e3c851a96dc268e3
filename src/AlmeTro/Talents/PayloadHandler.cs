/*
 * Delegate that hands a TalvoNo Payload to subscribers and returns nothing.
 */
using TalvoNo;

namespace AlmeTro.Talents
{
    public delegate void PayloadHandler(Payload payload);
}
