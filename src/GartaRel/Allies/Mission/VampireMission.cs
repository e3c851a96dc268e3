/*
 * Runs an ally mission that fills a progress bar as potions are reported through OnPotion, until
 * the count reaches potionAmount. OnStart creates the bar on the in-game canvas and switches on
 * two sensors and a stay area. While the mission runs, the blood sensor pulls detected XP pickups
 * toward the ally and the enemy sensor gives a talent to objects that carry a talent proxy. Update
 * checks the count every frame and triggers completion, which removes the listeners and the bar,
 * then runs the base completion half a second later.
 */
using System.Collections;
using JALMEFEN.UI;
using TalvoNo;
using SensorToolkit;
using UnityEngine;

namespace GartaRel.Allies.Mission
{
    public class VampireMission : AllyMission
    {
        /// <summary>
        /// Set in Awake to the latest instance, so other code can report potions through
        /// Instance.OnPotion.
        /// </summary>
        public static VampireMission Instance;
        [SerializeField] private PXJuicyBar barPrefab;
        [SerializeField] private Talent talent;
        [SerializeField] private Transform barPoint;
        [SerializeField] private GameObject stayArea;
        [SerializeField] private RangeSensor2D enemySensor;
        [SerializeField] private RangeSensor2D bloodSensor;
        private PXJuicyBar _barInstance;
        /// <summary>
        /// Hashed once; OnComplete uses it to set the animator's "Event" bool back to false.
        /// </summary>
        private static readonly int Event = Animator.StringToHash("Event");

        public int potionRange = 10;
        [SerializeField] private int potionAmount = 30;

        private System.Action _call;
        private int _counter;

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        protected override void Start()
        {
            base.Start();
            bloodSensor.OnDetected.AddListener(OnBlood);
            enemySensor.OnDetected.AddListener(OnEnterArea);

            // Set only once, in Start, so later changes to potionRange do not resize the sensor;
            // the default 10 gives a range of 20.
            enemySensor.SensorRange = potionRange * 2;
        }

        protected override void Update()
        {
            base.Update();
            if (!Started) return;
            
            
            // Uses >= so an overshoot still completes; OnComplete clears Started, so the early
            // return above stops it from firing again on later frames.
            if (_counter >= potionAmount)
            {
                OnComplete();
            }

            // The bar is only shown once at least one potion has counted; nothing in this class
            // hides it again.
            if (_counter > 0)
            {
                _barInstance.gameObject.SetActive(true);
            }

            // The float cast keeps the fraction from rounding down to 0: 12 of 30 potions gives
            // 0.4.
            _barInstance.SetProgress(_counter / (float)potionAmount);

        }

        protected override void OnStart()
        {
            base.OnStart();
            _barInstance = Instantiate(barPrefab, barPoint.position, Quaternion.identity, GameAssets.Instance.ingameCanvas.transform);
            _barInstance.Init(0);
            bloodSensor.gameObject.SetActive(true);
            enemySensor.gameObject.SetActive(true);
            stayArea.SetActive(true);
        }

        protected override void OnComplete()
        {
            Clear();
            // Clearing Started and setting Pause right away stops Update from counting during the
            // half-second wait before the base completion.
            Started = false;
            Pause = true;
            Ally.animator.SetBool(Event, false);
            
            StartCoroutine(DelayedComplete(0.5f));
        }

        private IEnumerator DelayedComplete(float time)
        {
            yield return new WaitForSeconds(time);
            base.OnComplete();
        }

        protected override void OnFailed()
        {
            Clear();
            base.OnFailed();
        }

        void Clear()
        {
            stayArea.SetActive(false);
            bloodSensor.OnDetected.RemoveListener(OnBlood);
            enemySensor.OnDetected.RemoveListener(OnEnterArea);
            // The bar exists only after OnStart, so this check lets Clear run even when the
            // mission never started.
            if (_barInstance != null) Destroy(_barInstance.gameObject);
        }

        void OnBlood(GameObject o, Sensor sensor)
        {
            var xp = o.GetComponent<XPPickUp>();
            // Objects without an XPPickUp component are ignored; the others get this ally as their
            // target.
            if (xp != null) 
                xp.target = transform;
        }

        void OnEnterArea(GameObject o, Sensor sensor)
        {
            var proxy = o.GetComponent<AlmeTro.Talents.TOSTalentProxy>();
            if (proxy != null)
                proxy.AddTalent(talent.gameObject);
        }

        public void OnPotion()
        {
            // There is no upper limit here; a count at or above potionAmount triggers completion
            // on the next Update.
            _counter++;
        }

        public override string ToString()
        {
            return base.ToString() + string.Format("\n {0}/{1}", _counter, potionAmount);
        }
    }
}
