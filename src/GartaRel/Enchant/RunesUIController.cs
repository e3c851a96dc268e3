/*
 * Enchanting screen for runes. The player buys three kinds of enchant stock with gold, nightshard
 * or bloodgem, places up to three items into slots, picks a rune below level 25, and runs an
 * enchant that rolls for a one- or two-level gain. _enchantAmount ties the slots to the kinds
 * placed in them, and Put, Return and Close move items between those slots and
 * ScarletSave.enchantStock. RuneViewer instances report clicks back here to equip, unequip or
 * select runes, while Update redraws the equipped slots from the save every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using JALMEFEN.Audio;
using JALMEFEN.UI;
using Dravirel.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.Enchant
{
    public class RunesUIController : UIController
    {
        /// <summary>
        /// Assigned in Awake, so the most recently awakened controller is the one referenced.
        /// </summary>
        public static RunesUIController Instance;
        [SerializeField] private CanvasGroup[] amountFade = new CanvasGroup[3];
        [SerializeField] private PXButton[] stackButton = new PXButton[3];
        [SerializeField] private Image[] stackImage = new Image[3];
        [SerializeField] private Sprite[] stackSprites = new Sprite[3];

        [SerializeField] private int[] prices = new int[3];
        [SerializeField] private TextMeshProUGUI[] pricesText = new TextMeshProUGUI[3];
        [SerializeField] private TextMeshProUGUI[] stockText = new TextMeshProUGUI[3];
        [SerializeField] private PXButton[] buyButtons = new PXButton[3];
        [SerializeField] private PXButton[] selectButtons = new PXButton[3];

        [SerializeField] private TextMeshProUGUI successChance;
        [SerializeField] private TextMeshProUGUI doubleChance;
        
        [SerializeField] private Color[] enchantColor = new Color[3];
        [SerializeField] private Image[] enchantFill = new Image[3];
        [SerializeField] private PXButton enchantButton;
        [SerializeField] private GameObject success;
        [SerializeField] private GameObject failed;
        
        /// <summary>
        /// For each slot, the stock kind (0 to 2) placed in it, or -1 when empty. Slot index and
        /// kind are independent: {2, -1, 0} means slot 0 holds kind 2 and slot 2 holds kind 0.
        /// </summary>
        private readonly int[] _enchantAmount = new[] {-1, -1, -1};

        [SerializeField]
        private List<RuneViewer> equipped;
        [SerializeField]
        private List<RuneViewer> inventory;
        [SerializeField]
        private GameObject emptyContainer;

        [SerializeField]
        private RuneViewer currentRune;

        [SerializeField]
        private TextMeshProUGUI runeName;
        [SerializeField]
        private TextMeshProUGUI runeDescription;
        [SerializeField]
        private Image mixFill;
        [SerializeField]
        private AnimationCurve mixEase;
        [SerializeField]
        private TextMeshProUGUI textFill;

        private TalvoNo.Talent _currentTalent;
        private List<RuneRecord> Database => RuneDatabase.Instance.runes;
        private Coroutine _routine;

        private void Awake()
        {
            Instance = this;
            
            for (var i = 0; i < 3; i++)
            {
                // Copies the loop variable so each listener keeps its own index; capturing i
                // directly would give every listener the final value 3.
                var index = i;
                buyButtons[i].pointerClick.action.AddListener(() => BuyAction(index));
                selectButtons[i].pointerClick.action.AddListener(() => Put(index));
                stackButton[i].pointerClick.action.AddListener(() => Return(index));
                stackButton[i].actionOne.action.AddListener(() => Return(index));
            }
            
            foreach (var r in equipped)
            {
                r.OnActionOne += OnActionRune;
                r.OnPointerClick += OnClickRune;
                r.OnPointerEnter += OnPointerEnterRune;
            }

            foreach (var r in inventory)
            {
                r.OnActionOne += OnActionRune;
                r.OnPointerClick += OnClickRune;
                r.OnPointerEnter += OnPointerEnterRune;
            }

            // Clicking the selected rune deselects it, and Update then hides currentRune.
            currentRune.OnActionOne += (talent) => _currentTalent = null;
            currentRune.OnPointerClick += (talent) => _currentTalent = null;
            currentRune.OnPointerEnter += OnPointerEnterRune;
            
            enchantButton.pointerClick.action.AddListener(StartEnchant);
        }

        protected override IEnumerator Start()
        {
            yield return base.Start();
            // Prices and inventory are filled only after the base Start and a further 1.25
            // seconds, so they keep their scene state until then.
            yield return new WaitForSeconds(1.25f);
            for (var i = 0; i < pricesText.Length; i++)
            {
                pricesText[i].text = prices[i].ToString();
            }
            
            emptyContainer.SetActive(Database.Count(r => r.IsUnlocked()) <= 0);
            // Inventory viewers are matched to database entries by index, so inventory needs at
            // least as many entries as the database. x carries over into the next loop, which
            // hides the viewers past the database's end.
            var x = 0;
            for (; x < Database.Count; x++)
            {
                if (Database[x].IsUnlocked())
                {
                    inventory[x].gameObject.SetActive(true);
                    inventory[x].Init(Database[x].rune);
                }
                else
                    inventory[x].gameObject.SetActive(false);
            }

            for (; x < inventory.Count; x++)
            {
                inventory[x].gameObject.SetActive(false);
            }
        }

        public override void Open()
        {
            base.Open();
            Refresh();
        }

        private void Refresh()
        {
            var chance = CalcChance();
            // The colour turns green only above 50. The shown values are clamped to 0..100,
            // although the summed chances can go past that.
            successChance.text = $"{JALMEFEN.Language.Intl.Get("success-chance", "Success Chance")} <color={(chance[0] > 50 ? "#65B834" : "#FF3939")}>{Math.Clamp(chance[0], 0, 100):0.0}%";
            doubleChance.text = $"{JALMEFEN.Language.Intl.Get("double-chance", "Double Enchant Chance")} <color=#65B834>{Math.Clamp(chance[1], 0, 100):0.0}%";

            for (var i = 0; i < 3; i++)
            {
                amountFade[i].alpha = _enchantAmount[i] > -1 ? 1 : 0;
                stockText[i].text = $"{JALMEFEN.Language.Intl.Get("stock", "Stock")}: <color=#9F6C45>{ScarletSave.Instance.enchantStock[i]}";
                // stackSprites is indexed by the kind held in the slot, not by the slot.
                stackImage[i].sprite = _enchantAmount[i] > -1 ? stackSprites[_enchantAmount[i]] : null;
            }
        }

        private void Update()
        {
            bool active;
            // The five equipped viewers mirror runeSlots[0..4] every frame. A null or empty id
            // hides the viewer; otherwise the rune is looked up in the database by id and
            // re-initialized, which also reloads its saved level.
            for (var i = 0; i < 5; i++)
            {
                var slotTalent = ScarletSave.Instance.runeSlots[i];
                active = !string.IsNullOrEmpty(slotTalent);
                equipped[i].gameObject.SetActive(active);
                if(active)
                    equipped[i].Init(Database.Find(r => r.rune.id.Equals(slotTalent)).rune);
            }

            // currentRune is shown and re-initialized each frame while a talent is selected.
            active = _currentTalent != null;
            currentRune.gameObject.SetActive(active);
            if(active)
                currentRune.Init(_currentTalent);
        }

        public override void Close()
        {
            base.Close();

            if (_routine != null) 
                StopCoroutine(_routine);
            Clear();
            
            // Items placed in slots but not yet used by an enchant are refunded to stock on close.
            for (var i = 0; i < 3; i++)
            {
                if (_enchantAmount[i] != -1)
                {
                    ScarletSave.Instance.enchantStock[_enchantAmount[i]]++;
                    _enchantAmount[i] = -1;
                }
            }

            _currentTalent = null;
            success.SetActive(false);
            failed.SetActive(false);
            Refresh();
        }

        private void BuyAction(int i)
        {
            // Each index pays in its own currency: 0 in gold, 1 in nightshard, 2 in bloodgem. With
            // too little currency the error sound plays and nothing changes. Any other index only
            // refreshes.
            switch (i)
            {
                case 0:
                    if (ScarletSave.Instance.gold < prices[i])
                        AudioManager.Play("error", "ui");
                    else
                    {
                        ScarletSave.Instance.gold -= prices[i];
                        ScarletSave.Instance.enchantStock[i] += 1;
                    }
                    break;
                case 1:
                    if (ScarletSave.Instance.nightshard < prices[i])
                        AudioManager.Play("error", "ui");
                    else
                    {
                        ScarletSave.Instance.nightshard -= prices[i];
                        ScarletSave.Instance.enchantStock[i] += 1;
                    }
                    break;
                case 2:
                    if (ScarletSave.Instance.bloodgem < prices[i])
                        AudioManager.Play("error", "ui");
                    else
                    {
                        ScarletSave.Instance.bloodgem -= prices[i];
                        ScarletSave.Instance.enchantStock[i] += 1;
                    }
                    break;
            }
            
            Refresh();
        }

        /// <summary>
        /// Success chance for one item of kind i at target level x, which is the current level plus
        /// one. Each kind uses its own polynomial: at x = 1, kind 0 gives about 40.5, kind 1 about
        /// 60.5 and kind 2 about 100.0. Unknown kinds return 0.
        /// </summary>
        private static float EvaluateEnchant(int i, int x)
        {
            switch (i)
            {
                case 0:
                    return (float) (0.000006061 * Math.Pow(x, 6) - 0.0005444 * Math.Pow(x, 5) + 0.01855 * Math.Pow(x, 4) - 0.3007 * Math.Pow(x, 3) + 2.421 * Math.Pow(x, 2) - 10.82 * x + 49.18);
                case 1:
                    return (float) (-0.000004723 * Math.Pow( x, 6) + 0.0004212 * Math.Pow(x, 5) - 0.0143 * Math.Pow(x, 4) + 0.2263 * Math.Pow(x, 3) - 1.603 * Math.Pow(x, 2) + 2.023 * x + 59.87);
                case 2:
                    return (float) (-3.063e-9 * Math.Pow(x, 8) + 8.383e-8 * Math.Pow(x, 7) + 0.000002081 * Math.Pow(x, 6) - 0.00003635 * Math.Pow(x, 5) - 0.001821 * Math.Pow(x, 4) + 0.0433 * Math.Pow(x, 3) - 0.3425 * Math.Pow(x, 2) + 0.9838 * x + 99.32);
                default:
                    return 0;
            }
        }
        
        /// <summary>
        /// Double-enchant chance with the same inputs. For example, kind 0 at x = 1 gives about
        /// 6.5. Unknown kinds return 0.
        /// </summary>
        private static float EvaluateDouble(int i, int x)
        {
            switch (i)
            {
                case 0:
                    return (float) (-0.000001125 * Math.Pow(x, 6) + 0.00009814 * Math.Pow(x, 5) - 0.003189 * Math.Pow(x, 4) + 0.0472 * Math.Pow(x, 3) - 0.3053 * Math.Pow(x, 2) + 0.419 * x + 6.342);
                case 1:
                    return (float) (0.000000219 * Math.Pow(x, 6) - 0.00003233 * Math.Pow(x, 5) + 0.001525 * Math.Pow(x, 4) - 0.03129 * Math.Pow(x, 3) + 0.2881 * Math.Pow(x, 2) - 1.222 * x + 12.96);
                case 2:
                    return (float) (-0.000001936 * Math.Pow(x, 6) + 0.0001367 * Math.Pow(x, 5) - 0.003505 * Math.Pow(x, 4) + 0.03858 * Math.Pow(x, 3) - 0.1497 * Math.Pow(x, 2) - 1.1 * x + 56.21);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Adds up the chances of every filled slot at the selected talent's next level. For
        /// example, kinds 0 and 1 placed on a level-0 rune give about 40.5 + 60.5 = 101 for
        /// success. With no selected talent both sums stay 0. Returns {success, double}.
        /// </summary>
        private float[] CalcChance()
        {
            var successChances = 0f;
            var doubleChances = 0f;
            for (int i = 0; i < 3 && _currentTalent != null; i++)
            {
                if (_enchantAmount[i] != -1)
                {
                    successChances += EvaluateEnchant(_enchantAmount[i], _currentTalent.talentLevel + 1);
                    doubleChances += EvaluateDouble(_enchantAmount[i], _currentTalent.talentLevel + 1);
                }
            }

            return new[] { successChances, doubleChances };
        }
        
        private void Put(int i)
        {
            // Plays the error sound when kind i is out of stock or all three slots are full.
            // Otherwise the item goes into the lowest empty slot: slots {-1, 1, -1} with Put(2)
            // become {2, 1, -1}.
            if (ScarletSave.Instance.enchantStock[i] <= 0 || !_enchantAmount.ToList().Contains(-1)) {AudioManager.Play("error", "ui"); return;}
            _enchantAmount[_enchantAmount.ToList().IndexOf(-1)] = i;
            ScarletSave.Instance.enchantStock[i]--;
            Refresh();
        }

        private void Return(int i)
        {
            // Here i is a slot index, not a kind: the kind held in that slot goes back to stock
            // and the slot empties.
            if (_enchantAmount[i] == -1) {AudioManager.Play("error", "ui"); return;}
            ScarletSave.Instance.enchantStock[_enchantAmount[i]]++;
            _enchantAmount[i] = -1;
            Refresh();
        }

        public void StartEnchant()
        {
            // Resets all fill bars before the animation starts.
            Clear();
            StartCoroutine(EnchantRoutine());
        }
        
        private IEnumerator EnchantRoutine()
        {
            var colors = new List<Color>();
            foreach (var t in stackButton)
            {
                t.interactable = false;
            }
            currentRune.button.interactable = false;
            // Each filled slot adds its kind + 1, which is at least 1, so sum stays 0 only when
            // every slot is -1.
            int sum = 0;
            for (int i = 0; i < 3; i++)
            {
                sum += _enchantAmount[i] + 1;
            }

            // With no items placed or no rune selected, the buttons are re-enabled and no stock is
            // consumed.
            if (sum <= 0 || !_currentTalent)
            {
                AudioManager.Play("error", "ui");
                foreach (var t in stackButton)
                    t.interactable = true;
                currentRune.button.interactable = true;
                yield break;
            }
            AudioManager.Play("enchant-start", "ui");
            // The chances and the talent are captured before the slots are emptied, because
            // CalcChance reads _enchantAmount and _currentTalent can change during the waits.
            var chances = CalcChance();
            var talent = _currentTalent;
            for (int i = 0; i < 3; i++)
            {
                if (_enchantAmount[i] > -1)
                {
                    var color = enchantColor[_enchantAmount[i]];
                    if (!colors.Contains(color)) colors.Add(color);
                    enchantFill[i].DOFillAmount(1,1).SetEase(Ease.InQuad);
                    enchantFill[i].color = color;
                    // Emptying the slot consumes the item, so Close no longer refunds it.
                    _enchantAmount[i] = -1;
                }
            }

            yield return new WaitForSeconds(1);

            VertexGradient vertexGradient = new VertexGradient();
            var count = colors.Count;

            // One distinct colour fills the whole text; two are set on opposite diagonals; three
            // put the first at top left, the second along the bottom and the third at top right.
            // count is at least 1 here because the sum check guaranteed a filled slot.
            switch (count)
            {
                case 1: 
                    vertexGradient.bottomLeft = vertexGradient.bottomRight = vertexGradient.topLeft = vertexGradient.topRight = colors[0]; break;
                case 2:
                    vertexGradient.bottomRight = vertexGradient.topLeft = colors[0];
                    vertexGradient.bottomLeft = vertexGradient.topRight = colors[1];
                    break;
                case 3:
                    vertexGradient.topLeft = colors[0];
                    vertexGradient.bottomLeft = vertexGradient.bottomRight = colors[1];
                    vertexGradient.topRight = colors[2];
                    break;
            }

            textFill.colorGradient = vertexGradient;
            mixFill.DOFillAmount(1, 1).SetEase(mixEase);
            
            yield return new WaitForSeconds(2);
            // Saves once before the roll and again after the talent is registered.
            ScarletSave.Instance.Write(true);
            
            var enchantLevel = 0;
            // The double roll runs only after a success and only below level 24. Since only runes
            // below 25 can be selected, the level reaches at most 25: 23 plus a double gives 25,
            // and 24 plus one gives 25.
            if (PXDice.GiveMe(chances[0], 3))
            {
                enchantLevel++;
                if (talent.talentLevel < 24 && PXDice.GiveMe(chances[1], 3)) enchantLevel++;
            }

            talent.talentLevel += enchantLevel;
            
            ScarletSave.Instance.RegisterTalent(talent.GetState(), false, true, true);
            ScarletSave.Instance.Write(true);

            switch (enchantLevel)
            {
                case 0: AudioManager.Play("enchant-failed", "ui"); break;
                case 1: AudioManager.Play("enchant-success", "ui"); break;
                default: AudioManager.Play("enchant-double", "ui"); break;
            }

            success.SetActive(enchantLevel > 0);
            failed.SetActive(enchantLevel <= 0);
            if (enchantLevel > 0) OnPointerEnterRune(talent);

            // A rune that reached 25 is deselected so it cannot be enchanted again.
            if (talent.talentLevel >= 25) _currentTalent = null;

            foreach (var t in stackButton) 
                t.interactable = true;
            currentRune.button.interactable = true;
            
            Refresh();
            Clear();
        }

        private void Clear()
        {
            for (int i = 0; i < 3; i++)
            {
                enchantFill[i].fillAmount = 0;
            }

            mixFill.fillAmount = 0;
        }

        private void OnActionRune(TalvoNo.Talent talent)
        {
            // Only the first five slots take part. An equipped rune is unequipped by blanking its
            // slot; any other rune goes into the first null or empty slot. When all five are
            // taken, the error sound plays.
            var list = ScarletSave.Instance.runeSlots.Take(5).ToList();
            if (ScarletSave.Instance.runeSlots.Contains(talent.id))
            {
                var index = list.IndexOf(talent.id);
                ScarletSave.Instance.runeSlots[index] = String.Empty;
            }
            else
            {
                var emptySlot = list.FindIndex(r => r == null || r.Equals(String.Empty));
                if (emptySlot >= 0)
                {
                    ScarletSave.Instance.runeSlots[emptySlot] = talent.id;
                }
                else
                {
                    AudioManager.Play("error", "ui");
                }
            }
            Refresh();
        }
        
        private void OnClickRune(TalvoNo.Talent talent)
        {
            // Runes at level 25 or above cannot be selected for enchanting.
            if (talent.talentLevel < 25) _currentTalent = talent;
            else AudioManager.Play("error", "ui");
            Refresh();
        }

        private void OnPointerEnterRune(TalvoNo.Talent talent)
        {
            // The orange level suffix appears only above level 0, for example "+3".
            runeName.text = $"{talent.TalentName} {(talent.talentLevel > 0 ? $"<color=#FFAF00>+{talent.talentLevel}</color>" : String.Empty)}";
            runeDescription.text = talent.ToString();
        }
    }
}
