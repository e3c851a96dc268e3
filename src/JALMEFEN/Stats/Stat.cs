using System.Collections.Generic;

namespace JALMEFEN.Stats
{
    /// <summary>
    /// Base class that contains common properties on a stat.
    /// </summary>
    [System.Serializable]
    public class Stat
    {
        public string name;

        /// <summary>
        /// Each stat owns its own list. Subclasses add and remove through the protected reference.
        /// </summary>
        protected List<AttributeModifier> modifiers = new List<AttributeModifier>();

        public override string ToString()
        {
            // No separator is added: name "HP" gives "StatHP".
            return "Stat" + name;
        }

    }

}
