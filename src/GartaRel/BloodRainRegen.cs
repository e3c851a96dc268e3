/*
 * While blood rain is active, heals this object's Health by 1% of its maximum every five seconds,
 * using a repeating PXTimer as the gate; for example, a maximum of 200 heals 2 per tick.
 */
using System;
using Dravirel.Helpers;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel
{
    public class BloodRainRegen : MonoBehaviour
    {
       
        
        PXTimer _timer = new PXTimer();
        Health _health;
        void Start()
        {
            _health = GetComponent<Health>();
            _timer.StartTimer(5, true);
        }

        void Update()
        {
            if (BloodRainEvent.Instance.IsBloodRainHappening && !_timer.IsRunning && _health != null)
            {
                _timer.StartTimer(5f, true);
                float healValue = _health.Attribute.Max * 0.01f;
                _health.Add(healValue, true, false, true);
            }
        }
    }
}
