/*
 * Abstract base for a screen that UIManager opens and closes by ID. Start waits for a UIManager,
 * then registers the screen once in its uis list, and OnDestroy removes it. Next, Previous and
 * Back follow ID links through UIManager.Open or Close. Open and Close only toggle obj, with Open
 * also enabling the cursor. Switching, freezing and tabs are left to UIManager.
 */
using System.Collections;
using System.Linq;
using JALMEFEN.Audio;
using JALMEFEN.Input;
using JALMEFEN.Settings;
using AlmeTro;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace JALMEFEN.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public abstract class UIController : MonoBehaviour
    {
        [SerializeField] protected string id;
        [SerializeField] protected string fallback;
        [SerializeField] private string next;
        [SerializeField] private string previous;
        [SerializeField] private string back;
        [SerializeField] private string tab;
        [SerializeField] protected bool hasBack;
        [SerializeField] private bool permanent;

        [SerializeField] protected GameObject obj;
        [SerializeField] protected CanvasGroup canvasGroup;
        
        public string ID => id;
        public string Fallback => fallback;
        public bool Permanent { get => permanent; set => permanent = value; }
        public string Tab => tab;
        /// <summary>
        /// An empty tab string means the screen has no tab.
        /// </summary>
        public bool HasTab => !tab.Equals(string.Empty);
        /// <summary>
        /// Compares IDs, so any controller with the same id as the open one counts as active.
        /// </summary>
        public bool Active => UIManager.Instance.current != null && UIManager.Instance.current.id.Equals(id);
        public bool Demo => SettingsController.Instance.demo;
        
        protected virtual IEnumerator Start()
        {
            // Registration waits until a UIManager has set Instance.
            yield return new WaitUntil(() => UIManager.Instance != null);
            if(!UIManager.Instance.uis.Contains(this)) UIManager.Instance.uis.Add(this);
        }
        
        public virtual void Next()
        {
            // An empty link disables navigation. The "switch-tab" sound plays after the request
            // whether or not UIManager accepted it.
            if (next.Equals(string.Empty)) return;
            OpenUI(next);
            AudioManager.Play("switch-tab", "ui");
        }
        
        public virtual void Previous()
        {
            if (previous.Equals(string.Empty)) return;
            OpenUI(previous);
            AudioManager.Play("switch-tab", "ui");
        }

        public virtual void Back()
        {
            // With hasBack off, Back does nothing. A back ID opens that screen, and UIManager
            // closes this one first unless it is Permanent. Without a back ID, the current UI is
            // closed.
            if (!hasBack) return;
            
            
            if (!back.Equals(string.Empty))
            {
                UIManager.Instance.Open(back);
                return;
            }
            UIManager.Instance.Close();
        }

        public void OpenUI(string ui)
        {
            UIManager.Instance.Open(ui);
        }

        public virtual void Open()
        {
            obj.SetActive(true);
            // The cursor is turned off again in UIManager.Close, except when closing to open
            // another UI.
            UniversalCursor.Instance.SetActive();
        }

        public virtual void Close()
        {
            obj.SetActive(false);
        }
        
        protected virtual void OnDestroy()
        {
            UIManager.Instance.uis.Remove(this);
        }
    }
}
