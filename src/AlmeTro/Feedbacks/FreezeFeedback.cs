/*
 * Feed effect for the MoreMountains Feedbacks system, listed under the "Dravirel/FreezeFeedback"
 * path. When played, it asks the GameManager singleton to start a time freeze of
 * TimeFreezingLength at FreezeSpeed. Initialization, stop and reset simply defer to the base
 * class.
 */
using MoreMountains.Feedbacks;
using UnityEngine;

namespace AlmeTro.Feedbacks
{
    [MoreMountains.Feedbacks.FeedbackPath("Dravirel/FreezeFeedback")]
    public class FreezeFeedback : MMFeedback
    {
        public float TimeFreezingLength = 4.0f;
        public float FreezeSpeed = 0.01f;
        protected override void CustomInitialization(GameObject owner)
        {
            base.CustomInitialization(owner);
        }

        protected override void CustomPlayFeedback(Vector3 position, float attenuation = 1)
        {
            // Skipped when the feedback is switched off.
            if (Active)
            {
                GameManager.Instance.StartFreeze(TimeFreezingLength, FreezeSpeed);
            }
        }

        protected override void CustomStopFeedback(Vector3 position, float attenuation = 1)
        {
            base.CustomStopFeedback(position, attenuation);
        }        
        protected override void CustomReset()
        {
            base.CustomReset();
        }
    }
}
