/*
 * Pause-style exit menu with three choices (resume, back to the main menu, quit to desktop) that
 * can be cycled with two UI input actions or picked by selecting a button. Start subscribes the
 * input actions and button listeners. SetIndex keeps the highlighted sprites, the switch sound and
 * the sliding text panel in step with _tabIndex. OnDestroy removes the input subscriptions.
 * Opening the menu hides the inGame object and closing it shows it again.
 */
using System.Collections;
using DG.Tweening;
using JALMEFEN.Audio;
using JALMEFEN.Input;
using JALMEFEN.UI;
using GartaRel.UI.Controllers;
using AlmeTro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GartaRel.UI.Menu
{
    public class ExitUIController : UIController
    {
        /// <summary>
        /// Both sprite arrays are indexed by button position 0 to 2, the same positions as buttons
        /// and buttonImages.
        /// </summary>
        public Sprite[] activeButtonSprites;
        public Sprite[] inactiveButtonSprites;
        [SerializeField] private GameObject inGame;
        public PXButton resume;
        public PXButton exitMenu;
        public PXButton exitDesktop;
        public RectTransform textRect;
        public PXButton[] buttons;
        public Image[] buttonImages;

        /// <summary>
        /// Highlighted choice, kept between 0 and 2 by Decrease and Increase.
        /// </summary>
        private int _tabIndex;

        protected override IEnumerator Start()
        {
            yield return base.Start();
            // These input actions belong to the shared input manager and outlive this object,
            // which is why OnDestroy unsubscribes both handlers.
            PXInputManager.Input.UI.Previous2.performed += Decrease;
            PXInputManager.Input.UI.Next2.performed += Increase;
            for (int i = 0; i < 3; i++)
            {
                // Copy of the loop variable, because a for-loop counter is shared by all
                // iterations; without it each lambda would see 3.
                int buffer = i;
                buttons[i].select.action.AddListener(() => SetIndex(buffer));
            }
            resume.pointerClick.action.AddListener(ResumeClicked);   
            exitMenu.pointerClick.action.AddListener(ExitMenuClicked);   
            exitDesktop.pointerClick.action.AddListener(ExitDesktopClicked);   
        }

        public override void Close()
        {
            base.Close();
            inGame.SetActive(true);
        }

        public override void Open()
        {
            base.Open();
            inGame.SetActive(false);
        }

        private void Decrease(InputAction.CallbackContext callbackContext)
        {
            // Ignored while this menu is not Active, even though the handler stays subscribed.
            if (_tabIndex > 0 && Active) 
                SetIndex(_tabIndex - 1);
        }
        
        private void Increase(InputAction.CallbackContext callbackContext)
        {
            if (_tabIndex < 2 && Active) 
                SetIndex(_tabIndex + 1);
        }
        
        private void SetIndex(int index)
        {
            _tabIndex = index;
            for (int i = 0; i < 3; i++)
            {
                buttonImages[i].sprite = _tabIndex == i ? activeButtonSprites[i] : inactiveButtonSprites[i];
            }
            AudioManager.Play("switch-tab");
            // Slides the text 350 units left per step, so index 2 gives x = -700. SetUpdate(true)
            // runs the 0.15 s tween on unscaled time, so it still moves when Time.timeScale is 0.
            textRect.DOAnchorPosX(-350 * _tabIndex, .15f).SetUpdate(true);
            
        }
        private void ExitDesktopClicked()
        {
            Application.Quit();
        }
        private void ExitMenuClicked()
        {
            // Saves only when both singletons exist, then sets MenuUIController.Restart before the
            // scene load replaces this scene.
            if(ScarletSave.Instance != null && GameManager.Instance != null)
                GameManager.Instance.SaveStuff();
            MenuUIController.Restart = true;
            SceneManager.LoadScene("Main Menu");
        }
        private void ResumeClicked()
        {
            UIManager.Instance.Close();
        }
        private void OnDestroy()
        {
            PXInputManager.Input.UI.Previous2.performed -= Decrease;
            PXInputManager.Input.UI.Next2.performed -= Increase;
        }
    }
}
