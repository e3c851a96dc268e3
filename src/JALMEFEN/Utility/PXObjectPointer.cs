/*
 * Spawns screen pointers under a parent object; Instance is set in Awake, so AddFollow callers
 * must run after this component wakes.
 */
using UnityEngine;
namespace JALMEFEN.Utility {
    public class PXObjectPointer : MonoBehaviour {
        public static PXObjectPointer Instance;
        public GameObject parent;
        public PXObjectViewer pointerPrefab;

        private void Awake() {
            Instance = this;
        }

        public GameObject AddFollow(Sprite cursor, Sprite icon, Transform target, Renderer renderer) {
            // Each call makes a new viewer, which destroys itself once its target is gone or
            // inactive.
            PXObjectViewer viewer = Instantiate(pointerPrefab, parent.transform);
            viewer.Init(cursor, icon, target, renderer);
            return viewer.gameObject;
        }
    }
}
