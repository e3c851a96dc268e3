/*
 * Acts as a clickable armory entry for one weapon talent. Init stores the talent, labels it by the
 * talent id with its name as fallback, and refreshes the label. A click forwards this viewer
 * through OnClicked only while a talent is set, and Select and Deselect swap the marker and button
 * state.
 */
using System;
using JALMEFEN.UI;
using UnityEngine;

namespace GartaRel.UI
{
    public class WeaponArmoryViewer : MonoBehaviour
    {
        public TalvoNo.Talent talent;

        [SerializeField] private PXIntlText intlName;
        [SerializeField] private PXButton button;
        [SerializeField] private GameObject selector;
        
        public event Action<WeaponArmoryViewer> OnClicked;

        private void Start()
        {
            button.pointerClick.action.AddListener(OnEnemySelected);
        }

        private void OnEnemySelected()
        {
            // Clicks are ignored while talent is null.
            if (talent == null) return;
            OnClicked?.Invoke(this);
        }

        public void Init(TalvoNo.Talent t)
        {
            talent = t;

            if (talent == null) return;

            intlName.key = talent.id;
            intlName.fallback = talent.talentName;
            intlName.Set();
        }

        public void Select()
        {
            selector.SetActive(true);
            button.interactable = false;
        }

        public void Deselect()
        {
            selector.SetActive(false);
            button.interactable = true;
            button.OnDeselect(null);
        }
    }
}
