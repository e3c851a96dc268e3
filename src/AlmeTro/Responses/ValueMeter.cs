/*
 * Floating number popups for damage, heal and shell values. Create only queues the request on
 * DamageMeterQueue. Build spawns a pooled text prefab from GameAssets at the position, and Setup
 * then resets the reused instance, writes the number and starts tweens that shrink it, fade it,
 * lift it and sometimes drift it sideways. The pool reclaims it after timeAlive. A critical hit
 * always uses the critical prefab, whatever value type was passed.
 */
using System;
using System.Globalization;
using Lean.Pool;
using DG.Tweening;
using JALMEFEN.HitboxSystem;
using Dravirel.Helpers;
using AlmeTro.RPG;
using TMPro;
using UnityEngine;

namespace AlmeTro.Responses
{
    public class ValueMeter : MonoBehaviour
    {
        public enum ValueType
        {
            Damage,
            CriticalDamage,
            Heal,
            Shell
        }
        TextMeshPro _textMesh;
        [SerializeField]
        float scaleTime = 2f;
        [SerializeField]
        float timeAlive = 1.5f;
        [SerializeField]
        float moveTime;
        [SerializeField]
        float swiftTime = .5f;
        [SerializeField]
        float fadingDuration;
        [SerializeField]
        float distance;
        
        public Vector3 _targetScale = new Vector3(0.5f, 0.5f, 0.5f);
        Color _defaultTextColor;
        Vector2 _defaultScale;
        Tween _scaleTween;
        Tween _colorTween;
        Tween _moveTween;
        Tween _swiftTween;
        
        /// <summary>
        /// Deferred to the queue, so callers get no ValueMeter back. Build is the call that returns
        /// one.
        /// </summary>
        public static void Create(ValueType valueType, HitboxElement elementType, Vector3 position, float damageAmount,
            bool isCritical = false)
        {
            
            DamageMeterQueue.Instance.AddOnQueue(valueType, elementType, position, damageAmount, isCritical);
        }

        public static ValueMeter Build(ValueType valueType,HitboxElement elementType, Vector3 position, float damageAmount,
            bool isCritical = false)
        {
            GameObject targetPrefab = null;
            if (!isCritical)
            {
                switch (valueType)
                {
                    case ValueType.Damage:
                        // Plain damage starts two units above the given position, unlike the other
                        // types.
                        targetPrefab = LeanPool.Spawn(DamagePrefab(elementType), 
                            position + new Vector3(0, 2, 0), 
                            Quaternion.identity,null);
                        break;
                    case ValueType.CriticalDamage:
                        targetPrefab = LeanPool.Spawn(DamagePrefab(elementType), 
                            position, 
                            Quaternion.identity,null);
                        break;
                    case ValueType.Heal:
                        targetPrefab = LeanPool.Spawn(HealPrefab(elementType), 
                            position, 
                            Quaternion.identity,null);
                        break;
                    case ValueType.Shell:
                        targetPrefab = LeanPool.Spawn(ShellPrefab(elementType), 
                            position, 
                            Quaternion.identity,null);
                        break;
                    default:
                        targetPrefab = LeanPool.Spawn(DamagePrefab(elementType), 
                            position, 
                            Quaternion.identity,null);
                        break;
                }
                // Returns null when spawning gave nothing or the prefab carries no ValueMeter.
                var valueMeter = targetPrefab != null ? targetPrefab.GetComponent<ValueMeter>() : null;
                if (valueMeter == null)
                {
                    return null;
                }
            
                valueMeter.Setup(damageAmount);

                return valueMeter;
            }
            // Reached only for criticals, which ignore valueType and spawn exactly at position.
            var criticalAssets = LeanPool.Spawn(GameAssets.Instance.criticalPrefab,
                position, 
                Quaternion.identity,null);
            var criticalValueMeter = criticalAssets != null ? criticalAssets.GetComponent<ValueMeter>() : null;
            if (criticalValueMeter == null)
            {
                return null;
            }
            
            criticalValueMeter.Setup(damageAmount);
            return criticalValueMeter;
        }

        static GameObject HealPrefab(HitboxElement element)
        {
            return GameAssets.Instance.healPrefab;
        }

        static GameObject ShellPrefab(HitboxElement element)
        {
            return GameAssets.Instance.shellPrefab;
        }

        /// <summary>
        /// Every element gets the first damage prefab, because the element argument is not read.
        /// </summary>
        static GameObject DamagePrefab(HitboxElement element)
        {
            return GameAssets.Instance.damagePrefabs[0];
        }
        
        /// <summary>
        /// Caches the prefab's starting text color, which Setup restores on every reuse.
        /// </summary>
        void Awake()
        {
            _textMesh = GetComponent<TextMeshPro>();
            _defaultTextColor = _textMesh.color;
            _defaultScale = new Vector2(1, 1);
        }

        private void Setup(float damageAmount)
        {
            // Schedules the return to the pool first. Pooled instances are reused, so tweens left
            // from a previous use are killed before new ones start on the same transform and text.
            LeanPool.Despawn(gameObject,timeAlive);
            if (_colorTween != null) _colorTween.Kill();
            if(_scaleTween != null) _scaleTween.Kill();
            if(_moveTween != null) _moveTween.Kill();
            if(_swiftTween != null) _swiftTween.Kill();

            // The "0.#" format keeps at most one decimal and drops a zero one: 12.34 shows "12.3"
            // and 12.0 shows "12", using the current culture's decimal separator.
            _textMesh.SetText(damageAmount.ToString("0.#", CultureInfo.CurrentCulture));
            _textMesh.color = _defaultTextColor;
            // Scale is reset to one, because a previous use's tween may have left it near
            // _targetScale.
            transform.localScale = Vector3.one; 
            _scaleTween = transform.DOScale(_targetScale, scaleTime);
            // Color is a struct, so this copy is edited, with its alpha set to 0 as the fade
            // target.
            var _ = _textMesh.color;
            _.a = 0;
            _colorTween = _textMesh.DOColor(_, fadingDuration);
            Move();
        }

        void Move()
        {
            _moveTween = transform.DOMoveY(transform.position.y + distance, moveTime);
            // A roll of 2 drifts right by a quarter of distance and 1 drifts left. Any other
            // result keeps a straight vertical rise.
            switch (PXDice.Range(0, 3))
            {
                case 2:
                    _swiftTween = transform.DOMoveX(transform.position.x + distance/4, swiftTime);
                    break;
                case 1:
                    _swiftTween = transform.DOMoveX(transform.position.x- distance/4, swiftTime);
                    break;
                
            }
            
        }
        
    }
}
