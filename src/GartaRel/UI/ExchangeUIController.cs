/*
 * Runs a currency exchange panel where the player picks one of three balances (gold, nightshard or
 * bloodgem) and converts it into shining coins. The chosen coin index and the chosen amount drive
 * everything. SetAmount is the single place that redraws the value, cost, button states and
 * shining total, so every input path ends by calling it. Amount changes come from three places:
 * single clicks, holding the plus or minus button (EvaluateModifier), and tilting the look stick
 * (EvaluteController). The two hold paths share one timer and a base value, so after a short delay
 * the amount grows quadratically with hold time.
 */
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using JALMEFEN.Audio;
using JALMEFEN.Input;
using JALMEFEN.Language;
using JALMEFEN.Settings;
using JALMEFEN.UI;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace GartaRel.UI
{
    public class ExchangeUIController : UIController
    {
        [SerializeField] private int[] coinCost;
        [SerializeField] private Color[] coinColor;
        [SerializeField] private string[] coinId;
        [SerializeField] private string[] coinDefault;
        [SerializeField] private Sprite[] costSprites;
        [SerializeField] private TextMeshProUGUI shiningAmountTmp;
        [SerializeField] private TextMeshProUGUI costTmp;
        [SerializeField] private Image costImage;
        [SerializeField] private PXButton increaseButton;
        [SerializeField] private PXButton decreaseButton;
        [SerializeField] private TextMeshProUGUI valueTmp;
        [SerializeField] private PXButton buyButton;
        [SerializeField] private RectTransform coinContainer;
        [SerializeField] private TextMeshProUGUI coinName;
        [SerializeField] private Image[] coinImages;
        [SerializeField] private PXButton[] coinButtons;
        [SerializeField] private GameObject lockedObject;
        [SerializeField] private TextMeshProUGUI[] dealsTmp;
        [SerializeField] private bool debug;
        /// <summary>
        /// Seconds a button or stick must be held before the amount starts jumping instead of
        /// stepping by one.
        /// </summary>
        [SerializeField] private float holdTime = 0.33f;
                
        //private
        private int _currentAmount;
        private int _currentCoin;
        private bool _modifierDown;
        private float _modifierValue;
        /// <summary>
        /// Direction of the current hold: true adds, false subtracts.
        /// </summary>
        private bool _modifierType;
        private bool _lastType;
        /// <summary>
        /// Amount captured when a hold starts; accelerated values are offset from this, not from
        /// the running amount.
        /// </summary>
        private int _baseValue;
        private bool _locked;
        /// <summary>
        /// Largest amount the current balance can pay for, using integer division: 250 gold at a
        /// cost of 100 gives 2.
        /// </summary>
        private int CurrentMax => CoinConverter() / coinCost[_currentCoin];
        private bool CanBuy => _currentAmount <= CurrentMax;
        protected override System.Collections.IEnumerator Start()
        {
            yield return base.Start();
            PXInputManager.Input.UI.Previous2.performed += PreviousCoin;
            PXInputManager.Input.UI.Next2.performed += NextCoin;
            increaseButton.pointerUp.action.AddListener(ButtonModifierUp);
            increaseButton.pointerExit.action.AddListener(ButtonModifierUp);
            increaseButton.pointerDown.action.AddListener(()=>ButtonModifierDown(true));
            decreaseButton.pointerUp.action.AddListener(ButtonModifierUp);
            decreaseButton.pointerExit.action.AddListener(ButtonModifierUp);
            decreaseButton.pointerDown.action.AddListener(()=>ButtonModifierDown(false));
            buyButton.pointerClick.action.AddListener(CoinExchange);
            for (var i = 0; i < coinButtons.Length; i++)
            {
                var button = coinButtons[i];
                // Copies the loop index so each click handler keeps its own coin index instead of
                // sharing the final value of i.
                var buffer = i;
                button.pointerClick.action.AddListener(() => SetCoin(buffer));
            }
            // Each label shows one saved deal count times a fixed factor. For example, a count of
            // 2 at index 12 shows "+40".
            dealsTmp[0].text = $"+{(20*ScarletSave.Instance.deals[12])}";
            dealsTmp[1].text = $"+{(0.1*ScarletSave.Instance.deals[6])}";
            dealsTmp[2].text = $"+{(0.5*ScarletSave.Instance.deals[4])}%";
            dealsTmp[3].text = $"+{(5*ScarletSave.Instance.deals[3])}%";
            dealsTmp[4].text = $"+{(0.5*ScarletSave.Instance.deals[18])}%";
            dealsTmp[5].text = $"+{(5*ScarletSave.Instance.deals[2])}%";
            dealsTmp[6].text = $"+{(ScarletSave.Instance.deals[16])}%";
            dealsTmp[7].text = $"+{(3*ScarletSave.Instance.deals[7])}%";
            dealsTmp[8].text = $"+{(ScarletSave.Instance.deals[1])}%";
            dealsTmp[9].text = $"+{(ScarletSave.Instance.deals[8])}%";
        }

        protected override void OnDestroy()
        {
            PXInputManager.Input.UI.Previous2.performed -= PreviousCoin;
            PXInputManager.Input.UI.Next2.performed -= NextCoin;
            base.OnDestroy();
        }

        private void Update()
        {
            EvaluateModifier();
            EvaluteController();
        }

        public override void Open()
        {
            base.Open();
            // The panel counts as locked until some map has an unlocked corruption level above 10;
            // while locked, the deal labels are hidden.
            _locked = ScarletSave.Instance.maps.Where(p => p.Value.unlockedCorruptionLevel > 10).ToList().Count == 0;
            foreach (var tmp in dealsTmp) tmp.gameObject.SetActive(!_locked);
            SetAmount(1);
        }

        private void EvaluteController()
        {
            var raw = PXInputManager.Input.Player.Look.ReadValue<Vector2>();
            var strength = raw.x;
            if (Mathf.Abs(strength) > 0.33f)
            {
                _modifierType = strength > 0;
                // Reversing the stick restarts the timer, so the new direction first takes a
                // single step before accelerating again.
                if (_lastType != _modifierType) _modifierValue = 0;
                var crossed = 0;
                // A zero timer marks the first frame of a tilt. The amount moves one step, clamped
                // to at least 1 even when nothing is affordable, and becomes the base.
                if (_modifierValue == 0)
                {
                    _baseValue = _currentAmount + (_modifierType ? 1 : -1);
                    SetAmount(Mathf.Clamp(_baseValue, 1, CurrentMax < 1 ? 1 : CurrentMax));
                }
                if (_modifierValue > holdTime)
                {
                    // The offset is (int)(t·1.5·strength)². At t = 2 and full tilt this is 9, but
                    // at half tilt it is only 2. Squaring removes the sign of strength, so
                    // direction comes from _modifierType alone.
                    crossed += Mathf.Clamp(_baseValue + (_modifierType ? 1 : -1) * (int) Mathf.Pow(_modifierValue * 1.5f * strength, 2), 1, CurrentMax < 1 ? 1 : CurrentMax);
                    if (crossed != _currentAmount)
                        AudioManager.Play("hold-charge",  "sfx", 0, false, 0.15f);
                    SetAmount(crossed);
                }
                _lastType = _modifierType;
                _modifierValue += Time.unscaledDeltaTime;
            }
            else if (!_modifierDown) _modifierValue = 0;
        }
        private void EvaluateModifier()
        {
            if (_modifierDown)
            {
                if (_modifierValue > holdTime)
                {
                    // Same quadratic growth without a strength factor: one second held gives
                    // (1.5)² = 2.25, truncated to 2, added to or taken from the base.
                    var crossed = Mathf.Clamp(_baseValue + (_modifierType ? 1 : -1) * (int) Mathf.Pow(_modifierValue * 1.5f, 2), 1, CurrentMax);
                    if (crossed != _currentAmount)
                        AudioManager.Play("hold-charge",  "sfx", 0, false, 0.15f);
                    SetAmount(crossed);
                }
                _modifierValue += Time.unscaledDeltaTime;    
            }
        }

        /// <summary>
        /// Stores the amount and refreshes every dependent display. Increase stays enabled only
        /// below CurrentMax, decrease only above 1.
        /// </summary>
        private void SetAmount(int amount)
        {
            lockedObject.SetActive(_locked);
            _currentAmount = amount;
            valueTmp.text = _currentAmount.ToString();
            costTmp.text = (_currentAmount * coinCost[_currentCoin]).ToString();
            // The tween uses unscaled time (SetUpdate(true)), so colours still animate while the
            // game is paused; the other tweens here do the same.
            costTmp.DOColor(coinColor[_currentCoin], 0.15f).SetEase(Ease.OutQuad).SetUpdate(true);
            costImage.sprite = costSprites[_currentCoin];
            decreaseButton.interactable = _currentAmount > 1;
            increaseButton.interactable = _currentAmount < CurrentMax;
            buyButton.interactable = CanBuy;
            shiningAmountTmp.text = ScarletSave.Instance.shiningCoin.ToString();
        }
        private void ButtonModifierUp()
        {
            _modifierDown = false;
            _modifierValue = 0;
        }
        private void ButtonModifierDown(bool type)
        {
            // Clears any earlier hold before taking one immediate step. The base is then set to
            // the stepped amount, so acceleration continues from there.
            ButtonModifierUp();
            _modifierType = type;
            _modifierDown = true;
            _modifierValue = 0;
            SetAmount(Mathf.Clamp(_currentAmount + (_modifierType ? 1 : -1), 1, CurrentMax));
            _baseValue = _currentAmount;
        }
        private void NextCoin(InputAction.CallbackContext callbackContext)
        {
            // Gamepad coin switching stops at index 2 and is ignored while the panel is inactive
            // or locked.
            if (_currentCoin >= 2 || !Active || _locked) return;
            SetCoin(_currentCoin + 1);
        }
        private void PreviousCoin(InputAction.CallbackContext callbackContext)
        {
            if (_currentCoin <= 0 || !Active || _locked) return;
            SetCoin(_currentCoin - 1);
        }
        private void SetCoin(int i)
        {
            AudioManager.Play("switch-tab");
            _currentCoin = i;
            UpdateCoin();
        }
        private void UpdateCoin()
        {
            // Slides the coin strip 48 units for each index: index 0 sits at x = 48, index 1 at 0,
            // index 2 at -48.
            coinContainer.DOAnchorPosX(48 + _currentCoin * -48, 0.15f).SetEase(Ease.OutQuad).SetUpdate(true);
            coinName.DOText(Intl.Get(coinId[_currentCoin], coinDefault[_currentCoin]), 0.15f).SetUpdate(true).SetEase(Ease.OutQuad);
            coinName.DOColor(coinColor[_currentCoin], 0.15f).SetUpdate(true).SetEase(Ease.OutQuad);
            coinImages[_currentCoin].rectTransform.DOScale(Vector3.one, 0.15f).SetUpdate(true).SetEase(Ease.OutQuad);
            // Shrinks every image except the selected one to 75 percent.
            foreach (var image in coinImages.Where(c => !c.Equals(coinImages[_currentCoin]))) {
                image.rectTransform.DOScale(Vector3.one * 0.75f, 0.15f).SetUpdate(true).SetEase(Ease.OutQuad);
            }
            // Ends any hold in progress, then re-clamps the amount so the cost and buttons reflect
            // the new coin's price and balance.
            ButtonModifierUp();
            SetAmount(Mathf.Clamp(_currentAmount, 1, 1 + CurrentMax));
        }

        private int CoinConverter()
        {
            // Index 0 reads gold, 1 reads nightshard, and any other index falls through to
            // bloodgem.
            return _currentCoin switch
            {
                0 => ScarletSave.Instance.gold,
                1 => ScarletSave.Instance.nightshard,
                _ => ScarletSave.Instance.bloodgem
            };
        }
        private void CoinExchange()
        {
            // Takes the total cost (unit cost times amount) from the balance of the selected coin,
            // credits the amount in shining coins, then resets the amount to 1, which also redraws
            // the new totals.
            var value = coinCost[_currentCoin] * _currentAmount;
            switch (_currentCoin)
            {
                case 0:
                    ScarletSave.Instance.gold -= value;
                    break;
                case 1:
                    ScarletSave.Instance.nightshard -= value;
                    break;
                case 2:
                    ScarletSave.Instance.bloodgem -= value;
                    break;
            }
            ScarletSave.Instance.shiningCoin += _currentAmount;
            SetAmount(1);
        }
    }
}
