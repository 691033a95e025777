/*
 * Drag-scheme tutorial step that finishes once the player has moved sideways both left and right,
 * in either order. Fetching the message text also shows the arrows popup. The first side-move
 * event only records the starting column, and each later event compares against the previous
 * column and then replaces it. On completion it hides the popup, detaches its handler and reports
 * the step done.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Tools;
using Assets.Scripts.Tutorial;
using UnityEngine;

namespace Assets.Scripts.Tutorials
{
    public class InputTutorial : ITutorialStep
    {
        public string message;
        public GameObject Popup;
        private bool playerMovedLeft;
        private bool playerMovedRight;
        private readonly ChunkParameters chunkParameters;
        /// <summary>
        /// -1 means no column has been recorded yet, so the first event stores its value without
        /// setting either direction.
        /// </summary>
        private int previousPlayerX = -1;

        public InputTutorial(string tutorial_text, GameObject popup)
        {
            chunkParameters = new ChunkParameters();
            message = tutorial_text;
            Popup = popup;
        }


        public bool PauseOnPopup()
        {
            return false;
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
            // ShowTutorialDescription calls this before checking for an empty message, so the
            // popup appears whenever the controller reads the text.
            Popup.SetActive(true);
            return message;
        }

        public void SetActive()
        {
            EventsManager.OnPlayerMovedSide += OnPlayerMovedSide;
        }

        private void OnPlayerMovedSide(int playerX)
        {
            // Example: columns 2, 1, 2. The first event stores 2, the second sets left, and the
            // third sets right and completes the step.
            if (previousPlayerX == -1)
            {
                previousPlayerX = playerX;
                return;
            }

            if (playerX < previousPlayerX) playerMovedLeft = true;
            if (playerX > previousPlayerX) playerMovedRight = true;

            previousPlayerX = playerX;
            if (playerMovedLeft && playerMovedRight)
            {
                HidePopups();
                // The handler removes itself before reporting, so further side moves cannot report
                // completion twice.
                EventsManager.OnPlayerMovedSide -= OnPlayerMovedSide;
                EventsManager.TutorialStepCompleted();
            }
        }

        public void TutorialChunkGenerated()
        {
        }

        public CellType NeededCellToShowTutorial()
        {
            // TutorialController reads this only for steps after the first, and in the drag list
            // this step is first.
            return CellType.Chest;
        }

        public void ResetValues()
        {
            playerMovedRight = false;
            playerMovedLeft = false;
            previousPlayerX = -1;
            EventsManager.OnPlayerMovedSide -= OnPlayerMovedSide;
        }
    }
}
