using Lean.Pool;
using AlmeTro.Talents;
using UnityEngine;
using Dravirel.Helpers;
using SensorToolkit;

namespace GartaRel
{
    /// <summary>
    /// Sensor class that gives talents to the enemies on entering its sensor range
    /// </summary>
    public class EnemySensorGifter : MonoBehaviour
    {
        /// <summary>
        /// Talent to be granted to enemies
        /// </summary>
        public GameObject gift;
        
        /// <summary>
        /// VFX to be triggered when granted
        /// </summary>
        public GameObject impact;
        
        RangeSensor2D _rangeSensor;
        
        private void Start()
        {
            _rangeSensor = GetComponent<RangeSensor2D>();
            _rangeSensor.OnDetected.AddListener(OnDetectMob);
        }

        /// <summary>
        /// Every detection of an object with a TOSTalentProxy grants the gift. Nothing checks
        /// whether it already has it.
        /// </summary>
        private void OnDetectMob(GameObject mob, Sensor sensor)
        {
            var talentProxy = mob.GetComponent<TOSTalentProxy>();
            if (talentProxy != null)
            {
                // The impact is drawn from LeanPool. Its 1.25 s despawn timer is set only when it
                // carries a PXImpact.
                var impactGo = LeanPool.Spawn(impact, talentProxy.transform.position, Quaternion.identity);
                var impactVFX = impactGo.GetComponent<PXImpact>();
                if (impactVFX != null)
                {
                    impactVFX.Play();
                    impactVFX.SetDespawnTimer(1.25f);
                }
                
                // The gift is added with a null source.
                talentProxy.AddTalent(gift,null);
            }
        }
    }
}
