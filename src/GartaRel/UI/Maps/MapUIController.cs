/*
 * Runs the map selection screen. It picks a map tab, lets the player choose a corruption level on
 * a slider capped at the unlocked level, previews the resulting reward and enemy scaling from
 * ScarletScale, and starts a run. Choosing a map stores it in ScarletScale and resets corruption
 * to 1. Slider moves are clamped at once but applied only 0.1 s after the last change, through a
 * delayed Set. Set writes the level into ScarletScale first and then reads its cached scales.
 * Level 11 is a special tier that hides the percentages and curses and shows the map's best record
 * instead.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using JALMEFEN.Audio;
using JALMEFEN.Input;
using JALMEFEN.UI;
using JALMEFEN.UI.Tooltip;
using JALMEFEN.Language;
using JALMEFEN.Utility;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GartaRel.UI.Maps
{
    public class MapUIController : UIController
    {
        public static MapUIController Instance;

        /// <summary>
        /// This flag is passed to ScarletScale.SetCorruptionLevel whenever the level is applied.
        /// </summary>
        [SerializeField] bool debugMode = true;
        [SerializeField] List<PXButton> mapButtons;
        [SerializeField] List<PXButton> lockButtons;
        [SerializeField] List<GameObject> mapSelectors;
        [SerializeField] List<TextMeshProUGUI> corruptionText;
        [SerializeField] List<GameObject> lockers;
        [SerializeField] GameObject curseContainer;
        [SerializeField] GameObject recordContainer;
        [SerializeField] TextMeshProUGUI recordTMP;
        [SerializeField] List<CurseViewer> curses;
        [SerializeField] GameObject mobContainer;
        [SerializeField] List<GameObject> mobs;
        [SerializeField] GameObject demoLock;
        [SerializeField] RectTransform bannerContainer;
        [SerializeField] Slider corruptionSlider;
        [SerializeField] PXButton playButton;
        [SerializeField] TextMeshProUGUI goldAmount;
        [SerializeField] TextMeshProUGUI xpAmount;
        [SerializeField] TextMeshProUGUI gemAmount;
        [SerializeField] TextMeshProUGUI enemyAmount;

        public MapList currentMap;
        /// <summary>
        /// Holds the raw slider value between a change and the delayed Set that rounds and applies
        /// it.
        /// </summary>
        float _valueBuffer;
        int _tabIndex;
        Color _normalColor;
        Color _highlightedColor;
        Color _lockedColor;
        private ScarletScale Data => ScarletScale.Instance;

        public bool Blocked { get; set; }

        private void Awake()
        {
            Instance = this;

            for (var i = 0; i < mapButtons.Count; i++)
            {
                var index = i;
                mapButtons[i].pointerClick.action.AddListener(() => OnMapClicked(index));
            }

            // The loop is bounded by mapButtons, so lockButtons needs at least as many entries.
            for (var i = 0; i < mapButtons.Count; i++)
            {
                var index = i;
                lockButtons[i].select.action.AddListener(() => CallTooltip(index, lockButtons[index].transform as RectTransform));
            }

            corruptionSlider.onValueChanged.AddListener(SliderValueChanged);
            playButton.pointerClick.action.AddListener(Play);

            ColorUtility.TryParseHtmlString("#720998", out _normalColor);
            ColorUtility.TryParseHtmlString("#C915F5", out _highlightedColor);
            ColorUtility.TryParseHtmlString("#7C4937", out _lockedColor);
            // Restores normal game speed each time this screen is created.
            Time.timeScale = 1;
        }


        protected override IEnumerator Start()
        {
            yield return base.Start();
            // Waits until both singletons exist, because OnMapClicked and CheckCorruption read
            // them.
            yield return new WaitUntil(() => ScarletSave.Instance != null && ScarletScale.Instance != null);

            // In demo mode the demo lock is shown and the corruption slider is frozen.
            if (Demo)
            {
                demoLock.SetActive(true);
                corruptionSlider.interactable = false;
            }

            OnMapClicked(0);
            CheckCorruption();
        }

        private void Update()
        {
            // Setting Blocked skips the Start-button check for exactly one frame, and the flag
            // then clears itself.
            if (Blocked)
            {
                Blocked = false;
                return;
            }
            if (Active)
            {
                if (PXInputManager.Input.UI.Start.IsPressed())
                {
                    Play();
                }
            }
        }

        public override void Open()
        {
            base.Open();
            // The save is written each time the screen opens.
            ScarletSave.Instance.Write(true);

            // Map 0 can always be picked; tabs 1 to 4 depend on unlock checks, so their order must
            // match MapList.
            mapButtons[1].interactable = ScarletScale.Instance.IsPlaguelandsUnlocked();
            mapButtons[2].interactable = ScarletScale.Instance.IsOceanUnlocked();
            mapButtons[3].interactable = ScarletScale.Instance.IsScarletBridgeUnlocked();
            mapButtons[4].interactable = ScarletScale.Instance.IsGartaRelUnlocked();
        }

        void CallTooltip(int index, RectTransform rt)
        {
            TooltipManager.Instance.Open("map", rt);
            TooltipManager.Instance.SendData(index);
        }

        void CheckCorruption()
        {
            foreach (var locker in lockers)
            {
                locker.SetActive(true);
            }

            var corruptionLevel = Data.unlockedCorruptionLevel;
            // Unlocked levels open their lockers from the start of the list; with level 3
            // unlocked, lockers 0 to 2 are hidden and the rest stay shown.
            for (var i = 0; i < corruptionLevel; i++)
                lockers[i].SetActive(false);

            // Corruption drops back to 1 here, which means on every map change.
            corruptionSlider.value = 1;
            _valueBuffer = 1;
            Set();
        }

        public void Play()
        {
            AudioManager.Stop("menu-music");
            StartCoroutine(PlayRoutine());
        }

        IEnumerator PlayRoutine()
        {
            UIManager.Instance.Open("loading");
            // Uses a realtime wait so the loading screen shows for a second even with timeScale at
            // zero.
            yield return new WaitForSecondsRealtime(1f);
            SceneManager.LoadSceneAsync("Heroes", LoadSceneMode.Single);
            SceneManager.LoadScene("Selective UIs", LoadSceneMode.Additive);
        }

        void SliderValueChanged(float value)
        {
            _valueBuffer = value;
            var corruptionLevel = Data.unlockedCorruptionLevel;
            // Clamps immediately between 1 and the unlocked level so the handle cannot rest on a
            // locked level.
            corruptionSlider.value = Mathf.Clamp(_valueBuffer, 1, corruptionLevel);

            gameObject.SetActive(true);
            // Cancelling before re-invoking means only the last change within 0.1 s is applied;
            // dragging across three values quickly runs Set once.
            CancelInvoke(nameof(Set));
            Invoke(nameof(Set), .1f);
        }

        void Set()
        {
            var corruptionLevel = Data.unlockedCorruptionLevel;
            // Rounds the clamped raw value. For example, 2.6 with 5 unlocked gives 3, and 7.2 with
            // 5 unlocked gives 5.
            var rounded = Mathf.RoundToInt(Mathf.Clamp(_valueBuffer, 1, corruptionLevel));
            corruptionSlider.value = rounded;
            Data.SetCorruptionLevel(rounded, debugMode);

            // Level 11 shows "??". Other levels use the "0.#" format, so a scale of 12.5 shows
            // "+12.5%" and 12 shows "+12%".
            xpAmount.text = rounded == 11 ? "??" : "+" + Data.CachedXPScale.ToString("0.#", CultureInfo.CurrentCulture) + "%";
            goldAmount.text = rounded == 11 ? "??" : "+" + Data.CachedGoldScale.ToString("0.#", CultureInfo.CurrentCulture) + "%";
            gemAmount.text = rounded == 11 ? "??" : "+" + Data.CachedNightshardScale.ToString("0.#", CultureInfo.CurrentCulture) + "%";
            enemyAmount.text = rounded == 11 ? "??" : "+" + Intl.Get("enemy-power", "Enemy Power") + " " + Data.Common.CachedDamageScale.ToString("0.#", CultureInfo.CurrentCulture) + "%";

            // Curses are previewed only on these two maps, and mob previews only on the others.
            var isBridgeOrTower = ScarletScale.CurrentMapId == "scarletbridge" || ScarletScale.CurrentMapId == "gartarel1";
            curseContainer.SetActive(rounded < 11 && isBridgeOrTower);
            // The record panel appears only at level 11 and only when the map's record is not
            // negative.
            recordContainer.SetActive(rounded >= 11 && ScarletScale.Instance.currentMap.record >= 0);
            recordTMP.text = ScarletScale.Instance.currentMap.record.SecondsToClockString();

            foreach (var curseViewer in curses)
            {
                // scarletbridge uses its own curse set; every other map, gartarel1 included, uses
                // the gartaRel set.
                curseViewer.gameObject.SetActive(rounded < 11 && ScarletScale.Instance
                                                     .GetCurse(ScarletScale.CurrentMapId == "scarletbridge"
                                                         ? ScarletScale.Instance.scarletBridge
                                                         : ScarletScale.Instance.gartaRel, rounded)
                                                     .Contains(curseViewer.curseId));
            }

            mobContainer.SetActive(rounded > 1 && rounded < 11 && !isBridgeOrTower);
            for (var i = 0; i < mobs.Count; i++)
            {
                // Mob i appears once the level reaches i + 2, so level 4 shows mobs 0 to 2.
                mobs[i].SetActive(i <= rounded - 2 && !isBridgeOrTower);
            }


            int i2;
            // Unlocked levels use the normal colour and the current one is highlighted; levels
            // past the unlocked count use the locked colour. currentCorruptionLevel is compared as
            // 1-based.
            for (i2 = 0; i2 < corruptionLevel; i2++)
                corruptionText[i2].color = Data.currentCorruptionLevel == i2 + 1 ? _highlightedColor : _normalColor;
            for (; i2 < corruptionText.Count; i2++)
                corruptionText[i2].color = _lockedColor;
        }

        void OnMapClicked(int index)
        {
            _tabIndex = index;
            // The tab index is cast to MapList, and the enum name is what SetCurrentMap receives.
            currentMap = (MapList)index;
            ScarletScale.Instance.SetCurrentMap(currentMap.ToString());
            CheckCorruption();
            // Slides the banner 776 units per tab over 0.15 s, so tab 2 moves it to -1552.
            bannerContainer.DOAnchorPosX(index * -776, .15f);


            foreach (var mapSelector in mapSelectors)
            {
                mapSelector.SetActive(false);
            }

            mapSelectors[index].SetActive(true);
        }
        
        public override void Next()
        {
            // Stops at the last tab and does not skip past a map that is not interactable.
            if (_tabIndex == mapButtons.Count - 1) return;
            if (!mapButtons[_tabIndex + 1].interactable) return;
            _tabIndex++;
            
            AudioManager.Play("switch-tab", "ui");
            OnMapClicked(_tabIndex);
        }
        
        public override void Previous()
        {
            // This mirrors Next toward tab 0.
            if (_tabIndex == 0) return;
            if (!mapButtons[_tabIndex - 1].interactable) return;
            _tabIndex--;
            
            AudioManager.Play("switch-tab", "ui");
            OnMapClicked(_tabIndex);
        }
    }
}
