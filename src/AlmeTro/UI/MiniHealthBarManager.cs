/*
 * Shows a small pooled health bar that follows a pivot and animates whenever the watched Health
 * raises its change event. Init subscribes and draws the current state. On a gain the background
 * bar moves first and the front bar follows after time. On a loss the order reverses, so the gap
 * between the bars shows the change. Shell bars jump straight to the normalized shell. When the
 * health dies or is missing, the bar unsubscribes and despawns itself to the Lean pool.
 */
using System;
using DG.Tweening;
using Lean.Pool;
using AlmeTro.RPG;
using UnityEngine;
using UnityEngine.UI;

namespace AlmeTro.UI
{
    public class MiniHealthBarManager : MonoBehaviour
    {
        [SerializeField]
        private Image _healthBar;
        [SerializeField]
        private Image _delayedBar;
        
        [SerializeField]
        private Image _shellBar;
        [SerializeField]
        private Image _delayedShellBar;
        
        /// <summary>
        /// Starts at 0, so the first OnHealthChange counts as a gain.
        /// </summary>
        private float _lastHealthValue;
        private float _lastShellPercentage;

        private Transform _pivot;
        private Health _health;
        /// <summary>
        /// Used both as the tween duration and as the delay before the second bar moves.
        /// </summary>
        private float time = 0.2f;

        public void Init(Health health, Transform pivot)
        {
            _health = health;
            _pivot = pivot;
            
            // The handler is removed again in RemoveEvents, which runs on disable and on Sleep.
            _health.OnHealthChangeNoValues += OnHealthChange;
            OnHealthChange();
        }

        void Update()
        {
            if (_pivot != null)
            {
                transform.position = _pivot.position;
            }

            if (_health != null)
            {
                if (_health.isDead)
                {
                    Sleep();
                    return;
                }
            }
            else
            {
                Sleep();
                return;
            }
        }

        public void OnHealthChange()
        {
            _shellBar.fillAmount = 0f;
            _delayedShellBar.fillAmount = 0f;
            
            // Equal health counts as a gain, so the background bar moves first.
            bool addedHealth = _health.Attribute.Current >= _lastHealthValue;
            

            if (addedHealth)
            {
                MoveBackgroundBar();
                // Invoke counts scaled time, so slowed time stretches the delay before the second
                // bar moves.
                Invoke(nameof(MoveHealthBar), this.time);
            }
            else
            {
                MoveHealthBar();
                Invoke(nameof(MoveBackgroundBar), this.time);
            }

            if (_shellBar != null)
            {
                _shellBar.fillAmount = _health.NormalizedShell;
                _delayedShellBar.fillAmount = _health.NormalizedShell;
            }
            

            _lastHealthValue = _health.Attribute.Current;
            _lastShellPercentage = _health.NormalizedShell;
        }
        
        private void MoveHealthBar()
        {
            // Dividing by 100 maps a Normalized value of 0 to 100 onto the 0 to 1 fill range.
            _healthBar.DOFillAmount(_health.Attribute.Normalized / 100, this.time);
        }
        
        private void MoveBackgroundBar()
        {
            _delayedBar.DOFillAmount(_health.Attribute.Normalized / 100, this.time);
        }

        private void MoveShellBar()
        {
            _shellBar.DOFillAmount(_health.NormalizedShell, this.time);
        }
        
        private void MoveBackgroundShellBar()
        {
            _delayedShellBar.DOFillAmount(_health.NormalizedShell, this.time);
        }
        
        public void OnDisable()
        {
            RemoveEvents();
        }

        /// <summary>
        /// Despawning deactivates the object, which triggers OnDisable and a second RemoveEvents.
        /// Removing a handler that is not subscribed changes nothing.
        /// </summary>
        private void Sleep()
        {
            RemoveEvents();
            LeanPool.Despawn(gameObject);
        }

        private void RemoveEvents()
        {
            if (_health != null)
            {
                _health.OnHealthChangeNoValues -= OnHealthChange;
            }
        }
    }
}
