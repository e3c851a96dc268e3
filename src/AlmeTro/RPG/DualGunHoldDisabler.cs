/*
 * Despawns its pooled object when the "EndDualGunHold" message is dispatched. It first stops any
 * MMFeedbacks found on the object. holdDisabled ensures the despawn happens once per enable cycle,
 * and OnEnable clears it so a reused instance reacts again.
 */
using Lean.Pool;
using MoreMountains.Feedbacks;
using UnityEngine;
using com.ootii.Messages;

#pragma warning disable CS0414

namespace AlmeTro.RPG
{
    public class DualGunHoldDisabler : MonoBehaviour
    {
        public bool holdDisabled;
        
        private MMFeedbacks _feedback;
        
        private void Awake()
        {
            _feedback = GetComponent<MMFeedbacks>();
            holdDisabled = false;
            // The listener is added once in Awake, so it stays registered across pool despawns and
            // re-enables.
            MessageDispatcher.AddListener("EndDualGunHold", OnEndDualGunHold);
        }

        private void OnEnable()
        {
            holdDisabled = false;
        }

        void OnEndDualGunHold(IMessage rmessage)
        {
            if (_feedback != null)
            {
                // A second message in the same cycle finds holdDisabled already set and does
                // nothing, which avoids a double despawn.
                if (!holdDisabled)
                {
                    holdDisabled = true;
                    _feedback.StopFeedbacks();
                    LeanPool.Despawn(gameObject);
                }
            }
            else
            {
                if (!holdDisabled)
                {
                    holdDisabled = true;
                    LeanPool.Despawn(gameObject);
                }
            }
        }
    }
}
