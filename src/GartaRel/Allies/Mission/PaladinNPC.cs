/*
 * Acts as one point of the paladin mission. After Init supplies the parent mission, stay time and
 * range, Update adds time whenever the hero is within range, creating a progress bar the first
 * time. Once that time exceeds the stay duration, OnComplete runs once: it tells the parent, plays
 * the purify animation, swaps shadows and fades out, then destroys itself when the fade ends.
 * Clear destroys the NPC and its bar at once for a failed mission.
 */
using DG.Tweening;
using JALMEFEN.UI;
using AlmeTro.RPG;
using UnityEngine;

namespace GartaRel.Allies.Mission
{
    public class PaladinNPC : MonoBehaviour
    {
        private static readonly int Purified = Animator.StringToHash("Purified");
        
        [SerializeField] private SpriteRenderer normalShadow;
        [SerializeField] private SpriteRenderer corruptedShadow;

        [SerializeField] private Transform progressBarPoint;
        [SerializeField] private PXJuicyBar progressBarPrefab;

        private float _stayDuration;
        private float _stayRange;
        private float _fadeDuration;
        
        private float _progression;
        private bool _started;
        private bool _ending;

        private PXJuicyBar _progressBarInstance;
        private PaladinMission _parent;
        private Animator _animator;
        private SpriteRenderer _spriteRenderer;
        private bool _init;
        /// <summary>
        /// Strictly greater: a 5 second stay needs more than 5 seconds in range.
        /// </summary>
        public bool Complete => _progression > _stayDuration;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        public void Init(PaladinMission parent, float stayDuration, float stayRange)
        {
            _parent = parent;
            _stayDuration = stayDuration;
            _stayRange = stayRange;
            _init = true;
        }

        private void Update()
        {
            // The NPC does nothing until Init has given it a parent and durations.
            if (!_init) return;
            // _ending makes this fire only once, even though Update keeps running during the fade.
            if (Complete && !_ending) OnComplete();

            var dist = Vector2.Distance(Hero.Instance.transform.position, transform.position);

            // Progress accumulates across visits; leaving range pauses it but does not reset it.
            if (_stayRange > dist)
            {
                if (!_started)
                {
                    _started = true;
                    OnStart();
                }

                // Progress grows only here, after OnStart has made the bar, so with a non-negative
                // stay duration the bar exists whenever Complete is true.
                _progression += Time.deltaTime;
            }

            if (_progression > 0f && _progressBarInstance != null)
            {
                _progressBarInstance.gameObject.SetActive(true);
                _progressBarInstance.SetProgress(_progression / _stayDuration);
            }
        }

        private void OnStart()
        {
            _progressBarInstance = Instantiate(progressBarPrefab, progressBarPoint.position, Quaternion.identity,GameAssets.Instance.ingameCanvas.transform);
            _progressBarInstance.Init();
            // Hidden until progress is positive; the check below then shows it.
            _progressBarInstance.gameObject.SetActive(false);
        }

        private void OnComplete()
        {
            _ending = true;
            _parent.OnNPCComplete(this);

            _animator.SetTrigger(Purified);
            corruptedShadow.gameObject.SetActive(false);
            normalShadow.gameObject.SetActive(true);
            // Both fades wait two seconds and then last two, so the NPC destroys itself four
            // seconds after purification.
            normalShadow.DOFade(0f, 2f).SetDelay(2f);
            Destroy(_progressBarInstance.gameObject);
            _spriteRenderer.DOFade(0f, 2f).SetDelay(2f).onComplete += () => Destroy(gameObject);
        }

        public void Clear()
        {
            if (_progressBarInstance!=null)
                Destroy(_progressBarInstance.gameObject);
            
            Destroy(gameObject);
        }
    }
}
