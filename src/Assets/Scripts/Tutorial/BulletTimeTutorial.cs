/*
 * Defines a tutorial step that asks for a slow-motion bonus. Its chunks come from template 1, do
 * not raise the level, and carry four such bonuses. SetActive subscribes to the bonus-collected
 * and forward-move events. The first bonus collected removes both handlers and reports the step
 * done, while forward moves only count toward hiding the popup. ResetValues zeroes the count and
 * unsubscribes, ready for another activation.
 */
using Assets.Runtime.Data;
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    /// <summary>
    /// Tutorial step that completes as soon as a slow-motion bonus is collected; the step count only
    /// times the popup.
    /// </summary>
    public class BulletTimeTutorial : ITutorialStep
    {
        public GameObject Popup;
        private readonly ChunkParameters chunkParameters;
        private readonly string message;
        /// <summary>
        /// Counts forward-move events since activation and is cleared only by ResetValues.
        /// </summary>
        private int steps;

        public BulletTimeTutorial(GameObject popup)
        {
            // Four bonuses per chunk give several chances to pick one up.
            chunkParameters = new ChunkParameters {slowMotionBonusAmount = 4};
            message = "Collect a clock\nto slow down time";
            Popup = popup;
        }

        public bool PauseOnPopup()
        {
            // Waits for a tap only under the drag control scheme.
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
            // Handlers are added without removing earlier ones, so SetActive must be followed by
            // completion or ResetValues before it is called again.
            EventsManager.OnSlowMotionBonusCollected += OnSlowMotionBonusCollected;
            EventsManager.OnPlayerMovedForward += OnPlayerMovedForward;
        }

        private void OnPlayerMovedForward(int playerz)
        {
            steps++;
            // Equality hides the popup once, on exactly the 40th move, and later moves leave it
            // alone.
            if (steps == 40) HidePopups();
        }

        private void OnSlowMotionBonusCollected()
        {
            // Both handlers are removed before reporting, so a second bonus or further moves no
            // longer reach this step.
            EventsManager.OnSlowMotionBonusCollected -= OnSlowMotionBonusCollected;
            EventsManager.OnPlayerMovedForward -= OnPlayerMovedForward;
            EventsManager.TutorialStepCompleted();
        }

        public void TutorialChunkGenerated()
        {
        }

        public CellType NeededCellToShowTutorial()
        {
            return CellType.SlowMotionBonus;
        }

        public void ResetValues()
        {
            steps = 0;
            // Removing a handler that is not subscribed does nothing, so this works whether or not
            // the step was active.
            EventsManager.OnSlowMotionBonusCollected -= OnSlowMotionBonusCollected;
            EventsManager.OnPlayerMovedForward -= OnPlayerMovedForward;
        }
    }
}
