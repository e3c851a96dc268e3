/*
 * Runs the settings menu: it loads the saved settings, ties every control to a handler and writes
 * each change back to disk. Awake loads SettingsData from the user's Documents folder, or falls
 * back to defaults. It then subscribes each control and calls its handler once with the saved
 * value, so the controls, the engine and the file all agree. The audio sliders are set up the same
 * way, but only after the base Start coroutine finishes. Most handlers apply and save at once.
 * Resolution and refresh rate are only buffered and marked as edited, and ApplyOnClick applies and
 * saves them. Tabs can be changed with the normal next and previous inputs or, when altTab is set,
 * with separate actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JALMEFEN.Audio;
using JALMEFEN.Input;
using JALMEFEN.UI;
using GartaRel;
using com.ootii.Messages;
using Dravirel.UI.Structures;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace JALMEFEN.Settings
{
    public class SettingsController : UIController
    {
        public static SettingsController Instance;
        /// <summary>
        /// Static and shared. SettingsData.Save can swap it for a fresh default object if writing
        /// fails.
        /// </summary>
        public static SettingsData Data;
        public bool demo;
        /// <summary>
        /// One entry per distinct width and height, each holding every refresh rate reported for
        /// that size. The resolution setter's option index is an index into this list.
        /// </summary>
        private List<ResolutionOption> _resolutions = new List<ResolutionOption>();
        /// <summary>
        /// When true, base Next and Previous keep their normal navigation, and the Next2 and
        /// Previous2 actions switch tabs instead.
        /// </summary>
        public bool altTab;
        public AudioMixer mixer;
        public List<Texture2D> cursors;
        public List<Sprite> aimCursors;
        public ButtonReferences altNext;
        public ButtonReferences altPrevious;
        public GameObject inGame;


        // referencias
        public PXButton apply;

        // Aba Settings
        public PXSetter autoAimSetter;
        public PXSetter autoAttackSetter;
        public PXSetter fontStyleSetter;
        public PXSetter buttonStyleSetter;
        public PXSetter screenShakeSetter;
        public PXSetter damageMeterSetter;
        public PXSetter showHealingSetter;
        public PXSetter autoLevelSetter;
        public PXSetter enemyOverlaySetter;
        public PXSetter mouseCursorSetter;
        public PXSetter aimCursorSetter;
        public Image cursorExample;
        public Slider cursorSense;

        // Aba Graphics
        public PXSetter displayModeSetter;
        public PXSetter resolutionSetter;
        public PXSetter refreshRateSetter;
        public PXSetter vsyncSetter;
        public Slider bloomAmount;

        // Aba Sound
        public Slider master;
        public Slider soundEffects;
        public Slider music;
        public Slider ui;
        public Slider ambient;
        
        // Aba Language
        public PXSetter languageSetter;
        
        // Tab List
        public List<PXButton> tabList;

        /// <summary>
        /// These three buffers hold the chosen resolution and refresh rate until ApplyOnClick
        /// passes them to Screen.SetResolution.
        /// </summary>
        private int _bufferHeight;
        private int _bufferWidth;
        private int _bufferRefreshRate;
        /// <summary>
        /// Set by the resolution and refresh-rate handlers. Update uses it to show the apply
        /// button.
        /// </summary>
        private bool _editing;
        private int _tabIndex;
        public ButtonGetter nextGetter;
        public ButtonGetter previousGetter;
        /// <summary>
        /// Becomes true only if every control was wired without an exception.
        /// </summary>
        [HideInInspector] public bool loaded;

        void Awake()
        {
            Instance = this;
            try
            {
                var path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments).Replace("\\", "/");
                path += "/My Games/GartaRel/";
                // A missing, unreadable or malformed file throws, and the catch below then starts
                // from default settings.
                Data = ES3.Load<SettingsData>("Settings", path + "/Settings.json", new ES3Settings(ES3.EncryptionType.None, ES3.CompressionType.None));
            }
            catch (Exception e)
            {
                Data = new SettingsData();
            }

            // All wiring shares one try block, so one failure skips every later registration and
            // leaves loaded false.
            try
            {
                apply.pointerClick.action.AddListener(ApplyOnClick);
                autoAimSetter.OnValueChanged += AutoAimSetterOnValueChanged;
                // Every handler is subscribed first and then called once with the stored value.
                // This pushes the saved setting into the control and the engine, and each such
                // call also saves.
                AutoAimSetterOnValueChanged(Data.autoAim);

                autoAttackSetter.OnValueChanged += AutoAttackSetterOnValueChanged;
                AutoAttackSetterOnValueChanged(Data.autoAttack);

                fontStyleSetter.OnValueChanged += FontStyleSetterOnValueChanged;
                FontStyleSetterOnValueChanged(Data.fontStyle);

                buttonStyleSetter.OnValueChanged += ButtonStyleSetterOnValueChanged;
                ButtonStyleSetterOnValueChanged(Data.buttonStyle);

                screenShakeSetter.OnValueChanged += ScreenShakeSetterOnValueChanged;
                ScreenShakeSetterOnValueChanged(Data.screenShake);

                damageMeterSetter.OnValueChanged += DamageMeterSetterOnValueChanged;
                DamageMeterSetterOnValueChanged(Data.damageMeter);

                showHealingSetter.OnValueChanged += ShowHealingSetterOnValueChanged;
                ShowHealingSetterOnValueChanged(Data.showHealing);

                enemyOverlaySetter.OnValueChanged += EnemyOverlaySetterOnValueChanged;
                EnemyOverlaySetterOnValueChanged(Data.enemyOverlay);

                mouseCursorSetter.OnValueChanged += MouseCursorSetterOnValueChanged;
                MouseCursorSetterOnValueChanged(Data.mouseCursor);

                autoLevelSetter.OnValueChanged += AutoLevelSetterOnValueChanged;
                AutoLevelSetterOnValueChanged(Data.autoLevel);

                aimCursorSetter.OnValueChanged += AimCursorSetterOnValueChanged;
                AimCursorSetterOnValueChanged(Data.aimCursor);

                cursorSense.onValueChanged.AddListener(CursorSenseOnValueChanged);
                CursorSenseOnValueChanged(Data.cursorSensitivity);

                displayModeSetter.OnValueChanged += DisplayModeSetterOnValueChanged;
                DisplayModeSetterOnValueChanged(Data.displayMode);

                // InitResolution must fill the resolution options before the handlers below are
                // subscribed. It calls those handlers directly to select the saved entries.
                InitResolution();
                resolutionSetter.OnValueChanged += ResolutionSetterOnValueChanged;
                refreshRateSetter.OnValueChanged += RefreshRateSetterOnValueChanged;

                vsyncSetter.OnValueChanged += VsyncSetterOnValueChanged;
                VsyncSetterOnValueChanged(Data.vSyncMode);

                bloomAmount.onValueChanged.AddListener(BloomAmountOnValueChanged);
                BloomAmountOnValueChanged(Data.bloomAmount);

                languageSetter.OnValueChanged += LanguageSetterOnValueChanged;
                // The file stores a language code, so it is turned into the setter's index first.
                // An unknown code gives 0, which is English.
                LanguageSetterOnValueChanged(LanguageById(Data.language));

                // Fim da Configuração das opções

                // altTab
                if (altTab)
                {
                    // These extra actions switch tabs while Next and Previous fall through to base
                    // navigation.
                    PXInputManager.Input.UI.Previous2.performed += _ => { PreviousTab(); };
                    PXInputManager.Input.UI.Next2.performed += _ => { NextTab(); };
                    nextGetter.buttonReferences = altNext;
                    previousGetter.buttonReferences = altPrevious;
                }

                foreach (var button in tabList)
                {
                    // A click on a tab, whether from the mouse or from NextTab and PreviousTab,
                    // syncs _tabIndex to that tab's position in tabList.
                    button.pointerClick.action.AddListener(() =>
                    {
                        _tabIndex = tabList.IndexOf(button);
                        AudioManager.Play("switch-tab");
                    });
                }

                loaded = true;
            }
            catch (Exception e)
            {
                // If wiring fails partway, the UI text is forced to English and the exception is
                // logged.
                SetLanguageToEnglishIfErrorOnLoad();
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// The audio sliders are wired only after the base Start coroutine completes, which is
        /// later than the other controls set up in Awake.
        /// </summary>
        protected override IEnumerator Start()
        {
            yield return base.Start();
            master.onValueChanged.AddListener(MasterOnValueChanged);
            // Each volume handler also sets the mixer and saves, so calling it here restores the
            // saved volume.
            MasterOnValueChanged(Data.masterVolume);
            soundEffects.onValueChanged.AddListener(SoundEffectsOnValueChanged);
            SoundEffectsOnValueChanged(Data.soundEffectVolume);
            music.onValueChanged.AddListener(MusicOnValueChanged);
            MusicOnValueChanged(Data.musicVolume);
            ui.onValueChanged.AddListener(UIOnValueChanged);
            UIOnValueChanged(Data.uiVolume);
            ambient.onValueChanged.AddListener(AmbientOnValueChanged);
            AmbientOnValueChanged(Data.ambientVolume);
        }

        private void Update()
        {
            // The apply button is visible exactly while a buffered resolution or refresh-rate
            // change is pending.
            apply.gameObject.SetActive(_editing);
            if (PXInputManager.Input.Player.Aimmode.WasPerformedThisFrame())
            {
                var currScheme = PXInputManager.PlayerInput.currentControlScheme;
                // The auto-aim toggle key is ignored under the Gamepad and Joystick control
                // schemes.
                if (currScheme == "Gamepad" || currScheme == "Joystick") return;
                // Flips the flag between 1 and 0, saves it, and then broadcasts the new state as a
                // bool.
                AutoAimSetterOnValueChanged(Data.autoAim == 1 ? 0 : 1);
                MessageDispatcher.SendMessage(gameObject, "AutoAimToogle", Data.autoAim == 1);
            }
        }

        public override void Close()
        {
            base.Close();
            // Reopening the menu starts tab tracking from the first tab again.
            _tabIndex = 0;
            if (inGame != null)
            {
                inGame.SetActive(true);
            }
        }

        public override void Open()
        {
            base.Open();
            if (inGame != null)
            {
                inGame.SetActive(false);
            }
        }


        public override void Next()
        {
            // Without altTab, the regular next input switches tabs. With altTab, it keeps base
            // behaviour and Next2 switches tabs.
            if (!altTab)
            {
                NextTab();
            }
            else
            {
                base.Next();

            }
        }

        public void NextTab()
        {
            // Stops at the last tab without wrapping and does nothing while the menu is inactive.
            // For example, with 4 tabs and _tabIndex 3, it returns at once.
            if (_tabIndex >= tabList.Count - 1 || !Active) return;
            _tabIndex++;
            // Invoking the tab's click action switches the visible tab and runs the Awake
            // listener, which sets _tabIndex from IndexOf to the same value.
            tabList[_tabIndex].pointerClick.action.Invoke();
            AudioManager.Play("switch-tab");
        }

        public override void Previous()
        {
            if (!altTab)
            {
                PreviousTab();
            }
            else
            {
                base.Previous();

            }
        }

        public void PreviousTab()
        {
            // Stops at the first tab without wrapping, just like NextTab stops at the last.
            if (_tabIndex <= 0 || !Active) return;
            _tabIndex--;
            tabList[_tabIndex].pointerClick.action.Invoke();
            AudioManager.Play("switch-tab");
        }

        private void InitResolution()
        {
            // Starts at 0 by 0, so the first listed resolution always opens a new group.
            var bufferRes = new Resolution();
            ResolutionOption res = null;
            // Walks the list backwards and merges neighbouring entries of equal size. For example,
            // 1920x1080@144, 1920x1080@60, 1280x720@60 gives two options: 1920x1080 with [144, 60]
            // and 1280x720 with [60]. Equal sizes are only merged when they sit next to each
            // other.
            foreach (var resolution in Screen.resolutions.Reverse())
            {
                if (bufferRes.height != resolution.height || bufferRes.width != resolution.width)
                {
                    if (res != null)
                    {
                        _resolutions.Add(res);
                    }

                    res = new ResolutionOption(resolution);
                    res.RefreshRates.Add(resolution.refreshRate);
                    bufferRes.width = resolution.width;
                    bufferRes.height = resolution.height;
                }
                else
                {
                    // Same size as the group being built, so only its refresh rate is added.
                    res.RefreshRates.Add(resolution.refreshRate);
                }
            }

            // The loop adds a group only when the next size begins, so the final group is added
            // here. If the screen reports no resolutions, nothing is added.
            if (res != null)
            {
                _resolutions.Add(res);
            }

            // Option values are list indices, and labels have the form "1920 x 1080". The saved
            // size is later found by matching this exact text.
            var setterOptions = _resolutions.Select((t, i) => new SetterOption(i, false, t.Resolution.width.ToString() + " x " + t.Resolution.height.ToString())).ToList();

            resolutionSetter.AddOptions(setterOptions);

            var curr = Screen.currentResolution;
            // A zero width, height or refresh rate means not yet chosen and falls back to the
            // monitor's current mode.
            Data.widthResolution = Data.widthResolution != 0 ? Data.widthResolution : curr.width;
            Data.heightResolution = Data.heightResolution != 0 ? Data.heightResolution : curr.height;

            Data.refreshRate = Data.refreshRate != 0 ? Data.refreshRate : curr.refreshRate;
            // Applies the saved mode at start-up. displayMode is cast straight to FullScreenMode,
            // so the default of 0 means exclusive full screen.
            Screen.SetResolution(Data.widthResolution, Data.heightResolution, (FullScreenMode)Data.displayMode, Data.refreshRate);

            // If no option matches the saved size, the first option is selected instead.
            var index = setterOptions.FindIndex(s => s.text.Equals(Data.widthResolution.ToString() + " x " + Data.heightResolution.ToString()));
            if (index == -1)
            {
                index = 0;
            }

            // Overwrites the Data size with the chosen option's size and reloads the refresh-rate
            // options, setting the buffer to the first rate.
            ResolutionSetterOnValueChanged(index);

            // Must come after the resolution call, so the saved rate replaces the first-rate
            // default that ReloadRefreshRates just set.
            RefreshRateSetterOnValueChanged(Data.refreshRate);

            // The two calls above set _editing to true, so it is reset here. Otherwise the apply
            // button would show on first open.
            _editing = false;
            Data.Save();
        }

        void ApplyOnClick()
        {
            // Uses the buffered size and rate with the current display mode, then saves. The Data
            // fields were already updated by the setter handlers.
            Screen.SetResolution(_bufferWidth, _bufferHeight, Screen.fullScreenMode, _bufferRefreshRate);
            _editing = false;

            Data.Save();
        }

        public void LanguageSetterOnValueChanged(int value)
        {
            // The index order here must match LanguageById. For example, 7 gives "ko", and
            // LanguageById("ko") gives 7 again.
            var lang = "en";
            switch (value)
            {
                case 1:
                    lang = "pt";
                    languageSetter.SetValue(1); 
                    break;
                case 2:
                    lang = "es";
                    languageSetter.SetValue(2); 
                    break;
                case 3:
                    lang = "de";
                    languageSetter.SetValue(3); 
                    break;
                case 4:
                    lang = "fr";
                    languageSetter.SetValue(4); 
                    break;
                case 5:
                    lang = "it";
                    languageSetter.SetValue(5); 
                    break;
                case 6:
                    lang = "ja";
                    languageSetter.SetValue(6); 
                    break;
                case 7:
                    lang = "ko";
                    languageSetter.SetValue(7); 
                    break;
                case 8:
                    lang = "zh-CN";
                    languageSetter.SetValue(8); 
                    break;
                case 9:
                    lang = "uk";
                    languageSetter.SetValue(9); 
                    break;
                case 10:
                    lang = "ru";
                    languageSetter.SetValue(10); 
                    break;
                default:
                    lang = "en";
                    languageSetter.SetValue(0); 
                    break;
            }

            // Switches the UI language first and then stores the code, not the index, in the
            // settings file.
            Language.Intl.Set(lang);
            Data.language = lang;
            Data.Save();
        }
        void SetLanguageToEnglishIfErrorOnLoad()
        {
            Language.Intl.Set("en");
        }

        /// <summary>
        /// Turns a stored language code into the setter index. Any code not listed, including null,
        /// gives 0, which is English.
        /// </summary>
        public int LanguageById(string langId)
        {
            switch (langId)
            {
                case "pt" : 
                    return 1; 
                case "es" : 
                    return 2; 
                case "de" : 
                    return 3; 
                case "fr" : 
                    return 4; 
                case "it" : 
                    return 5; 
                case "ja" : 
                    return 6; 
                case "ko" : 
                    return 7; 
                case "zh-CN" : 
                    return 8; 
                case "uk" : 
                    return 9; 
                case "ru" : 
                    return 10; 
                default :
                    return 0; 
            }
            
        }

        private void AmbientOnValueChanged(float value)
        {
            // Turns the linear slider value into decibels for the mixer. 1 gives 0 dB, 0.5 gives
            // about -6 dB and 0.1 gives -20 dB.
            mixer.SetFloat("AmbientVolume", Mathf.Log10(value) * 20);
            // Setting the slider here keeps it in sync when the handler is called from code with a
            // saved value rather than by the user.
            ambient.value = value;
            Data.ambientVolume = value;
            Data.Save();
        }

        private void UIOnValueChanged(float value)
        {
            mixer.SetFloat("UIVolume", Mathf.Log10(value) * 20);
            ui.value = value;
            Data.uiVolume = value;
            Data.Save();
        }

        private void MusicOnValueChanged(float value)
        {
            mixer.SetFloat("MusicVolume", Mathf.Log10(value) * 20);
            music.value = value;
            Data.musicVolume = value;
            Data.Save();
        }

        private void MasterOnValueChanged(float value)
        {
            mixer.SetFloat("MasterVolume", Mathf.Log10(value) * 20);
            master.value = value;
            Data.masterVolume = value;
            Data.Save();
        }

        private void SoundEffectsOnValueChanged(float value)
        {
            mixer.SetFloat("SfxVolume", Mathf.Log10(value) * 20);
            soundEffects.value = value;
            Data.soundEffectVolume = value;
            Data.Save();
        }

        private void VsyncSetterOnValueChanged(int value)
        {
            // Unity's vSyncCount: 0 turns sync off, 1 syncs every vertical blank and 2 every
            // second one.
            QualitySettings.vSyncCount = value;
            vsyncSetter.SetValue(value);
            Data.vSyncMode = value;
            Data.Save();
        }

        private void BloomAmountOnValueChanged(float value)
        {
            // Only stores the amount and syncs the slider. No rendering setting is changed in this
            // method.
            bloomAmount.value = value;
            Data.bloomAmount = value;
            Data.Save();
        }

        private void RefreshRateSetterOnValueChanged(int value)
        {
            // The refresh-rate options use the rate itself as their value, so value is in Hz, not
            // an index.
            _bufferRefreshRate = value;
            refreshRateSetter.SetValue(value);
            Data.refreshRate = value;
            _editing = true;
        }

        private void ResolutionSetterOnValueChanged(int value)
        {
            // value is an index into _resolutions and must be within its range.
            _bufferHeight = _resolutions[value].Resolution.height;
            _bufferWidth = _resolutions[value].Resolution.width;
            resolutionSetter.SetValue(value);
            Data.heightResolution = _bufferHeight;
            Data.widthResolution = _bufferWidth;
            // Replaces the refresh-rate options with the rates of the new resolution.
            ReloadRefreshRates(_resolutions[value]);
            _editing = true;
        }

        private void ReloadRefreshRates(ResolutionOption res)
        {
            // Each option carries its rate in Hz as its value, for example 144 labelled "144 Hz".
            var options = res.RefreshRates.Select(rate => new SetterOption(rate, false, rate.ToString() + " Hz")).ToList();
            refreshRateSetter.AddOptions(options);
            // Defaults the buffer to the first listed rate. InitResolution overrides this with the
            // saved rate afterwards.
            _bufferRefreshRate = options[0].value;
        }

        private void DisplayModeSetterOnValueChanged(int value)
        {
            // The int is cast straight to FullScreenMode, so setter values must follow that enum's
            // order. Unlike resolution, this takes effect at once.
            Screen.fullScreenMode = (FullScreenMode)value;
            displayModeSetter.SetValue(value);
            Data.displayMode = value;
            Data.Save();
        }

        private void CursorSenseOnValueChanged(float value)
        {
            // Takes effect at once on the shared cursor instance, which must exist when Awake
            // runs.
            UniversalCursor.Instance.cursorSpeed = value;
            cursorSense.value = value;
            Data.cursorSensitivity = value;
            Data.Save();
        }

        private void ScreenShakeSetterOnValueChanged(int value)
        {
            screenShakeSetter.SetValue(value);
            Data.screenShake = value;
            Data.Save();
        }

        private void DamageMeterSetterOnValueChanged(int value)
        {
            damageMeterSetter.SetValue(value);
            Data.damageMeter = value;
            Data.Save();
        }

        private void ShowHealingSetterOnValueChanged(int value)
        {
            showHealingSetter.SetValue(value);
            Data.showHealing = value;
            Data.Save();
        }

        private void EnemyOverlaySetterOnValueChanged(int value)
        {
            enemyOverlaySetter.SetValue(value);
            Data.enemyOverlay = value;
            Data.Save();
        }

        private void AutoLevelSetterOnValueChanged(int value)
        {
            autoLevelSetter.SetValue(value);
            Data.autoLevel = value;
            Data.Save();
        }
        
        private void MouseCursorSetterOnValueChanged(int value)
        {
            mouseCursorSetter.SetValue(value);
            Data.mouseCursor = value;
            // value indexes the cursors list, and the hotspot is the texture's top-left corner.
            Cursor.SetCursor(cursors[value], Vector2.zero, CursorMode.Auto);
            Data.Save();
        }
        private void AimCursorSetterOnValueChanged(int value)
        {
            aimCursorSetter.SetValue(value);
            Data.aimCursor = value;
            // value indexes aimCursors, and only the preview image changes here.
            cursorExample.sprite = aimCursors[value];
            Data.Save();
        }
        
        public event Action FontStyleChanged;
        public void FontStyleSetterOnValueChanged(int value)
        {
            fontStyleSetter.SetValue(value);
            Data.fontStyle = value;
            Data.Save();
            // Raised after saving, so listeners already read the new Data.fontStyle.
            FontStyleChanged?.Invoke();
        }
        private void ButtonStyleSetterOnValueChanged(int value)
        {
            buttonStyleSetter.SetValue(value);
            Data.buttonStyle = value;
            Data.Save();
        }
        private void AutoAttackSetterOnValueChanged(int value)
        {
            autoAttackSetter.SetValue(value);
            Data.autoAttack = value;
            Data.Save();
        }
        public void AutoAimSetterOnValueChanged(int value)
        {
            autoAimSetter.SetValue(value);
            Data.autoAim = value;
            Data.Save();
        }
    }

    [Serializable]
    public class SettingsData
    {
        /// <summary>
        /// The on/off options are stored as 1 or 0, with 1 as the default for these.
        /// </summary>
        public int autoAim = 1;
        public int autoAttack = 1;
        public int fontStyle = 1;
        public int buttonStyle = 1;
        public int screenShake = 1;
        public int damageMeter = 1;
        public int showHealing = 1;
        public int autoLevel = 1;
        public int fontStyleSetted = 0;
        public int enemyOverlay = 0;
        public int mouseCursor = 0;
        public int aimCursor = 0;
        public int displayMode = 0;
        /// <summary>
        /// A zero size or refresh rate tells InitResolution to use the monitor's current mode.
        /// </summary>
        public int heightResolution = 0;
        public int widthResolution = 0;
        public int refreshRate = 0;
        /// <summary>
        /// Passed unchanged to the cursor speed by CursorSenseOnValueChanged.
        /// </summary>
        public float cursorSensitivity = 0.0005f;
        public int vSyncMode = 1;
        public float bloomAmount = 10f;
        public float masterVolume = 1f;
        public float soundEffectVolume = 1f;
        public float musicVolume = 0.8f;
        public float uiVolume = 0.6f;
        public float ambientVolume = 1f;
        public int languageSetted = 0;
        public string language = "en";
        /// <summary>
        /// Writes the whole object as JSON under the key "Settings" in the user's Documents folder,
        /// with no encryption or compression.
        /// </summary>
        public void Save()
        {
            var path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments).Replace("\\", "/");
            path += "/My Games/GartaRel/Settings.json";
            try
            {
                ES3.Save<SettingsData>("Settings", this, path, new ES3Settings(ES3.EncryptionType.None, ES3.CompressionType.None));
            }
            catch (Exception e)
            {
                try
                {
                    // After a failed write, the file is deleted, and a failure to delete is only
                    // logged.
                    ES3.DeleteFile(path);
                }
                catch (Exception e2)
                {
                    Debug.LogError(e2);
                }

                // Replaces the shared settings with defaults, so later reads through
                // SettingsController.Data see default values and not the ones that failed to save.
                SettingsController.Data = new SettingsData();
                Debug.LogError(e);
            }
        }
    }
}
