// Stand-in for the Input System's PlayerInput component, InputUser (device pairing) and the UI input module.
// The control scheme is picked from the devices present ("Keyboard&Mouse", "Gamepad", "Joystick") when first asked,
// and changed by SwitchCurrentControlScheme (the host's way to "switch controller").
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Users;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        /// <summary>Scheme used when nothing was switched yet; empty means "pick from the devices present".</summary>
        public string defaultControlScheme;

        private string _scheme;
        private InputUser _user;

        public InputUser user => _user.valid ? _user : _user = InputUser.CreateUser();

        public string currentControlScheme
        {
            get
            {
                if (_scheme == null)
                {
                    _scheme = !string.IsNullOrEmpty(defaultControlScheme) ? defaultControlScheme
                        : Keyboard.current != null || Mouse.current != null ? "Keyboard&Mouse"
                        : Gamepad.current != null ? "Gamepad"
                        : Joystick.current != null ? "Joystick"
                        : null;
                }
                return _scheme;
            }
        }

        public bool SwitchCurrentControlScheme(string controlScheme, params InputDevice[] devices)
        {
            _scheme = controlScheme;
            foreach (var d in devices ?? new InputDevice[0]) InputUser.PerformPairingWithDevice(d, user);
            return true;
        }
    }
}

namespace UnityEngine.InputSystem.Users
{
    public struct InputUser
    {
        private static readonly Dictionary<uint, List<InputDevice>> Paired = new Dictionary<uint, List<InputDevice>>();
        private static uint _lastId;

        private readonly uint _id;
        private InputUser(uint id) { _id = id; }

        public uint id => _id;
        public bool valid => _id != 0 && Paired.ContainsKey(_id);

        /// <summary>The devices paired with this user that are still added to the system.</summary>
        public IReadOnlyList<InputDevice> pairedDevices =>
            Paired.TryGetValue(_id, out var list) ? list.Where(d => d.added).ToList() : new List<InputDevice>();

        internal static InputUser CreateUser()
        {
            var u = new InputUser(++_lastId);
            Paired[u._id] = new List<InputDevice>();
            return u;
        }

        /// <summary>Pairs the device with the user (a new user when the given one is not valid) and returns the user.</summary>
        public static InputUser PerformPairingWithDevice(InputDevice device, InputUser user = default)
        {
            if (!user.valid) user = CreateUser();
            var list = Paired[user._id];
            if (device != null && !list.Contains(device)) list.Add(device);
            return user;
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    /// <summary>The UI input module of the Input System; UI navigation here is driven by the UI stand-ins directly.</summary>
    public class InputSystemUIInputModule : MonoBehaviour { }
}
