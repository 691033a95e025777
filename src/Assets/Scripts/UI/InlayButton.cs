/*
 * A tab-like button. Each instance tints its image in an active or inactive color and turns its
 * item objects on or off to match. On an accepted release it broadcasts itself through
 * EventsManager.InlayButtonClick and flips its own state; every other subscribed InlayButton flips
 * its state when it receives the broadcast. With two buttons starting in opposite states, one
 * click swaps them. Clicks within 0.4 s of the last accepted one, on scaled time, are ignored.
 */
namespace Assets.Scripts.UI
{
    using Sound;
    using Tools;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class InlayButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField]
        private Image inlayImage;

        [SerializeField]
        private Color activeInlayColor;
        [SerializeField]
        private Color inactiveInlayColor;

        [SerializeField]
        private bool defaultInlay;

        [Space(10)]
        [SerializeField]
        private GameObject[] inlayItems;

        private int inlayItemsCount;

        private bool inlayActive;

        private int simpleClick;
        private float clickedAt;
        private const float clickThreshold = 0.4f;

        private void Awake()
        {
            this.simpleClick = SoundManager.ClipNameToId("Click");
            this.inlayItemsCount = this.inlayItems.Length;
            // The starting state comes from the inspector and is applied in Awake, so the items
            // match before the first click.
            this.inlayActive = this.defaultInlay;
            this.SetInlayActive(this.inlayActive);
            EventsManager.OnInlayButtonClick += this.OnInlayButtonClick;
        }

        private void OnDestroy()
        {
            EventsManager.OnInlayButtonClick -= this.OnInlayButtonClick;
        }

        private void OnInlayButtonClick(InlayButton inlayButton)
        {
            // The sender ignores its own broadcast because it flips itself in OnPointerUp.
            if (this == inlayButton)
            {
                return;
            }
            // Flips rather than deactivates, so buttons stay opposite only if they started
            // opposite.
            this.inlayActive = !this.inlayActive;
            this.SetInlayActive(this.inlayActive);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (this.clickedAt + clickThreshold > Time.time)
            {
                return;
            }
            EventsManager.ButtonClicked(eventData.position, CommonButton.ButtonType.simple);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (this.clickedAt + clickThreshold > Time.time)
            {
                return;
            }

            this.clickedAt = Time.time;
            SoundManager.Play(this.simpleClick);
            // Broadcasts before its own flip; each listener flips independently of the sender's
            // new state.
            EventsManager.InlayButtonClick(this);
            this.inlayActive = !this.inlayActive;
            this.SetInlayActive(this.inlayActive);
        }

        private void SetInlayActive(bool active)
        {
            this.inlayImage.color = active ? this.activeInlayColor : this.inactiveInlayColor;
            if (active)
            {
                // The active button is moved last among its siblings so it draws above them.
                this.transform.SetAsLastSibling();
            }
            for (int i = 0; i < this.inlayItemsCount; ++i)
            {
                this.inlayItems[i].SetActive(active);
            }
        }
    }
}
