/*
 * Collects pickups around the player and plays pickup feedback. Each frame, Update sizes the range
 * sensor from the Gathering stat and calls PickUp on every detected object that has an
 * IScarletPickUp component. PlayPickUpFeedback is a public entry point exposed through the static
 * Instance. It posts a PickUpXP message for every XP pickup, but throttles the audio-visual
 * feedback with one shared cooldown.
 */
using System;
using MoreMountains.Feedbacks;
using Dravirel.Helpers;
using TalvoNo;
using JALMEFEN.Stats;
using SensorToolkit;
using AlmeTro.RPG;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GartaRel
{
    public class ScarletGathering : MonoBehaviour
    {
        public static ScarletGathering Instance;
        public RangeSensor2D sensor;
        public MMFeedbacks pickUpFeedback;
        public MMFeedbacks pickUpFoodFeedback;
        public MMFeedbacks pickUpGoldFeedback;
        public MMFeedbacks pickUpNightShardFeedback;
        public MMFeedbacks startPickUpFeedback;
        public MMFeedbacks xupXupFeedback;
        private JALMEFEN.Stats.Stats _stats;

        void Start()
        {
            _stats = GetComponent<JALMEFEN.Stats.Stats>();
            Instance = this;
        }
        
        void Update()
        {
            // The sensor radius follows the Gathering stat every frame, so stat changes take
            // effect immediately.
            sensor.SensorRange = _stats.GetFloatStat("Gathering").Current;
            
            // Objects stay in DetectedObjects while in range, so PickUp and the start feedback can
            // run on several consecutive frames for the same object.
            foreach (var obj in sensor.DetectedObjects)
            {
                OnDetectPickUp(obj, sensor);
            }
        }

        private void OnDetectPickUp(GameObject obj, Sensor sensor)
        {
            var pickUp = obj.GetComponent<IScarletPickUp>();
            if (pickUp == null)
            {
                return;
            }

            startPickUpFeedback.PlayFeedbacks();
            pickUp.PickUp();
        }

        public void PlayXupXupFeedback()
        {
            xupXupFeedback.PlayFeedbacks();
        }

        private PXTimer _feedbackCooldown = new PXTimer();
        public float cooldownToPlayAudioAgain = 0.35f;
        
        /// <summary>
        /// The XP message is sent before the cooldown check, so every XP pickup is reported even
        /// when its feedback is suppressed. After that, at most one feedback plays per 0.35 s
        /// window, in the priority food, then XP, then gold, then night shard. A call with all
        /// flags false plays the night shard feedback.
        /// </summary>
        public void PlayPickUpFeedback(bool isXp = true, bool isFood = false, bool isGold = false, bool isNightShard = false)
        {
            if (isXp)
            {
                com.ootii.Messages.MessageDispatcher.SendMessage("PickUpXP");   
            }

            
            if (_feedbackCooldown.IsRunning)
            {
                return;
            }
            
            _feedbackCooldown.StartTimer(cooldownToPlayAudioAgain);
            
            // A food pickup never falls through to another feedback, even when its own feedback is
            // unassigned.
            if (isFood)
            {
                if (pickUpFoodFeedback != null)
                {
                    pickUpFoodFeedback.PlayFeedbacks();
                    return;
                }
                return;
            }
            
            if (isXp)
            {
                pickUpFeedback.PlayFeedbacks();
                return;
            }

            if (isGold)
            {
                if (pickUpGoldFeedback != null)
                {
                    pickUpGoldFeedback.PlayFeedbacks();
                    return;
                }
            }
            else
            {
                if (pickUpNightShardFeedback != null)
                {
                    pickUpNightShardFeedback.PlayFeedbacks();
                }
                
            }
        }
    }
}
