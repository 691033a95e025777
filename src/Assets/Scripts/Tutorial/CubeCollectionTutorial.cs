/*
 * Defines a tutorial step that asks the player to grow the tower. Its chunks come from template 1,
 * do not raise the level, and carry six cubes. SetActive records the current cube count from
 * PlayerTowerController, then subscribes to the cube-count and forward-move events. Each count
 * change is compared with that recorded count, and a gain of three removes both handlers and
 * reports the step done. Forward moves only count toward hiding the popup, and ResetValues zeroes
 * the move count and unsubscribes.
 */
using Assets.Runtime.Data;
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Player;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    /// <summary>
    /// Tutorial step that completes once the tower has grown by three cubes since activation; the
    /// step count only times the popup.
    /// </summary>
    public class CubeCollectionTutorial : ITutorialStep
    {
        private const int CubesToCollect = 3;

        public GameObject Popup;
        private readonly ChunkParameters chunkParameters;
        private readonly string message;
        /// <summary>
        /// Set by SetActive so that progress is measured from activation, and cubes held before the
        /// step do not count.
        /// </summary>
        private int cubesOnActivation;
        private int steps;

        public CubeCollectionTutorial(GameObject popup)
        {
            // Six cubes per chunk leave room to miss a few.
            chunkParameters = new ChunkParameters {cubesAmount = 6};
            message = "Collect buddies\nto grow your tower";
            Popup = popup;
        }

        public bool PauseOnPopup()
        {
            return ControlSchemeManager.IsDrag;
        }

        public void HidePopups()
        {
            Popup.SetActive(false);
        }

        public int GetChunkHeight()
        {
            return 0;
        }

        public ChunkParameters GetChunkParameters()
        {
            return chunkParameters;
        }

        public int GetChunkTemplateIndex()
        {
            return 1;
        }

        public string GetMessageText()
        {
            return message;
        }

        public void SetActive()
        {
            cubesOnActivation = PlayerTowerController.GetCubesCount();
            EventsManager.OnCollectedCubesAmountChanged += OnCollectedCubesAmountChanged;
            EventsManager.OnPlayerMovedForward += OnPlayerMovedForward;
        }

        private void OnPlayerMovedForward(int playerz)
        {
            steps++;
            // Hides the popup once, on exactly the 40th forward move after activation.
            if (steps == 40) HidePopups();
        }

        private void OnCollectedCubesAmountChanged(int cubes)
        {
            // Example: activated with 5 cubes, a count of 7 gives a gain of 2 and returns, while 8
            // gives 3 and completes. A count below the baseline gives a negative gain and also
            // returns.
            if (cubes - cubesOnActivation < CubesToCollect) return;
            // Both handlers are removed before reporting, so later count changes cannot report the
            // step again.
            EventsManager.OnCollectedCubesAmountChanged -= OnCollectedCubesAmountChanged;
            EventsManager.OnPlayerMovedForward -= OnPlayerMovedForward;
            EventsManager.TutorialStepCompleted();
        }

        public void TutorialChunkGenerated()
        {
        }

        public CellType NeededCellToShowTutorial()
        {
            return CellType.Cube;
        }

        public void ResetValues()
        {
            // cubesOnActivation is left as it is, because SetActive records it again on the next
            // activation.
            steps = 0;
            EventsManager.OnCollectedCubesAmountChanged -= OnCollectedCubesAmountChanged;
            EventsManager.OnPlayerMovedForward -= OnPlayerMovedForward;
        }
    }
}
