/*
 * Fills one talent card. It first compares the offered talent with the hero's owned talents to
 * decide whether the card is new or an upgrade. It then sets the icon, rarity frame, name color,
 * level widgets, description and markers. In vendor mode it also shows a discounted price and
 * hides the level widgets and markers. Clicks and selection go out through the Clicked and
 * Selected events, so the owner decides what they do, and Init must be called before either event
 * can carry a talent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalvoNo;
using AlmeTro;
using AlmeTro.Currency;
using AlmeTro.RPG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.Talents
{
    
    public class LevelTalentViewer : MonoBehaviour
    {
        [SerializeField]
        private bool vendorMode;

        [SerializeField] private List<Sprite> rarities;
        [SerializeField] private List<Sprite> levels;
        [SerializeField] private Sprite physicType, magicType;
        [SerializeField] private Image icon;
        [SerializeField] private Image rarity;
        [SerializeField] private TextMeshProUGUI talentName;
        [SerializeField] private TextMeshProUGUI talentType;
        [SerializeField] private TextMeshProUGUI description;

        [SerializeField] private GameObject upgrade;
        [SerializeField] private GameObject newTalent;
        [SerializeField] private JALMEFEN.UI.PXButton button;

        [SerializeField] private TextMeshProUGUI price;
        [SerializeField] private GameObject currencyIcon;
        
        
        [SerializeField] private Image weaponLevel;
        [SerializeField] private Image weaponType;
        
        
        [SerializeField] private GameObject talentGroup;
        [SerializeField] private Image talentLevel;
        [SerializeField] private Image talentNextLevel;
        [SerializeField] private TextMeshProUGUI talentTextLevel;
        
        
        [SerializeField] private GameObject loyaltyGroup;
        [SerializeField] private TextMeshProUGUI loyaltyTextLevel;

        public JALMEFEN.UI.PXButton Button => button;

        public TalvoNo.Talent talent;
        public bool isNew;

        public event Action<TalvoNo.Talent> Clicked;
        public event Action<LevelTalentViewer> Selected;
        
        private void Awake()
        {
            button.pointerClick.action.AddListener(OnClickBehaviour);
            button.select.action.AddListener(OnSelectBehaviour);
        }

        /// <summary>
        /// Turns the price and currency icon on or off with vendorMode. In vendor mode it shows the
        /// gold amount reduced by the vendor's totalDeal percent and rounded down: 200 gold with a
        /// totalDeal of 25 gives 200 - 50 = 150, and 199 gives 149.25, shown as 149.
        /// </summary>
        private void HandleVendorMode(TalvoNo.Talent t) {
            //toggle active vendorMode stuff
            price.gameObject.SetActive(vendorMode);
            currencyIcon.SetActive(vendorMode);
            if (!vendorMode || t == null) {
                return;
            }

            price.text = t.goldAmount.ToString();
            int converted = Mathf.FloorToInt(t.goldAmount - t.goldAmount * (VendorManager.Instance.totalDeal / 100f));
            price.text = converted.ToString();
        }

        public void Init(TalvoNo.Talent t, bool vendor = false) {
            // vendorMode is set before HandleVendorMode reads it, so a viewer reused with a
            // different flag updates its price display.
            vendorMode = vendor;
            HandleVendorMode(t);
            
            // An owned copy with the same id replaces the passed talent so that its current level
            // is shown; with no match, the card is marked new.
            var found = Hero.Instance.TalentProxy.talents.FirstOrDefault(s => s.id == t.id);
            isNew = found == null;
            talent = found ?? t;
            
            icon.sprite = talent.icon;
            // Rarity indexes the sprite list from 0 to 3, and any other rarity uses index 4, so
            // the list needs five entries.
            rarity.sprite = talent.rarity switch
            {
                Rarity.Common => rarities[0],
                Rarity.Uncommon => rarities[1],
                Rarity.Rare => rarities[2],
                Rarity.Epic => rarities[3],
                _ => rarities[4]
            };
            
            talentName.text = talent.TalentName;
            talentName.color = talent.rarity switch
            {
                Rarity.Common => GameManager.Instance.colorSet.rarities.common,
                Rarity.Uncommon => GameManager.Instance.colorSet.rarities.uncommon,
                Rarity.Rare => GameManager.Instance.colorSet.rarities.rare,
                Rarity.Epic => GameManager.Instance.colorSet.rarities.epic,
                _ => GameManager.Instance.colorSet.rarities.legendary
            };
            
            // All level widgets start hidden so a reused card keeps none from its previous talent;
            // only the branch below turns one back on.
            weaponLevel.gameObject.SetActive(false);
            weaponType.gameObject.SetActive(false);
            talentGroup.SetActive(false);
            loyaltyGroup.SetActive(false);
            
            // An owned talent is offered at its next level and a new one at its own: an owned
            // talent at level 2 gives level 3 and nextLevel 4.
            var level = talent.talentLevel + (isNew ? 0 : 1);
            int nextLevel = level + 1;
            
            //if in vendormode should not be displayed
            if (talent.talentType != TalentType.Artifact && !vendorMode)
            {
                switch (talent.talentType)
                {
                    case TalentType.Weapon:
                    case TalentType.Fusion:
                        weaponLevel.gameObject.SetActive(true);
                        weaponType.gameObject.SetActive(true);
                        weaponType.sprite = talent.TalentHitType() switch
                        {
                            JALMEFEN.Skills.HitboxType.Physical => physicType,
                            _ => magicType
                        };
                        // This index equals level, so levels needs an entry for the highest level
                        // that can be offered.
                        weaponLevel.sprite = levels[talent.talentLevel + (isNew ? 0 : 1)];
                        break;
                    case TalentType.Ability:
                        if (talent.talentSubType == TalentSubtype.Loyalty)
                        {
                            loyaltyGroup.SetActive(true);
                            loyaltyTextLevel.text = $"Lvl {level}<color=#D93603> > {nextLevel}</color>";
                        }
                        else
                        {
                            talentGroup.SetActive(true);
                            // The bars assume a cap of five: level 3 fills 0.6 and nextLevel 4
                            // fills 0.8.
                            talentLevel.fillAmount = level / 5f;
                            talentNextLevel.fillAmount = nextLevel / 5f;
                            talentTextLevel.text = $"Lvl {level} > <color=#D93603>{nextLevel}</color>/5";
                        }
                        break;
                }
            }

            talentType.text = talent.TalentSubType();
            // The description is built for the displayed level, not for the stored talentLevel.
            description.text = talent.GetDescription(level);

            // The upgrade and new markers exclude each other, and both stay hidden for artifacts
            // and in vendor mode.
            upgrade.SetActive(!isNew && !vendorMode && talent.talentType != TalentType.Artifact);
            newTalent.SetActive(isNew && !vendorMode && talent.talentType != TalentType.Artifact);
        }

        private void OnClickBehaviour()
        {
            Clicked?.Invoke(talent);
        }

        private void OnSelectBehaviour()
        {
            Selected?.Invoke(this);
        }
    }
}
