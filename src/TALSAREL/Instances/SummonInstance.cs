/*
 * Drives a summoning enemy. Init builds Chasing and Summoning states and starts chasing. OnEnable
 * moves the enemy around the target once its data is set. Update starts a summon whenever the
 * cooldown has finished and fewer than summonLimit live summons remain; otherwise it chases.
 */
using System.Collections;
using System.Collections.Generic;
using TALSAREL.Data;
using TALSAREL.States;
using UnityEngine;

namespace TALSAREL.Instances
{
    public class SummonInstance : AIInstance
    {
        /// <summary>
        /// Tracks the live summons for comparison with summonLimit. Entries that are destroyed or
        /// inactive are purged at the start of every runnable Update.
        /// </summary>
        public List<GameObject> summons = new List<GameObject>();
        
        private SummonData _data;

        private Summoning _summoning;
        private Chasing _chasing;

        private Dravirel.Helpers.PXTimer _cooldown;

        public override void Init(AI ai)
        {
            base.Init(ai);
            _data = ai.data as SummonData;

            SetValues();

            _cooldown = new Dravirel.Helpers.PXTimer();
            
            DefaultState = _chasing;
            
            Run(_chasing, true);
        }

        private void OnEnable()
        {
            StartCoroutine(Spawn());
        }

        public IEnumerator Spawn()
        {
            // The coroutine waits for Init to assign _data, since OnEnable may fire before Init
            // does.
            yield return new WaitUntil(()=> _data != null);
            transform.position = Target + JALMEFEN.Math.PXMath.RandomTorusPoint(_data.minimumDistance, _data.maximumDistance);
        }

        public override void SetValues()
        {
            _chasing = new Chasing(this);
            _summoning = new Summoning(_data.startDelay, _data.endDelay, _data.summoningDuration, _data.summonPrefab, _data.minimumDistance, _data.maximumDistance, this, true);
        }

        protected override void Update()
        {
            base.Update();

            if (!CanRun)
            {
                return;
            }
            
            summons.RemoveAll(s => s == null || !s.activeInHierarchy);
            if (_cooldown.IsRunning || summons.Count >= _data.summonLimit)
            {
                Run(_chasing);
                return;
            }
            
            Run(_summoning, true);
            // Restarting the cooldown here makes the following Updates take the chase branch. With
            // summoningCooldown 5, no new summon is attempted for 5 seconds.
            _cooldown.StartTimer(_data.summoningCooldown); 
        }
    }
}
