/*
 * Returns its object to the Lean pool duration seconds after each enable.
 */
using UnityEngine;

namespace JALMEFEN.Utility {
    public class PXDespawner : MonoBehaviour {
        public float duration;
        
        private void OnEnable() {
            Lean.Pool.LeanPool.Despawn(gameObject, duration);
        }
    }
}
