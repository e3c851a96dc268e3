/*
 * Base for missions; it requires a ToString override, which MissionManager prints in its list.
 */
using UnityEngine;

namespace GartaRel.Allies.Mission
{
    public abstract class GameMission : MonoBehaviour
    {
        public abstract override string ToString();
    }
}
