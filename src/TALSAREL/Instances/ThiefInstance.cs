/*
 * Drives a thief enemy. Init builds Stealing and Chasing states from ThiefData and starts chasing.
 * Each Update switches to Stealing once the target is within stealRange and chases otherwise.
 */
using TALSAREL.Data;
using TALSAREL.States;
using UnityEngine;

namespace TALSAREL.Instances
{
    public class ThiefInstance : AIInstance
    {
        private ThiefData _data;

        private Stealing _stealing;
        private Chasing _chasing;
        
        public override void Init(AI ai)
        {
            base.Init(ai);
            _data = ai.data as ThiefData;

            SetValues();

            DefaultState = _chasing;
            
            Run(_chasing, true);
        }

        public override void SetValues()
        {
            // Stealing receives the speed multiplier, time limit and percentage from the asset, so
            // SetValues must run after Init assigns _data.
            _stealing = new Stealing(_data.stealSpeedMultiplier, _data.maxDuration, _data.stealingPercentage, this, true);
            _chasing = new Chasing(this);
        }

        protected override void Update()
        {
            base.Update();

            if (!CanRun)
            {
                return;
            }
            
            Vector3 position = transform.position;
            
            // At exactly stealRange the thief steals; only a strictly greater 2D distance keeps it
            // chasing.
            if (Vector2.Distance(Target, position) > _data.stealRange)
            {
                Run(_chasing);
                return;
            }
            
            Run(_stealing, true);
        }
    }
}
