/*
 * Drives a tentacle enemy. Init builds Wandering and Attacking states, sets the knockback block
 * flag and starts wandering. OnEnable can reposition the enemy around the target. Update attacks
 * while the target is within attackingRange and wanders otherwise.
 */
using System.Collections;
using TALSAREL.Data;
using TALSAREL.States;
using UnityEngine;

namespace TALSAREL.Instances
{
    public class TentacleInstance : AIInstance
    {
        private TentacleData _data;

        private Attacking _attacking;
        private Wandering _wandering;
        
        public override void Init(AI ai)
        {
            base.Init(ai);
            _data = ai.data as TentacleData;

            SetValues();
            
            // The knockback flag on the AI is set once here and is never cleared by this class.
            ai.knockback.blockKnockback = true;
            
            DefaultState = _wandering;
            
            Run(_wandering, true);
        }

        private void OnEnable()
        {
            StartCoroutine(Spawn());
        }

        public IEnumerator Spawn()
        {
            // The coroutine waits until Init has assigned _data, as OnEnable may run first.
            yield return new WaitUntil(()=> _data != null);
            if (_data.useSmartSpawn)
            {
                // The offset from Target comes from RandomTorusPoint called with minimumDistance
                // and maximumDistance, which default to 7.5 and 15.
                transform.position = Target + JALMEFEN.Math.PXMath.RandomTorusPoint(_data.minimumDistance, _data.maximumDistance);    
            }
        }

        public override void SetValues()
        {
            _wandering = new Wandering(this);
            _attacking = new Attacking(_data.startDelay, _data.endDelay, _data.attackDuration, this, true);
        }

        protected override void Update()
        {
            base.Update();
            
            if (!CanRun)
            {
                return;
            }

            Vector3 position = transform.position;
            
            // With attackingRange 10, a target at exactly 10 still triggers the attack; only a
            // strictly larger 2D distance leads to wandering.
            if (Vector2.Distance(Target, position) > _data.attackingRange)
            {
                Run(_wandering);
                return;
            }
            
            Run(_attacking, true);
        }
    }
}
