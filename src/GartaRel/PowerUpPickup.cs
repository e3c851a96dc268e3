/*
 * Collectible power-up that reacts only to the first Player-tagged trigger contact per spawn: it
 * plays its feedback, increments the hero's powerPickups entry for its type and asks the hero to
 * re-check power-ups. It then tweens a short hop away from the hero and, when that ends, flies
 * back to the hero and despawns to the pool. The _picked flag is cleared on enable and disable so
 * a reused instance can be collected again.
 */
using DG.Tweening;
using Lean.Pool;
using MoreMountains.Feedbacks;
using TalvoNo;
using AlmeTro;
using Unity.Mathematics;
using UnityEngine;

namespace GartaRel
{
    public class PowerUpPickup : MonoBehaviour
    {
        public float backwardsDistance = 1.25f;
        public float backwardsDuration = 0.3f;
        public float comebackSpeed = 10f;

        public PickupType type;
        public MMFeedbacks feedback;

        private bool _picked;

        private Vector3 HeroPos => AlmeTro.RPG.Hero.Instance.transform.position;
        private Vector3 Pos => transform.position;

        private void OnEnable()
        {
            _picked = false;
        }

        private void OnDisable()
        {
            _picked = false;
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.CompareTag("Player") || _picked)
                return;

            _picked = true;
            
            if (feedback != null)
                feedback.PlayFeedbacks();

            AlmeTro.RPG.Hero.Instance.powerPickups[(int)type]++;
            AlmeTro.RPG.Hero.Instance.CheckPowerUps();

            // Points away from the hero; if both positions coincide the normalized vector is zero
            // and the backward hop goes nowhere.
            var delta = (Pos - HeroPos).normalized;

            transform.DOMove(delta * backwardsDistance + Pos, backwardsDuration).OnComplete(GoToHero);
        }

        private void GoToHero()
        {
            // HeroPos is read when this tween starts, so the pickup flies to where the hero stood
            // at that moment; SetSpeedBased makes comebackSpeed units per second rather than a
            // duration.
            transform.DOMove(HeroPos, comebackSpeed).SetSpeedBased().SetEase(Ease.InQuad).OnComplete(DestroyObject);
        }

        private void DestroyObject()
        {
            LeanPool.Despawn(gameObject);
        }
    }
}
