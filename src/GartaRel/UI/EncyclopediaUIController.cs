/*
 * Drives a tabbed encyclopedia panel holding an armory of weapons and a bestiary of enemies. Once
 * the base start finishes, it wires tab input, builds one viewer per weapon and per enemy of each
 * unlocked biome under the matching collapsible group, and selects the first of each. A click on a
 * viewer routes to OnWeaponSelected or OnEnemySelected, which move the selection marker and fill
 * the detail panel from that entry. Opening the panel returns to the first tab and redraws both
 * current selections, and closing also returns to the first tab.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DG.Tweening;
using JALMEFEN.HitboxSystem;
using JALMEFEN.Input;
using JALMEFEN.Language;
using JALMEFEN.UI;
using GartaRel.Talents;
using AlmeTro.RPG;
using AlmeTro.Talents;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace GartaRel.UI
{
    /// <summary>
    /// A collapsible list section set up in the inspector, holding the talent subtype that
    /// OnWeaponSelected matches against.
    /// </summary>
    [System.Serializable]
    public class EncyclopediaGroup
    {
        public TalvoNo.TalentSubtype type;
        public GameObject container;
        public CanvasGroup cg;
        public PXButton button;
        public Image toggle;
        public Sprite normal;
        public Sprite expanded;
        public Sprite banner;

        /// <summary>
        /// Starts false, so the first Toogle expands the group.
        /// </summary>
        private bool _state;
        /// <summary>
        /// Flips the open state, then scales and fades the container to full or to nothing over
        /// 0.15 seconds and swaps the toggle sprite to match.
        /// </summary>
        public virtual void Toogle()
        {
            _state = !_state;
            container.transform.DOScale(_state ? 1 : 0, 0.15f);
            cg.DOFade(_state ? 1 : 0, 0.15f);
            toggle.sprite = _state ? expanded : normal;
        }
    }
    /// <summary>
    /// Bestiary section: biomeId picks the unlock check in InitBestiary, and each of the enemies
    /// becomes one viewer.
    /// </summary>
    [System.Serializable]
    public class BiomeGroup : EncyclopediaGroup
    {
        public string biomeId;
        public Enemy[] enemies;
    }
    /// <summary>
    /// Armory section: weapons fill the list, while mastery and talents fill the detail panel for
    /// any weapon whose subtype matches this group's type.
    /// </summary>
    [System.Serializable]
    public class WeaponGroup : EncyclopediaGroup
    {
        public TalvoNo.Talent[] weapons;
        public Mastery mastery;
        public TalvoNo.Talent[] talents;
    }

    public class EncyclopediaUIController : UIController
    {
        public static EncyclopediaUIController Instance;
        /// <summary>
        /// groups, buttons and selectors are parallel per-tab arrays; SetIndex uses the same index
        /// on all three, so they need equal lengths.
        /// </summary>
        [SerializeField] private GameObject[] groups;
        [SerializeField] private PXButton[] buttons;
        [SerializeField] private GameObject[] selectors;
        /// <summary>
        /// Index of the visible tab, kept between 0 and groups.Length - 1 by Decrease and Increase.
        /// </summary>
        private int _tabIndex;

        [SerializeField] private WeaponGroup[] weaponData;
        [SerializeField] private WeaponArmoryViewer weaponViewerPrefab;
        [SerializeField] private Sprite physicTypeBg;
        [SerializeField] private Sprite magicTypeBg;

        [SerializeField] private Image weaponIcon;
        [SerializeField] private TMPro.TextMeshProUGUI weaponNameTmp;
        [SerializeField] private TMPro.TextMeshProUGUI weaponTypeTmp;
        [SerializeField] private TMPro.TextMeshProUGUI weaponDescriptionTmp;
        [SerializeField] private TMPro.TextMeshProUGUI weaponDamageTypeTmp;
        [SerializeField] private Image weaponDamageTypeIcon;
        [SerializeField] private TMPro.TextMeshProUGUI[] weaponLevelTmps;

        [SerializeField] private MasteryViewer masteryViewer;
        [SerializeField] private MasteryViewer subMasteryViewer;
        [SerializeField] private InGameTalentViewer[] talentViewers;
        [SerializeField] private InGameTalentViewer[] subTalentViewers;

        [SerializeField] private GameObject talentGroupSubType;
        [SerializeField] private Image bannerImage;
        [SerializeField] private Image subBannerImage;
        [SerializeField] private TMPro.TextMeshProUGUI talentTypeTmp;
        [SerializeField] private TMPro.TextMeshProUGUI subTalentTypeTmp;

        [SerializeField] private GameObject fusionContainer;
        [SerializeField] private FusionViewer[] fusionViewers;
        /// <summary>
        /// Must be set before OnWeaponSelected runs, because that method deselects it first;
        /// InitArmory sets it before its own first call.
        /// </summary>
        private WeaponArmoryViewer _currentWeapon;
        private readonly List<WeaponArmoryViewer> _weaponViewers = new List<WeaponArmoryViewer>();

        /// <summary>
        /// FormerlySerializedAs keeps the values saved under the field name data.
        /// </summary>
        [FormerlySerializedAs("data")] [SerializeField] private BiomeGroup[] enemyData;
        [SerializeField] private EnemyViewer enemyViewerPrefab;
        [SerializeField] private Sprite physicalSprite;
        [SerializeField] private Sprite magicSprite;
        [SerializeField] private Animator enemyAnimator;
        [SerializeField] private RectTransform enemyAnimatorRT;
        [SerializeField] private Image powerIcon;
        [SerializeField] private TMPro.TextMeshProUGUI enemyNameTmp;
        [SerializeField] private TMPro.TextMeshProUGUI hpTmp;
        [SerializeField] private TMPro.TextMeshProUGUI powerTmp;
        [SerializeField] private TMPro.TextMeshProUGUI speedTmp;
        [SerializeField] private TMPro.TextMeshProUGUI armorTmp;
        [SerializeField] private TMPro.TextMeshProUGUI magicArmorTmp;
        private EnemyViewer _currentEnemy;
        private readonly List<EnemyViewer> _enemyViewers = new List<EnemyViewer>();


        /// <summary>
        /// Waits for the base coroutine to finish, so the base setup is complete before any content
        /// is built.
        /// </summary>
        protected override IEnumerator Start()
        {
            yield return base.Start();
            InitTabs();
            InitArmory();
            InitBestiary();
        }

        /// <summary>
        /// Each open shows the first tab and redraws the weapon and enemy already selected, rather
        /// than going back to the first entries.
        /// </summary>
        public override void Open()
        {
            base.Open();
            ResetTabs();
            ResetArmory();
            ResetBestiary();
        }

        public override void Close()
        {
            base.Close();
            ResetTabs();
        }

        private void InitTabs()
        {
            PXInputManager.Input.UI.Previous2.performed += Decrease;
            PXInputManager.Input.UI.Next2.performed += Increase;

            for (int i = 0; i < buttons.Length; i++)
            {
                // Copying i gives each listener its own index; a lambda capturing the loop
                // variable would see its final value on every button.
                int buffer = i;
                buttons[i].pointerClick.action.AddListener(() => { SetIndex(buffer); });
            }
        }

        protected override void OnDestroy()
        {
            PXInputManager.Input.UI.Previous2.performed -= Decrease;
            PXInputManager.Input.UI.Next2.performed -= Increase;
            base.OnDestroy();
        }

        private void ResetTabs()
        {
            SetIndex(0);
        }

        /// <summary>
        /// Ignores input at the first tab and while Active is false, so the shared input action
        /// cannot switch tabs on an inactive panel.
        /// </summary>
        private void Decrease(UnityEngine.InputSystem.InputAction.CallbackContext callbackContext)
        {
            if (_tabIndex <= 0) return;
            if (!Active) return;
            SetIndex(_tabIndex - 1);
        }

        /// <summary>
        /// Example: with three groups and the index at 2, Next2 does nothing; at index 1 it moves
        /// to tab 2.
        /// </summary>
        private void Increase(UnityEngine.InputSystem.InputAction.CallbackContext callbackContext)
        {
            if (_tabIndex >= groups.Length - 1) return;
            if (!Active) return;
            SetIndex(_tabIndex + 1);
        }

        /// <summary>
        /// Hides every tab and re-enables and clears every button, then shows only the chosen tab
        /// and disables its button so the open tab cannot be clicked again.
        /// </summary>
        private void SetIndex(int index, bool playSound = true)
        {
            _tabIndex = index;
            for (int i = 0; i < groups.Length; i++)
            {
                groups[i].SetActive(false);
                selectors[i].SetActive(false);
                buttons[i].interactable = true;
                buttons[i].OnDeselect(null);
            }

            buttons[_tabIndex].interactable = false;
            groups[_tabIndex].SetActive(true);
            selectors[_tabIndex].SetActive(true);

            if (playSound)
            {
                JALMEFEN.Audio.AudioManager.Play("switch-tab", "ui");
            }
        }

        /// <summary>
        /// Builds one viewer per weapon inside its group's container and hooks each group button to
        /// that group's Toogle, then expands the first group and selects the first weapon built;
        /// with no weapons, _weaponViewers[0] throws.
        /// </summary>
        private void InitArmory()
        {
            foreach (var data in weaponData)
            {
                foreach (var weapon in data.weapons)
                {
                    var viewer = Instantiate(weaponViewerPrefab, data.container.transform);
                    viewer.Init(weapon);
                    viewer.OnClicked += OnWeaponSelected;
                    _weaponViewers.Add(viewer);
                }

                data.button.pointerClick.action.AddListener(data.Toogle);
            }

            weaponData[0].Toogle();
            _currentWeapon = _weaponViewers[0];
            _currentWeapon.Select();
            OnWeaponSelected(_currentWeapon);
        }

        private void ResetArmory()
        {
            OnWeaponSelected(_currentWeapon);
        }

        /// <summary>
        /// Moves the selection marker from the previous weapon to this one, then fills the detail
        /// panel. The damage text and icon use the physical variant for Physical hits and the magic
        /// variant for any other type.
        /// </summary>
        private void OnWeaponSelected(WeaponArmoryViewer viewer)
        {
            _currentWeapon.Deselect();
            _currentWeapon = viewer;
            viewer.Select();

            var talent = viewer.talent;

            weaponIcon.sprite = talent.icon;
            weaponNameTmp.text = talent.TalentName;
            weaponTypeTmp.text = talent.TalentSubType();
            weaponDescriptionTmp.text = talent.ToString();
            weaponDamageTypeTmp.text = (talent.TalentHitType() == JALMEFEN.Skills.HitboxType.Physical)
                ? Intl.Get("physical-damage", "Physical Damage")
                : Intl.Get("magic-damage", "Magic Damage");
            weaponDamageTypeIcon.sprite = (talent.TalentHitType() == JALMEFEN.Skills.HitboxType.Physical)
                ? physicTypeBg
                : magicTypeBg;

            talentTypeTmp.text = GetType(talent.talentSubType);
            subTalentTypeTmp.text = GetType(talent.talentExtraType);

            // Slot i shows the description for level i + 1, so three slots show levels 1 to 3.
            for (int i = 0; i < weaponLevelTmps.Length; i++)
            {
                weaponLevelTmps[i].text = talent.GetDescription(i + 1);
            }

            // If no group matches the weapon's subtype, the method stops here, and the mastery,
            // talent, banner and fusion panels keep the previous weapon's data.
            var mainGroup = weaponData.FirstOrDefault(d => d.type == talent.talentSubType);
            if (mainGroup == null) return;
            masteryViewer.Init(mainGroup.mastery);
            bannerImage.sprite = mainGroup.banner;

            // Slots beyond the group's talents are hidden: with five slots and three talents,
            // slots 3 and 4 turn off.
            for (int i = 0; i < talentViewers.Length; i++)
            {
                if (i >= mainGroup.talents.Length)
                {
                    talentViewers[i].gameObject.SetActive(false);
                    continue;
                }

                talentViewers[i].gameObject.SetActive(true);
                talentViewers[i].Init(mainGroup.talents[i]);
            }
            
            // Both fusion viewers are filled for every weapon, but fusionContainer is shown only
            // for Fusion talents.
            fusionViewers[0].Init(talent.fusionItem1);
            fusionViewers[1].Init(talent.fusionItem2);

            bool isFusion = talent.talentType == TalvoNo.TalentType.Fusion;
            
            fusionContainer.SetActive(isFusion);
            // The second talent group appears only for a Fusion weapon whose extra subtype is not
            // None.
            talentGroupSubType.SetActive(isFusion && talent.talentExtraType != TalvoNo.TalentSubtype.None);

            var extraGroup =
                weaponData.FirstOrDefault(d => d.type == talent.talentExtraType && d.type != TalvoNo.TalentSubtype.None);
            // Non-fusion weapons and unmatched extra subtypes return here, so the sub mastery,
            // banner and talent slots are not refilled.
            if (extraGroup == null || !isFusion) return;
            subMasteryViewer.Init(extraGroup.mastery);
            subBannerImage.sprite = extraGroup.banner;

            for (int i = 0; i < subTalentViewers.Length; i++)
            {
                if (i >= extraGroup.talents.Length)
                {
                    subTalentViewers[i].gameObject.SetActive(false);
                    continue;
                }

                subTalentViewers[i].gameObject.SetActive(true);
                subTalentViewers[i].Init(extraGroup.talents[i]);
            }
        }

        /// <summary>
        /// Returns the localized subtype name, prefixed with a color tag for the three listed
        /// families and left untagged for the others; None yields "---". Example: Priest looks up
        /// key "priest" with fallback "Priest" and gets the second tag.
        /// </summary>
        private string GetType(TalvoNo.TalentSubtype type)
        {
            string colorTag = type switch
            {
                TalvoNo.TalentSubtype.Smith or TalvoNo.TalentSubtype.Engineer
                    or TalvoNo.TalentSubtype.Alchemist => "#DA6244",
                TalvoNo.TalentSubtype.Paladin or TalvoNo.TalentSubtype.Priest
                    or TalvoNo.TalentSubtype.Templar => "#CD8A11",
                TalvoNo.TalentSubtype.Elementalist or TalvoNo.TalentSubtype.Bloodmancer
                    or TalvoNo.TalentSubtype.Necromancer => "#AE3FF4",
                _ => ""
            };
            string localizedText = (type == TalvoNo.TalentSubtype.None)
                ? "---"
                : Intl.Get(type.ToString().ToLower(), type.ToString());
            
            return colorTag == "" ? localizedText : $"<color={colorTag}>{localizedText}";
        }

        /// <summary>
        /// For each biome whose unlock check fails, hides its section and button and builds no
        /// viewers; ids that are not listed count as unlocked. Then it expands the first group and
        /// selects the first enemy built, which belongs to the first unlocked biome that has
        /// enemies.
        /// </summary>
        private void InitBestiary()
        {
            foreach (var group in enemyData)
            {
                bool active = group.biomeId switch
                {
                    "plaguelands" => ScarletScale.Instance.IsPlaguelandsUnlocked(),
                    "ocean" => ScarletScale.Instance.IsOceanUnlocked(),
                    "scarletbridge" => ScarletScale.Instance.IsScarletBridgeUnlocked(),
                    "gartarel1" => ScarletScale.Instance.IsGartaRelUnlocked(),
                    _ => true
                };

                group.container.SetActive(active);
                group.button.gameObject.SetActive(active);

                if (!active) continue;

                foreach (var enemy in group.enemies)
                {
                    // enemy.Init runs before the viewer reads the enemy's name fields.
                    enemy.Init();
                    var viewer = Instantiate(enemyViewerPrefab, group.container.transform);
                    viewer.Init(enemy);
                    viewer.OnClicked += OnEnemySelected;
                    _enemyViewers.Add(viewer);
                }

                group.button.pointerClick.action.AddListener(group.Toogle);
            }

            enemyData[0].Toogle();
            _currentEnemy = _enemyViewers[0];
            _currentEnemy.Select();
            OnEnemySelected(_currentEnemy);
        }

        private void ResetBestiary()
        {
            OnEnemySelected(_currentEnemy);
        }

        /// <summary>
        /// Like OnWeaponSelected, this deselects the current viewer first, so _currentEnemy must
        /// already be set.
        /// </summary>
        private void OnEnemySelected(EnemyViewer viewer)
        {
            _currentEnemy.Deselect();
            _currentEnemy = viewer;
            viewer.Select();

            var enemy = viewer.enemy;
            var stats = enemy.Rpg;
            var follower = enemy.Follower;
            var health = enemy.Health;
            var hitbox = enemy.Hitbox;
            
            enemyNameTmp.text = Intl.Get(enemy.intlID, enemy.intlDefault);

            // The preview reuses the selected enemy's animator controller.
            enemyAnimator.runtimeAnimatorController = enemy.Animator.runtimeAnimatorController;
            Vector2 anchoredPosition = enemyAnimatorRT.anchoredPosition;
            // Only the enemy with intlID "vorgron" is shifted 85.5 units down; every other enemy
            // sits at y 0.
            anchoredPosition.y = viewer.enemy.intlID.Equals("vorgron") ? -85.5f : 0;
            enemyAnimatorRT.anchoredPosition = anchoredPosition;

            // The "#" format rounds to a whole number, and a zero value renders as empty text.
            hpTmp.text = health.baseValue.ToString("#");
            powerTmp.text = (hitbox == null) ? "--" : hitbox.baseDamage.ToString(CultureInfo.CurrentCulture);
            armorTmp.text = stats.armor.ToString(CultureInfo.CurrentCulture);
            magicArmorTmp.text = stats.magicArmor.ToString(CultureInfo.CurrentCulture);
            // The shown speed is the product, so a moveSpeed of 1.5 and a follower speed of 2 show
            // as 3.
            speedTmp.text = (stats.moveSpeed * follower.speed).ToString(CultureInfo.CurrentCulture);

            // Without a hitbox, power shows "--" and the icon keeps the previous enemy's sprite.
            if (hitbox != null)
            {
                powerIcon.sprite = hitbox.element == HitboxElement.Physical ? physicalSprite : magicSprite;
            }
        }
    }
}
