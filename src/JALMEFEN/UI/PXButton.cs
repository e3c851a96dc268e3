/*
 * A UI button that maps EventSystem selection, pointer callbacks and two extra input actions onto
 * ButtonAction bundles. Each bundle holds a UnityEvent, tweens on this transform and an optional
 * sound on the "ui" channel. Update polls the extra actions only for the selected button. It also
 * reapplies the graphic through ChangeState whenever interactable differs from the cached _state,
 * so flipping the field is enough. Every handler returns early while interactable is false, and
 * the pointer-click handler also ignores buttons other than left.
 */
using System;
using System.Collections.Generic;
using JALMEFEN.Audio;
using JALMEFEN.Input;
using MoreMountains.Feedbacks;
using JALMEFEN.Utility;
using AlmeTro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace JALMEFEN.UI
{
    /*
     * Button with simple tweens.
     */
    public class PXButton : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        public bool interactable = true;

        public bool selectOnHover = true;

        public GameObjectToggle selector;
        public GameObjectToggle interactables;
        public GraphicsOptionsToggle graphic;
        public ButtonAction select;
        public ButtonAction deselect;
        public ButtonAction pointerClick;
        public ButtonAction pointerEnter;
        public ButtonAction pointerExit;
        public ButtonAction pointerDown;
        public ButtonAction pointerUp;
        public ButtonAction actionOne;
        public ButtonAction actionTwo;
        public ButtonAction disable;
        
        /// <summary>
        /// Last interactable value pushed to the graphic. Comparing it each frame lets code or the
        /// inspector change interactable without a setter.
        /// </summary>
        private bool _state;
        
        /// <summary>
        /// True only when this object is the EventSystem's current selection, and false when there
        /// is no EventSystem.
        /// </summary>
        public bool IsSelected => EventSystem.current != null && EventSystem.current.currentSelectedGameObject != null &&
                                  EventSystem.current.currentSelectedGameObject == gameObject;

        private void Start()
        {
            ChangeState();
        }
        
        public void Update()
        {
            // ActionOne and ActionTwo reach only the selected button, so a single press triggers
            // one button.
            if (PXInputManager.Input.UI.ActionOne.WasPerformedThisFrame() && EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject == gameObject)
            {
                OnActionOne();
            }
            if (PXInputManager.Input.UI.ActionTwo.WasPerformedThisFrame() && EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject == gameObject)
            {
                OnActionTwo();
            }

            if (_state != interactable)
            {
                ChangeState();
            }

            // When enabled, the interactables object is shown only while the button is not
            // interactable.
            if (interactables.enable)
            {
                interactables.gameObject.SetActive(!interactable); //completelly different behaviour, I know.
            }
        }

        /// <summary>
        /// Chooses the Normal graphic option when interactable and the Disable option otherwise.
        /// </summary>
        private void ChangeState()
        {
            if (graphic.enable)
            {
                graphic.Set(interactable ? graphic.Options.Normal : graphic.Options.Disable);   
            }

            _state = interactable;
        }

        /// <summary>
        /// Selection turns the selector object on and the graphic to Hover, and OnDeselect reverses
        /// both.
        /// </summary>
        public void OnSelect(BaseEventData eventData)
        {
            if (!interactable) return;
            
            select.Play(transform);
            if (select.audio.enable) AudioManager.Play(select.audio.text, "ui"); 
            if (selector.enable) selector.gameObject.SetActive(true);
            if (graphic.enable) graphic.Set(graphic.Options.Hover);
        }

        public void OnDeselect(BaseEventData eventData)
        {
            if (!interactable) return;
            
            deselect.Play(transform);
            if (deselect.audio.enable) AudioManager.Play(deselect.audio.text, "ui"); 
            if (selector.enable) selector.gameObject.SetActive(false);
            if (graphic.enable) graphic.Set(graphic.Options.Normal);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!interactable) return;
            
            if (pointerClick.audio.enable) AudioManager.Play(pointerClick.audio.text, "ui"); 
            pointerClick.Play(transform);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!interactable) return;
            
            if (pointerEnter.audio.enable) AudioManager.Play(pointerEnter.audio.text, "ui"); 
            // With selectOnHover, hovering makes this the selected object, which in turn runs
            // OnSelect. Exiting clears the selection, which runs OnDeselect.
            if (selectOnHover) EventSystem.current.SetSelectedGameObject(gameObject);
            pointerEnter.Play(transform);
        }
        
        public void OnPointerExit(PointerEventData eventData)
        {
            if (!interactable) return;
            
            if (pointerExit.audio.enable) AudioManager.Play(pointerExit.audio.text, "ui"); 
            if(selectOnHover && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(null);
            pointerExit.Play(transform);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!interactable) return;
            
            if (pointerDown.audio.enable) AudioManager.Play(pointerDown.audio.text, "ui"); 
            if (graphic.enable) graphic.Set(graphic.Options.Clicked);
            pointerDown.Play(transform);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Release restores Hover only while still selected. After the pointer leaves with
            // selectOnHover, the selection is cleared, so the release does nothing.
            if (!interactable || !IsSelected) return;
            
            if (pointerUp.audio.enable) AudioManager.Play(pointerUp.audio.text, "ui"); 
            if (graphic.enable) graphic.Set(graphic.Options.Hover);
            pointerUp.Play(transform);
        }
        
        public void OnActionOne()
        {
            if (!interactable) return;
            
            if (actionOne.audio.enable) AudioManager.Play(actionOne.audio.text, "ui"); 
            actionOne.Play(transform);
        }
        
        public void OnActionTwo()
        {
            if (!interactable) return;
            
            if (actionTwo.audio.enable) AudioManager.Play(actionTwo.audio.text, "ui"); 
            actionTwo.Play(transform);
        }

        /// <summary>
        /// Runs only if still interactable. It resets the selector and graphic, replays the
        /// pointerExit bundle when selected, and fires only the UnityEvent of disable, not its
        /// tweens.
        /// </summary>
        private void OnDisable()
        {
            if (!interactable) return;
            
            if (disable.audio.enable) AudioManager.Play(disable.audio.text, "ui"); 
            if (selector.enable) selector.gameObject.SetActive(false);
            if (graphic.enable) graphic.Set(graphic.Options.Normal);
            
            if (IsSelected) pointerExit.Play(transform);
            disable.action.Invoke();
        }

        /// <summary>
        /// Serializable so each event's bundle can be edited in the inspector.
        /// </summary>
        [Serializable]
        public struct ButtonAction
        {
            public List<PXTween.PXTweener> tweens;
            public StringToggle audio;
            [Space(10)]
            public UnityEvent action;

            public void Play(Transform target)
            {
                // The UnityEvent fires before any of the tweens are started.
                action.Invoke();
                foreach (var tween in tweens)
                {
                    tween.Play(target);
                }
            }
        }
    }
}
