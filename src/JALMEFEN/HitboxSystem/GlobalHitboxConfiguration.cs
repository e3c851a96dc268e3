/*
 * Exposes a scene object's negation layer mask through the static Instance, which points at
 * whichever copy ran Awake last.
 */
using UnityEngine;

namespace JALMEFEN.HitboxSystem {
    public class GlobalHitboxConfiguration : MonoBehaviour {

        // Singleton
        public static GlobalHitboxConfiguration Instance;

        [Header("General Settings")]
        public LayerMask negationMask;

        void Awake () {
            Instance = this;
        }

        void Update () {

        }
    }
}
