/*
 * Tutorial step that asks for a raised chunk with template 2 first and flat template-1 chunks
 * after that, and finishes after the player loses four cubes. Activation subscribes to cube-lost
 * and forward-move events; the forward-move counter calls HidePopups on the 60th move. ResetValues
 * restores the first-chunk height and template, clears both counters, and detaches the handlers.
 */
using Assets.Runtime.Data;
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    public class WallHitTutorial : ITutorialStep
    {
        public GameObject Popup;
        /// <summary>
        /// Starting at 1 makes the first chunk built while this step is current raise
        /// levelGenerator.chunkHeight by one; the template index goes from 2 to 1 at the same
        /// point.
        /// </summary>
        private int currentChunkHeight = 1;
        private int currentChunkTemplateIndex = 2;
        private int steps;
        private int lostCubesCounter;
        private readonly ChunkParameters chunkParameters;
        private readonly string message;

        public WallHitTutorial(GameObject popup)
        {
            chunkParameters = new ChunkParameters();
            message = "Sacrifice buddies\nto ovecome obstacles";
            Popup = popup;
        }

        public bool PauseOnPopup()
        {
            return ControlSchemeManager.IsDrag;
        }

        public void HidePopups()
        {
        }

        public int GetChunkHeight()
        {
            return currentChunkHeight;
        }

        public ChunkParameters GetChunkParameters()
        {
            return chunkParameters;
        }

        public int GetChunkTemplateIndex()
        {
            return currentChunkTemplateIndex;
        }

        public string GetMessageText()
        {
            return message;
        }

        public void SetActive()
        {
            EventsManager.OnCubeLost += OnCubeLost;
            EventsManager.OnPlayerMovedForward += OnPlayerMovedForward;
        }

        private void OnPlayerMovedForward(int playerz)
        {
            steps++;
            if (steps == 60) HidePopups();
        }

        private void OnCubeLost()
        {
            lostCubesCounter++;
            // Example: the first three losses only count; the fourth detaches both handlers and
            // reports completion, so any later losses are not counted.
            if (lostCubesCounter < 4) return;
            EventsManager.OnPlayerMovedForward -= OnPlayerMovedForward;
            EventsManager.OnCubeLost -= OnCubeLost;
            EventsManager.TutorialStepCompleted();
        }

        /// <summary>
        /// TutorialController calls this after each chunk, so only the first chunk after a reset
        /// uses height 1 and template 2.
        /// </summary>
        public void TutorialChunkGenerated()
        {
            currentChunkHeight = 0;
            currentChunkTemplateIndex = 1;
        }

        public CellType NeededCellToShowTutorial()
        {
            return CellType.Pit;
        }

        public void ResetValues()
        {
            // Restoring the first-chunk values lets the raised chunk appear again when the step is
            // reset before reuse.
            currentChunkHeight = 1;
            currentChunkTemplateIndex = 2;
            lostCubesCounter = 0;
            steps = 0;
            EventsManager.OnCubeLost -= OnCubeLost;
            EventsManager.OnPlayerMovedForward -= OnPlayerMovedForward;
        }
    }
}
