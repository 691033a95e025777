/*
 * Moves the player between whole-number lanes and forward along z. Input calls MoveHorizontal to
 * shift Position.x within 0..8 and pick a lane, RoundToLine settles the lane when input ends, and
 * FixedUpdate eases Position.x toward that lane along moveCurve. Every move goes through
 * UpdateRealPosition to the base rigidbody and PlayerMapLinker; OnRestart restores the start
 * position.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Player
{
    public class PlayerController : Singleton<PlayerController>
    {
        public GameSettingsData gameSettingsData;
        public float facingRotationDelay;
        public Vector3 Position;
        public float TargetPositionX;

        [SerializeField] private AnimationCurve moveCurve;
        [SerializeField] private PlayerTowerController playerMeshController;

        private Transform transform;
        private Vector3 startGamePosition;
        private Rigidbody meshBaseBody;

        private float moveTimeElapsed;
        private float previousX;
        private PlayerMapLinker playerMapLinker;
        private float strafeSpeed, strafeSens;

        private Transform _cameraTransform;

        public void Awake()
        {
            transform = base.transform;
            // The int cast truncates, so an x of 3.7 starts the target lane at 3.
            TargetPositionX = (int)transform.position.x;
            meshBaseBody = playerMeshController.GetBaseBody();
            Position = meshBaseBody.position;
            startGamePosition = meshBaseBody.transform.localPosition;
            playerMapLinker = PlayerMapLinker.Instance;
            EventsManager.OnRestart += OnRestart;
            _cameraTransform = Camera.main.transform;
        }

        public void OnDestroy()
        {
            EventsManager.OnRestart -= OnRestart;
        }

        public void OnRestart()
        {
            StopAllCoroutines();
            meshBaseBody.transform.localPosition = startGamePosition;
            Position = meshBaseBody.position;
            TargetPositionX = (int)transform.position.x;
        }

        private void OnEnable()
        {
            strafeSpeed = gameSettingsData.strafeSpeed;
            strafeSens = gameSettingsData.strafeSensetive;
        }

        public bool HandleMovement = true;
        public void FixedUpdate()
        {
            if (!GameController.move || !HandleMovement)
                return;

            // Restarted by MoveHorizontal and RoundToLine, so each input begins a fresh easing
            // along the curve.
            moveTimeElapsed += Time.deltaTime * strafeSpeed;
            // The curve value is the lerp factor, so each step covers that fraction of the
            // remaining gap to the lane.
            Position.x = Mathf.Lerp(Position.x, TargetPositionX, moveCurve.Evaluate(moveTimeElapsed));

            UpdateRealPosition(Position);
        }

        public void UpdateZPosition(float amount)
        {
            Position.z += amount;
            // The camera gets the same z shift, keeping its distance to the player unchanged.
            Vector3 cameraPosition = _cameraTransform.position;
            cameraPosition.z += amount;
            _cameraTransform.position = cameraPosition;

            UpdateRealPosition(Position);
        }

        public void UpdateRealPosition(Vector3 position)
        {
            playerMapLinker.OnPlayerXChanged(position.x);
            meshBaseBody.MovePosition(position);
        }


        public void MoveHorizontal(float delta)
        {
            if (!GameController.move)
                return;

            previousX = Position.x;
            // With strafeSens 1, x 7.8 and delta 0.5 give 8.3, clamped to 8, so the target lane is
            // 8.
            Position.x = Mathf.Clamp(Position.x + delta * strafeSens, 0, 8);
            TargetPositionX = Mathf.RoundToInt(Position.x);
            moveTimeElapsed = -0.05f;
        }

        public void RoundToLine(float delta)
        {
            // A near-still release snaps to the nearest lane; otherwise direction decides, so x
            // 3.4 moving right from 3.1 targets 4, and moving left targets 3.
            if (Mathf.Abs(delta) < 0.1f)
                TargetPositionX = Mathf.RoundToInt(Position.x);
            else
            {
                TargetPositionX = previousX < Position.x
                    ? Mathf.Ceil(Position.x)
                    : Mathf.Floor(Position.x);
                moveTimeElapsed = 0f;
            }
        }
    }
}
