/*
 * The first pickup per enable plays both feedbacks and broadcasts "XupXup", which sends every
 * listening XPPickUp toward its Pos. The object then despawns after delayToDestroy seconds. picked
 * blocks repeat pickups during that delay and is reset on enable.
 */
using com.ootii.Messages;
using Lean.Pool;
using MoreMountains.Feedbacks;
using UnityEngine;

namespace GartaRel
{
   public class XupXup : MonoBehaviour, IScarletPickUp
   {
      public MMFeedbacks feedback;
      public float delayToDestroy = 1;
      public bool picked;

      private void OnEnable()
      {
         picked = false;
      }

      public void PickUp()
      {
         if (picked == false)
         {
            picked = true;
            ScarletGathering.Instance.PlayXupXupFeedback();
            if (feedback != null)
               feedback.PlayFeedbacks();
            MessageDispatcher.SendMessage("XupXup", 0f);
            LeanPool.Despawn(gameObject, delayToDestroy);
         }
      }
   }
}
