/*
 * Drives the main menu screen: an intro sequence on the first open, a castle zoom into character
 * selection, return animations whenever the menu reopens, and a stream of pooled bats flying
 * across the background. Awake wires the three buttons and fetches the ColorAdjustments override
 * that the intro brightens through postExposure. The static flags _first, _jump and Restart
 * persist across scene loads, so the full intro plays once per application session and a restart
 * can skip straight to character selection. Each timed routine activates blockButtons for its
 * duration, and all tweens ignore time scale.
 */
using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using Lean.Pool;
using JALMEFEN.Audio;
using JALMEFEN.UI;
using JALMEFEN.Utility;
using Dravirel.Helpers;
using GartaRel;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Gamepad = UnityEngine.InputSystem.Gamepad;
using Keyboard = UnityEngine.InputSystem.Keyboard;

namespace GartaRel
{
    public class MenuUIController : UIController
    {
        /// <summary>
        /// Assigned in Awake, so it refers to the most recently awakened menu.
        /// </summary>
        public static MenuUIController Instance;

        [SerializeField]
        private PXButton start;

        [SerializeField]
        private PXButton settings;

        [SerializeField]
        private PXButton exit;

        [SerializeField]
        private TextMeshProUGUI version;

        [SerializeField]
        private GameObject containerFront;

        [SerializeField]
        private GameObject containerBack;

        [SerializeField]
        private Volume volume;

        [SerializeField]
        private Image bgImage;

        [SerializeField]
        private Image doorImage;

        [SerializeField]
        private RectTransform castleContainer;

        [SerializeField]
        private CanvasGroup menuFade;

        [SerializeField]
        private CanvasGroup castleFade;

        [SerializeField]
        private CanvasGroup overlayFade;

        [SerializeField]
        private GameObject blockButtons;

        [SerializeField]
        private Animator castleAnimator;

        [SerializeField]
        private Color bgStartColor;

        [SerializeField]
        private Color startColor;

        [SerializeField]
        private Color endColor;

        [SerializeField]
        private float batSpeed = 5f;

        [SerializeField]
        private float batMinimumScale = 0.5f;

        [SerializeField]
        private float batMaximumScale = 1.5f;

        [SerializeField]
        private float batWaveFrequency = 21;

        [SerializeField]
        private float batWaveAmplitude = 0.33f;

        [SerializeField]
        private float batAltitudeNoise = 0.25f;

        [SerializeField]
        private float batMaxDelay = 1f;

        [SerializeField]
        private MenuBat batPrefab;

        [SerializeField]
        private bool debugMode = false;

        /// <summary>
        /// _first is cleared on the first Open; _jump is set after the intro coroutine starts, and
        /// if it is already true that first Open skips the intro.
        /// </summary>
        private static bool _first = true;
        private static bool _jump;
        /// <summary>
        /// Read in Start: when true, character selection opens with menu music instead of this
        /// menu.
        /// </summary>
        public static bool Restart;

        /// <summary>
        /// Hashed once so the SetTrigger calls avoid string lookups.
        /// </summary>
        private static readonly int Light = Animator.StringToHash("Light");
        private static readonly int BackFlag = Animator.StringToHash("Back");

        /// <summary>
        /// Resting castle scale that NormalBackRoutine returns to; endScale below is the zoom
        /// target of StartRoutine.
        /// </summary>
        [SerializeField]
        private float startScale = 1.5f;

        [SerializeField]
        private float endScale = 35;

        private UnityEngine.Rendering.Universal.ColorAdjustments _colorAdjustments;
        private bool _musicStarted = false;
        private bool _alternative;

        private bool _anyKeyPressed;

        private void Awake()
        {
            Instance = this;

            start.pointerClick.action.AddListener(StartClick);
            settings.pointerClick.action.AddListener(SettingsClick);
            exit.pointerClick.action.AddListener(Application.Quit);
            
            // FirstRoutine writes postExposure on this component, so the volume profile needs a
            // ColorAdjustments override.
            volume.profile.TryGet(out _colorAdjustments);

            version.text = $"v{Application.version}";
        }

