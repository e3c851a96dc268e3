/*
 * Keeps at most one UIController open, plus its TabController. Update sends Next, Previous and
 * Back input to the open UI, and otherwise Escape opens "status". Open looks a UI up by ID, closes
 * the previous one, freezes the game and raises OnOpenUI, then opens the matching tab. Close
 * undoes this: it closes the UI, unfreezes, clears the selection, raises OnCloseUI and closes the
 * tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlmeTro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace JALMEFEN.UI
{
    public class UIManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so the last UIManager to wake becomes Instance.
        /// </summary>
        public static UIManager Instance;

        public event Action OnOpenUI;
        public event Action OnCloseUI;
        
        public List<UIController> uis;
        public List<TabController> tabs;
        
        public UIController current;
        public TabController currentTab;
        
        public bool UIIsActive => current != null;
        
        private void Awake()
        {
            Instance = this;
        }
        
        private void Update()
        {
            if (UIIsActive)
            {
                // The else-if chain handles at most one navigation action per frame, with Next
                // taking priority.
                if(Input.PXInputManager.Input.UI.Next.WasPressedThisFrame()) current.Next();
                else if(Input.PXInputManager.Input.UI.Previous.WasPressedThisFrame()) current.Previous();
                else if(Input.PXInputManager.Input.UI.Back.WasPressedThisFrame()) current.Back();
            }
            else
            {
                if (Input.PXInputManager.Input.Player.Escape.WasPressedThisFrame()) Open("status");
            }
        }
        
        public void Open(string id)
        {
            var target = uis.FirstOrDefault(u => u.ID.Equals(id));
            
            // Ignores unknown IDs, reopening the current UI, and targets whose object is inactive
            // in the hierarchy.
            if (target == null || (UIIsActive && target == current) || !target.gameObject.activeInHierarchy) return;

            if (UIIsActive)
            {
                // A Permanent current UI blocks switching to any other.
                if(current.Permanent) return;
                // Passing true keeps the cursor on, since another UI is about to open. The old
                // UI's unfreeze and OnCloseUI still run before the new freeze and OnOpenUI.
                Close(true);
            }

            current = target;
            current.Open();

            // The freeze runs only when a GameManager exists.
            if (GameManager.Instance != null) GameManager.Instance.StartFreeze(-1);
            OnOpenUI?.Invoke();

            // A tab opens only if the target names one and a TabController with that ID is listed.
            // Otherwise currentTab keeps its earlier reference.
            if (!target.HasTab) return;
            var targetTab = tabs.FirstOrDefault(u => u.ID.Equals(target.Tab));
                    
            if (targetTab == null) return;
            currentTab = targetTab;
            targetTab.Open();
        }

        public void Close(bool opening = false)
        {
            if(!UIIsActive) return;
            
            if (!opening)
            {
                UniversalCursor.Instance.SetInactive();
            }
            
            current.Close();

            if (GameManager.Instance != null) GameManager.Instance.StopFreeze();
            current = null;
            // Clears the selection so no button of the closed UI stays selected.
            EventSystem.current.SetSelectedGameObject(null);
            OnCloseUI?.Invoke();
            
            if (currentTab != null) currentTab.Close();
        }

        /// <summary>
        /// Routes to the open UI, so its own hasBack and back link decide the result.
        /// </summary>
        public void Back()
        {
            if (!UIIsActive) return;
            
            current.Back();
        }
    }
}
