/*
 * Recruits the ally by having it mine ore while the hero stays close. Once the mission starts, ore
 * pieces are scattered and visited in order of their distance from the hero at that moment. Update
 * adds mining time only while the ally has reached its current ore and the hero is within
 * heroStayDistance. After oreMiningDuration seconds the ore is destroyed and the next one becomes
 * the target; when none remain, OnComplete runs. Failure or death removes the leftover ores, the
 * bar and the stay area through Clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using JetBrains.Annotations;
using JALMEFEN.Math;
using JALMEFEN.UI;
using GartaRel.Allies.Mission;
using AlmeTro.RPG;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GartaRel.Allies.Mission
{
    public class BlacksmithMission : AllyMission
    {
        [SerializeField] private GameObject orePrefab;
        /// <summary>
        /// A float used as a loop bound: 3 spawns three ores, and 2.5 would also spawn three,
        /// because i runs 0, 1, 2 while it is below 2.5.
        /// </summary>
        [SerializeField] private float oreAmount = 3;
        [SerializeField] private float oreMinimumDistance = 30f;
        [SerializeField] private float oreMaximumDistance = 50f;
        [SerializeField] private float oreMiningDuration = 10f;
        [SerializeField] private float oreMiningDistance = 2f;
        [SerializeField] private float heroStayDistance = 10f;

        /// <summary>
        /// Kept in the order set at start; index 0 is the current target.
        /// </summary>
        private List<GameObject> _oreInstances = new List<GameObject>();

        private static readonly int Event = Animator.StringToHash("Event");
        [SerializeField] protected PXJuicyBar barPrefab;
        [SerializeField] protected Transform barPoint;

        private PXJuicyBar _barInstance;
        private float _progression;
        [SerializeField] private GameObject stayArea;

        protected override void OnStart()
        {
            base.OnStart();

            var spawnPoint = Position + PXMath.RandomTorusPoint(oreMinimumDistance, oreMaximumDistance);
            for (var i = 0; i < oreAmount; i++)
            {
                var inst = Instantiate(orePrefab, spawnPoint, Quaternion.identity);
                _oreInstances.Add(inst);
                // Each ore is offset from the previous spawn point, not from the ally, so the
                // chain can wander farther out with every ore.
                spawnPoint += PXMath.RandomTorusPoint(oreMinimumDistance, oreMaximumDistance);
            }

            // Sorting puts the ore nearest the hero first; the order is not recomputed later.
            _oreInstances =_oreInstances.OrderBy(o => Vector2.Distance(Ally.HeroPosition, o.transform.position)).ToList();

            Ally.follower.moveMode = true;
            Ally.follower.target = _oreInstances[0].transform;
            // The minimum distance is 0 while mining; OnComplete sets it back to 2.
            Ally.follower.targetMinDistance = 0f;

            _barInstance = Instantiate(barPrefab, barPoint.position, Quaternion.identity,
                GameAssets.Instance.ingameCanvas.transform);
            _barInstance.gameObject.SetActive(false);
            _barInstance.Init();

            // Follower sensors are hidden during mining and shown again in OnComplete.
            Ally.follower.sensorContainer.gameObject.SetActive(false);
            
            stayArea.SetActive(true);
        }

        protected override void OnComplete()
        {
            Ally.follower.targetMinDistance = 2f;

            Ally.animator.SetBool(Event, false);
            
            if (_barInstance != null)
            {
                Destroy(_barInstance.gameObject);
            }
            
            stayArea.SetActive(false);
            
            Ally.follower.sensorContainer.gameObject.SetActive(true);

            base.OnComplete();
        }

        protected override void OnFailed()
        {
            Clear();
            
            base.OnFailed();
        }
        
        protected override void OnDeathFailed()
        {
            Clear();
            
            base.OnDeathFailed();
        }

        private void Clear()
        {
            foreach (var ore in _oreInstances.Where(ore => ore != null))
            {
                Destroy(ore.gameObject);
            }
            _oreInstances.Clear();

            stayArea.SetActive(false);
            
            if (_barInstance != null)
            {
                Destroy(_barInstance.gameObject);
            }
        }

        protected override void Update()
        {
            base.Update();

            if (!Started) return;

            // Mining counts only while the target ore is within oreMiningDistance of the ally and
            // the hero is within heroStayDistance; with the defaults of 2 and 10, a hero 12 units
            // away freezes progress.
            if (Vector2.Distance(Ally.follower.target.transform.position, Position) <= oreMiningDistance &&
                Distance <= heroStayDistance)
            {
                _progression += Time.deltaTime;

                Ally.animator.SetBool(Event, true);
            }
            else
            {
                Ally.animator.SetBool(Event, false);
            }

            // Example: with a duration of 10, about ten seconds of qualifying frames remove the
            // ore, target the next one and reset progress to 0.
            if (_progression >= oreMiningDuration)
            {
                var o = Ally.follower.target.gameObject;
                
                _oreInstances.Remove(o);
                Destroy(o);
                
                // Return after OnComplete: the base disables the component and the bar is
                // destroyed, so the code below must not run.
                if (_oreInstances.Count == 0)
                {
                    OnComplete();
                    return;
                }

                Ally.follower.target = _oreInstances[0].transform;

                _progression = 0f;
            }

            // The ally moves only between ores (progress 0) and only while the hero is near, so it
            // stands still during a partly mined ore and waits for a distant hero.
            Ally.follower.moveMode = _progression <= 0f && Distance <= heroStayDistance;

            _barInstance.gameObject.SetActive(_progression > 0f);
            _barInstance.transform.position = barPoint.position;
            _barInstance.SetProgress(_progression / oreMiningDuration);
        }

        /// <summary>
        /// Mined count is oreAmount minus the ores left; for example, 3 with 1 left prints 2/3.
        /// </summary>
        public override string ToString() =>
            base.ToString() + $"\n - {oreAmount - _oreInstances.Count}/{oreAmount}";
    }
}
