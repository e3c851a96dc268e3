/*
 * Drives the character selection screen. For the current hero it fills the weapon, ultimate,
 * passive and glyph panels from CharacterDatabase, restores the saved passive and glyph choices
 * from ScarletSave, and lets the player buy talent levels with three currencies. Set is the single
 * redraw path: selecting a passive or glyph, buying a level and switching hero each write to the
 * save first and then call Set. Inside Set the order matters, because InitPassive stores the
 * chosen passive before InitGlyph looks up glyph choices keyed by that passive's id. Hero tabs
 * change through a HeroViewer click or the Previous2/Next2 input actions.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JALMEFEN.UI;
using TalvoNo;
using GartaRel.Talents;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Talent = TalvoNo.Talent;
using JALMEFEN.Audio;
using JALMEFEN.Input;

namespace GartaRel.UI.Controllers
{
    public class CharSelectionUIController : UIController
    {
        public static CharSelectionUIController Instance;

        [SerializeField] Image heroIcon;
        [SerializeField] Image weaponIcon;
        [SerializeField] TextMeshProUGUI weaponName;
        [SerializeField] TextMeshProUGUI weaponType;
        [SerializeField] Image weaponDamageType;
        [SerializeField] TextMeshProUGUI weaponDescription;
        [SerializeField] TextMeshProUGUI ultimateName;
        [SerializeField] TextMeshProUGUI ultimateDescription;
        [SerializeField] TextMeshProUGUI ultimateCost;
        [SerializeField] TextMeshProUGUI passiveName;
        [SerializeField] TextMeshProUGUI passiveDescription;
        [SerializeField] TextMeshProUGUI passiveCost;
        [SerializeField] TextMeshProUGUI glyphName;
        [SerializeField] TextMeshProUGUI glyphDescription;
        [SerializeField] TextMeshProUGUI glyphCost;
        [SerializeField] PassiveViewer ultimate;
        [SerializeField] List<PassiveViewer> passives;
        [SerializeField] List<GlyphViewer> glyphs;
        [SerializeField] List<HeroViewer> heroViewers;
        [SerializeField] List<GameObject> heroSelector;
        [SerializeField] List<Sprite> heroIcons;
        [SerializeField] Sprite physicTypeBg;
        [SerializeField] Sprite magicTypeBg;

        int _tabIndex;

        public static Heroes CurrentHero;
        private static CharacterDatabase Database => CharacterDatabase.Instance;
        /// <summary>
        /// These are read through ScarletSave.Instance on every access, so they follow the save's
        /// current dictionaries.
        /// </summary>
        private static Dictionary<Heroes, CharacterSelectedTalent> PassiveDictionary => ScarletSave.Instance.characterSelectedPassives;
        private static Dictionary<string, string> GlyphDictionary => ScarletSave.Instance.selectedGlyphs;

        private void Awake()
        {
            Instance = this;
            // Awake resets the hero to Vylat, so a newly created controller starts on that hero
            // whatever value the static field held before.
            CurrentHero = Heroes.Vylat;

            ultimate.OnSelect += UltimateSelected;
            ultimate.OnActionOne += LevelUpUltimate;

            foreach (var glyph in glyphs)
            {
                glyph.OnClick += GlyphClicked;
                glyph.OnSelect += GlyphSelected;
                glyph.OnActionOne += LevelUpGlyph;
            }

            foreach (var passive in passives)
            {
                passive.OnClick += PassiveClicked;
                passive.OnSelect += PassiveSelected;
                passive.OnActionOne += LevelUpPassive;
            }

            for (var i = 0; i < heroViewers.Count; i++)
            {
                // The index is copied into a local so that each lambda captures its own tab number
                // instead of the loop variable.
                var buffer = i;
                heroViewers[i].OnClicked += () => SetIndex(buffer);
            }

            // These handlers sit on the shared input asset, and OnDestroy removes them so the
            // actions stop calling into a destroyed controller.
            PXInputManager.Input.UI.Previous2.performed += Decrease;
            PXInputManager.Input.UI.Next2.performed += Increase;
        }

        protected override void OnDestroy()
        {
            PXInputManager.Input.UI.Previous2.performed -= Decrease;
            PXInputManager.Input.UI.Next2.performed -= Increase;
            base.OnDestroy();
        }

        public override void Open()
        {
            base.Open();

            Set(CurrentHero);
        }

        public void Set(Heroes hero)
        {
            CurrentHero = hero;

            // The Heroes value is used directly as an index, so heroIcons and heroSelector must be
            // ordered to match the enum.
            heroIcon.sprite = heroIcons[(int)hero];

            foreach (var selector in heroSelector)
            {
                selector.SetActive(false);
            }

            heroSelector[(int)hero].SetActive(true);

            var weapon = Database.SearchWeapon(hero);
            weaponIcon.sprite = weapon.icon;
            weaponName.text = weapon.TalentName;
            weaponType.text = weapon.TalentSubType();
            weaponDamageType.sprite = weapon.TalentHitType() == JALMEFEN.Skills.HitboxType.Physical
                ? physicTypeBg
                : magicTypeBg;
            weaponDescription.text = weapon.ToString();

            InitUltimate();
            InitPassive();
        }

        void InitUltimate()
        {
            var data = Database.SearchUltimate(CurrentHero);
            ultimate.Init(data);
            ultimate.SetSelected(true);
            UltimateSelected(data);

            // The ultimate's state is registered with the save each time the panels are rebuilt.
            ScarletSave.Instance.RegisterTalent(data.GetState(), false, true);
        }

        void InitPassive()
        {
            var data = Database.SearchPassives(CurrentHero);

            // i is carried into the second loop, so viewers past the hero's passives are cleared
            // with Init(null). This needs passives to have at least as many entries as the
            // database returns.
            int i;
            for (i = 0; i < data.Count; i++)
            {
                passives[i].Init(data[i].talent);
            }

            for (; i < passives.Count; i++)
            {
                passives[i].Init(null);
            }

            PassiveViewer pView = null;
            if (PassiveDictionary.TryGetValue(CurrentHero, out var state))
            {
                pView = passives.FirstOrDefault(passiveViewer => passiveViewer.talent != null && passiveViewer.talent.id.Equals(state.selectedTalentId));
            }

            if (pView == null)
            {
                pView = passives[0];
            }

            pView.SetSelected(true);
            PassiveSelected(pView.talent);
            // Saving the selection here guarantees that PassiveDictionary has an entry for
            // CurrentHero before InitGlyph and GlyphClicked index into it.
            ScarletSave.Instance.SetSelectedCharacterPassive(CurrentHero, pView.talent.id, true);

            InitGlyph(pView.talent);
        }

        void InitGlyph(Talent talent)
        {
            var data = Database.SearchGlyphs(CurrentHero, talent);

            int i;
            for (i = 0; i < data.Count; i++)
            {
                glyphs[i].Init(data[i]);
            }

            for (; i < glyphs.Count; i++)
            {
                glyphs[i].Init(null);
            }

            GlyphViewer gView = null;
            // Glyph choices are stored per passive talent id, so each passive keeps its own chosen
            // glyph.
            if (GlyphDictionary.TryGetValue(talent.id, out var state))
            {
                gView = glyphs.FirstOrDefault(gv => gv.talent != null && gv.talent.id.Equals(state));
            }

            if (gView == null)
            {
                gView = glyphs[0];
            }

            gView.SetSelected(true);
            GlyphSelected(gView.talent);
            ScarletSave.Instance.SetSelectedCharacterGlyph(PassiveDictionary[CurrentHero].selectedTalentId, gView.talent.id, true);
        }

        void UltimateSelected(Talent talent)
        {
            ultimateName.text = talent.TalentName;
            ultimateDescription.text = talent.ToString();
            // Talents stop at level 4; at that level the cost shows "--" in place of the next
            // price.
            ultimateCost.text = talent.talentLevel < 4 ? Database.UltimatePrice(talent.talentLevel).ToString(CultureInfo.CurrentCulture) : "--";
        }

        void LevelUpUltimate(Talent talent)
        {
            // Ultimates are paid in bloodgem, passives in gold and glyphs in nightshard. The save
            // field is passed by ref, so LevelUpTalent deducts straight from the save.
            LevelUpTalent(talent, (int)Database.UltimatePrice(talent.talentLevel), ref ScarletSave.Instance.bloodgem);
        }

        void PassiveSelected(Talent talent)
        {
            passiveName.text = talent.TalentName;
            passiveDescription.text = talent.ToString();
            passiveCost.text = talent.talentLevel < 4 ? Database.PassivePrice(talent.talentLevel).ToString(CultureInfo.CurrentCulture) : "--";
        }

        void PassiveClicked(Talent talent)
        {
            ScarletSave.Instance.SetSelectedCharacterPassive(CurrentHero, talent.id);
            // The whole screen is redrawn so the glyph list follows the newly chosen passive.
            Set(CurrentHero);
        }

        void LevelUpPassive(Talent talent)
        {
            LevelUpTalent(talent, (int)Database.PassivePrice(talent.talentLevel), ref ScarletSave.Instance.gold);
        }

        void GlyphSelected(Talent talent)
        {
            glyphName.text = talent.TalentName;
            // Glyphs show the description for their current level and not the text from ToString.
            glyphDescription.text = talent.GetDescription(talent.talentLevel);
            glyphCost.text = talent.talentLevel < 4 ? Database.GlyphPrice(talent.talentLevel).ToString(CultureInfo.CurrentCulture) : "--";
        }

        void GlyphClicked(Talent talent)
        {
            ScarletSave.Instance.SetSelectedCharacterGlyph(PassiveDictionary[CurrentHero].selectedTalentId, talent.id);
            Set(CurrentHero);
        }

        void LevelUpGlyph(Talent talent)
        {
            LevelUpTalent(talent, (int)Database.GlyphPrice(talent.talentLevel), ref ScarletSave.Instance.nightshard);
        }

        void LevelUpTalent(Talent talent, int price, ref int coin)
        {
            // Refuses when funds are short or the talent is maxed. For example, 300 coin against a
            // price of 500 plays the error sound and changes nothing.
            if (coin < price || talent.talentLevel >= 4)
            {
                AudioManager.Play("error", "ui");
                return;
            }

            // The level rises before the sound is picked, so going from 3 to 4 plays the
            // max-upgrade sound.
            talent.talentLevel++;
            coin -= price;
            AudioManager.Play(talent.talentLevel == 4 ? "talent-upgrade-max" : "talent-upgrade", "ui");

            // After the state is saved, Set rebuilds the panels so the shown cost moves to the
            // next level's price.
            ScarletSave.Instance.RegisterTalent(talent.GetState(), false, true);

            Set(CurrentHero);
        }


        private void Decrease(InputAction.CallbackContext callbackContext)
        {
            // Stops at the first tab, while the screen is inactive, or when the left neighbour is
            // not interactable; a locked neighbour is not skipped over.
            if (_tabIndex <= 0 || !Active) return;
            if (!heroViewers[_tabIndex - 1].button.interactable) return;
            SetIndex(_tabIndex - 1);
        }

        private void Increase(InputAction.CallbackContext callbackContext)
        {
            // This mirrors Decrease for the right neighbour and the last tab.
            if (_tabIndex >= heroViewers.Count - 1 || !Active) return;
            if (!heroViewers[_tabIndex + 1].button.interactable) return;
            SetIndex(_tabIndex + 1);
        }

        void SetIndex(int index)
        {
            _tabIndex = index;
            // _tabIndex is the viewer's position in the list, and the hero comes from that
            // viewer's hero field, so the two orders can differ.
            Set(heroViewers[index].hero);
            AudioManager.Play("switch-tab", "ui");
        }
    }
}
