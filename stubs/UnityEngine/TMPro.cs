// Stand-in for TextMeshPro (not its code): text components holding text, with sizes estimated from the font size.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft = 257, Left = 513, BottomLeft = 1025, Bottom = 1026, Center = 514 }
    public enum FontStyles { Normal = 0, Bold = 1, Italic = 2 }
    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        public string text = "";
        public float fontSize = 36, fontSizeMin = 18, fontSizeMax = 72;
        public bool enableAutoSizing;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        string[] Lines => (text ?? "").Split('\n');
        // Nothing is laid out: a character is taken as half the font size wide, a line as the font size high.
        public float preferredWidth { get { float w = 0; foreach (var l in Lines) w = Math.Max(w, l.Length * fontSize * 0.5f); return w; } }
        public float renderedHeight => text == "" ? 0 : Lines.Length * fontSize;
        /// <summary>
        /// This is always false here, and ForceMeshUpdate and RecalculateClipping below do nothing,
        /// whereas TextMeshPro reports real overflow and rebuilds the text mesh and clipping.
        /// </summary>
        public bool isTextOverflowing => false;
        public void ForceMeshUpdate() { }
        public void RecalculateClipping() { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_Dropdown : Selectable
    {
        [Serializable] public class OptionData { public string text; public OptionData() { } public OptionData(string text) { this.text = text; } }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        public List<OptionData> options = new List<OptionData>();
        public TMP_Text captionText;
        public DropdownEvent onValueChanged = new DropdownEvent();
        int m_value;
        public int value
        {
            get => m_value;
            set
            {
                value = Math.Max(0, Math.Min(value, options.Count - 1));
                if (m_value == value) return;
                m_value = value;
                if (captionText) captionText.text = options[value].text;
                onValueChanged.Invoke(value);
            }
        }
    }
}
