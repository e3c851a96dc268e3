/*
 * Keeps one persistent input setup: the first instance to wake creates and enables a
 * PXSpacialOrientation, stores it and its PlayerInput statically, and survives scene loads.
 */
using JALMEFEN.HitboxSystem;
using UnityEngine;
using UnityEngine.InputSystem;

namespace JALMEFEN.Input
{
    [RequireComponent(typeof(PlayerInput))]
    public class PXInputManager : MonoBehaviour
    {
        public static PXSpacialOrientation Input;
        public static PlayerInput PlayerInput;

        private void Awake()
        {
            // Later copies destroy themselves and leave the first one's statics in place.
            if (Input != null)
            {
                Destroy(gameObject);
                return;
            }

            Input = new PXSpacialOrientation();
            Input.Enable();

            PlayerInput = GetComponent<PlayerInput>();
            
            DontDestroyOnLoad(gameObject);
        }
    }
}
