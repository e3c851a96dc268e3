/*
 * Acts as a clickable bestiary entry for one enemy. Init stores the enemy and points the localized
 * label at its name key and fallback. A click raises OnClicked with this viewer only while an
 * enemy is set, and Select and Deselect switch the marker and button state.
 */
using System;
using JALMEFEN.UI;
using AlmeTro.Talents;
using UnityEngine;

namespace GartaRel.UI
{
    public class EnemyViewer : MonoBehaviour
    {
        public Enemy enemy;
        [SerializeField] private PXIntlText intlName;
        [SerializeField] private PXButton button;
        [SerializeField] private GameObject selector;
        
        public event Action<EnemyViewer> OnClicked;

        private void Start()
        {
            button.pointerClick.action.AddListener(OnEnemySelected);
        }

        private void OnEnemySelected()
        {
            if (enemy == null) return;
            OnClicked?.Invoke(this);
        }

        public void Init(Enemy e)
        {
            enemy = e;

            if (enemy == null) return;

            intlName.key = enemy.intlID;
            intlName.fallback = enemy.intlDefault;
        }

        /// <summary>
        /// Disabling the button stops the selected entry from being clicked again.
        /// </summary>
        public void Select()
        {
            selector.SetActive(true);
            button.interactable = false;
        }

        /// <summary>
        /// Deselect also clears the button's selected state.
        /// </summary>
        public void Deselect()
        {
            selector.SetActive(false);
            button.interactable = true;
            button.OnDeselect(null);
        }
    }
}
