/*
 * Tap-scheme tutorial step that waits for one move to the left, then hides its popup and the
 * shared description. After that it counts forward moves and completes on the 15th. Forward moves
 * are ignored until the left move is seen, and side moves are ignored after it. Fetching the
 * message text also shows the popup.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Tools;
using Assets.Scripts.Tutorial;
using UnityEngine;

namespace Assets.Scripts.Tutorials
{
    public class MoveLeftTutorial : ITutorialStep
    {
        public string message;
        public GameObject Popup;
        /// <summary>
        /// Shared description panel, hidden together with the popup so the text disappears as soon
        /// as the player moves left.
        /// </summary>
        public GameObject DescriptionRoot;
        private bool playerMovedLeft;
        private readonly ChunkParameters chunkParameters;
        private int previousPlayerX = -1;
        private int steps;

        public MoveLeftTutorial(string tutorial_text, GameObject popup, GameObject descriptionRoot)
        {
            chunkParameters = new ChunkParameters();
            message = tutorial_text;
            Popup = popup;
            DescriptionRoot = descriptionRoot;
        }


        public bool PauseOnPopup()
        {
            return false;
        }

        public void HidePopups()
        {
            DescriptionRoot.SetActive(false);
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
            Popup.SetActive(true);
            return message;
        }

        public void SetActive()
        {
            EventsManager.OnPlayerMovedSide += OnPlayerMovedSide;
            EventsManager.OnPlayerMovedForward += OnPlayerMovedForward;
        }

        private void OnPlayerMovedForward(int playerZ)
        {
            // Counting starts only after the left move. Example: move left, then the 15th forward
            // move detaches both handlers and completes the step.
            if (!playerMovedLeft) return;
            steps++;
            if (steps < 15) return;

            EventsManager.OnPlayerMovedSide -= OnPlayerMovedSide;
            EventsManager.OnPlayerMovedForward -= OnPlayerMovedForward;
            EventsManager.TutorialStepCompleted();
        }

        private void OnPlayerMovedSide(int playerX)
        {
            if (playerMovedLeft) return;
            // The first event stores its column, so the comparison below is false for it. The
            // stored column is not updated afterwards, so a later event counts only if its column
            // is smaller than that first one.
            if (previousPlayerX == -1) previousPlayerX = playerX;
            if (playerX < previousPlayerX) playerMovedLeft = true;
            if (playerMovedLeft) HidePopups();
        }

        public void TutorialChunkGenerated()
        {
        }

        public CellType NeededCellToShowTutorial()
        {
            // TutorialController reads this only for steps after the first, and in the tap list
            // this step is first.
            return CellType.Chest;
        }

        public void ResetValues()
        {
            playerMovedLeft = false;
            previousPlayerX = -1;
            // Clearing steps matters because completion needs 15 new forward moves after each left
            // move.
            steps = 0;
            EventsManager.OnPlayerMovedSide -= OnPlayerMovedSide;
            EventsManager.OnPlayerMovedForward -= OnPlayerMovedForward;
        }
    }
}
