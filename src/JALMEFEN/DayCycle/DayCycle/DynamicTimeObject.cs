/*
 * Shows or hides its GameObject depending on whether the current period is day or night. It
 * subscribes to TimeCounter's period-change event in Start, and each change runs Check.
 */
using DG.Tweening;
using JALMEFEN.DayCycle.Time;
using UnityEngine;

namespace JALMEFEN.DayCycle.DayCycle
{
    public class DynamicTimeObject : MonoBehaviour
    {
        public enum Period
        {
            Day,
            Night
        }

        public Period period = Period.Day;

        /// <summary>
        /// TimeCounter.Instance must already exist when Start runs. The object keeps its scene
        /// state until the first period change arrives.
        /// </summary>
        void Start()
        {
            TimeCounter.Instance.OnPeriodChanged += Check;
        }

        /// <summary>
        /// Active only when the flag matches the chosen period. For example, with isDay true and
        /// period Night, the last branch hides the object.
        /// </summary>
        void Check(bool isDay)
        {
            if (isDay && period == Period.Day)
            {
                this.gameObject.SetActive(true);
            }
            else if (!isDay && period == Period.Night)
            {
                this.gameObject.SetActive(true);
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
