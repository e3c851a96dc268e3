/*
 * Makes the creature stand and cast, then after the start delay creates one copy of the summon
 * prefab near it. It keeps casting for the summoning duration and waits the end delay before
 * exiting.
 */
using System.Collections;
using JALMEFEN.Math;
using TALSAREL.Instances;
using UnityEngine;

namespace TALSAREL.States
{
    public class Summoning : AIState
    {
        public override StateType Type => StateType.Attacking;

        private float _startDelay;
        private float _endDelay;
        private float _summoningDuration;
        private GameObject _summonPrefab;
        private float _minimumDistance;
        private float _maximumDistance;

        public Summoning(float startDelay, float endDelay, float summoningDuration, GameObject summonPrefab, float minimumDistance, float maximumDistance, AIInstance instance, bool persistent = false) : base(instance, persistent)
        {
            _startDelay = startDelay;
            _endDelay = endDelay;
            _summoningDuration = summoningDuration;
            _summonPrefab = summonPrefab;
            _minimumDistance = minimumDistance;
            _maximumDistance = maximumDistance;
        }

        protected override void Enter()
        {
            base.Enter();
            StandAndCast();
        }

        public override IEnumerator Routine()
        {
            Enter();

            yield return new WaitForSeconds(_startDelay);

            if (_summonPrefab != null)
            {
                // Spawns at the creature's position plus an offset from PXMath.RandomTorusPoint,
                // given the minimum and maximum distances.
                var summon = Object.Instantiate(_summonPrefab, AI.transform.position + PXMath.RandomTorusPoint(_minimumDistance, _maximumDistance), Quaternion.identity);
                // Only a SummonInstance keeps track of its summons; any other instance leaves the
                // new object untracked.
                if (Instance is SummonInstance summoner)
                {
                    summoner.summons.Add(summon);
                }
            }

            yield return new WaitForSeconds(_summoningDuration);
            AI.animator.SetBool(Cast, false);

            yield return new WaitForSeconds(_endDelay);

            Exit();
        }

        /// <summary>
        /// Clears the cast flag so that an interruption before the summoning duration ends does not
        /// leave the animation running.
        /// </summary>
        public override void Exit()
        {
            base.Exit();
            AI.animator.SetBool(Cast, false);
        }
    }
}
