/*
 * Drives the status screen that shows the hero, buffs, allies and equipment. Open hides the
 * in-game HUD and rebuilds each section in order: stat rows, buff icons grouped by talent id, ally
 * entries placed in one container per ally type, then weapons, talents, runes and familiar. Close
 * restores the HUD, resizes the ally containers and resets the selected-ally detail texts to
 * placeholders. The ally containers expand and collapse through buttons wired in Start, and
 * selecting an ally entry fills the detail panel from that ally's stats.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DG.Tweening;
using Lean.Pool;
using JALMEFEN.UI;
using JALMEFEN.UI.Layout;
using TalvoNo;
using GartaRel.Enchant;
using GartaRel.Familiars;
using GartaRel.UI.Controllers;
using GartaRel.UI.Menu;
using AlmeTro.RPG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel.UI
{
    public class StatusUIController : UIController
    {
        [SerializeField] private AllyViewer allyViewerPrefab;

        [SerializeField] private Sprite expandedSprite;
        [SerializeField] private Sprite hiddenSprite;
        [SerializeField] private Sprite physicalPower;
        [SerializeField] private Sprite magicalPower;

        [SerializeField] private BuffViewer buffPrefab;

        [SerializeField] private GameObject inGame;

        [SerializeField] private Image heroPortraitImage;
        [SerializeField] private TextMeshProUGUI heroNameTMP;

        [SerializeField] private StatViewer[] stats;

        [SerializeField] private GameObject[] selectors;
        [SerializeField] private GameObject[] groups;
        [SerializeField] private Transform buffContainer;

        [SerializeField] private PXLayout[] allyContainers;
        [SerializeField] private PXButton[] expandButtons;
        [SerializeField] private Image[] expandImage;

        [SerializeField] private TextMeshProUGUI hpTMP;
        [SerializeField] private TextMeshProUGUI weaponNameTMP;
        [SerializeField] private TextMeshProUGUI attackTMP;
        [SerializeField] private TextMeshProUGUI armorTMP;
        [SerializeField] private TextMeshProUGUI magicArmorTMP;
        [SerializeField] private TextMeshProUGUI moveSpeedTMP;
        [SerializeField] private Image damagePowerIcon;
        [SerializeField] private PXIntlText attackNameTMP;

        [SerializeField] private WeaponViewer[] weapons;
        [SerializeField] private FamiliarViewer familiarViewer;
        [SerializeField] private TalentStatusViewer passive;
        [SerializeField] private List<TalentStatusViewer> talents;
        [SerializeField] private RuneViewer[] equipped;

        /// <summary>
        /// Index of the visible tab in groups; selectors uses the same indexing.
        /// </summary>
        private int _tabIndex;

        private readonly List<AllyViewer> _allyViewers = new List<AllyViewer>();
        private readonly List<BuffViewer> _buffViewers = new List<BuffViewer>();

        /// <summary>
        /// Queried from FamiliarAPI again on every access.
        /// </summary>
        private static List<Familiar> Familiars => FamiliarAPI.Instance.Get();

        protected override IEnumerator Start()
        {
            yield return base.Start();
            for (var a = 0; a < expandButtons.Length; a++)
            {
                // Copying the loop variable gives each listener its own index, because a for-loop
                // variable is shared by every closure created in that loop.
                var buffer = a;
                expandButtons[a].pointerClick.action.AddListener(() => { AllyTypeExpanded(buffer); });
            }

            heroPortraitImage.sprite = Hero.Instance.heroCompletePortrait;
            heroNameTMP.text = CharSelectionUIController.CurrentHero.ToString();
        }

        private void OnDestroy()
        {
        }

        public override void Open()
        {
            base.Open();
            // The in-game HUD stays hidden while the screen is open and is shown again by Close.
            inGame.SetActive(false);
            FillStats();
            FillBuffs();
            InitAllies();
            InitArmory();
        }

        public override void Close()
        {
            base.Close();
            inGame.SetActive(true);
            CloseAllies();
        }

        private void FillStats()
        {
            foreach (var stat in stats)
            {
                stat.SetStatValue();
            }
        }

        private void FillBuffs()
        {
            // Previous viewers are despawned and the list is cleared before rebuilding, so each
            // opening reflects the hero's current talents.
            foreach (var viewer in _buffViewers)
            {
                LeanPool.Despawn(viewer);
            }

            _buffViewers.Clear();

            // Only non-null talents flagged showAsBuff appear. A talent whose id is already shown
            // raises that viewer's counter instead of adding another icon.
            foreach (var talent in Hero.Instance.TalentProxy.talents.Where(t => t != null && t.showAsBuff))
            {
                var buffViewer = _buffViewers.FirstOrDefault(v => v.talent.id.Equals(talent.id));
                if (buffViewer != null)
                {
                    buffViewer.counter++;
                }
                else
                {
                    var newBuff = Instantiate(buffPrefab, buffContainer);
                    newBuff.Init(talent);
                    _buffViewers.Add(newBuff);
                }
            }
        }

        private void InitAllies()
        {
            foreach (var viewer in _allyViewers)
            {
                LeanPool.Despawn(viewer);
            }

            _allyViewers.Clear();
            // Each relationship must carry an Ally component, and its type's enum value picks the
            // container, so allyContainers needs an entry for every type.
            foreach (var relationship in Hero.Instance.TalentProxy.Relationships)
            {
                var ally = relationship.GetComponent<Ally>();
                var a = Instantiate(allyViewerPrefab, allyContainers[(int)ally.type].transform);
                // The listener captures this ally, so selecting the entry fills the detail panel
                // with its stats.
                a.Button.select.action.AddListener(() => { OnAllySelected(ally); });
                a.Init(ally);
                _allyViewers.Add(a);
            }
        }

        private void CloseAllies()
        {
            foreach (var container in allyContainers)
            {
                // Sets each container's width to zero while keeping its current height.
                if (container.transform is RectTransform r && r != null)
                {
                    r.sizeDelta = new Vector2(0, r.sizeDelta.y);
                }
            }

            foreach (var t in expandImage)
            {
                t.sprite = hiddenSprite;
            }

            // The detail texts show "--" until an ally is selected on a later opening.
            hpTMP.text = attackTMP.text = armorTMP.text = magicArmorTMP.text = moveSpeedTMP.text = "--";
            damagePowerIcon.sprite = physicalPower;
        }

        private void AllyTypeExpanded(int i)
        {
            // The current sprite doubles as the open state: the hidden sprite means the container
            // is closed and is about to expand.
            var isClose = expandImage[i].sprite == hiddenSprite;
            expandImage[i].sprite = isClose ? expandedSprite : hiddenSprite;
            if (allyContainers[i].transform is RectTransform r)
            {
                var container = allyContainers[i];
                if (r != null)
                {
                    // Height animates over 0.15 seconds on unscaled time, to the layout's
                    // verticalIdeal when expanding or to zero when collapsing; the width is kept.
                    r.DOSizeDelta(new Vector2(r.sizeDelta.x, isClose ? container.verticalIdeal : 0), 0.15f)
                        .SetUpdate(true);
                }
            }
        }

        private void OnAllySelected(Ally ally)
        {
            var stats = ally.stats;
            var health = ally.health;
            weaponNameTMP.text = JALMEFEN.Language.Intl.Get(ally.weapon.id, ally.weapon.fallback);
            hpTMP.text = $"{health.Attribute.Current}/{health.Attribute.Max}";
            // Physical allies show PhysicalPower and any other damage type shows MagicPower; the
            // label key, fallback and icon below follow the same choice.
            attackTMP.text = stats.GetFloatStat(ally.damageType == JALMEFEN.Skills.HitboxType.Physical ? "PhysicalPower" : "MagicPower")
                .Current.ToString(CultureInfo.CurrentCulture);
            armorTMP.text = stats.GetFloatStat("Armor").Current.ToString(CultureInfo.CurrentCulture);
            magicArmorTMP.text = stats.GetFloatStat("MagicArmor").Current.ToString(CultureInfo.CurrentCulture);
            moveSpeedTMP.text = stats.GetFloatStat("MoveSpeed").Current.ToString(CultureInfo.CurrentCulture);
            attackNameTMP.key = ally.damageType == JALMEFEN.Skills.HitboxType.Physical
                ? "physical-power"
                : "magic-power";
            attackNameTMP.fallback = ally.damageType == JALMEFEN.Skills.HitboxType.Physical
                ? "Physical Power"
                : "Magic Power";
            damagePowerIcon.sprite = ally.damageType == JALMEFEN.Skills.HitboxType.Physical ? physicalPower : magicalPower;
        }

        private void InitArmory()
        {
            FillWeapons();
            FillTalents();
            FillRunes();
            SetFamiliar();
        }

        private void FillWeapons()
        {
            // Weapon and fusion talents are sorted by createdAt and fill the weapon slots in that
            // order; talents beyond the slot count are skipped.
            var allies = Hero.Instance.TalentProxy.talents
                .Where(t => t.talentType is TalentType.Weapon or TalentType.Fusion)
                .OrderBy(t => t.createdAt)
                .ToList();
            var i = 0;
            for (; i < allies.Count; i++)
            {
                if (i >= weapons.Length)
                {
                    continue;
                }

                weapons[i].Init(allies[i], false);
            }

            // i continues from the first loop, so only the slots after the last filled weapon are
            // cleared.
            for (; i < weapons.Length; i++)
            {
                weapons[i].Clear();
            }
        }

        private void FillTalents()
        {
            // The passive is the talent whose id matches the saved selection for the current hero
            // type; when none matches, Init receives null and clears the slot.
            passive.Init(Hero.Instance.TalentProxy.talents.FirstOrDefault(t =>
                t.id == ScarletSave.Instance.characterSelectedPassives[Hero.Instance.heroType].selectedTalentId));
            var allies = new List<Talent>();
            // Offensive selections come before defensive ones, and each is kept only if the hero
            // currently owns that talent.
            foreach (var offensiveTalent in ScarletSave.Instance.offensiveTierSelection)
            {
                var talent = Hero.Instance.TalentProxy.talents.FirstOrDefault(t => t.id == offensiveTalent);
                if (talent is not null)
                {
                    allies.Add(talent);
                }
            }

            foreach (var defensiveTalent in ScarletSave.Instance.defensiveTierSelection)
            {
                var talent = Hero.Instance.TalentProxy.talents.FirstOrDefault(t => t.id == defensiveTalent);
                if (talent is not null)
                {
                    allies.Add(talent);
                }
            }

            // Found talents fill the slots in order, and the remaining slots get null, which
            // TalentStatusViewer shows as an empty, disabled slot. Example: three found talents
            // with five slots fill slots 0 to 2 and clear slots 3 and 4.
            var i = 0;
            for (; i < allies.Count; i++)
            {
                talents[i].Init(allies[i]);
            }

            for (; i < talents.Count; i++)
            {
                talents[i].Init(null);
            }
        }

        private void FillRunes()
        {
            // Five rune slots are read from the save. An empty or null id hides that viewer;
            // otherwise the rune is looked up by id in RuneDatabase.
            for (var a = 0; a < 5; a++)
            {
                var id = ScarletSave.Instance.runeSlots[a];
                var enable = !string.IsNullOrEmpty(id);
                equipped[a].gameObject.SetActive(enable);
                if (enable)
                {
                    equipped[a].Init(RuneDatabase.Instance.runes.Find(r => r.rune.id.Equals(id)).rune);
                }
            }
        }

        private void SetFamiliar()
        {
            Familiar current = null;
            // With no FamiliarAPI or no selected id, current stays null and the viewer receives
            // null.
            if (FamiliarAPI.Instance != null)
            {
                var familiarId = FamiliarAPI.Instance.currentFamiliarSelected;
                if (!string.IsNullOrEmpty(familiarId))
                {
                    current = Familiars.FirstOrDefault(f => f.id.Equals(familiarId));
                }
            }

            familiarViewer.Init(current);
        }

        private void Decrease(UnityEngine.InputSystem.InputAction.CallbackContext callbackContext)
        {
            // Decrease and Increase step the tab index within 0 to groups.Length - 1 and do
            // nothing while the screen is inactive.
            if (_tabIndex <= 0 || !Active)
            {
                return;
            }

            SetIndex(_tabIndex - 1);
        }

        private void Increase(UnityEngine.InputSystem.InputAction.CallbackContext callbackContext)
        {
            if (_tabIndex >= groups.Length - 1 || !Active)
            {
                return;
            }

            SetIndex(_tabIndex + 1);
        }

        private void SetIndex(int index)
        {
            _tabIndex = index;
            // Every group and selector is hidden first, and then only the chosen pair is shown;
            // selectors needs at least as many entries as groups.
            for (var i = 0; i < groups.Length; i++)
            {
                groups[i].SetActive(false);
                selectors[i].SetActive(false);
            }

            groups[_tabIndex].SetActive(true);
            selectors[_tabIndex].SetActive(true);
        }
    }
}
