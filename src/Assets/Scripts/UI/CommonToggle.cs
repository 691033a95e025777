/*
 * A two-state toggle built from a sliding knob and paired on/off images. InitToggle must run first
 * to cache the rest, on and off positions and the click sound, and to set the starting state;
 * OnEnable then snaps the visuals to that state. Pointer down animates the pressable part to the
 * local origin and reports the press. Pointer up plays the click, flips the state, invokes onClick
 * with the new value and runs SwitchToggle. SwitchToggle fades one image pair out and the other
 * in, slides the knob, then updates the text. Timing uses unscaled time, so it runs while the game
 * is slowed, with a 0.4 s guard against repeated clicks.
 */
namespace Assets.Scripts.UI
{
    using System.Collections;
    using Sound;
    using TMPro;
    using Tools;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>
    /// Serializable so a bool-carrying event can be wired up in the inspector.
    /// </summary>
    [System.Serializable]
    public class BoolEvent : UnityEvent<bool> {}

    public class CommonToggle : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField]
        private RectTransform toggle;

        [SerializeField]
        private RectTransform buttonDownPart;

        [SerializeField]
        private TMP_Text toggleText;

        /// <summary>
        /// Its local position at init becomes the knob's off position; the knob's own starting
        /// position is taken as the on position.
        /// </summary>
        [SerializeField]
        private RectTransform offPosition;
        
        private bool toggleOn;

        [Space(5)]
        [SerializeField]
        private AnimationCurve fadeCurve;
        [SerializeField]
        private AnimationCurve showCurve;
        [SerializeField]
        private AnimationCurve moveCurve;
        /// <summary>
        /// Multiplier on unscaled delta time; for example, 2 makes the switch take about half a
        /// second.
        /// </summary>
        [SerializeField]
        private float transitionSpeed;

        [SerializeField]
        private Image toggleOnBack;

        [SerializeField]
        private Image toggleOnFront;
        
        [SerializeField]
        private Image toggleOffBack;

        [SerializeField]
        private Image toggleOffFront;
        
        [Space(5)]
        [SerializeField]
        public BoolEvent onClick;

        public string ToggleOnText = "On";
        public string ToggleOffText = "Off";

        /// <summary>
        /// The pressable part moves to the local origin when pushed.
        /// </summary>
        private readonly Vector3 pressedPosition = new Vector3(0, 0, 0);
        private const float clickThreshold = 0.4f;
        private int simpleClick;
        /// <summary>
        /// Not assigned in this class, so presses are reported with the enum's default value,
        /// simple.
        /// </summary>
        private CommonButton.ButtonType buttonType;
        private Vector3 notPressedPosition;
        private Vector3 toggleOnPosition;
        private Vector3 toggleOffPosition;
        private bool hideElement;
        private bool pointerDown;
        /// <summary>
        /// Unscaled time of the last accepted toggle.
        /// </summary>
        private float clickedAt;

        public void InitToggle(bool newToggleOn)
        {
            this.simpleClick = SoundManager.ClipNameToId("Click");
            this.notPressedPosition = this.buttonDownPart.localPosition;
            this.toggleOnPosition = this.toggle.localPosition;
            this.toggleOffPosition = this.offPosition.localPosition;
            // Only stores the state; the visuals follow on the next OnEnable or toggle.
            this.toggleOn = newToggleOn;
        }

        private void OnEnable()
        {
            // Snaps to the current state without animation on every enable, using the positions
            // cached by InitToggle.
            this.RefreshToggleState();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            this.pointerDown = true;
            this.StartCoroutine(this.PushButton());
            // Inside the threshold the push animation still starts, but the press is not reported.
            if (this.clickedAt + clickThreshold > Time.unscaledTime)
            {
                return;
            }
            EventsManager.ButtonClicked(eventData.position, this.buttonType);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            SoundManager.Play(this.simpleClick);
            this.pointerDown = false;
            this.buttonDownPart.localPosition = this.notPressedPosition;

            // Inside the threshold the flip, the event and the slide animation are all skipped.
            if (this.clickedAt + clickThreshold > Time.unscaledTime)
            {
                return;
            }

            this.clickedAt = Time.unscaledTime;
            // The state is flipped before the event, so listeners receive the new value and
            // SwitchToggle reads it too.
            this.toggleOn = !this.toggleOn;
            this.onClick.Invoke(this.toggleOn);

            this.StartCoroutine(this.SwitchToggle());
        }

        private IEnumerator PushButton()
        {
            // The push takes about 0.1 s of real time.
            for (float t = 0; t < 1f; t += Time.unscaledDeltaTime * 10f)
            {
                if (this.pointerDown == false)
                {
                    this.buttonDownPart.localPosition = this.notPressedPosition;
                    yield break;
                }
                this.buttonDownPart.localPosition = Vector3.Lerp(this.notPressedPosition, this.pressedPosition, t);
                yield return null;
            }
            if (this.pointerDown)
            {
                this.buttonDownPart.localPosition = this.pressedPosition;
            }
            else
            {
                this.buttonDownPart.localPosition = this.notPressedPosition;
            }
        }

        private IEnumerator SwitchToggle()
        {
            // Endpoints come from the new state: turning on slides from the off position to the on
            // position and fades the off images out.
            Vector3 moveFrom = this.toggleOn ? this.toggleOffPosition : this.toggleOnPosition;
            Vector3 moveTo = this.toggleOn ? this.toggleOnPosition : this.toggleOffPosition;
            Image frontToFade = this.toggleOn ? this.toggleOffFront : this.toggleOnFront;
            Image backToFade = this.toggleOn ? this.toggleOffBack : this.toggleOnBack;
            Image frontToShow = this.toggleOn ? this.toggleOnFront : this.toggleOffFront;
            Image backToShow = this.toggleOn ? this.toggleOnBack : this.toggleOffBack;

            Color fadeColor = Color.white;
            Color showColor = Color.white;
            // Each curve maps t to its own progress. For example, a fade curve value of 0.25 gives
            // alpha 0.75.
            for (float t = 0; t < 1; t += Time.unscaledDeltaTime * this.transitionSpeed)
            {
                fadeColor.a = Mathf.Lerp(1, 0, this.fadeCurve.Evaluate(t));
                showColor.a = Mathf.Lerp(0, 1, this.showCurve.Evaluate(t));
                frontToFade.color = fadeColor;
                backToFade.color = fadeColor;
                frontToShow.color = showColor;
                backToShow.color = showColor;
                toggle.localPosition = Vector3.Lerp(moveFrom, moveTo, this.moveCurve.Evaluate(t));

                yield return null;
            }
            // The label changes only after the animation finishes.
            this.UpdateToggleText(this.toggleOn);

            // Final values are set explicitly because the loop exits before t reaches exactly 1.
            fadeColor.a = 0;
            showColor.a = 1;
            frontToFade.color = fadeColor;
            backToFade.color = fadeColor;
            frontToShow.color = showColor;
            backToShow.color = showColor;
            toggle.localPosition = moveTo;
        }

        public void SetToggleState(bool newToggleOn)
        {
            // Does not touch the visuals; the new state shows on the next OnEnable.
            this.toggleOn = newToggleOn;
        }

        /// <summary>
        /// Produces the same end state as SwitchToggle, without animation.
        /// </summary>
        private void RefreshToggleState()
        {
            Vector3 to = this.toggleOn ? this.toggleOnPosition : this.toggleOffPosition;
            Image frontToFade = this.toggleOn ? this.toggleOffFront : this.toggleOnFront;
            Image backToFade = this.toggleOn ? this.toggleOffBack : this.toggleOnBack;
            Image frontToShow = this.toggleOn ? this.toggleOnFront : this.toggleOffFront;
            Image backToShow = this.toggleOn ? this.toggleOnBack : this.toggleOffBack;
            Color fadeColor = Color.white;
            Color showColor = Color.white;
            this.UpdateToggleText(this.toggleOn);

            // The hidden pair gets alpha 0 and the shown pair alpha 1; both stay white otherwise.
            fadeColor.a = 0;
            showColor.a = 1;

            frontToFade.color = fadeColor;
            backToFade.color = fadeColor;
            frontToShow.color = showColor;
            backToShow.color = showColor;
            toggle.localPosition = to;
        }

        private void UpdateToggleText(bool toggleOn)
        {
            this.toggleText.text = toggleOn ? ToggleOnText : ToggleOffText;
        }
    }
}
