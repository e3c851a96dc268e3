/*
 * Displays one purchasable permanent stat upgrade in the smuggler shop. Init reads how many times
 * the stat has been bought from ScarletSave.Instance.deals, indexed by the stat's enum value, and
 * compares that count with the limit. When the limit is reached, it shows the sold-out marker,
 * disables the button and stops there. Otherwise it fills the name, localized description, fixed
 * price and level bars from the count. Clicks are passed on through the Clicked event, which the
 * shop controller handles.
 */
using System;
using System.Linq;
using JALMEFEN.Stats;
using JALMEFEN.UI;
using AlmeTro.RPG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.UI
{
    public class DealViewer : MonoBehaviour
    {
        [SerializeField] private GameObject soldOut;
        [SerializeField] private Image icon;
        [SerializeField] private TextMeshProUGUI nameTmp;
        [SerializeField] private TextMeshProUGUI descriptionTmp;
        [SerializeField] private PXButton button;
        [SerializeField] private TextMeshProUGUI price;
        [SerializeField] private Image levelBar;
        [SerializeField] private Image nextLevelBar;
        [SerializeField] private TextMeshProUGUI levelTmp;

        public TOSRpg.ExistingStats Stat { get; private set; }
        public PXButton Button => button;

        /// <summary>
        /// True once the stored purchase count reaches the limit; the controller also uses it to
        /// skip this viewer when animating and when handling input selection.
        /// </summary>
        public bool SoldOut => _value >= _limit;
        public event Action<DealViewer> Clicked;

        private int _value;
        private int _limit;

        private void Awake()
        {
            button.pointerClick.action.AddListener(OnClickBehaviour);
        }

        public void Init(TOSRpg.ExistingStats stat, int limit,
            Sprite sprite)
        {
            Stat = stat;
            _limit = limit;
            _value = ScarletSave.Instance.deals[(int)Stat];

            if (SoldOut)
            {
                soldOut.SetActive(true);
                button.interactable = false;
                return;
            }

            soldOut.SetActive(false);
            button.interactable = true;

            var value = TOSRpg.StatName[Stat];
            // The configured StatDeal for this stat; its value and type feed the fallback
            // description, and a percentage type appends a percent sign.
            var current = SmugglerUIController.Instance.StatValues.FirstOrDefault(s => s.stat == stat);
            nameTmp.text = value;
            descriptionTmp.text = JALMEFEN.Language.Intl.Get("deal-" + value,
                $"Increases {value} permanently by +{current.value}{(current.type == AttributeType.FlatPercentage ? "%" : "")}");
            icon.sprite = sprite;
            price.text = "1";
            // Example: with 3 purchases and a limit of 100, the current bar fills to 0.03, the
            // next-level bar to 0.04, and the label reads Lvl 3 > 4/100.
            levelBar.fillAmount = (float)_value / limit;
            nextLevelBar.fillAmount = (_value + 1f) / limit;
            levelTmp.text = $"Lvl {_value} > <color=#D93603>{_value + 1}</color>/{limit}";
        }

        public void Poor()
        {
        }

        private void OnClickBehaviour()
        {
            Clicked?.Invoke(this);
        }
    }
}
