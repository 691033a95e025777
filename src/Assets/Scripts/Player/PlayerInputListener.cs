/*
 * Drag movement, active only while the drag scheme is on. Drags become horizontal player movement
 * measured as a fraction of screen width. Release snaps the player to a line, and pointer-down is
 * republished through the static PointerDownEvent.
 */
using Assets.Runtime.Data;
using UnityEngine;
using System;
using Assets.Scripts.Tools;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Player
{
    public class PlayerInputListener : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// The empty delegate lets the event be raised with no subscribers and no null check.
        /// </summary>
        public static event Action<PointerEventData> PointerDownEvent = delegate { };
        private PlayerController playerController;
        /// <summary>
        /// Cached once at Start; for example, a 540-pixel drag on a 1080-pixel-wide screen moves
        /// the player by 0.5.
        /// </summary>
        private float inverseScreenWidth;

        public void Start()
        {
            inverseScreenWidth = 1f / Screen.width;
            playerController = Singleton<PlayerController>.Instance;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!ControlSchemeManager.IsDrag) return;
            playerController.HandleMovement = true;
            playerController.MoveHorizontal(eventData.delta.x * inverseScreenWidth);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!ControlSchemeManager.IsDrag) return;
            playerController.HandleMovement = true;
            playerController.RoundToLine(eventData.delta.x);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!ControlSchemeManager.IsDrag) return;
            PointerDownEvent(eventData);
        }
    }
}
