/*
 * Tutorial step that asks for chunks with one ghost bonus and finishes once the player has
 * collected a ghost and made at least 35 forward moves. SetActive subscribes to ghost-collected
 * and forward-move events. The forward-move handler counts moves, hides the popup on exactly the
 * 35th, and from then on checks the collected flag on each move. ResetValues clears the counters
 * and detaches both handlers, so the controller can call it before the step is activated.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    public class GhostBonusTutorial : ITutorialStep
    {
        public GameObject Popup;
        private readonly ChunkParameters chunkParameters;
        private readonly string message;
        private bool collectedBubble;
        private int steps;

        public GhostBonusTutorial(GameObject popup)
        {
            chunkParameters = new ChunkParameters {ghostBonusAmount = 1};
            message = "Collect a Bubble\nto become even\nhigher temporarily";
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
            return message;
        }

        public void SetActive()
        {
            EventsManager.OnGhostCollected += OnGhostCollected;
            EventsManager.OnPlayerMovedForward += OnPlayerMovedForward;
        }

        private void OnPlayerMovedForward(int playerz)
        {
            steps++;
            // Collecting a ghost only sets a flag; completion waits for a forward move. Example: a
            // ghost at move 10 completes the step on move 35, and a ghost at move 50 completes it
            // on move 51.
            if (steps < 35) return;
            if (steps == 35) HidePopups();
            if (!collectedBubble) return;
            EventsManager.OnGhostCollected -= OnGhostCollected;
            EventsManager.OnPlayerMovedForward -= OnPlayerMovedForward;
            EventsManager.TutorialStepCompleted();
        }

        private void OnGhostCollected(Transform collectedGhost)
        {
            collectedBubble = true;
        }

        public void TutorialChunkGenerated()
        {
        }

        public CellType NeededCellToShowTutorial()
        {
            return CellType.GhostBonus;
        }

        public void ResetValues()
        {
            steps = 0;
            collectedBubble = false;
            // Removing the handlers here means a later SetActive attaches them only once; removing
            // a handler that is not attached has no effect on a C# event.
            EventsManager.OnGhostCollected -= OnGhostCollected;
            EventsManager.OnPlayerMovedForward -= OnPlayerMovedForward;
        }
    }
}