        /// <summary>
        /// Opening a screen goes through UIManager, so Start waits for its instance to exist first.
        /// </summary>
        protected override System.Collections.IEnumerator Start()
        {
            yield return base.Start();

            yield return new WaitUntil(() => UIManager.Instance != null);

            if (Restart)
            {
                UIManager.Instance.Open("char-selection");
                JALMEFEN.Audio.AudioManager.Play("menu-music", "music");
                // yield break leaves this menu unopened, so neither the intro nor the bats run.
                yield break;
            }
            
            UIManager.Instance.Open(id);
        }

        /// <summary>
        /// The first Open runs the intro; each later Open saves through ScarletSave and plays a
        /// return animation, using the short variant when the last exit was through Settings.
        /// </summary>
        public override void Open()
        {
            base.Open();

            if (_first)
            {
                _first = false;

                if(_jump)
                    return;
                
                StartCoroutine(FirstRoutine());
                _jump = true;
            }
            else
            {
                ScarletSave.Instance.Write(true);
                // _alternative is reset after the routine is chosen, so only the return right
                // after Settings uses the short variant.
                StartCoroutine(_alternative ? AlternativeBackRoutine() : NormalBackRoutine());
                _alternative = false;
            }
        }

        public override void Close()
        {
            base.Close();
            
            StopCoroutine(BatRoutine());
        }

        /// <summary>
        /// Fades the background to black over 1s, then sets exposure to -15 and raises it to -3
        /// over 2s while ambient sound plays, shows the overlay and waits for input, then fades the
        /// overlay, brings exposure to 0, switches to menu music, lights the castle 0.5s later and
        /// fades in the menu after another 2s.
        /// </summary>
        private IEnumerator FirstRoutine()
        {
            blockButtons.SetActive(true);

            castleFade.alpha = 0;
            menuFade.alpha = 0;
            overlayFade.alpha = 0;
            bgImage.color = endColor;

            bgImage.DOColor(Color.black, 1f).SetUpdate(true);
            yield return new WaitForSeconds(1f);
            
            StartCoroutine(BatRoutine());

            // Exposure is forced down before the castle becomes visible, so it emerges from
            // darkness.
            _colorAdjustments.postExposure.Override(-15f);
            bgImage.color = bgStartColor;
            castleFade.alpha = 1;
            
            // A local float is the tween target, and OnUpdate copies each interpolated value into
            // the volume override.
            var value = -15f;
            DOTween.To(() => value, x => value = x, -3f, 2f).OnUpdate(()=>_colorAdjustments.postExposure.Override(value)).SetUpdate(true).timeScale = 1;
            AudioManager.Play("menu-ambient", "ambient", volume: .1f);
            
            yield return new WaitForSeconds(2f);
            overlayFade.alpha = 1;
            
            var buttonPressed = false;
            // Polled once per frame: a keyboard key or left click counts only on the frame it was
            // pressed, while any non-synthetic gamepad or joystick button counts while it is held.
            while (!buttonPressed)
            {
                buttonPressed = (Keyboard.current != null && Keyboard.current.anyKey.wasPressedThisFrame) || (Mouse.current != null && Mouse.current.leftButton.wasPressedThisFrame) ||
                                (Gamepad.current != null && Gamepad.current.allControls.Any(x => x is ButtonControl && x.IsPressed() && !x.synthetic)) ||
                                (Joystick.current != null && Joystick.current.allControls.Any(x => x is ButtonControl && x.IsPressed() && !x.synthetic));


                yield return null;
            }

            overlayFade.DOFade(0f, .5f).SetUpdate(true);
            
            value = -3f;
            DOTween.To(() => value, x => value = x, 0f, .5f).OnUpdate(()=>_colorAdjustments.postExposure.Override(value)).SetUpdate(true).timeScale = 1;
            AudioManager.Play("menu-music", "music", volume: 1);
            AudioManager.Stop("menu-ambient");
            // Bats receive !_musicStarted, so those spawned before this point get true and later
            // ones get false.
            _musicStarted = true;
            yield return new WaitForSeconds(0.5f);
            castleAnimator.SetTrigger(Light);
            yield return new WaitForSeconds(2f);
            
            menuFade.DOFade(1f, 0.5f).SetEase(Ease.OutQuad).SetUpdate(true);
            yield return new WaitForSeconds(0.5f);
            
            blockButtons.SetActive(false);
            
        }

