/*
 * Opens the inspector-set url when a pointer is released over the object. The empty pointer-down
 * handler is what lets Unity's event system send the release.
 */
namespace Assets.Scripts.UI
{
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class WebLinkButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField]
        private string url;

        public void OnPointerDown(PointerEventData eventData)
        {
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            Application.OpenURL(this.url);
        }
    }
}
