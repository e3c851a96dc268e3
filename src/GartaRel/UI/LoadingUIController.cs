/*
 * Shows a loading screen that can close itself. With check set, it waits for any input and then
 * fades out and closes through the UI manager.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using JALMEFEN.UI;
using AlmeTro.UI;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using Gamepad = UnityEngine.InputSystem.Gamepad;

namespace GartaRel.UI
{
    public class LoadingUIController : UIController
    {
        [SerializeField] private bool check;
        [SerializeField] private TextMeshProUGUI loadingTMP;
        [SerializeField] private TextMeshProUGUI pressAnyTMP;
        [SerializeField] private PXButton outButton;
        [SerializeField] private bool debug = true;
        
        private Coroutine _routine;

        public override void Open()
        {
            base.Open();
            outButton.pointerClick.action.AddListener(Out);
            // The wait-for-input routine is kept so Out can stop it if the button closes the
            // screen first.
            if(check) _routine = StartCoroutine(PressAnyRoutine());
        }

        private void Out()
        {
            if (_routine != null) StopCoroutine(_routine);
            // Fades the canvas group to zero in unscaled time and closes through the UI manager
            // only once the fade completes.
            canvasGroup.DOFade(0, 0.15f).SetUpdate(true).SetEase(Ease.OutQuad).OnComplete(()=>UIManager.Instance.Close());
        }

        private IEnumerator PressAnyRoutine()
        {
            // After two real-time seconds the loading text is swapped for the press-any prompt.
            yield return new WaitForSecondsRealtime(2f);
            loadingTMP.gameObject.SetActive(false);
            pressAnyTMP.gameObject.SetActive(true);
            bool buttonPressed = false;
            while (!buttonPressed)
            {
                // Polled once per frame. Checks any keyboard key, the left mouse button, or any
                // pressed non-synthetic button on a gamepad or joystick. Each device is
                // null-checked, so a missing device simply counts as not pressed.
                buttonPressed = 
                    (Keyboard.current != null && Keyboard.current.anyKey.wasPressedThisFrame) || 
                    (Mouse.current != null && Mouse.current.leftButton.wasPressedThisFrame) ||
                    (Gamepad.current != null &&
                     Gamepad.current.allControls.Any(x =>
                         x is ButtonControl && x.IsPressed() && !x.synthetic)) ||
                    (Joystick.current != null && Joystick.current.allControls.Any(x =>
                        x is ButtonControl && x.IsPressed() && !x.synthetic));
                yield return null;
            }

            Out();
        }
    }
}
