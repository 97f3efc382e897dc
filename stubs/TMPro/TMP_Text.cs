// Stand-in for TextMesh Pro's text components (TMPro): they hold their text and colour, and read link tags into textInfo; no layout or drawing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = string.Empty;
        [System.NonSerialized] private TMP_TextInfo m_textInfo;

        public virtual string text
        {
            get => m_text;
            set
            {
                m_text = value ?? string.Empty;
                m_textInfo = null;
            }
        }

        // Rebuilt from the text's <link> tags after each change.
        public TMP_TextInfo textInfo => m_textInfo ??= TMP_TextInfo.Parse(m_text);

        public void SetText(string text) => this.text = text;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
        public Renderer renderer => GetComponent<Renderer>();
    }
}
