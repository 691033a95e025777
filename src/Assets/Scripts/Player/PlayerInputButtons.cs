/*
 * Side-button movement. Each frame it shows the button screens only while the drag scheme is off.
 * It then moves the player horizontally by Speed times the held direction, scaled by frame time.
 */
using Assets.Runtime.Data;
using UnityEngine;
using Assets.Scripts.Core;
using Assets.Scripts.Tools;

namespace Assets.Scripts.Player
{
    public class PlayerInputButtons : MonoBehaviour
    {
        public float Speed;
        public GameObject ScreenRoot;
        public InputSurface LeftScreen;
        public InputSurface RightScreen;

        public void Start()
        {
            Speed = ControlSchemeManager.GetSideInputSpeed();
            ScreenRoot.SetActive(true);
        }

        public void Update()
        {
            // Runs before the early return, so the buttons hide as soon as drag is active.
            ScreenRoot.SetActive(!ControlSchemeManager.IsDrag);
            if (ControlSchemeManager.IsDrag) return;

            Singleton<PlayerController>.Instance.HandleMovement = true;

            var direction = CalculateRequestedDirection();
            var motion = Speed * direction;

            Singleton<PlayerController>.Instance.MoveHorizontal(motion * Time.deltaTime);
        }

        private int CalculateRequestedDirection()
        {
            var dir = 0;
            // Left adds -1 and right adds +1, so holding both gives 0 and no motion.
            dir += LeftScreen.PressingDown ? -1 : 0;
            dir += RightScreen.PressingDown ? 1 : 0;

            return dir;
        }


    }
}
