/*
 * Turns pointer down and up on this UI object into Pressed and Lifted events, and raises Pressing
 * every frame while it is held. PressingDown is public state that other scripts, such as
 * PlayerInputButtons, poll directly.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace Assets.Scripts.Core
{
    public class InputSurface : MonoBehaviour, IPointerDownHandler, IPointerUpHandler 
    {
        public bool PressingDown;

        public event EventHandler Pressed;
        public event EventHandler Lifted;
        public event EventHandler Pressing;

        public void OnDisable()
        {
            Debug.Log("Input Surface::Disabling");
            // A disabled object receives no pointer-up, so clearing the flag here stops it staying
            // stuck on; Lifted is not raised.
            PressingDown = false;
        }

        public void Awake()
        {
            PressingDown = false;
        }

        public void OnPointerUp(PointerEventData event_data)
        {
            PressingDown = false;

            // Events pass null as their arguments.
            if (Lifted != null) Lifted(this, null);
        }

        public void OnPointerDown(PointerEventData event_data)
        {
            PressingDown = true;

            if (Pressed != null) Pressed(this, null);
        }

        public void Update()
        {
            if (PressingDown && Pressing != null) Pressing(this, null);
        }
    }
}
