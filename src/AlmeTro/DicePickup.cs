/*
 * Runs a pooled dice pickup: on first contact with a Player-tagged collider it plays feedback,
 * grants a reroll or a banish and raises a GameManager counter. It then tweens away from the hero,
 * flies back to it and despawns through LeanPool. The _picked flag is cleared on enable and
 * disable, and it keeps one pickup from counting twice.
 */
using System;
using com.ootii.Messages;
using DG.Tweening;
using Lean.Pool;
using MoreMountains.Feedbacks;
using GartaRel;
using AlmeTro.RPG;
using UnityEngine;

namespace AlmeTro
{
    public class DicePickup : MonoBehaviour
    {
        public DiceType type;
        public MMFeedbacks feedback;
        public float backwardsDistance = 1.25f;
        public float backwardsDuration = 0.3f;
        public float comebackSpeed = 10;
        
        private Vector3 HeroPos => Hero.Instance.transform.position;
        private Vector3 Pos => transform.position;
        private bool _picked;
        
        private void OnEnable() {
            _picked = false;
        }
        private void OnDisable() {
            _picked = false;
        }
        
        private void OnTriggerEnter2D(Collider2D other) {
            // Any later contact before despawn returns here, so one pickup grants only once.
            if (!other.CompareTag("Player") || _picked) { return; }
            _picked = true;
            
            if(feedback != null)
                feedback.PlayFeedbacks();
            switch (type) {
                case DiceType.Reroll:
                    Shuffler.Instance.AddReroll();
                    GameManager.Instance.diceCount++;
                    // Because the check is >=, every reroll pickup from the 20th onward sends the
                    // message again, not only the 20th.
                    if (GameManager.Instance.diceCount >= 20) {
                        MessageDispatcher.SendMessage("unlock_reroll");
                    }
                    break;
                case DiceType.Banish:
                    Shuffler.Instance.AddBanish();
                    GameManager.Instance.banishCount++;
                    if (GameManager.Instance.banishCount >= 5) {
                        MessageDispatcher.SendMessage("unlock_banish");
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            // Example: with the pickup at (2,0) and the hero at (0,0), direction is (1,0), so with
            // the defaults it moves to (3.25,0) over 0.3 s.
            Vector3 direction = (Pos - HeroPos).normalized;
            transform.DOMove(direction * backwardsDistance + Pos, backwardsDuration).OnComplete(GoToHero);
        }
        
        void GoToHero() {
            // SetSpeedBased makes comebackSpeed units per second. The hero position is read once,
            // when this tween is created, so later hero movement is not followed.
            transform.DOMove(HeroPos, comebackSpeed).SetSpeedBased(true).SetEase(Ease.InQuad).OnComplete(DestroyObject);
        }
        
        private void DestroyObject() {
            LeanPool.Despawn(gameObject);
        }
    }
}
