using Assets.Scripts.Tools;
using Assets.Scripts.UI;
using UnityEngine;

namespace Assets.Scripts.Sound
{
    /// <summary>
    /// Plays the menu ambient on menu screens and the running sound while a run is on screen.
    /// </summary>
    public class BackgroundSoundController : Singleton<BackgroundSoundController>
    {
        [SerializeField]
        private AudioSource menuAmbient;
        [SerializeField]
        private AudioSource runningSound;

        private AudioSource current;

        /// <summary>
        /// The game opens on a menu screen, which GuiController shows without a state change.
        /// </summary>
        private void Start()
        {
            this.SwitchAmbient(GuiState.StartMenu);
        }

        /// <summary>
        /// Pause keeps the running sound, so it goes on after the unpause. A source that is already
        /// playing is not restarted.
        /// </summary>
        public void SwitchAmbient(GuiState state)
        {
            AudioSource next = state == GuiState.Gameplay || state == GuiState.Pause ? this.runningSound : this.menuAmbient;
            if (next == this.current)
            {
                return;
            }

            if (this.current != null)
            {
                this.current.Stop();
            }

            this.current = next;
            this.current.Play();
        }

        /// <summary>
        /// Used while a tutorial popup holds the game. Unpausing resumes the running sound only
        /// while it is the current one.
        /// </summary>
        public void PauseRunningSound(bool pause)
        {
            if (pause)
            {
                this.runningSound.Pause();
            }
            else if (this.current == this.runningSound)
            {
                this.runningSound.UnPause();
            }
        }
    }
}
