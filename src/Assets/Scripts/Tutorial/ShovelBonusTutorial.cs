/*
 * Tutorial step that asks for chunks with four shovel bonuses and one cube, using template 3 for
 * the first chunk and template 1 after that. Once activated it listens for forward moves, hiding
 * the popup on the 40th, and for shovel collection. Collecting a shovel detaches both handlers and
 * reports the step complete at once. Whether the description pauses the game depends on the drag
 * control scheme.
 */
using Assets.Runtime.Data;
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    public class ShovelBonusTutorial : ITutorialStep
    {
        public GameObject Popup;
        private readonly ChunkParameters chunkParameters;
        private readonly string message;
        private bool spawnedChunkWithBonuses;
        private int steps;

        public ShovelBonusTutorial(GameObject popup)
        {
            chunkParameters = new ChunkParameters {shovelBonusAmount = 4, cubesAmount = 1};
            message = "Collect a shovel\nto fill up gaps";
            Popup = popup;
        }

        public bool PauseOnPopup()
        {
            // TutorialController reads this right after showing the message, so the game is paused
            // only under drag control.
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

        /// <summary>
        /// The first call after construction or ResetValues returns 3; every later call returns 1,
        /// until the next reset.
        /// </summary>
        public int GetChunkTemplateIndex()
        {
            if (!spawnedChunkWithBonuses)
            {
                spawnedChunkWithBonuses = true;
                return 3;
            }

            return 1;
        }

        public string GetMessageText()
        {
            return message;
        }

        public void SetActive()
        {
            EventsManager.OnShovelCollected += OnShovelCollected;
            EventsManager.OnPlayerMovedForward += OnPlayerMovedForward;
        }

        private void OnPlayerMovedForward(int playerz)
        {
            steps++;
            // Only the 40th move hides the popup; later moves keep counting with no further effect
            // until a shovel is collected.
            if (steps == 40) HidePopups();
        }

        private void OnShovelCollected()
        {
            // Completion does not depend on the move count, so a shovel picked up before move 40
            // ends the step with the popup still shown.
            EventsManager.OnShovelCollected -= OnShovelCollected;
            EventsManager.OnPlayerMovedForward -= OnPlayerMovedForward;
            EventsManager.TutorialStepCompleted();
        }

        public void TutorialChunkGenerated()
        {
        }

        public CellType NeededCellToShowTutorial()
        {
            return CellType.ShovelBonus;
        }

        public void ResetValues()
        {
            steps = 0;
            spawnedChunkWithBonuses = false;
            EventsManager.OnShovelCollected -= OnShovelCollected;
            EventsManager.OnPlayerMovedForward -= OnPlayerMovedForward;
        }
    }
}
