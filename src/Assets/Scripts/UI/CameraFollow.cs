/*
 * Keeps the camera at a height set by its starting offset above the LevelMover. The camera dips by
 * one unit when OnHeightChanged is called, and onLevelDownCurve brings it back. Start records the
 * offset and start position, and each restart puts the camera back there with the curve timer at
 * 2. Update advances the timer with frame time, scaled up by the level's forward and height-change
 * speeds, then sets only the y position.
 */
using UnityEngine;

namespace Assets.Scripts.UI
{
    using Level;
    using TabTale.Plugins.PSDK;
    using Tools;

    public class CameraFollow : Singleton<CameraFollow>
    {
        public AnimationCurve onLevelDownCurve;
        private Transform transform;
        private Vector3 position;
        private Vector3 initPosition;

        private float offset;
        private LevelMover levelMover;
        private Transform levelMoverTransform;
        
        private float cameraHeightChangeElapsed;

        private void Awake()
        {
            // When the device check passes, moves the main camera to a fixed z and orthographic
            // size during Awake.
            if (IphoneXSupport.IsPhoneX)
            {
                Vector3 newPosition = Camera.main.gameObject.transform.position;
                newPosition.z = -40.8f;
                Camera.main.gameObject.transform.position = newPosition;
                Camera.main.orthographicSize = 12.4f;
            }
        }

        private void Start()
        {
            this.transform = this.GetComponent<Transform>();
            this.levelMover = LevelMover.Instance;
            this.levelMoverTransform = this.levelMover.GetComponent<Transform>();
            // Vertical distance from the level mover at startup. Later heights are placed relative
            // to this fixed value, not to the mover's current position.
            this.offset = this.transform.position.y - this.levelMoverTransform.position.y;
            this.initPosition = this.transform.position;
            
            EventsManager.OnRestart += OnRestart;
            // Called once directly so the first frame starts from the same state as a restart.
            OnRestart();
        }

        private void OnDisable()
        {
            EventsManager.OnRestart -= OnRestart;
        }

        private void OnRestart()
        {
            this.position = this.initPosition;
            this.transform.position = this.position;
            // Starting the timer at 2 puts the camera at the curve's value for that time instead
            // of at the start of a dip.
            this.cameraHeightChangeElapsed = 2f;
        }

        public void OnHeightChanged()
        {
            // Resetting the timer to 0 replays the curve from its start.
            this.cameraHeightChangeElapsed = 0f;
        }

        private void Update()
        {
            // The timer runs faster than real time. For example, forwardSpeed 2 and
            // changeHeightSpeed 0.5 advance it by 2 × deltaTime per frame (1 + 2 × 0.5).
            cameraHeightChangeElapsed += Time.deltaTime + Time.deltaTime * LevelMover.forwardSpeed * LevelMover.changeHeightSpeed;
            
            // Mathf.Lerp clamps the curve value to 0..1, so y stays between offset − 1 (value 0)
            // and offset (value 1).
            this.position.y = Mathf.Lerp(this.offset - 1, this.offset, this.onLevelDownCurve.Evaluate(cameraHeightChangeElapsed));
            
            Vector3 pos = this.transform.position;
            pos.y = this.position.y;
            this.transform.position = pos;
        }
    }
}