        /// <summary>
        /// Reverses StartRoutine: the door fades back to startColor, the castle shrinks to
        /// startScale over 1s, the menu fades in, and then bat spawning resumes.
        /// </summary>
        private IEnumerator NormalBackRoutine()
        {
            blockButtons.SetActive(true);

            castleAnimator.SetTrigger(BackFlag);
            
            doorImage.DOColor(startColor, 0.5f).SetEase(Ease.OutQuad).SetUpdate(true);
            yield return new WaitForSeconds(0.25f);
            
            AudioManager.Play("castle-exit", "sfx", 0f, false, .5f);
            castleContainer.DOScale(startScale,1).SetEase(Ease.OutExpo).SetUpdate(true);
            yield return new WaitForSeconds(.7f);

            menuFade.DOFade(1f, 0.25f).SetEase(Ease.OutQuad).SetUpdate(true);
            yield return new WaitForSeconds(0.25f);
            
            blockButtons.SetActive(false);
            
            StartCoroutine(BatRoutine());
        }

        /// <summary>
        /// Used after Settings, where the castle was not zoomed, so only the animator trigger and
        /// the menu fade are replayed.
        /// </summary>
        private IEnumerator AlternativeBackRoutine()
        {
            blockButtons.SetActive(true);

            menuFade.alpha = 0f;
            
            castleAnimator.SetTrigger(BackFlag);
            menuFade.DOFade(1f, 0.25f).SetEase(Ease.OutQuad).SetUpdate(true);
            yield return new WaitForSeconds(0.25f);

            blockButtons.SetActive(false);
            
            StartCoroutine(BatRoutine());
        }

        /// <summary>
        /// While Active, spawns one pooled bat after each random delay between one frame's duration
        /// and batMaxDelay, parented under the back container and given the front container's
        /// transform.
        /// </summary>
        private IEnumerator BatRoutine()
        {
            while (Active)
            {
                yield return new WaitForSeconds(PXDice.Range(Time.deltaTime, batMaxDelay));

                var obj = LeanPool.Spawn(batPrefab, containerBack.transform, false);
                obj.Init(batSpeed, batMinimumScale, batMaximumScale, batWaveFrequency, batWaveAmplitude, batAltitudeNoise,
                    containerFront.transform, !_musicStarted);
            }
        }

        /// <summary>
        /// Returns the text before the first stopAt, so "abc-def" gives "abc"; it returns empty for
        /// null or whitespace text, when stopAt is absent (IndexOf gives -1), or when stopAt is at
        /// index 0.
        /// </summary>
        private static string GetUntilOrEmpty(string text, string stopAt = "-")
        {
            if (!String.IsNullOrWhiteSpace(text))
            {
                int charLocation = text.IndexOf(stopAt, StringComparison.Ordinal);

                if (charLocation > 0)
                {
                    return text.Substring(0, charLocation);
                }
            }

            return String.Empty;
        }
        
        /// <summary>
        /// Fades the menu out, plays the enter sound after 0.125s, zooms the castle to endScale
        /// over 1s, tints the door to endColor 0.7s in, and after another 0.5s opens character
        /// selection.
        /// </summary>
        private IEnumerator StartRoutine()
        {
            blockButtons.SetActive(true);
            
            menuFade.DOFade(0f, 0.25f).SetEase(Ease.InQuad).SetUpdate(true);
            yield return new WaitForSeconds(.125f);
            
            AudioManager.Play("castle-enter", "sfx", 0f, false, .5f);
            castleContainer.DOScale(endScale,1).SetEase(Ease.InExpo).SetUpdate(true);
            
            yield return new WaitForSeconds(.7f);

            doorImage.DOColor(endColor, .5f).SetEase(Ease.InQuad).SetUpdate(true);
            yield return new WaitForSeconds(.5f);
            
            blockButtons.SetActive(false);

            UIManager.Instance.Open("char-selection");
        }

        private void StartClick()
        {
            StartCoroutine(StartRoutine());
        }

        private void SettingsClick()
        {
            UIManager.Instance.Open("options");
            // Read by the next Open, so the return from options uses AlternativeBackRoutine.
            _alternative = true;
        }
    }
}
