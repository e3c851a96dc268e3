/*
 * Spawns a pooled effect prefab under the owner after startTime seconds, plays any MMFeedbacks it
 * carries, and despawns it on a timer or on Dispose. Act schedules Execute and, when endDelay is
 * set, Stop through Unity's Invoke, which calls those methods by name. _spawned keeps repeated
 * Acts from spawning a second instance before Stop runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TalvoNo;
using MoreMountains.Feedbacks;
using Lean.Pool;
using JALMEFEN.ActionPipelineSystem;

namespace AlmeTro.RPG
{
    public class ControlFxAction : TalvoNo.Action
    {
        public GameObject fxPrefab;
        public MMFeedbacks feedback;
        public bool startDelay;
        public float startTime;

        public bool endDelay;
        public float timing;
        public bool scaleEndDelay;

        public bool lazyUnloading;

        private bool _spawned = false;
        GameObject fxInstance;

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            base.Act(talentId, action, proxy, isEmitter, handler, hook);

            if (scaleEndDelay)
                timing = OwnerTalent.LevelValue<float>();

            if(endDelay)
            {
                // Cancelling first makes each Act restart the end timer instead of queuing extra
                // Stop calls.
                CancelInvoke("Stop");
                Invoke("Stop", timing);
            }

            // Scheduled whether or not startDelay is set; startTime alone decides the wait.
            Invoke("Execute", startTime);
        }

        void Execute()
        {
            if (_spawned)
                return;

            fxInstance = LeanPool.Spawn(fxPrefab, OwnerProxy.transform, false);
            _spawned = true;

            feedback = fxInstance.GetComponent<MMFeedbacks>();
            if (feedback == null)
                return;
            feedback.Initialization();
            feedback.PlayFeedbacks();
        }

        IEnumerator StartTimer()
        {
            yield return new WaitForSeconds(startTime);

        }

        public override void Dispose()
        {
            base.Dispose();
            Stop();
        }

        public void Stop()
        {

            // With lazyUnloading the instance returns to the pool 1.5 seconds later and its
            // feedbacks are not stopped, so they can finish.
            LeanPool.Despawn(fxInstance, lazyUnloading ? 1.5f : 0f);
            _spawned = false;

            if (feedback == null)
                return;

            if (!lazyUnloading)
                feedback.StopFeedbacks();
        }
    }
}
