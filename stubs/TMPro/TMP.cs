// Stand-in for TextMesh Pro (TMPro): text components, font asset, vertex gradient, input field and dropdown as
// plain state. Nothing is laid out or drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    [Serializable]
    public struct VertexGradient
    {
        public Color topLeft;
        public Color topRight;
        public Color bottomLeft;
        public Color bottomRight;
    }

    public class TMP_FontAsset : ScriptableObject
    {
        public Material material;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected VertexGradient m_fontColorGradient;
        [SerializeField] protected bool m_IsTextObjectScaleStatic;
        Material m_fontMaterial;

        public virtual string text { get => m_text; set => m_text = value; }
        public void SetText(string sourceText) => text = sourceText;

        // Changing the font resets the shared material to the font's material (as TMP does on load).
        public TMP_FontAsset font
        {
            get => m_fontAsset;
            set { if (m_fontAsset == value) return; m_fontAsset = value; m_sharedMaterial = value != null ? value.material : null; }
        }

        public Material fontSharedMaterial
        {
            get => m_sharedMaterial != null ? m_sharedMaterial : m_fontAsset != null ? m_fontAsset.material : null;
            set => m_sharedMaterial = value;
        }

        // Reading gives this object's own instance of the shared material ("<name> (Instance)"), which then becomes shared.
        public virtual Material fontMaterial
        {
            get
            {
                var shared = fontSharedMaterial;
                if (shared == null) return null;
                if (m_fontMaterial == null || m_fontMaterial != shared)
                    m_fontMaterial = new Material(shared) { name = shared.name + " (Instance)" };
                return m_sharedMaterial = m_fontMaterial;
            }
            set => m_sharedMaterial = value;
        }

        public float alpha { get => color.a; set => color = new Color(color.r, color.g, color.b, value); }
        public VertexGradient colorGradient { get => m_fontColorGradient; set => m_fontColorGradient = value; }
        public bool isTextObjectScaleStatic { get => m_IsTextObjectScaleStatic; set => m_IsTextObjectScaleStatic = value; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    // World-space text; here a plain-state text component like the UGUI one.
    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [SerializeField] protected string m_Text = "";
        /// <summary>
        /// Setting only stores the string, with null becoming empty; TMP_InputField's setter also
        /// raises onValueChanged when the text changes, and this stub has no such event.
        /// </summary>
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public string text { get => m_Text; set => m_Text = value; }
        }

        [Serializable]
        public class OptionDataList
        {
            [SerializeField] List<OptionData> m_Options = new List<OptionData>();
            public List<OptionData> options { get => m_Options; set => m_Options = value; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] OptionDataList m_Options = new OptionDataList();
        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options { get => m_Options.options; set => m_Options.options = value; }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        // Ignored without options; otherwise clamped to the option range, then onValueChanged fires.
        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        public void ClearOptions() { options.Clear(); m_Value = 0; }
    }
}
