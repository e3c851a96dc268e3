using AlmeTro.RPG;

namespace GartaRel
{
    /// <summary>
    /// Message carrying the health of a boss
    /// </summary>
    public class BossBattleMessage
    {
        /// <summary>
        /// Health of the boss
        /// </summary>
        public Health health;
        
        /// <summary>
        /// Keeps a reference to the Health component, so receivers read its current values.
        /// </summary>
        public BossBattleMessage(Health health)
        {
            this.health = health;
        }
    }
}
