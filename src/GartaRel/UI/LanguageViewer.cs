/*
 * Sends its own language id to listeners of OnClicked whenever its button is clicked.
 */
using System;
using JALMEFEN.UI;
using UnityEngine;

namespace GartaRel.UI
{
    public class LanguageViewer : MonoBehaviour
    {
        public string langID;
        [SerializeField] private PXButton button;
        public event Action<string> OnClicked;
        private void Start()
        {
            button.pointerClick.action.AddListener(Clicked);
        }

        private void Clicked() => OnClicked?.Invoke(langID);
    }
}
