using UnityEngine;

namespace GartaRel
{
    /// <summary>
    /// Keeps the one vendor of the map (spawned by a vendor Spawnables), whether its shop is open and its discount.
    /// </summary>
    public class VendorManager : MonoBehaviour
    {
        public static VendorManager Instance;

        [Tooltip("Discount on the vendor's prices, in %")]
        public float totalDeal;
        [HideInInspector] public bool vendorOpen;

        private GameObject _vendor;

        /// <summary>
        /// False when no vendor is set or its object is inactive.
        /// </summary>
        public bool HasVendor => _vendor != null && _vendor.activeInHierarchy;

        private void Awake()
        {
            // The last Awake takes the static slot.
            Instance = this;
        }

        public void SetVendor(GameObject vendor, Spawnables spawner)
        {
            _vendor = vendor;
        }

        /// <summary>
        /// Drops the vendor and marks its shop closed.
        /// </summary>
        public void UnloadVendor()
        {
            _vendor = null;
            vendorOpen = false;
        }
    }
}
