// Stands in for TextMeshPro's text components (TMPro.TMP_Text and TextMeshProUGUI): they keep their text and font size;
// nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        [SerializeField] private string m_text = string.Empty;
        [SerializeField] private float m_fontSize = 36f;

        public string text
        {
            get => m_text;
            set => m_text = value ?? string.Empty;
        }

        public float fontSize
        {
            get => m_fontSize;
            set => m_fontSize = value;
        }

        public void SetText(string text) => this.text = text;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
