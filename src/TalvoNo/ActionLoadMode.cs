/*
 * Load timing choices; Normal aliases AtStartOfInit, so both are 0.
 */
namespace TalvoNo
{
    public enum ActionLoadMode
    {
        AtStartOfInit,
        AtEndOfInit,
        Normal = AtStartOfInit
    }
}
