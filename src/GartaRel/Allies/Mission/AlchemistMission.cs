/*
 * Runs a collect-and-stay mission: starting it spawns a moon and a sun potion far from the mission
 * position and hides the ally's minimap spot until both are reported through MoonCollected and
 * SunCollected. With both held, coming within returnDistance latches the return phase and shows
 * the bar and stay area, and time spent within stayDistance accumulates until stayDuration
 * completes the mission. A floating tip follows the hero, then the mission, and spirals its two
 * icons together as progress grows. OnFailed and OnComplete remove the spawned objects.
 */
using DG.Tweening;
using JALMEFEN.Language;
using JALMEFEN.Math;
using JALMEFEN.UI;
using AlmeTro.RPG;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.Allies.Mission
{
    public class AlchemistMission : AllyMission
    {
        /// <summary>
        /// Set in Awake, so it refers to the most recently awakened mission.
        /// </summary>
        public static AlchemistMission Instance;
        
        [SerializeField]
        private Sprite sunMoonSprite;
        [SerializeField]
        private GameObject moonPotionPrefab;
        [SerializeField]
        private GameObject sunPotionPrefab;
        [SerializeField]
        private GameObject tipPrefab;
        [SerializeField]
        protected PXJuicyBar barPrefab;
        [SerializeField]
        protected Transform barPoint;
        [SerializeField]
        private float potionMinimumSpawnDistance = 50;
        [SerializeField]
        private float potionMaximumSpawnDistance = 75;
        [SerializeField]
        private float returnDistance = 3;
        [SerializeField]
        private float stayDistance = 10;
        [SerializeField]
        private float stayDuration = 10;
        [SerializeField]
        private GameObject stayArea;
        private bool Collected => _moonCollected && _sunCollected;
        private float NormalizedDuration => _progression / stayDuration;

        private bool _returned;
        private bool _moonCollected;
        private bool _sunCollected;
        private float _progression;
        private GameObject _moonPickupInstance;
        private GameObject _sunPickupInstance;
        private GameObject _tipInstance;
        private RectTransform _moonTipInstance;
        private RectTransform _sunTipInstance;
        private PXJuicyBar _barInstance;

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        protected override void OnStart()
        {
            base.OnStart();
            MiniMap.Instance.RemoveSpot(Ally.miniMapSpot);
            // The moon potion goes at a random point between the minimum and maximum spawn
            // distance around the mission position.
            Vector3 position = Position + PXMath.RandomTorusPoint(potionMinimumSpawnDistance, potionMaximumSpawnDistance);
            Vector3 primary = position;
            _moonPickupInstance =
                Instantiate(moonPotionPrefab, position, Quaternion.identity);
            // The sun potion is placed around the moon potion, retried up to five times until a
            // spot lies more than 50 units from the hero; if none does, the fifth attempt is kept.
            for (int i = 0; i < 5; i++)
            {
                position = primary + PXMath.RandomTorusPoint(potionMinimumSpawnDistance, potionMaximumSpawnDistance);
                if (Vector2.Distance(position, Hero.Instance.transform.position) > 50)
                {
                    break;
                }
            }
            _sunPickupInstance =
                Instantiate(sunPotionPrefab, position, Quaternion.identity);
            _tipInstance = Instantiate(tipPrefab, Ally.HeroPosition, Quaternion.identity, GameAssets.Instance.ingameCanvas.transform);
            // Expects the tip prefab's second child to be the moon icon and its first the sun
            // icon.
            _moonTipInstance = _tipInstance.transform.GetChild(1) as RectTransform;
            _sunTipInstance = _tipInstance.transform.GetChild(0) as RectTransform;
            
            // The bar starts hidden at zero and is only shown after returning with both potions.
            _barInstance = Instantiate(barPrefab, barPoint.position, Quaternion.identity, GameAssets.Instance.ingameCanvas.transform);
            _barInstance.gameObject.SetActive(false);
            _barInstance.Init(0);
        }

        protected override void OnFailed()
        {
            Destroy(_moonPickupInstance);
            Destroy(_sunPickupInstance);
            Destroy(_tipInstance);
            
            if (_barInstance != null)
            {
                Destroy(_barInstance.gameObject);
            }
            base.OnFailed();
        }

        protected override void OnComplete()
        {
            if (_tipInstance != null)
            {
                // Fades the tip over two seconds and destroys it when the fade ends.
                Destroy(_tipInstance, 2);
                _tipInstance.GetComponent<CanvasGroup>().DOFade(0, 2);
            }

            if (_barInstance != null)
            {
                Destroy(_barInstance.gameObject);
            }

            stayArea.SetActive(false);
            base.OnComplete();
        }

        protected override void Update()
        {
            base.Update();
            if(!Started) return;
            // _returned latches, so the bar and stay area are switched on once; progress then
            // grows only while Distance is below stayDistance and pauses, without resetting,
            // otherwise.
            if (Collected && Distance < returnDistance && !_returned)
            {
                _returned = true;
                _barInstance.gameObject.SetActive(true);
                stayArea.SetActive(true);
            }

            if (_returned && Distance < stayDistance)
            {
                _progression += Time.deltaTime;
            }
            // The tip hovers 3 units above the hero until the return, then above the mission
            // position.
            _tipInstance.transform.position = (_returned ? (Vector2) Position : Ally.HeroPosition) + new Vector2(0, 3);
            float normalized = NormalizedDuration;
            if (normalized > 0)
            {
                if (normalized < 1)
                {
                    // With n the normalized progress, the angle is n * 5 * (4n + 1) * 360 degrees
                    // and the scale (1 - n) * 15, so at n = 0.5 it is 2700 degrees and 7.5; the
                    // sun's extra 180 degrees keeps the icons opposite as they close in.
                    _sunTipInstance.anchoredPosition = PXMath.EulerAngleDecomposition(NormalizedDuration * 5 * (NormalizedDuration * 4 + 1) * 360 + 180) * ((1-NormalizedDuration) * 15);
                    _moonTipInstance.anchoredPosition = PXMath.EulerAngleDecomposition(NormalizedDuration * 5 * (NormalizedDuration * 4 + 1) * 360) * ((1-NormalizedDuration) * 15);
                    _barInstance.SetProgress(NormalizedDuration);
                }
                else
                {
                    // At full duration the moon icon takes the combined sprite, the sun icon is
                    // hidden and the mission completes.
                    _moonTipInstance.GetComponent<Image>().sprite = sunMoonSprite;
                    _sunTipInstance.gameObject.SetActive(false);
                    OnComplete();
                }
            }
        }

        public void MoonCollected()
        {
            _moonCollected = true;
            _moonTipInstance.gameObject.SetActive(true);
            // Whichever potion is collected second triggers OnCollected, restoring the ally's
            // minimap spot.
            if (Collected)
            {
                OnCollected();
            }
        }

        public void SunCollected()
        {
            _sunCollected = true;
            _sunTipInstance.gameObject.SetActive(true);
            if (Collected)
            {
                OnCollected();
            }
        }

        private void OnCollected()
        {
            MiniMap.Instance.AddSpot(Ally.miniMapSpot);
        }

        /// <summary>
        /// Appends the objective for the current phase: per-potion 0/1 counts, then the return
        /// prompt, then the help prompt.
        /// </summary>
        public override string ToString()
        {
            string result = base.ToString();
            if (!Collected)
            {
                result += $"\n - {Intl.Get("moon-collected", "Moon Potion collected")} {(_moonCollected? 1 : 0)}/{1}";
                result += $"\n - {Intl.Get("sun-collected", "Sun Potion collected")} {(_sunCollected? 1 : 0)}/{1}";
            }
            else if(!_returned)
            {
                result += $"\n - {Intl.Get("all-collected", "Return to the Alchemist")}";
            }
            else
            {
                result += $"\n - {Intl.Get("all-returned", "Help the alchemist")}";
            }

            return result;
        }
    }
}
