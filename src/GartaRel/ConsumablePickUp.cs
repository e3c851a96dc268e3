/*
 * A healing pickup that flies to the player and heals on arrival. PickUp first tweens it away from
 * the player by distanceRange over timeDistancing. Action then tweens it onto the player's
 * position. OnCompleteAtAll heals the hero by healAmount, plays the gathering feedback, returns
 * the pickup to the pool and sends the "unlock_health_powerup" message. While isXupXup is set,
 * Update instead homes the pickup toward the player at xupXupSpeed and heals it within 0.8 units.
 * The moving flag blocks repeat pickups until OnEnable clears it.
 */
using System;
using DG.Tweening;
using Lean.Pool;
using MoreMountains.Feedbacks;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel
{
    public class ConsumablePickUp : MonoBehaviour, IScarletPickUp
    {
        public float healAmount = 50;
        public bool moving;

        public float distanceRange = 2, timeDistancing = 0.8f, timeGoingToHero = 0.2f, xupXupSpeed = 4;
        public Ease ease = Ease.InQuad;
        
        private MMFeedbacks _pickUpFeedback;
        private bool isXupXup;
        private Vector3 lastTargetPosition;
        
        void Awake()
        {
            _pickUpFeedback = GetComponent<MMFeedbacks>();
        }

        void Update()
        {
            if (isXupXup)
            {
                // Moves at xupXupSpeed units per second along the current direction to the player,
                // so it follows a moving player.
                transform.position += (ScarletController.Instance.transform.position - transform.position).normalized * Time.deltaTime * xupXupSpeed;

                if (Vector2.Distance(ScarletController.Instance.transform.position, transform.position) < 0.8f)
                {
                    isXupXup = false;
                    moving = false;
                    
                    // This homing path heals and despawns but does not send the unlock message.
                    Hero.Instance.Health.Add(healAmount);
                    ScarletGathering.Instance.PlayPickUpFeedback(false, true);
                    LeanPool.Despawn(gameObject);
                }
            }
        }

        void OnEnable()
        {
            isXupXup = false;
            moving = false;
        }

        public void PickUp()
        {
            // Ignores pickup calls while the knock-back and fly-in tweens are already running.
            if(moving) return;

            moving = true;

            // The direction points from the player to the pickup. For a pickup at (3,4) with the
            // player at the origin, the direction is (0.6,0.8), and a range of 2 gives the
            // destination (4.2,5.6,0).
            Vector3 normalizedDirection = (transform.position - ScarletController.Instance.transform.position).normalized;
            Vector3 dest = new Vector3(normalizedDirection.x * distanceRange + transform.position.x, 
                transform.position.y + normalizedDirection.y * distanceRange, 0);

            transform.DOMove(dest, timeDistancing).OnComplete(Action);
            
            if (_pickUpFeedback != null)
            {
                _pickUpFeedback.PlayFeedbacks();
            }
        }

        void Action()
        {
            Tween t = null;
            
            if (isXupXup)
            {
                lastTargetPosition = ScarletController.Instance.transform.position;
                // SetSpeedBased makes xupXupSpeed a speed instead of a duration, and the target is
                // captured once when the tween starts.
                t = transform.DOMove(lastTargetPosition, xupXupSpeed).SetEase(ease).SetSpeedBased(true);
            }
            else
            {
                // The target is the player's position at this moment; the tween does not track
                // later player movement.
                t = transform.DOMove(ScarletController.Instance.transform.position, timeGoingToHero).SetEase(ease);
            }
            t.OnComplete(OnCompleteAtAll);
        }

        void OnCompleteAtAll()
        { 
            Hero.Instance.Health.Add(healAmount);
            ScarletGathering.Instance.PlayPickUpFeedback(false, true);
            LeanPool.Despawn(gameObject);
            
            com.ootii.Messages.MessageDispatcher.SendMessage("unlock_health_powerup", 0);
        }
    }
}
