/*
 * Top tab bar of the menu UI. On Open it marks the active tab and sets the title, and the Start
 * input opens the maps UI. In game it shows an end-run button on the "status" and "exit" screens.
 * Pressing that button closes the UI, removes the "rebirth" talent and kills the hero a moment
 * later.
 */
using System.Collections.Generic;
using JALMEFEN.Input;
using JALMEFEN.Language;
using JALMEFEN.UI;
using GartaRel.UI.Maps;
using AlmeTro.RPG;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace GartaRel.UI.Tabs
{
    public class MainTabController : TabController
    {
        /// <summary>
        /// Enables the end-run logic; when false, Update returns at once and the button listener is
        /// never added.
        /// </summary>
        [SerializeField] private bool inGame = false;
        [SerializeField] private List<Image> tabs;
        [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private PXButton endRunButton;
        [SerializeField] private Image buttonFiller;
        [SerializeField] private List<Sprite> active;
        [SerializeField] private List<Sprite> inactive;
        
        private bool _clicked;
        private float _timer;

        private void Start()
        {
            PXInputManager.Input.UI.Start.performed += StartOnPerformed;
            if (inGame)
            {
                endRunButton.pointerDown.action.AddListener(End);
            }
        }

        private void OnDestroy()
        {
            PXInputManager.Input.UI.Start.performed -= StartOnPerformed;
        }

        private void Update()
        {
            if (!inGame)return;
            // Checked every frame, since the current UI can change at any time.
            endRunButton.gameObject.SetActive(UIManager.Instance.UIIsActive && UIManager.Instance.current.ID is "status" or "exit");
        }

        private void End()
        {
            UIManager.Instance.Close(false);
            Hero.Instance.TalentProxy.RemoveTalentFromProxyLists("rebirth",0,true);
            // Delayed by 0.1 s through Invoke, which counts scaled time, so the kill comes after
            // the UI close and the talent removal.
            Invoke(nameof(Kill), 0.1f);
        }
        
        private void Kill()
        {
            Hero.Instance.Health.Kill();
        }

        private void StartOnPerformed(InputAction.CallbackContext callbackContext)
        {
            if (!Active)return;
            UIManager.Instance.Open("maps");
            // Blocked is set after Open, on the map instance that was just opened.
            MapUIController.Instance.Blocked = true;
        }
        
        public override void Open()
        {
            base.Open();
            for (int i = 0; i < tabs.Count; i++)
                tabs[i].sprite = i == Index ? active[i] : inactive[i];
            title.text = Intl.Get(Manager.current.ID, Manager.current.Fallback, true);
        }
    }
}
