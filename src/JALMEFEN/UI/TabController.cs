/*
 * Abstract base for a tab strip that UIManager opens after a UI whose Tab matches this ID, and
 * closes together with that UI.
 */
using System.Collections.Generic;
using JALMEFEN.Audio;
using UnityEngine;

namespace JALMEFEN.UI
{
    public abstract class TabController : MonoBehaviour
    {
        [SerializeField] private string id;
        [SerializeField] private GameObject obj;
        [SerializeField] private List<string> content;
        
        protected int Index;
        
        protected bool Active => Manager.currentTab != null && Manager.currentTab == this;
        protected UIManager Manager => UIManager.Instance;
        
        public string ID => id;
        
        public virtual void Open()
        {
            obj.SetActive(true);
            // Index is the position of the open UI's ID in content, or 0 if absent. For example,
            // content ["map", "items"] with "items" open gives 1. UIManager sets current before
            // calling this.
            Index = content.Contains(Manager.current.ID) ? content.IndexOf(Manager.current.ID) : 0;
        }

        public virtual void Close()
        {
            obj.SetActive(false);
        }
    }
}
