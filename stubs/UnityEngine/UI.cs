// Plain stand-in for Unity's engine: the UI (UnityEngine.UI's Graphic, Image, Text, InputField, Slider, HorizontalLayoutGroup,
// LayoutRebuilder; CanvasGroup and RectOffset). State only: nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    [System.Serializable]
    public class RectOffset
    {
        public int left;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public void SetNativeSize() { }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class InputField : Behaviour
    {
        [System.Serializable] public class SubmitEvent : UnityEvent<string> { }

        string m_Text = "";
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Slider : Behaviour
    {
        [System.Serializable] public class SliderEvent : UnityEvent<float> { }

        float m_Value;
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        /// <summary>Setting a value clamps it to the range and raises onValueChanged when it changes, as Unity does.</summary>
        public float value
        {
            get => m_Value;
            set { value = Mathf.Clamp(value, minValue, maxValue); if (m_Value == value) return; m_Value = value; onValueChanged.Invoke(value); }
        }
    }

    public class HorizontalLayoutGroup : Behaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
