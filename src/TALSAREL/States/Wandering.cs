/*
 * A wandering state that lasts a quarter second. Enter disables the follower unless the AI is a
 * tentacle and allows flipping; Routine then waits 0.25 seconds and exits.
 */
using System.Collections;
using UnityEngine;

namespace TALSAREL.States
{
    public class Wandering : AIState
    {
        public override StateType Type => StateType.Wandering;
        
        public Wandering(AIInstance instance, bool persistent = false) : base(instance, persistent)
        {

        }

        protected override void Enter()
        {
            base.Enter();
            // Tentacle AIs keep their follower enabled state unchanged.
            if (!AI.isTentacle)
            {
                AI.follower.enabled = false;
            }

            Instance.canFlip = true;
        }

        public override IEnumerator Routine()
        {
            Enter();

            yield return new WaitForSeconds(.25f);
            
            Exit();
        }
    }
}
