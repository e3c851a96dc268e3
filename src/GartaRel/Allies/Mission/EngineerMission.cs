/*
 * Runs an ally mission that completes once enough in-range time has built up. Start hides the stay
 * area. OnStart spawns a progress bar on the in-game canvas and shows the area. Update adds frame
 * time only while Started and while Distance is below fixingStayDistance. Completion and failure
 * both destroy the bar and the area before handing off to the base class.
 */
using JALMEFEN.Math;
using JALMEFEN.UI;
using UnityEngine;

namespace GartaRel.Allies.Mission
{
    public class EngineerMission : AllyMission
    {
        private static readonly int Event = Animator.StringToHash("Event");

        [SerializeField] private Transform progressBarPoint;
        
        [SerializeField] private GameObject stayArea;

        [SerializeField] private PXJuicyBar progressBarPrefab;

        [SerializeField] private float fixingStayDistance = 10f;
        /// <summary>
        /// Seconds of in-range time needed. The bar shows _progression / fixingCompletionTime, so
        /// 30 of 60 seconds gives 0.5.
        /// </summary>
        [SerializeField] private float fixingCompletionTime = 60f;
        
        private PXJuicyBar _progressBarInstance;
        private float _progression;

        protected override void Start()
        {
            base.Start();
            
            Ally.animator.SetBool(Event, true);
            
            // The area stays hidden until OnStart shows it.
            stayArea.SetActive(false);
        }

        protected override void Update()
        {
            base.Update();

            if (!Started) return;

            if (Distance < fixingStayDistance)
            {
                // Leaving the range pauses progress but keeps it, so returning resumes from the
                // same point.
                _progression += Time.deltaTime;
            }

            if (_progression > fixingCompletionTime) OnComplete();

            if (_progressBarInstance != null) _progressBarInstance.SetProgress(_progression / fixingCompletionTime);
        }

        protected override void OnStart()
        {
            base.OnStart();
            
            _progressBarInstance = Instantiate(progressBarPrefab, progressBarPoint.position, Quaternion.identity,
                GameAssets.Instance.ingameCanvas.transform);
            _progressBarInstance.Init();
            
            stayArea.SetActive(true);
            
            Ally.animator.SetBool(Event, true);
        }

        protected override void OnComplete()
        {
            Ally.animator.SetBool(Event, false);
            
            if (_progressBarInstance != null)
            {
                Destroy(_progressBarInstance.gameObject);
            }

            if (stayArea != null)
            {
                Destroy(stayArea);
            }
            
            base.OnComplete();
        }

        // the timer's failure kills the ally too, so both failures come here
        protected override void OnDeathFailed()
        {
            // Clearing Started stops Update from adding more progress or completing after a
            // failure.
            Started = false;
            
            if (_progressBarInstance != null)
            {
                Destroy(_progressBarInstance.gameObject);
            }

            if (stayArea != null)
            {
                Destroy(stayArea);
            }
            
            base.OnDeathFailed();
        }

        /// <summary>
        /// Appends the progress as a percentage, so 45 of 60 seconds reads "75.0%".
        /// </summary>
        public override string ToString() =>
            base.ToString() + $"\n - {100f*_progression/fixingCompletionTime:0.0}%";
    }
}
