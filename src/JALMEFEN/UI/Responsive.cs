/*
 * MouseResponsive component with a scale value and a position buffer. Its Update runs no code.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JALMEFEN.UI
{
    public class MouseResponsive : MonoBehaviour
    {
        public float scale;
        
        private Vector3 positionBuffer;

        private bool started;

        private void Update()
        {
        }
    }
}
