/*
 * Shows the button-prompt sprite that matches the active input. On a gamepad it shows Xbox art
 * when the settings' buttonStyle is 1 and PlayStation art when it is 0. With any other scheme it
 * shows the keyboard art. When no enabled sprite set fits, the prompt is made transparent. Start
 * waits until the settings controller has loaded and then applies the choice once. Update applies
 * it every frame, so the prompt follows control-scheme and setting changes.
 */
using System.Collections;
using System.Collections.Generic;
using JALMEFEN.Input;
using JALMEFEN.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace GartaRel
{
    public class ButtonGetter : MonoBehaviour
    {
        /// <summary>
        /// When true, keyboard users get no prompt at all.
        /// </summary>
        public bool onlyGamepad;
        public Image button;
        public Image hold;
        public ButtonReferences buttonReferences;

        private static bool IsGamepad
        {
            get
            {
                var currentControlScheme = PXInputManager.PlayerInput.currentControlScheme;
                // Both the "Gamepad" and the "Joystick" control schemes count as a gamepad.
                return currentControlScheme is "Gamepad" or "Joystick";
            }
        }

        IEnumerator Start()
        {
            yield return new WaitUntil(() => SettingsController.Instance != null && SettingsController.Instance.loaded);

            Set();
        }

        void Update()
        {
            Set();
        }

        void Set()
        {
            // Any other buttonStyle value with a gamepad, or a disabled sprite set, falls through
            // to the transparent branch.
            if (IsGamepad && SettingsController.Data.buttonStyle == 1 && buttonReferences.buttonXbox.enable)
            {
                button.color = Color.white;
                button.sprite = buttonReferences.buttonXbox.sprite;

                // The hold image is optional, and only its sprite is swapped.
                if (hold != null)
                {
                    hold.sprite = buttonReferences.buttonXbox.hold;
                }
            }
            else if(IsGamepad && SettingsController.Data.buttonStyle == 0 && buttonReferences.buttonPS.enable)
            {
                button.color = Color.white;
                button.sprite = buttonReferences.buttonPS.sprite;

                if (hold != null)
                {
                    hold.sprite = buttonReferences.buttonPS.hold;
                }
            }
            else if (!IsGamepad && buttonReferences.keyboardKey.enable && !onlyGamepad)
            {
                button.color = Color.white;
                button.sprite = buttonReferences.keyboardKey.sprite;

                if (hold != null)
                {
                    hold.sprite = buttonReferences.keyboardKey.hold;
                }
            }
            else
            {
                // Only the colour is cleared, so the last sprite stays assigned and reappears once
                // a branch matches again.
                button.color = Color.clear;
            }
        }
    }
}
