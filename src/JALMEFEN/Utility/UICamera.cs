/*
 * Publishes the inspector-assigned camera through static UICam on Awake.
 */
using UnityEngine;

namespace JALMEFEN.Utility {
    public class UICamera : MonoBehaviour {
        public Camera uiCamera;

        public static Camera UICam;

        private void Awake() {
            UICam = uiCamera;
        }
    }
}
