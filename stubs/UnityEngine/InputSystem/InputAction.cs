// Stand-in for the Input System's actions (InputAction, InputActionMap, InputActionAsset): no real bindings here;
// the host or a test drives an action with Press/Release/SetValue/Perform, which raise started/performed/canceled
// in Unity's order and set the per-frame flags (WasPressedThisFrame...) for the frame the input belongs to.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public enum InputActionType { Value, Button, PassThrough }

    public sealed class InputAction
    {
        /// <summary>
        /// Fixed here. Unity takes the press point from the default press point in the input
        /// settings, or from a Press interaction on the binding.
        /// </summary>
        private const float PressPoint = 0.5f;

        private readonly InputActionType _type;
        private bool _enabled;
        private object _value;
        private bool _pressed;
        private int _pressedFrame = -1, _releasedFrame = -1, _performedFrame = -1;

        public InputAction(string name = null, InputActionType type = InputActionType.Value)
        {
            this.name = name;
            _type = type;
        }

        public string name { get; }
        public InputActionType type => _type;
        public InputActionMap actionMap { get; internal set; }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public bool enabled => _enabled;
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;
        public bool inProgress => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;
        public bool triggered => WasPerformedThisFrame();

        public void Enable()
        {
            if (_enabled) return;
            _enabled = true;
            phase = InputActionPhase.Waiting;
        }

        public void Disable()
        {
            if (!_enabled) return;
            if (inProgress) Raise(InputActionPhase.Canceled, canceled);
            _enabled = false;
            _value = null;
            _pressed = false;
            phase = InputActionPhase.Disabled;
        }

        public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(_enabled ? _value : null);

        public object ReadValueAsObject() => _enabled ? _value : null;

        public bool IsPressed() => _enabled && _pressed;
        public bool WasPressedThisFrame() => _enabled && _pressedFrame == InputSystem.CurrentFrame;
        public bool WasReleasedThisFrame() => _enabled && _releasedFrame == InputSystem.CurrentFrame;
        public bool WasPerformedThisFrame() => _enabled && _performedFrame == InputSystem.CurrentFrame;

        // ---- Host/test helpers: drive the action as its bound controls would ----

        /// <summary>Holds the action down (value 1): started + performed, like a button press.</summary>
        public void Press() => SetValue(1f);

        /// <summary>Lets go of the action (value 0): canceled.</summary>
        public void Release() => SetValue(0f);

        /// <summary>A full tap within one frame: press with the value (1 when null) then release.</summary>
        public void Perform(object value = null)
        {
            SetValueObject(value ?? 1f);
            if (_type != InputActionType.PassThrough) SetValueObject(null);
        }

        /// <summary>Sets the value of the action's control; actuation starts/performs, back to zero cancels.</summary>
        public void SetValue<T>(T value) => SetValueObject(value);

        private void SetValueObject(object value)
        {
            if (!_enabled) return;
            int frame = InputSystem.EventFrame;
            float actuation = Actuation(value);
            bool wasPressed = _pressed;
            _pressed = actuation >= PressPoint;
            if (_pressed && !wasPressed) _pressedFrame = frame;
            if (!_pressed && wasPressed) _releasedFrame = frame;

            if (_type == InputActionType.PassThrough)
            {
                _value = value;
                Perform(frame);
                phase = InputActionPhase.Waiting;
                return;
            }
            // A Button action counts as actuated only at the press point, so a partial actuation
            // such as 0.3 raises nothing. In Unity, a Button action already raises started on any
            // actuation above zero and performed at the press point.
            bool actuated = _type == InputActionType.Button ? _pressed : actuation > 0f;
            if (actuated)
            {
                _value = value;
                if (_type == InputActionType.Button && phase == InputActionPhase.Performed) return; // still held
                if (phase == InputActionPhase.Waiting) Raise(InputActionPhase.Started, started);
                Perform(frame);
            }
            else
            {
                _value = null;
                if (inProgress) Raise(InputActionPhase.Canceled, canceled);
                phase = InputActionPhase.Waiting;
            }
        }

        private void Perform(int frame)
        {
            _performedFrame = frame;
            Raise(InputActionPhase.Performed, performed);
        }

        private void Raise(InputActionPhase p, Action<CallbackContext> handlers)
        {
            phase = p;
            if (handlers == null) return;
            var ctx = new CallbackContext(this, p, _value);
            foreach (Action<CallbackContext> h in handlers.GetInvocationList())
            {
                try { h(ctx); }
                catch (Exception e) { Debug.LogException(e); } // Unity logs callback exceptions and goes on
            }
        }

        internal static float Actuation(object value) => value switch
        {
            null => 0f,
            float f => Math.Abs(f),
            double d => (float)Math.Abs(d),
            int i => Math.Abs(i),
            bool b => b ? 1f : 0f,
            Vector2 v => v.magnitude,
            Vector3 v => v.magnitude,
            _ => 1f,
        };

        /// <summary>
        /// This converts between value types (bool from actuation, one primitive to another,
        /// Vector3 to Vector2). Unity throws when the requested type does not match the value type
        /// of the action's control.
        /// </summary>
        internal static TValue Convert<TValue>(object value) where TValue : struct
        {
            if (value == null) return default;
            if (value is TValue t) return t;
            if (typeof(TValue) == typeof(bool)) return (TValue)(object)(Actuation(value) >= PressPoint);
            if (typeof(TValue).IsPrimitive && value is IConvertible) return (TValue)System.Convert.ChangeType(value, typeof(TValue));
            if (typeof(TValue) == typeof(Vector2) && value is Vector3 v3) return (TValue)(object)new Vector2(v3.x, v3.y);
            throw new InvalidOperationException($"Cannot read value of type '{typeof(TValue).Name}' from value of type '{value.GetType().Name}'");
        }

        public override string ToString() => actionMap != null ? $"{actionMap.name}/{name}" : name;

        /// <summary>
        /// Unlike Unity's CallbackContext, this one carries no control, time, duration or
        /// interaction. It holds only the action, the phase and the value at the moment of raising.
        /// </summary>
        public struct CallbackContext
        {
            private readonly object _value;

            internal CallbackContext(InputAction action, InputActionPhase phase, object value)
            {
                this.action = action;
                this.phase = phase;
                _value = value;
            }

            public InputAction action { get; }
            public InputActionPhase phase { get; }
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;

            public TValue ReadValue<TValue>() where TValue : struct => Convert<TValue>(_value);
            public bool ReadValueAsButton() => Actuation(_value) >= PressPoint;
        }
    }

    public sealed class InputActionMap
    {
        private readonly List<InputAction> _actions = new List<InputAction>();

        public InputActionMap(string name = null) { this.name = name; }

        public string name { get; }
        public InputActionAsset asset { get; internal set; }
        public IReadOnlyList<InputAction> actions => _actions;
        public bool enabled => _actions.Count > 0 && _actions.All(a => a.enabled);

        public InputAction this[string actionNameOrId] =>
            FindAction(actionNameOrId) ?? throw new KeyNotFoundException($"Cannot find action '{actionNameOrId}' in map '{name}'");

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value)
        {
            if (FindAction(name) != null) throw new InvalidOperationException($"Map '{this.name}' already has an action '{name}'");
            var action = new InputAction(name, type) { actionMap = this };
            _actions.Add(action);
            return action;
        }

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            // Only names are matched. Actions here have no id, so an id string, which Unity's
            // FindAction also accepts, never finds an action.
            var a = _actions.FirstOrDefault(x => string.Equals(x.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (a == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in map '{name}'");
            return a;
        }

        public void Enable() { foreach (var a in _actions) a.Enable(); }
        public void Disable() { foreach (var a in _actions) a.Disable(); }
    }

    public class InputActionAsset : ScriptableObject
    {
        private readonly List<InputActionMap> _maps = new List<InputActionMap>();

        public IReadOnlyList<InputActionMap> actionMaps => _maps;
        public bool enabled => _maps.Count > 0 && _maps.All(m => m.enabled);

        /// <summary>Reads a .inputactions JSON document: its maps and their actions (bindings are not used here).</summary>
        public static InputActionAsset FromJson(string json)
        {
            var asset = CreateInstance<InputActionAsset>();
            var root = JObject.Parse(json);
            asset.name = (string)root["name"] ?? "";
            foreach (var m in root["maps"] ?? new JArray())
            {
                var map = asset.AddActionMap((string)m["name"]);
                foreach (var a in m["actions"] ?? new JArray())
                    map.AddAction((string)a["name"], Enum.TryParse<InputActionType>((string)a["type"], true, out var t) ? t : InputActionType.Value);
            }
            return asset;
        }

        public InputActionMap AddActionMap(string name)
        {
            if (FindActionMap(name) != null) throw new InvalidOperationException($"Asset already has a map '{name}'");
            var map = new InputActionMap(name) { asset = this };
            _maps.Add(map);
            return map;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            var m = _maps.FirstOrDefault(x => string.Equals(x.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (m == null && throwIfNotFound) throw new ArgumentException($"No action map '{nameOrId}' in asset '{name}'");
            return m;
        }

        /// <summary>Finds "Map/Action", or an action by name in any map.</summary>
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction a;
            int slash = actionNameOrId?.IndexOf('/') ?? -1;
            if (slash >= 0) a = FindActionMap(actionNameOrId.Substring(0, slash))?.FindAction(actionNameOrId.Substring(slash + 1));
            else a = _maps.Select(m => m.FindAction(actionNameOrId)).FirstOrDefault(x => x != null);
            if (a == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in asset '{name}'");
            return a;
        }

        public void Enable() { foreach (var m in _maps) m.Enable(); }
        public void Disable() { foreach (var m in _maps) m.Disable(); }
    }
}
