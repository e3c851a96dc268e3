/*
 * Drives a charging enemy. Init builds a Chasing and a Charging state from ChargerData and starts
 * chasing. Each Update then picks between the two states by comparing the 2D distance to the
 * target with chargeRange.
 */
using TALSAREL.Data;
using TALSAREL.States;
using UnityEngine;

namespace TALSAREL.Instances
{
    public class ChargerInstance : AIInstance
    {
        private ChargerData _data;

        private Charging _charging;
        private Chasing _chasing;
        
        public override void Init(AI ai)
        {
            base.Init(ai);
            _data = ai.data as ChargerData;

            SetValues();

            // DefaultState is assigned after SetValues because SetValues is what creates _chasing;
            // assigning it earlier would store null.
            DefaultState = _chasing;
            
            Run(_chasing, true);
        }

        public override void SetValues()
        {
            _charging = new Charging(_data.startDelay, _data.endDelay, _data.preChargeDuration, _data.chargeDuration, _data.chargeSpeedMultiplier, this, _data.useScarletFollowerFlip);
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
            
            // The distance is measured in 2D, so any z difference is ignored. With chargeRange 10,
            // a target 12 units away keeps the enemy chasing, while one 8 units away starts a
            // charge.
            if (Vector2.Distance(Target, position) > _data.chargeRange)
            {
                Run(_chasing);
                return;
            }
            
            Run(_charging, true);
        }
    }
}
