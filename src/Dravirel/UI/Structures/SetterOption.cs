/*
 * One setter choice. It holds the integer it reports, its label text, whether that text is a
 * translation key, and the label PXSetter builds for it.
 */
using TMPro;
using UnityEngine;

namespace Dravirel.UI.Structures
{
    [System.Serializable]
    public class SetterOption
    {
        public int value;
        public bool key;
        public string text;
        [HideInInspector] public GameObject obj;
        [HideInInspector] public TextMeshProUGUI tmp;

        public SetterOption(int value, bool key, string text)
        {
            this.value = value;
            this.text = text;
            this.key = key;
        }

        public void SetText(string text)
        {
            // tmp is filled in by PXSetter when it builds the label, so this works only after
            // that.
            tmp.text = text;
        }
    }
}
