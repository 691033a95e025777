/*
 * Tap-scheme tutorial step that waits for one move to the right, hides its popup and the shared
 * description, then completes on the second forward move after that. Before the right move is
 * seen, it stores the column on every side-move event, so it detects a move to the right of the
 * last column rather than the first. Forward moves are ignored until then. Fetching the message
 * text also shows the popup, and TutorialController activates the step once a Clear cell is
 * visible.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Tools;
using Assets.Scripts.Tutorial;
using UnityEngine;

namespace Assets.Scripts.Tutorials
{
    public class MoveRightTutorial : ITutorialStep
    {
        public string message;
        public GameObject Popup;
        public GameObject DescriptionRoot;
        private bool playerMovedRight;
        private readonly ChunkParameters chunkParameters;
        private int steps;
        private int previousPlayerX = -1;

        public MoveRightTutorial(string tutorial_text, GameObject popup, GameObject descriptionRoot)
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

        private void OnPlayerMovedForward(int playerz)
        {
            if (!playerMovedRight) return;
            steps++;
            // Only forward moves after the right move are counted. Example: move right, then the
            // first forward move sets steps to 1 and returns, and the second completes the step.
            if (steps < 2) return;

            EventsManager.OnPlayerMovedSide -= OnPlayerMovedSide;
            EventsManager.OnPlayerMovedForward -= OnPlayerMovedForward;
            EventsManager.TutorialStepCompleted();
        }

        private void OnPlayerMovedSide(int playerX)
        {
            if (playerMovedRight) return;
            // Example: columns 3, 2, 3. The first event stores 3, the second lowers the stored
            // column to 2, and the third is greater, so the flag is set.
            if (previousPlayerX == -1) previousPlayerX = playerX;
            if (playerX > previousPlayerX) playerMovedRight = true;
            previousPlayerX = playerX;
            // Hiding the shared description here clears the text before the two forward moves that
            // finish the step.
            if (playerMovedRight) HidePopups();
        }

        public void TutorialChunkGenerated()
        {
        }

        public CellType NeededCellToShowTutorial()
        {
            // In the tap list this follows MoveLeftTutorial, so it is activated when a Clear cell
            // becomes visible after that step completes.
            return CellType.Clear;
        }

        public void ResetValues()
        {
            playerMovedRight = false;
            previousPlayerX = -1;
            // Resetting steps and the stored column makes the next activation wait for a new right
            // move and two new forward moves.
            steps = 0;
            EventsManager.OnPlayerMovedSide -= OnPlayerMovedSide;
            EventsManager.OnPlayerMovedForward -= OnPlayerMovedForward;
        }
    }
}
