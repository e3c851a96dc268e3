using UnityEngine;

namespace GartaRel.Minimap
{
    /// <summary>
    /// A point of interest shown on the minimap while it is enabled (MiniMap drops disabled spots).
    /// </summary>
    public class MiniMapSpot : MonoBehaviour
    {
        public SpotPriority priority = SpotPriority.Medium;
        public float areaSize;

        private void Start() => Register();

        /// <summary>
        /// On the first activation both Start and OnEnable register, so AddSpot must tolerate the
        /// same spot twice. Start covers the case where MiniMap did not exist yet at OnEnable.
        /// </summary>
        private void OnEnable() => Register();

        private void Register()
        {
            if (MiniMap.Instance != null)
            {
                MiniMap.Instance.AddSpot(this);
            }
        }
    }
}
