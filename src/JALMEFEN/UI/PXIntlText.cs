/*
 * Fills the required TextMeshProUGUI with prefix + localized text + suffix. It reapplies both font
 * and text each time FontManager raises UpdateFont.
 */
using JALMEFEN.Language;
using TMPro;
using UnityEngine;

namespace JALMEFEN.UI
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class PXIntlText : MonoBehaviour
    {
        public string key;
        public string fallback = "";
        public string prefix;
        public string suffix;
        
        private TextMeshProUGUI _textMesh;

        private void Start()
        {
            // Subscribes before the first Set, and OnDestroy removes the handler again.
            FontManager.Instance.UpdateFont += Set;

            Set();
        }
        
        public void Set()
        {
            _textMesh = GetComponent<TextMeshProUGUI>();

            // Leaves the text untouched if the font manager, the current language or the text
            // component is missing.
            if (FontManager.Instance == null || Intl.currentLanguage == null || _textMesh == null) return;
            
            // Only warns when no fallback is set, and translation still goes ahead.
            if (fallback == "") Debug.LogWarning("Objeto " + name + " está sem fallback no PXIntlText, não irá traduzir automático");
            
            FontManager.Instance.GetFont(ref _textMesh);
            
            _textMesh.text = prefix + Intl.Get(key, fallback) + suffix;
        }
        
        private void OnDestroy()
        {
            FontManager.Instance.UpdateFont -= Set;
        }
    }
}
