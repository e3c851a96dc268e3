/*
 * Pooled hazard that, on each spawn, keeps its RangeSensor2D off for one second, despawns itself
 * after time seconds, and gives the debuff talent to any detected Player-tagged object carrying a
 * TOSTalentProxy.
 */
using Lean.Pool;
using TalvoNo;
using SensorToolkit;
using UnityEngine;

namespace GartaRel
{
    public class NecroticWater : MonoBehaviour
    {
        public float time = 10f;

        private RangeSensor2D _sensor;
        public Talent debuff;
        public AudioSource fx;

        private void Awake()
        {
            _sensor = GetComponent<RangeSensor2D>();
            // Subscribed once in Awake, so spawning this instance again from the pool adds no
            // duplicate listener.
            _sensor.OnDetected.AddListener(OnEnterSensor);
        }

        private void OnEnable()
        {
            _sensor.enabled = false;
            // Cancelling before each Invoke leaves a single pending timer of each kind for this
            // spawn.
            CancelInvoke(nameof(EnableSensor));
            Invoke(nameof(EnableSensor), 1f);
            
            CancelInvoke(nameof(Delete));
            Invoke(nameof(Delete), time);
        }

        private void EnableSensor()
        {
            _sensor.enabled = true;
        }

        private void Delete()
        {
            LeanPool.Despawn(gameObject);
        }

        private void OnEnterSensor(GameObject obj, Sensor arg1)
        {
            if (obj != null && obj.CompareTag("Player"))
            {
                var proxy = obj.GetComponent<AlmeTro.Talents.TOSTalentProxy>();

                if (proxy != null)
                {
                    proxy.AddTalent(debuff.gameObject, obj);
                    if (fx != null) fx.Play();
                }
            }
        }
    }
}
