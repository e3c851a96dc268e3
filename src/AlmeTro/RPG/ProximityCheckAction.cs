/*
 * Tracks nearby objects that carry a given talent, using a cloned 2D trigger sensor. Start clones
 * the scene's sensor template under the sensor holder. Update refreshes enemies each frame with
 * the detected objects whose TalentProxy has talentID. Act renames the sensor after the calling
 * talent and copies the current list size into quantity, so it relies on Start having run first.
 */
using System.Collections.Generic;
using JALMEFEN.ActionPipelineSystem;
using TalvoNo;
using UnityEngine;
using SensorToolkit;

namespace AlmeTro.RPG
{
    public class ProximityCheckAction : Action
    {
        private TriggerSensor2D _sensor2D;
        private GameObject      _sensor;

        [SerializeField] public string talentID;
        [SerializeField] public List<GameObject> enemies;
        [SerializeField] public int quantity;
        
        public void Start()
        {
            _sensor = Instantiate(GameObject.Find("ProximitySensorBase"), GameObject.Find($"SensorHolder").transform);
            _sensor2D = _sensor.GetComponent<TriggerSensor2D>();
        }

        public override void Act(string talentId, IAction action, TalentProxy proxy, bool isEmitter, IActionPipelineHandler handler, LifeCycleHook hook)
        {
            _sensor.gameObject.name = talentId + "Sensor";
            
            if (enemies == null) return;
            
            quantity = enemies.Count;
        }

        public void Update()
        {
            if (_sensor2D.DetectedObjects == null)
            {
                enemies.Clear();
                return;
            }
            
            enemies = _sensor2D.DetectedObjects
                .FindAll(g => g.gameObject.GetComponent<TalentProxy>().HasTalent(talentID));
        }
    }
}
