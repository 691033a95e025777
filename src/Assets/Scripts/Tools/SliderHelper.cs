/*
 * Displays a slider's value in the Text component on the same GameObject.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Tools
{
    public class SliderHelper : MonoBehaviour
    {
        private Text label;

        void Start()
        {
            label = GetComponent<Text>();
        }

        public void OnSliderChanged(float value)
        {
            // Invariant culture keeps a period as decimal point, so 0.5 never shows as 0,5.
            label.text = value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
