/*
 * Turns this object each frame to face the player's aim. With keyboard and mouse, the aim is the
 * unit vector from the object to the cursor in world space; otherwise it is the Look stick value.
 * Aim shorter than the deadzone leaves the last angle in place; otherwise PXMath converts the
 * vector to an angle, which is applied as a z rotation. Start stores the instance in the static
 * Instance field.
 */
using System;
using JALMEFEN.Input;
using JALMEFEN.Math;
using UnityEngine;
using UnityEngine.InputSystem;
using EventSystem = UnityEngine.EventSystems.EventSystem;
using Draw = Drawing.Draw;

namespace JALMEFEN.SpacialOrientation
{
    public class SpacialOrientation : MonoBehaviour
    {
        private PXSpacialOrientation _input => PXInputManager.Input;
        
        public static SpacialOrientation Instance;
        public GameObject origin;
        public bool enableDebug;
        public bool controllable;
        public bool IsMouse => PXInputManager.PlayerInput.currentControlScheme == "Keyboard&Mouse";
        public Vector2 currentThetaPoint;
        public float currentTheta = 0;
        public bool isGamepad = false;
        public float deadzone = 0.325f;

        private string scheme = "Keyboard&Mouse";
        private Camera _camera;

        void Start()
        {
            Instance = this;
            // Only the stored angle starts at 270; the transform is not rotated until the first
            // input past the deadzone.
            currentTheta = 270f;
            _camera = Camera.main;
        }

        private void OnDestroy()
        {
        }

        private void OnDisable()
        {
            // Disables the input actions obtained from PXInputManager, not only this component's
            // use of them.
            _input.Disable();
        }

        void Update()
        {
            Vector2 input;
            if (IsMouse)
            {
                var mousePosition = (Vector3) _input.Player.Mouse.ReadValue<Vector2>();
                var pos = _camera.ScreenToWorldPoint(mousePosition);
                pos -= transform.position;
                pos.z = 0;
                // A normalized cursor direction has length 1, so mouse aim passes the deadzone
                // unless the cursor sits exactly on the object.
                input = pos.normalized;
            }
            else
                input = isGamepad ? _input.Player.Look.ReadValue<Vector2>() : _input.Player.Look.ReadValue<Vector2>();

            // Example: a stick at (0.2, 0.2) has length about 0.28, under 0.325, so the angle is
            // kept.
            controllable = input.magnitude > deadzone;

            if (controllable)
            {
                SetTheta(input);
            }

            if (enableDebug)
                DrawDebug(input);
        }

        public void SetTheta(Vector2 point)
        {
            currentThetaPoint = point;
            var angle = Math.PXMath.AngleFromCoordinate(point.x, point.y);
            currentTheta = angle;
            SetAngle(angle);
        }

        public void SetAngle(float angle)
        {
            transform.eulerAngles = new Vector3(0, 0, angle);
        }
        
        private void DrawDebug(Vector2 input)
        {
            Draw.ingame.Line(origin.transform.position, origin.transform.position + new Vector3(0, 20, 0));
            Draw.ingame.Line(origin.transform.position, origin.transform.position + new Vector3(0, -20, 0));
            Draw.ingame.Line(origin.transform.position, origin.transform.position + new Vector3(20, 0, 0));
            Draw.ingame.Line(origin.transform.position, origin.transform.position + new Vector3(-20, 0, 0));
            Draw.ingame.CircleXY(origin.transform.position, 2, 0, 2 * Mathf.PI);
            var pos = origin.transform.position;
            // Cos(Acos(x)) and Sin(Asin(y)) return x and y within [-1, 1], so the dot sits at the
            // origin plus twice the input.
            Draw.ingame.SolidCircleXY(new Vector3(Mathf.Cos(Mathf.Acos(input.x)) * 2 + pos.x, Mathf.Sin(Mathf.Asin(input.y)) * 2 + pos.y), 0.2f, 0, 2 * Mathf.PI);
        }
    }
}
