/*
 * Caches its RectTransform in RT on Awake so PXLayout can position it.
 */
using UnityEngine;

namespace JALMEFEN.UI.Layout
{
    [ExecuteAlways]
    public class PXLayoutElement : MonoBehaviour
    {
        public RectTransform RT { get; private set; }

        private void Awake()
        {
            RT = transform as RectTransform;
        }
    }
}
