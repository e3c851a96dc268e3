/*
 * Fills one talent card in the chest-drop UI. Init checks whether the hero already owns a talent
 * with the same id. An owned talent is shown at its next level with the upgrade marker, and an
 * unowned one at its own level with the new marker. Rarity picks both the frame sprite and the
 * name colour, and the talent type decides which of the three level widgets is visible. The
 * button's second action raises OnActionTwo with this viewer, but only once a talent has been set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALMEFEN.UI;
using AlmeTro;
using AlmeTro.Currency;
using AlmeTro.RPG;
using TalvoNo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.Talents
{
    public class ChestDropViewer : MonoBehaviour
    {
        /// <summary>
        /// Indexed in the order Common, Uncommon, Rare, Epic, then any other rarity, so this list
        /// needs at least five entries.
        /// </summary>
        [SerializeField] private List<Sprite> rarities;
        /// <summary>
        /// Indexed directly by the displayed weapon level, so it must hold an entry for the highest
        /// talentLevel plus one.
        /// </summary>
        [SerializeField] private List<Sprite> levels;
        [SerializeField] private Sprite physicTypeBg;
        [SerializeField] private Sprite magicTypeBg;
        [SerializeField] private Sprite defaultBg;

        public Image bg;
        public CanvasGroup generalCg;
        public CanvasGroup contentCg;
    
        [SerializeField] public Image icon;
        [SerializeField] private Image rarity;
        [SerializeField] private TextMeshProUGUI talentName;
        [SerializeField] private TextMeshProUGUI talentType;
        [SerializeField] private TextMeshProUGUI description;

        [SerializeField] private GameObject fusion;
        [SerializeField] private GameObject upgrade;
        [SerializeField] private GameObject newTalent;
        
        [SerializeField] public PXButton button;

        [SerializeField] private Image weaponLevel;

        [SerializeField] private GameObject talentGroup;
        [SerializeField] private Image talentLevel;
        [SerializeField] private Image talentNextLevel;
        [SerializeField] private TextMeshProUGUI talentTextLevel;
        
        [SerializeField] private GameObject loyaltyGroup;
        [SerializeField] private TextMeshProUGUI loyaltyTextLevel;
        
        public Talent talent;

        public bool isNew;

        public event Action<ChestDropViewer> OnActionTwo;
    
        private void Awake()
        {
            // Subscribed in Awake, so the button must be assigned before the object is first
            // activated.
            button.actionTwo.action.AddListener(OnActionTwoBehaviour);
        }

        public void Init(Talent t, bool vendor = false)
        {
            // Matched by id; when the hero owns the talent, that owned instance replaces t, so the
            // card reflects the hero's actual level.
            var temp = AlmeTro.RPG.Hero.Instance.TalentProxy.talents.FirstOrDefault(s => s.id == t.id);
            isNew = temp == null;

            talent = temp ?? t;

            icon.sprite = talent.icon;
            rarity.sprite = talent.rarity switch
            {
                Rarity.Common => rarities[0],
                Rarity.Uncommon => rarities[1],
                Rarity.Rare => rarities[2],
                Rarity.Epic => rarities[3],
                _ => rarities[4],
            };

            talentName.text = talent.TalentName;
            talentName.color = talent.rarity switch
            {
                Rarity.Common => GameManager.Instance.colorSet.rarities.common,
                Rarity.Uncommon => GameManager.Instance.colorSet.rarities.uncommon,
                Rarity.Rare => GameManager.Instance.colorSet.rarities.rare,
                Rarity.Epic => GameManager.Instance.colorSet.rarities.epic,
                _ => GameManager.Instance.colorSet.rarities.legendary,
            };

            fusion.gameObject.SetActive(talent.talentType == TalentType.Fusion);
            // Artifacts get neither the upgrade marker nor the new marker.
            upgrade.SetActive(!isNew && talent.talentType != TalentType.Artifact);
            newTalent.SetActive(isNew && talent.talentType != TalentType.Artifact);

            bg.sprite = defaultBg;
            // An owned talent at level 2 shows lvl 3 and next 4; a new talent at level 0 shows 0
            // and 1.
            var lvl = talent.talentLevel + (isNew ? 0 : 1);
            var nextLvl = lvl + 1;

            // All three level widgets are hidden first, so a reused card does not keep widgets
            // left over from a previous talent.
            weaponLevel.gameObject.SetActive(false);
            talentGroup.SetActive(false);
            loyaltyGroup.SetActive(false);

            if (talent.talentType != TalentType.Artifact)
            {
                switch (talent.talentType)
                {
                    case TalentType.Weapon:
                    case TalentType.Fusion:
                        weaponLevel.gameObject.SetActive(true);
                        // The physical background is used for Physical hit types and the magic
                        // background for any other type.
                        bg.sprite = talent.TalentHitType() == JALMEFEN.Skills.HitboxType.Physical ? physicTypeBg : magicTypeBg;
                        // Uses the same level as lvl, so the sprite matches the level used for the
                        // description.
                        weaponLevel.sprite = levels[talent.talentLevel + (isNew ? 0 : 1)];
                        break;
                    case TalentType.Ability:
                        // Loyalty abilities show only a text line; other abilities also get two
                        // fill bars.
                        if (talent.talentSubType == TalentSubtype.Loyalty)
                        {
                            loyaltyGroup.SetActive(true);
                            loyaltyTextLevel.text = $"Lvl {lvl}<color=#D93603> > {nextLvl}</color>";

                        }
                        else
                        {
                            talentGroup.SetActive(true);
                            // The fills are fractions of a 5-level cap: lvl 3 fills 0.6 and next
                            // level 4 fills 0.8.
                            talentLevel.fillAmount = lvl / 5f;
                            talentNextLevel.fillAmount = nextLvl / 5f;
                            talentTextLevel.text = $"Lvl {lvl} > <color=#D93603>{nextLvl}</color>/5";
                        }
                        break;
                    default:
                        break;
                }
            }

            talentType.text = talent.TalentSubType();
            // The description is built for the displayed level, not the stored talentLevel.
            description.text = talent.GetDescription(lvl);
        }
    
        private void OnActionTwoBehaviour()
        {
            // This drops presses that come before Init has assigned a talent.
            if(talent == null) return;

            OnActionTwo?.Invoke(this);
        }

    }
}
