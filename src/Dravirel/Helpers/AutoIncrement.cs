/*
 * Hands out increasing integers, starting at 1, from one static counter that all callers share.
 */
namespace Dravirel.Helpers
{
    public static class AutoIncrement
    {
        private static int cursor;

        public static int GetUniqueRuntimeNumber()
        {
            cursor++;
            return cursor;
        }
    }
}
