/*
 * Lets a gamepad or joystick drive an on-screen cursor by creating a virtual Mouse device and
 * feeding it positions and left clicks. SetActive creates the device and hooks Track to every
 * input-system update. Track moves the cursor from the Move action, writes the device state and
 * places the visual cursor on the canvas. A range sensor feeds Detect, which picks the nearest
 * object as target, and Update scrolls a targeted ScrollRect or moves a targeted Slider with the
 * Look action. SetInactive tears this down.
 */
using System;
using DG.Tweening;
using JALMEFEN.Input;
using JALMEFEN.Settings;
using JALMEFEN.UI.Tooltip;
using SensorToolkit;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.UI;
using UnityEngine.InputSystem.Users;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace JALMEFEN.UI
{
    public class UniversalCursor : MonoBehaviour
    {
        public static UniversalCursor Instance;

        public GameObject cursorPrefab;
        public Sprite normal;
        public Sprite hover;
        public Canvas canvas;
        public Canvas inCanvas;
        public Camera camera;
        public float acceleration;
        public GameObject _current;
        private RectTransform _currentRect;
        private Image _currentImage;
        private Image _verticalTip;
        private Image _horizontalTip;
        private GameObject _target;
        private ScrollRect _targetScrollRect;
        private Slider _targetSlider;
        public float cursorSpeed = 0.0003f;
        [Range(0, 100)] public int speedReductionSelecting = 50;
        private Mouse _cursor;

        private RangeSensor2D _sensor;
        private bool _previous;
        private bool _init;

        private void Awake()
        {
            Instance = this;

            // Without a prefab, Awake stops after setting Instance and no cursor object is
            // created.
            if (cursorPrefab == null) return;
            _current = Instantiate(cursorPrefab, canvas.transform);
            _current.SetActive(false);
            _currentRect = _current.transform as RectTransform;
            _currentImage = _current.GetComponent<Image>();
            // The prefab has to hold the vertical scroll tip as child 0 and the horizontal slider
            // tip as child 1.
            _verticalTip = _current.transform.GetChild(0).GetComponent<Image>();
            _horizontalTip = _current.transform.GetChild(1).GetComponent<Image>();
            _sensor = _current.GetComponent<RangeSensor2D>();
            // Both gaining and losing a detection rerun the nearest-target search.
            _sensor.OnDetected.AddListener(Detect);
            _sensor.OnLostDetection.AddListener(Detect);

            SetInactive();
        }

        private void Start()
        {
        }

        private void Update()
        {
            // SetActive returns at once after its first successful call, so calling it every frame
            // while UI is open does no extra work.
            if (UIManager.Instance.UIIsActive)
                switch (PXInputManager.PlayerInput.currentControlScheme)
                {
                    case "Gamepad":
                    case "Joystick":
                        SetActive();
                        break;
                }

            if (!_init) return;
            _currentImage.sprite = _sensor.DetectedObjects.Count > 0 ? hover : normal;

            // caso seja um objeto Scrollável
            if (_targetScrollRect != null)
            {
                _verticalTip.gameObject.SetActive(true);
                // For example, with scrollSensitivity 10, the stick fully up and a 0.02 s frame,
                // this adds 1 * 10/5 * 0.02 = 0.04 to the normalized scroll position.
                var input =
                    PXInputManager.Input.Player.Look.ReadValue<Vector2>() *
                    (_targetScrollRect.scrollSensitivity / 5f * Time.unscaledDeltaTime);
                _targetScrollRect.verticalNormalizedPosition += input.y;
            }
            else if (_targetSlider != null)
            {
                _horizontalTip.gameObject.SetActive(true);
                var input = PXInputManager.Input.Player.Look.ReadValue<Vector2>() * Time.unscaledDeltaTime;
                // Full tilt moves the slider across its whole range per second, so a 0..100 slider
                // at x=1 with a 0.02 s frame gains 2.
                _targetSlider.value += (_targetSlider.maxValue - _targetSlider.minValue) * input.x;
            }
            else
            {
                _verticalTip.gameObject.SetActive(false);
                _horizontalTip.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Both parameters are ignored, which lets SetActive call this with nulls. The target
        /// becomes the detected object closest to the cursor, or none.
        /// </summary>
        private void Detect(GameObject arg0, Sensor arg1)
        {
            var index = -1;
            var smallestDistance = float.MaxValue;
            for (var i = 0; i < _sensor.DetectedObjects.Count; i++)
            {
                var obj = _sensor.DetectedObjects[i];
                var d = Vector3.Distance(_current.transform.position, obj.transform.position);
                if (d >= smallestDistance) continue;
                index = _sensor.DetectedObjects.IndexOf(obj);
                smallestDistance = d;
            }

            if (index > -1)
            {
                _target = _sensor.DetectedObjects[index];
                // GetComponent gives null when the component is absent, so a target that is
                // neither scrollable nor a slider clears both fields.
                _targetScrollRect = _target.GetComponent<ScrollRect>();
                _targetSlider = _target.GetComponent<Slider>();
            }
            else
            {
                _target = null;
                _targetScrollRect = null;
                _targetSlider = null;
            }
        }

        private void OnDisable()
        {
            // Tearing down here and in OnDestroy removes the virtual device and the update hook
            // along with the component.
            SetInactive();
        }

        private void OnDestroy()
        {
            SetInactive();
        }

        public void SetActive()
        {
            switch (PXInputManager.PlayerInput.currentControlScheme)
            {
                case "Gamepad":
                case "Joystick":
                    break;
                default:
                    return;
            }

            if (_init) return;

            _current.SetActive(true);
            // Pairing adds the virtual mouse to the player's existing InputUser.
            _cursor = (Mouse)InputSystem.AddDevice("VirtualMouse");
            InputUser.PerformPairingWithDevice(_cursor, PXInputManager.PlayerInput.user);
            InputSystem.onAfterUpdate += Track;
            // Half the screen size is added, so an anchored position of (0,0) starts the device at
            // the screen centre.
            InputState.Change(_cursor.position, _currentRect.anchoredPosition + new Vector2(Screen.width, Screen.height) / 2f);
            Detect(null, null);
            _init = true;
        }

        public void SetInactive()
        {
            if (_init)
            {
                InputSystem.RemoveDevice(_cursor);
                InputSystem.onAfterUpdate -= Track;


                if (_current != null) _current.SetActive(false);
            }

            _init = false;
        }
        private void Track()
        {
            // Track stays subscribed while the cursor is initialised and turns itself off once the
            // scheme leaves Gamepad or Joystick.
            if (!_init) return;
            switch (PXInputManager.PlayerInput.currentControlScheme)
            {
                case "Gamepad":
                case "Joystick":
                    break;
                default:
                    SetInactive();
                    return;
            }

            _sensor.Pulse();

            var resolution = Screen.currentResolution;

            var speedReduction = 1f;
            // With speedReductionSelecting at 50, the cursor moves at half speed while it is over
            // a target.
            if (_target != null)
                speedReduction *= speedReductionSelecting / 100f;
            
            // The range is in pixels for overlay canvases and in world units otherwise.
            _sensor.SensorRange = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? 20f : 0.25f;
            // Speed scales with the configured resolution's pixel count, so 1920x1080 with
            // cursorSpeed 0.0003 gives about 622 pixels per second at full tilt.
            var screenSpeedMultiplier = SettingsController.Data.widthResolution * SettingsController.Data.heightResolution * cursorSpeed * speedReduction;
            var input = PXInputManager.Input.Player.Move.ReadValue<Vector2>();
            // acceleration acts as an exponent on each axis while the sign is kept, so with 2 a
            // half-tilted stick gives 0.25, for finer control near the centre.
            var delta = new Vector2(
                            Mathf.Pow(Mathf.Abs(input.x), acceleration) * Mathf.Sign(input.x), 
                            Mathf.Pow(Mathf.Abs(input.y), acceleration) * Mathf.Sign(input.y))
                        * screenSpeedMultiplier * Time.unscaledDeltaTime;
            var position = _cursor.position.ReadValue() + delta;
            position.x = Mathf.Clamp(position.x, 0, Screen.width);
            position.y = Mathf.Clamp(position.y, 0, Screen.height);
            InputState.Change(_cursor.position, position);
            InputState.Change(_cursor.delta, delta);

            if (Gamepad.current != null)
            {
                // wasPressedThisFrame is true only on the press frame, so the left button goes
                // down once and is released on a later update when it reads false.
                var isPressed = Gamepad.current.aButton.wasPressedThisFrame;
                if (_previous != isPressed)
                {
                    var state = new MouseState();
                    _cursor.CopyState(out state);
                    state.WithButton(MouseButton.Left, isPressed);

                    InputState.Change(_cursor, state);
                    _previous = isPressed;
                }
            }

            // Joystick clicks come from the Dash action, and both branches share _previous, so
            // they toggle the same button state.
            if (Joystick.current != null)
            {
                var isPressed = PXInputManager.Input.Player.Dash.WasPressedThisFrame();
                if (_previous != isPressed)
                {
                    var state = new MouseState();
                    _cursor.CopyState(out state);
                    state.WithButton(MouseButton.Left, isPressed);

                    InputState.Change(_cursor, state);
                    _previous = isPressed;
                }
            }

            // The screen position is converted into canvas-local space, with a null camera for
            // overlay canvases, to place the visual cursor.
            RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)canvas.transform, position,
                canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : camera, out var localPoints);
            _currentRect.anchoredPosition = localPoints;
        }
    }
}
