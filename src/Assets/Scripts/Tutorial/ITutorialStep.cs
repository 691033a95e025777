using Assets.Scripts.Core;
using Assets.Scripts.Level;

namespace Assets.Scripts.Tutorial
{
    /// <summary>
    /// One step of the tutorial: the chunks it needs, its message, and when it is done. A step
    /// raises EventsManager.TutorialStepCompleted itself.
    /// </summary>
    public interface ITutorialStep
    {
        /// <summary>
        /// Whether the game waits for a tap while the step's message is shown.
        /// </summary>
        bool PauseOnPopup();

        void HidePopups();

        /// <summary>
        /// How much the level rises with the step's next chunk.
        /// </summary>
        int GetChunkHeight();

        ChunkParameters GetChunkParameters();

        int GetChunkTemplateIndex();

        string GetMessageText();

        /// <summary>
        /// Starts listening for the step's goal.
        /// </summary>
        void SetActive();

        void TutorialChunkGenerated();

        /// <summary>
        /// The cell that must be in view before the step's message is shown.
        /// </summary>
        CellType NeededCellToShowTutorial();

        /// <summary>
        /// Clears progress and drops every subscription.
        /// </summary>
        void ResetValues();
    }
}
