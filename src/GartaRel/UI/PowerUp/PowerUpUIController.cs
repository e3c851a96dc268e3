/*
 * Shop screen where nightshard buys levels for racial talents and their glyphs, and gold buys stat
 * perks, all stored in ScarletSave. Awake publishes the serialized curves through static fields
 * and subscribes to every racial and glyph viewer. Start and Open call Reload, which selects the
 * racial for the current hero and redraws the viewers. RacialSelected sets _currentRacial, which
 * ReloadGlyphs reads to fill the glyph slots and to make sure a glyph is stored as selected.
 * Racial and glyph level-ups go through LevelUpTalent, which caps talents at level 4 and charges a
 * price read from a curve at the current level.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JALMEFEN.Audio;
using JALMEFEN.UI;
using TalvoNo;
using GartaRel.Talents;
using GartaRel.UI.Controllers;
using AlmeTro.RPG;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;


namespace GartaRel.UI.PowerUp
{
    public class PowerUpUIController : UIController
    {
        public static PowerUpUIController Instance;
        /// <summary>
        /// These curves map a talent's current level to its nightshard price; statPrices maps the
        /// stat level owned before a purchase to its gold price.
        /// </summary>
        public AnimationCurve racialPrices;
        public AnimationCurve glyphPrice;
        public Talent firstLoad;
        public AnimationCurve statPrices;
        public AnimationCurve hp;
        public AnimationCurve hpRegen;
        public AnimationCurve armor;
        public AnimationCurve magicArmor;
        public AnimationCurve moveSpeed;
        [FormerlySerializedAs("attack")] public AnimationCurve physicalPower;
        public AnimationCurve magicPower;
        public AnimationCurve attackSpeed;
        public AnimationCurve criticalChance;
        public AnimationCurve criticalDamage;
        public AnimationCurve cooldownReduction;
        public AnimationCurve gatheringRange;
        public AnimationCurve luck;
        public AnimationCurve greed;
        public GameObject demoLock;
        public TextMeshProUGUI racialName;
        public TextMeshProUGUI racialDescription;
        public TextMeshProUGUI racialPrice;
        public List<GameObject> worksWith;
        public List<RacialViewer> racials;
        public List<GlyphViewer> glyphs;
        public TextMeshProUGUI glyphName;
        public TextMeshProUGUI glyphDescription;
        public TextMeshProUGUI glyphCost;
        
        /// <summary>
        /// Static copies are set in Awake so code without a controller reference can read the
        /// curves; they stay null until Awake runs.
        /// </summary>
        public static AnimationCurve HP;
        public static AnimationCurve HPRegen;
        public static AnimationCurve Armor;
        public static AnimationCurve MagicArmor;
        public static AnimationCurve MoveSpeed;
        public static AnimationCurve PhysicalPower;
        public static AnimationCurve MagicPower;
        public static AnimationCurve AttackSpeed;
        public static AnimationCurve CriticalChance;
        public static AnimationCurve CriticalDamage;
        public static AnimationCurve CooldownReduction;
        public static AnimationCurve GatheringRange;
        public static AnimationCurve Luck;
        public static AnimationCurve Greed;
        
        private static Dictionary<Heroes, CharacterSelectedTalent> PassiveDictionary => ScarletSave.Instance.characterSelectedPassives;
        private static Dictionary<string, string> GlyphDictionary => ScarletSave.Instance.selectedGlyphs;
        /// <summary>
        /// Racial whose glyphs are shown; it is set only in RacialSelected.
        /// </summary>
        private RacialViewer _currentRacial;
        
        private void Awake()
        {
            Instance = this;
            HP = hp;
            HPRegen = hpRegen;
            Armor = armor;
            MagicArmor = magicArmor;
            MoveSpeed = moveSpeed;
            PhysicalPower = physicalPower;
            MagicPower = magicPower;
            AttackSpeed = attackSpeed;
            CriticalChance = criticalChance;
            CriticalDamage = criticalDamage;
            CooldownReduction = cooldownReduction;
            GatheringRange = gatheringRange;
            Luck = luck;
            Greed = greed;
            
            foreach (GlyphViewer glyphViewer in glyphs)
            {
                glyphViewer.OnClick += GlyphClicked;
                glyphViewer.OnSelect += GlyphSelected;
                glyphViewer.OnActionOne += GlyphLevelUp;
            }

            foreach (RacialViewer racialViewer in racials)
            {
                racialViewer.OnSelect += RacialSelected;
                racialViewer.OnActionOne += RacialLevelUp;
            }
        }

        protected override IEnumerator Start()
        {
            yield return base.Start();
            // Demo builds only turn on demoLock here; RacialViewer separately skips wiring its
            // buttons in demo.
            if (Demo)
            {
                demoLock.SetActive(true);
            }
            Reload();
        }

        public override void Open()
        {
            base.Open();
            Reload();
        }

        public void Reload()
        {
            // Picks the first racial whose works list includes
            // CharSelectionUIController.CurrentHero.
            RacialSelected(racials.FirstOrDefault(r=>r.works.Contains(CharSelectionUIController.CurrentHero)));
            
            foreach (RacialViewer viewer in racials)
            {
                viewer.Init();
            }
            ReloadGlyphs();
        }

        private void ReloadGlyphs()
        {
            bool selected = false;
            // Glyph slot i shows the racial's glyph i, so glyphs needs at least as many entries as
            // the racial has glyphs.
            for (int i = 0; i < _currentRacial.glyphs.Count; i++)
            {
                glyphs[i].Init(_currentRacial.glyphs[i]);
                // The stored selection is keyed by the racial talent id and holds one glyph talent
                // id.
                if (!ScarletSave.Instance.selectedGlyphs.TryGetValue(_currentRacial.talent.id, out string id0))
                    continue;
                if (id0 != glyphs[i].talent.id) continue;
                selected = true;
                glyphs[i].SetSelected(true);
            }
            
            // When no stored glyph matched, the first glyph slot is saved as the selection, so a
            // shown racial ends up with one.
            if(!selected)
                ScarletSave.Instance.SetSelectedCharacterGlyph(_currentRacial.talent.id, glyphs[0].talent.id, true);
        }
        
        public void StatClickBehaviour(TOSRpg.ExistingStats stat, int level)
        {
            // The price is read at level - 1, the level owned before this purchase, so buying
            // level 1 costs statPrices.Evaluate(0). Gold is not checked here; StatUpgradeViewer
            // checks it before calling.
            ScarletSave.Instance.gold -= (int)statPrices.Evaluate(level - 1);
            ScarletSave.Instance.PersistPerk(stat, level, true);
            // Level 5 is the stat cap that StatUpgradeViewer enforces.
            AudioManager.Play(level == 5 ? "talent-upgrade-max" : "talent-upgrade");
        }

        private void LevelUpTalent(Talent talent, int price)
        {
            // A purchase is rejected with the error sound when nightshard is short or the talent
            // already sits at the level 4 cap.
            if (ScarletSave.Instance.nightshard < price || talent.talentLevel >= 4)
            {
                AudioManager.Play("error");
                return;
            }

            talent.talentLevel++;
            ScarletSave.Instance.nightshard -= price;
            // Going from level 3 to 4, for example, plays the max-level sound.
            AudioManager.Play(talent.talentLevel == 4 ? "talent-upgrade-max" : "talent-upgrade");
            ScarletSave.Instance.RegisterTalent(talent.GetState(), false, true, true);
        }

        private void GlyphLevelUp(Talent talent)
        {
            // The price is read before LevelUpTalent increments the level, so it matches the
            // current level. The panel and slots are refreshed whether or not the purchase went
            // through.
            LevelUpTalent(talent, (int)glyphPrice.Evaluate(talent.talentLevel));
            GlyphSelected(talent);
            ReloadGlyphs();
        }

        private void GlyphSelected(Talent talent)
        {
            glyphName.text = talent.TalentName;
            glyphDescription.text = talent.ToString();
            // Shows "---" once the glyph reaches the level 4 cap.
            glyphCost.text = talent.talentLevel == 4 ? "---" : ((int)glyphPrice.Evaluate(talent.talentLevel)).ToString();
        }
        private void GlyphClicked(Talent talent)
        {
            // Persists the clicked glyph as the racial's selection before redrawing the slots.
            ScarletSave.Instance.SetSelectedCharacterGlyph(_currentRacial.talent.id, talent.id, true);
            ReloadGlyphs();
            GlyphSelected(talent);
        }

        private void RacialLevelUp(RacialViewer viewer)
        {
            LevelUpTalent(viewer.talent, (int) racialPrices.Evaluate(viewer.talent.talentLevel));
            // Re-reads the level from the save so the viewer's sprite matches the purchase.
            viewer.Init();
            RacialSelected(viewer);
        }
        
        private void RacialSelected(RacialViewer viewer)
        {
            Talent t = viewer.talent;
            List<Heroes> works = viewer.works;
            _currentRacial = viewer;
            foreach (GameObject g in worksWith)
                g.SetActive(false);
            // worksWith is indexed by the Heroes enum value, so its order must follow the enum.
            foreach (var hero in works)
                worksWith[(int) hero].SetActive(true);
            ReloadGlyphs();
            // After a racial change the detail panel shows the first glyph slot, not necessarily
            // the stored selection.
            GlyphSelected(glyphs[0].talent);
            racialName.text = t.TalentName;
            racialDescription.text = t.ToString();
            // Formatted with "0.#", so 12.5 stays "12.5" and 12 shows "12"; level 4 shows "--".
            racialPrice.text = t.talentLevel == 4 ? "--" : racialPrices.Evaluate(t.talentLevel).ToString("0.#");

        }
    }
}
