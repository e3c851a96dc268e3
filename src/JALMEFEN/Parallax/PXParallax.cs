/*
 * Makes a layer trail the main camera. Each LateUpdate it takes the camera's movement since the
 * last applied frame and scales it per axis by parallaxEffectMultiplier. It then eases x and y
 * toward that target with their own SmoothDamp times. Awake records the starting local position,
 * and 0.1 seconds after Start the layer snaps to local x 0 at that height and depth.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace JALMEFEN.Parallax
{
    public class PXParallax : MonoBehaviour
    {
        public bool isTheFirstOne;

        private Vector3 startPosition;
        
        public Vector2 parallaxEffectMultiplier;
        public Vector2 smoothTime = new Vector2(.9f, .1f);

        private Transform playerTransform;
        private Vector3 lastPlayerPosition;
        private Vector3 velocity = Vector3.zero;

        private Transform cameraTransform;
        private Vector3 lastCameraPosition;

        private Vector3 startLocalPosition = Vector3.zero;
        
        private GameObject _player;

        private void Awake()
        {
            startPosition = transform.position;
            startLocalPosition = transform.localPosition;
        }

        void Start()
        {
            _player = GameObject.FindWithTag("Player");

            Invoke("IfIsTheFirstOneReset", 0.1f);

            playerTransform = Camera.main.transform;
            lastPlayerPosition = playerTransform.transform.position;
        }

        private void IfIsTheFirstOneReset()
        {
            transform.localPosition = new Vector3(0, startLocalPosition.y, startLocalPosition.z);
        }

        private void LateUpdate()
        {
            var delta = playerTransform.position - lastPlayerPosition;
            var ppos = transform.position;
            var targetPos = transform.position;

            // The target is the current x plus the scaled camera step: a camera move of 2 to the
            // right with multiplier 0.5 aims 1 unit ahead, and SmoothDamp covers only part of that
            // this frame.
            targetPos.x = Mathf.SmoothDamp(transform.position.x, ppos.x + delta.x * parallaxEffectMultiplier.x,
                ref velocity.x, smoothTime.x);

            targetPos.y = Mathf.SmoothDamp(transform.position.y, ppos.y + delta.y * parallaxEffectMultiplier.y,
                ref velocity.y, smoothTime.y);

            targetPos.z = delta.z;

            // On NaN nothing is applied and the old camera position is kept, so next frame's delta
            // also covers this frame's movement.
            if (!float.IsNaN(targetPos.x) && !float.IsNaN(targetPos.y))
            {
                transform.position = targetPos;
                lastPlayerPosition = playerTransform.position;
            }
        }
    }
}
