/*
 * A general press-style button. On pointer down it can hide an image, raises onPointerDown once
 * per press, animates a child image 6 units down and reports the press through
 * EventsManager.ButtonClicked. On pointer up it restores the visuals, plays the click sound for
 * simple buttons and invokes onClick. Both the report and onClick are skipped within
 * clickThreshold seconds of the last accepted click, measured in scaled Time.time. Helpers hide
 * the button through a CanvasGroup, grey it out by darkening child image colors, or hold it
 * visually pressed. Init, called from Awake, must run before the push positions are used.
 */
using System;

namespace Assets.Scripts.UI
{
    using System.Collections;
    using System.Collections.Generic;
    using Sound;
    using Tools;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class CommonButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Sent with each press report; only simple plays the click sound in PlaySoundOnClick.
        /// </summary>
        public enum ButtonType
        {
            simple,
            buySkin,
            home,
            pause
        }

        [SerializeField]
        private Image buttonDownImage;

        [SerializeField]
        private Image hideOnDownImage;

        [Space(5)]
        [SerializeField]
        private float clickThreshold = 0.4f;

        [SerializeField]
        private ButtonType buttonType;

        [Space(5)]
        public UnityEvent onClick;

        [Space(5)]
        public UnityEvent onPointerDown;

        [HideInInspector]
        public Action OnEnabled = () => { };
        
        private Vector3 notPressedPosition;
        private Vector3 pressedPosition;
        private bool hideElement;
        private bool pushAnimation;
        private bool pointerDown;
        /// <summary>
        /// Set by SetAsPressed; keeps the push animation holding the pressed position after the
        /// pointer is released.
        /// </summary>
        private bool alwaysPushed;
        private int simpleClick;
        /// <summary>
        /// Time.time of the last accepted click. It starts at 0, so with the default 0.4 threshold,
        /// clicks in the first 0.4 s of play are ignored.
        /// </summary>
        private float clickedAt;
        private bool inited;
        private CanvasGroup canvasGroup;

        private Dictionary<Image, Color> defaultColors;

        private void Awake()
        {
            this.Init();
        }

        public void Init()
        {
            // Lets callers run Init before Awake without the setup running twice.
            if (this.inited)
            {
                return;
            }
            this.inited = true;
            
            this.simpleClick = SoundManager.ClipNameToId("Click");
            this.hideElement = this.hideOnDownImage != null;
            this.pushAnimation = this.buttonDownImage != null;
            if (this.pushAnimation)
            {
                this.notPressedPosition = this.buttonDownImage.transform.localPosition;
                this.pressedPosition = this.notPressedPosition;
                // The pressed position is 6 local units below the rest position.
                this.pressedPosition.y -= 6;
            }
        }

        private void OnEnable()
        {
            this.OnEnabled();
        }


        public void ShowButton(bool show)
        {
            if (this.canvasGroup == null)
            {
                // The CanvasGroup is added on the first call and reused afterwards.
                this.canvasGroup = this.gameObject.AddComponent<CanvasGroup>();
            }
            // A hidden button keeps its place in the layout but is invisible, non-interactive and
            // does not block raycasts.
            this.canvasGroup.alpha = show ? 1 : 0;
            this.canvasGroup.interactable = show;
            this.canvasGroup.blocksRaycasts = show;
        }

        public void EnableButton(bool enable)
        {
            if (this.defaultColors == null)
            {
                // Colors are captured once, on the first call, from active images on this object
                // and its children; later color changes are not picked up.
                Image[] images = this.GetComponentsInChildren<Image>();
                this.defaultColors = new Dictionary<Image, Color>(images.Length);
                foreach (Image image in images)
                {
                    // Images with alpha below 0.1 are skipped so they stay invisible in both
                    // states.
                    if (image.color.a < 0.1f)
                    {
                        continue;
                    }

                    this.defaultColors.Add(image, image.color);
                }
            }

            foreach (KeyValuePair<Image, Color> color in this.defaultColors)
            {
                if (enable)
                {
                    color.Key.color = color.Value;
                }
                else
                {
                    // The disabled look subtracts gray (0.5 per channel) from the stored color and
                    // forces alpha to 1. For example, white becomes (0.5, 0.5, 0.5, 1).
                    Color c = color.Value - Color.gray;
                    c.a = 1;
                    color.Key.color = c;
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (this.hideElement)
            {
                this.hideOnDownImage.enabled = false;
            }
            // onPointerDown fires only on the first down of a press; a second down before the
            // release does not repeat it.
            if (this.pointerDown == false)
            {
                this.onPointerDown.Invoke();
            }

            this.pointerDown = true;
            if (this.pushAnimation)
            { 
                // A new coroutine starts on every down; each checks pointerDown, so releasing
                // stops them all.
                this.StartCoroutine(this.PushButton());
            }
            
            // Inside the threshold the visuals above still apply, but the press is not reported.
            if (this.clickedAt + this.clickThreshold > Time.time)
            {
                return;
            }
            EventsManager.ButtonClicked(eventData.position, this.buttonType);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (this.hideElement)
            {
                this.hideOnDownImage.enabled = true;
            }
            // The sound plays on every release, even one inside the threshold.
            this.PlaySoundOnClick();
            this.pointerDown = false;
            if (this.pushAnimation)
            {
                this.buttonDownImage.transform.localPosition = this.notPressedPosition;
            }

            // Inside the threshold, onClick is skipped and clickedAt is not renewed, so repeated
            // taps do not extend the window.
            if (this.clickedAt + this.clickThreshold > Time.time)
            {
                return;
            }

            this.clickedAt = Time.time;
            this.onClick.Invoke();
        }

        private void PlaySoundOnClick()
        {
            switch (this.buttonType)
            {
                case ButtonType.simple:
                    SoundManager.Play(this.simpleClick);
                    break;
                default:
                    break;
            }
        }

        private IEnumerator PushButton()
        {
            // t runs from 0 to 1 over about 0.1 s of scaled time.
            for (float t = 0; t < 1f; t += Time.deltaTime * 10f)
            {
                // Releasing mid-animation snaps back to rest and ends the coroutine.
                if (this.pointerDown == false && this.alwaysPushed == false)
                {
                    this.buttonDownImage.transform.localPosition = this.notPressedPosition;
                    yield break;
                }
                this.buttonDownImage.transform.localPosition = Vector3.Lerp(this.notPressedPosition, this.pressedPosition, t);
                yield return null;
            }
            // The final snap covers the gap left by the last fractional step of t.
            if (this.pointerDown || this.alwaysPushed)
            {
                this.buttonDownImage.transform.localPosition = this.pressedPosition;
            }
            else
            {
                this.buttonDownImage.transform.localPosition = this.notPressedPosition;
            }
        }

        public void SetAsPressed(bool pressed)
        {
            this.alwaysPushed = pressed;
            // Reads buttonDownImage directly, so it only suits buttons that have a push image and
            // have run Init.
            this.buttonDownImage.transform.localPosition = pressed ? this.pressedPosition : this.notPressedPosition;
        }
    }
}
