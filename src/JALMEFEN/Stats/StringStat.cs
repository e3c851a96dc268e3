/*
 * Stat holding a single string value, set by its constructor.
 */
using JALMEFEN.Stats;

namespace JALMEFEN.Stats
{
    public class StringStat : Stat
    {
        public string value;

        public StringStat(string value)
        {
            this.value = value;
        }
    }
}
