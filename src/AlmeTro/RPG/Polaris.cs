/*
 * Ends a hold effect when the "EndDualGunHold" message arrives; holdDisabled, reset in OnEnable,
 * lets this happen once per enable. With an MMFeedbacks here, it stops them, plays a pooled stop
 * effect under the hero for two seconds, then detaches and destroys this object. Without one, it
 * just despawns this object.
 */
using Lean.Pool;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace AlmeTro.RPG
{
    public class Polaris : MonoBehaviour
    {
        public bool holdDisabled = false;
        private MMFeedbacks _feedback;
        public GameObject stopFeedback;

        private void Awake()
        {
            _feedback = GetComponent<MMFeedbacks>();
            holdDisabled = false;
            com.ootii.Messages.MessageDispatcher.AddListener("EndDualGunHold", OnEndDualGunHold);

        }

        private void OnEnable()
        {
            holdDisabled = false;
        }

        private void OnEndDualGunHold(com.ootii.Messages.IMessage rmessage)
        {
            if(_feedback != null)
            {
                if (!holdDisabled)
                {
                    holdDisabled = true;
                    _feedback.Initialization();
                    _feedback.StopFeedbacks();

                    GameObject go = LeanPool.Spawn(stopFeedback, Hero.Instance.transform, false);
                    go.transform.localPosition = Vector3.zero;
                    MMFeedbacks feedback = go.GetComponent<MMFeedbacks>();
                    feedback.InitializationMode = MMFeedbacks.InitializationModes.Script;
                    feedback.Initialization();
                    feedback.PlayFeedbacks();
                    LeanPool.Despawn(go, 2);
                    // Detaching first stops the pool from tracking an object that the next line
                    // destroys.
                    LeanPool.Detach(_feedback);
                    Destroy(_feedback.gameObject);
                }
            }
            else if (!holdDisabled)
            {
                holdDisabled = true;
                LeanPool.Despawn(this.gameObject);
            }

        }
    }
}
