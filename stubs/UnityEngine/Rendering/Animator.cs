// Stand-in for UnityEngine.Animator, AnimatorStateInfo and RuntimeAnimatorController: parameters by name/hash and a
// current state whose time advances each frame in the player loop (states are 1 s long; no graph, no transitions).
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal int m_Name, m_FullPath;
        internal float m_NormalizedTime, m_Length;
        public bool IsName(string name) { var h = Animator.StringToHash(name); return h == m_Name || h == m_FullPath; }
        public int shortNameHash => m_Name;
        public int fullPathHash => m_FullPath;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
    }

    public sealed class Animator : Behaviour
    {
        const float StateLength = 1f;
        static readonly List<Animator> ticking = new List<Animator>();
        static bool hooked;

        // Runtime state, not serialized: a cloned Animator starts fresh like in Unity.
        [System.NonSerialized] readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        [System.NonSerialized] readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        [System.NonSerialized] int stateHash, statePathHash;
        [System.NonSerialized] float stateTime;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // Unity hashes names with CRC-32.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (var b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        /// <summary>
        /// Any hash becomes a parameter here; Unity changes only parameters the controller defines
        /// and warns about others.
        /// </summary>
        public void SetBool(int id, bool value) { Track(); bools[id] = value; }
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => bools.TryGetValue(id, out var v) && v;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) { Track(); bools[id] = true; } // stays set until a transition consumes it; there are none
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) { Track(); floats[id] = value; }
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => floats.TryGetValue(id, out var v) ? v : 0f;

        /// <summary>
        /// The layer argument is ignored here, and the full path always goes under "Base Layer";
        /// Unity plays the state on the given layer.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
            statePathHash = StringToHash("Base Layer." + stateName);
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Track();
            if (stateNameHash != stateHash || !float.IsNegativeInfinity(normalizedTime)) stateTime = 0f;
            if (!float.IsNegativeInfinity(normalizedTime)) stateTime = normalizedTime * StateLength;
            // Playing by hash sets the full path hash to the short hash, so IsName with a
            // layer-qualified name then fails; Unity keeps the real path hash.
            stateHash = statePathHash = stateNameHash;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Track();
            return new AnimatorStateInfo { m_Name = stateHash, m_FullPath = statePathHash, m_Length = StateLength, m_NormalizedTime = stateTime / StateLength };
        }

        void Track()
        {
            if (!hooked)
            {
                hooked = true;
                PlayerLoop.AddUpdate(Tick);
                PlayerLoop.AddReset(ticking.Clear);
            }
            if (!ticking.Contains(this)) ticking.Add(this);
        }

        static void Tick()
        {
            ticking.RemoveAll(a => a == null);
            foreach (var a in ticking) if (a.isActiveAndEnabled) a.stateTime += Time.deltaTime;
        }
    }
}
