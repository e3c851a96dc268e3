/*
 * Tracks which part of the day is active, morning, afternoon or night, and keeps the matching
 * lighting config. Start applies the Inspector-chosen start phase through SetPhase, which sends
 * each enum value to its public setter. Each setter updates both the stored config and the public
 * phase enum together.
 */
using UnityEngine;

namespace JALMEFEN.DayCycle.DayCycle
{
    public class DayPhases : MonoBehaviour
    {
        [Header("Phases")]
        public DayPhase startPhase;
        /// <summary>
        /// Always updated together with currentDayPhase, so the two describe the same phase.
        /// </summary>
        public DayPhase currentPhase;

        [Header("Phases configs")]
        public DayPhaseConfig morning;
        public DayPhaseConfig afternoon;
        public DayPhaseConfig Night;

        DayPhaseConfig currentDayPhase;
        
        LightConfig tempLightConfig;

        // Start is called before the first frame update
        void Start()
        {
            SetPhase(startPhase);
        }

        void Transition()
        {

        }

        void SetPhase(DayPhase phase)
        {
            // An enum value with no case of its own falls back to morning.
            switch (phase)
            {
                case DayPhase.Morning:
                    SetMorning();
                    break;
                case DayPhase.Afternoon:
                    SetAfternoon();
                    break;
                case DayPhase.Night:
                    SetNight();
                    break;
                default:
                    SetMorning();
                    break;
            }
        }

        public void SetMorning()
        {
            this.currentDayPhase = morning;
            currentPhase = DayPhase.Morning;
        }

        public void SetAfternoon()
        {
            this.currentDayPhase = afternoon;
            currentPhase = DayPhase.Afternoon;
        }

        public void SetNight()
        {
            this.currentDayPhase = Night;
            currentPhase = DayPhase.Night;

        }

        /// <summary>
        /// Holds the set of light settings that make up one phase's look.
        /// </summary>
        [System.Serializable]
        public struct DayPhaseConfig
        {

            public LightConfig[] lights;

        }
    }
}
