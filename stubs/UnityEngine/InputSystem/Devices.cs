// Stand-in for the Input System's devices and controls (InputSystem, InputDevice, Keyboard, Mouse, Gamepad, Joystick,
// ButtonControl, AxisControl, Vector2Control, InputState, MouseState). Devices exist only when the host or a test adds
// them (InputSystem.AddDevice<Mouse>() makes Mouse.current); control values are set with InputState.Change or Press/Release.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    public static class InputSystem
    {
        private static readonly List<InputDevice> Devices = new List<InputDevice>();
        private static int _nextDeviceId;
        private static bool _hooked;

        /// <summary>Raised once per frame after input has been processed.</summary>
        public static event Action onAfterUpdate;

        // Input of a frame is processed at its start: input made between frames (by the host before PlayerLoop.Step)
        // belongs to the coming frame, input made while a frame runs belongs to the next one.
        internal static int CurrentFrame => Time.frameCount;
        internal static int EventFrame { get { Hook(); return Time.frameCount + 1; } }

        public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice, new()
        {
            var device = new TDevice();
            device.Setup(name ?? typeof(TDevice).Name, ++_nextDeviceId);
            Devices.Add(device);
            device.MakeCurrent();
            Hook();
            return device;
        }

        /// <summary>Adds a device by layout name ("Mouse", "VirtualMouse", "Keyboard", "Gamepad", "Joystick").</summary>
        public static InputDevice AddDevice(string layout, string name = null, string variants = null)
        {
            switch (layout)
            {
                case "Mouse": case "VirtualMouse": return AddDevice<Mouse>(name ?? layout);
                case "Keyboard": return AddDevice<Keyboard>(name ?? layout);
                case "Gamepad": return AddDevice<Gamepad>(name ?? layout);
                case "Joystick": return AddDevice<Joystick>(name ?? layout);
                default: throw new ArgumentException($"Cannot find layout '{layout}'", nameof(layout));
            }
        }

        public static void RemoveDevice(InputDevice device)
        {
            if (device == null || !Devices.Remove(device)) return;
            device.added = false;
            device.OnRemoved();
        }

        internal static TDevice LastAdded<TDevice>() where TDevice : InputDevice => Devices.OfType<TDevice>().LastOrDefault();

        private static void Hook()
        {
            if (_hooked) return;
            _hooked = true;
            PlayerLoop.AddUpdate(Tick);
            PlayerLoop.AddReset(() => { onAfterUpdate = null; foreach (var d in Devices.ToArray()) RemoveDevice(d); });   // a new game process has no devices yet
        }

        private static void Tick()
        {
            var handlers = onAfterUpdate;
            if (handlers == null) return;
            foreach (Action h in handlers.GetInvocationList())
            {
                try { h(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public abstract class InputControl
    {
        public string name { get; internal set; }
        public virtual string displayName => name;
        public InputDevice device { get; internal set; }
        public InputControl parent { get; internal set; }
        public string path => parent == null ? "/" + name : parent.path + "/" + name;
        /// <summary>True for controls whose value is derived from others (e.g. a keyboard's anyKey).</summary>
        public bool synthetic { get; internal set; }

        public abstract object ReadValueAsObject();

        /// <summary>Actuated at least to the button press point.</summary>
        public virtual bool IsPressed() => InputAction.Actuation(ReadValueAsObject()) >= 0.5f;

        public override string ToString() => path;
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        internal TValue value;

        public TValue ReadValue() => value;
        public override object ReadValueAsObject() => value;
        internal virtual void Write(TValue newValue) => value = newValue;
    }

    public abstract class InputDevice : InputControl
    {
        private readonly List<InputControl> _controls = new List<InputControl>();

        public int deviceId { get; private set; }
        public bool added { get; internal set; }
        /// <summary>
        /// Lists only the controls made through Add; child controls such as the x and y of
        /// position, which Unity's allControls includes, do not exist here.
        /// </summary>
        public IReadOnlyList<InputControl> allControls => _controls;

        public override object ReadValueAsObject() => null;

        internal void Setup(string deviceName, int id)
        {
            name = deviceName;
            deviceId = id;
            added = true;
        }

        protected TControl Add<TControl>(string controlName, bool isSynthetic = false) where TControl : InputControl, new()
        {
            var c = new TControl { name = controlName, device = this, parent = this, synthetic = isSynthetic };
            _controls.Add(c);
            return c;
        }

        /// <summary>Copies the device's state (MouseState for a mouse).</summary>
        public void CopyState<TState>(out TState state) where TState : struct
        {
            var s = GetState();
            if (!(s is TState typed)) throw new ArgumentException($"{GetType().Name} has no state of type {typeof(TState).Name}");
            state = typed;
        }

        internal virtual object GetState() => null;
        internal virtual void ApplyState(object state) => throw new ArgumentException($"{GetType().Name} cannot take state {state?.GetType().Name}");

        /// <summary>
        /// A device becomes current here only when it is added or when MakeCurrent is called; in
        /// Unity, input arriving on a device also makes it current.
        /// </summary>
        public virtual void MakeCurrent() { }
        internal virtual void OnRemoved() { }
    }

    public class Keyboard : InputDevice
    {
        public static Keyboard current { get; private set; }

        /// <summary>
        /// Only anyKey is made here. None of Unity's per-key controls exist, such as spaceKey or
        /// the indexer by Key.
        /// </summary>
        public Keyboard() { anyKey = Add<AnyKeyControl>("anyKey", true); }

        /// <summary>Pressed while any key is down. The host presses keys through it (anyKey.Press()/Release()).</summary>
        public AnyKeyControl anyKey { get; }

        public override void MakeCurrent() => current = this;
        /// <summary>
        /// When the current device is removed, this stub falls back to the last added device of the
        /// type. Unity sets current to null instead. Mouse, Gamepad and Joystick do the same here.
        /// </summary>
        internal override void OnRemoved() { if (current == this) current = InputSystem.LastAdded<Keyboard>(); }
    }

    public class Mouse : InputDevice
    {
        public static Mouse current { get; private set; }

        public Mouse()
        {
            position = Add<Vector2Control>("position");
            delta = Add<Vector2Control>("delta");
            scroll = Add<Vector2Control>("scroll");
            leftButton = Add<ButtonControl>("leftButton");
            rightButton = Add<ButtonControl>("rightButton");
            middleButton = Add<ButtonControl>("middleButton");
        }

        public Vector2Control position { get; }
        public Vector2Control delta { get; }
        public Vector2Control scroll { get; }
        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
        public ButtonControl middleButton { get; }

        public override void MakeCurrent() => current = this;
        internal override void OnRemoved() { if (current == this) current = InputSystem.LastAdded<Mouse>(); }

        internal override object GetState()
        {
            ushort buttons = 0;
            if (leftButton.isPressed) buttons |= 1 << (int)MouseButton.Left;
            if (rightButton.isPressed) buttons |= 1 << (int)MouseButton.Right;
            if (middleButton.isPressed) buttons |= 1 << (int)MouseButton.Middle;
            return new MouseState { position = position.value, delta = delta.value, scroll = scroll.value, buttons = buttons };
        }

        internal override void ApplyState(object state)
        {
            if (!(state is MouseState s)) { base.ApplyState(state); return; }
            position.Write(s.position);
            delta.Write(s.delta);
            scroll.Write(s.scroll);
            leftButton.Write((s.buttons & (1 << (int)MouseButton.Left)) != 0 ? 1f : 0f);
            rightButton.Write((s.buttons & (1 << (int)MouseButton.Right)) != 0 ? 1f : 0f);
            middleButton.Write((s.buttons & (1 << (int)MouseButton.Middle)) != 0 ? 1f : 0f);
        }
    }

    public class Gamepad : InputDevice
    {
        public static Gamepad current { get; private set; }

        /// <summary>
        /// Only the two sticks, the four face buttons, start and select exist here. Unity's Gamepad
        /// also has a dpad, shoulder buttons, triggers and stick presses.
        /// </summary>
        public Gamepad()
        {
            leftStick = Add<Vector2Control>("leftStick");
            rightStick = Add<Vector2Control>("rightStick");
            buttonSouth = Add<ButtonControl>("buttonSouth");
            buttonEast = Add<ButtonControl>("buttonEast");
            buttonWest = Add<ButtonControl>("buttonWest");
            buttonNorth = Add<ButtonControl>("buttonNorth");
            startButton = Add<ButtonControl>("start");
            selectButton = Add<ButtonControl>("select");
        }

        public Vector2Control leftStick { get; }
        public Vector2Control rightStick { get; }
        public ButtonControl buttonSouth { get; }
        public ButtonControl buttonEast { get; }
        public ButtonControl buttonWest { get; }
        public ButtonControl buttonNorth { get; }
        public ButtonControl startButton { get; }
        public ButtonControl selectButton { get; }
        public ButtonControl aButton => buttonSouth;

        public override void MakeCurrent() => current = this;
        internal override void OnRemoved() { if (current == this) current = InputSystem.LastAdded<Gamepad>(); }
    }

    public class Joystick : InputDevice
    {
        public static Joystick current { get; private set; }

        public Joystick()
        {
            stick = Add<Vector2Control>("stick");
            trigger = Add<ButtonControl>("trigger");
        }

        public Vector2Control stick { get; }
        public ButtonControl trigger { get; }

        public override void MakeCurrent() => current = this;
        internal override void OnRemoved() { if (current == this) current = InputSystem.LastAdded<Joystick>(); }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float> { }

    public class ButtonControl : AxisControl
    {
        private int _pressedFrame = -1, _releasedFrame = -1;

        /// <summary>
        /// The press point is fixed at 0.5 here. Unity's ButtonControl takes it from the control's
        /// pressPoint or, when that is unset, from the default press point in the input settings.
        /// </summary>
        public bool isPressed => value >= 0.5f;
        public bool wasPressedThisFrame => _pressedFrame == InputSystem.CurrentFrame;
        public bool wasReleasedThisFrame => _releasedFrame == InputSystem.CurrentFrame;

        internal override void Write(float newValue)
        {
            bool was = isPressed;
            base.Write(newValue);
            if (isPressed && !was) _pressedFrame = InputSystem.EventFrame;
            if (!isPressed && was) _releasedFrame = InputSystem.EventFrame;
        }

        // Host/test helpers.
        public void Press() => Write(1f);
        public void Release() => Write(0f);
    }

    /// <summary>A keyboard's "any key": the host presses and releases it directly.</summary>
    public class AnyKeyControl : ButtonControl { }

    public class Vector2Control : InputControl<Vector2> { }
}

namespace UnityEngine.InputSystem.LowLevel
{
    /// <summary>
    /// Only three buttons exist here. Unity's MouseButton also has Forward and Back.
    /// </summary>
    public enum MouseButton { Left, Right, Middle }

    public struct MouseState
    {
        public Vector2 position;
        public Vector2 delta;
        public Vector2 scroll;
        public ushort buttons;

        public MouseState WithButton(MouseButton button, bool state = true)
        {
            int bit = 1 << (int)button;
            buttons = (ushort)(state ? buttons | bit : buttons & ~bit);
            return this;
        }
    }

    public static class InputState
    {
        /// <summary>Sets a control's value (as a device event would).</summary>
        public static void Change<TValue>(InputControl<TValue> control, TValue value) where TValue : struct
        {
            if (control == null) throw new ArgumentNullException(nameof(control));
            control.Write(value);
        }

        /// <summary>Replaces a device's whole state, e.g. a MouseState for a Mouse.</summary>
        public static void Change<TState>(InputDevice device, TState state) where TState : struct
        {
            if (device == null) throw new ArgumentNullException(nameof(device));
            device.ApplyState(state);
        }
    }
}
