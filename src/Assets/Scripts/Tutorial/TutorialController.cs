/*
 * Singleton MonoBehaviour that runs the tutorial as an ordered list of steps, with one list for
 * the drag scheme and another for the tap scheme. While subscribed to game events, it rebuilds the
 * list on game start, builds the start chunks, and fills each recycled chunk with the current
 * step's parameters, template and height. Each step-completed event moves to the next step, which
 * waits until its needed cell type is visible on a forward move before it subscribes and shows its
 * description. After the last step it unsubscribes, saves a played flag to PlayerPrefs and raises
 * tutorial completed.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Player;
using Assets.Scripts.Sound;
using Assets.Scripts.Tools;
using Assets.Scripts.Tutorials;
using Assets.Scripts.UI;
using System.Collections;
using System.Collections.Generic;
using Assets.Runtime.Data;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Tutorial
{
    public class TutorialController : Singleton<TutorialController>
    {
        [Multiline]
        public string DragTutorialText = "Tap & Drag left\nand right to move";
        [Multiline]
        public string TapLeftTutorialText;
        [Multiline]
        public string TapRightTutorialText;
        public GameObject TapLeftPopup;
        public GameObject TapRightPopup;

        private readonly ChunkParameters chunkParameters = new ChunkParameters();
        private BackgroundSoundController backgroundSoundController;
        
        private PlayerMapLinker playerMapLinker;
        private ChunkGenerator chunkGenerator;
        private LevelGenerator levelGenerator;
        private int currentTutorialIndex;
        /// <summary>
        /// Position of WallHitTutorial in the current list (3 for tap, 2 for drag); GenerateChunk
        /// passes true for chunks built while that index is current.
        /// </summary>
        private int wallHitTutorialIndex;
        private ITutorialStep currentTutorial;
        /// <summary>
        /// Lets SubscribeToGameEvents add or remove handlers only when the requested state differs,
        /// so handlers are never attached twice.
        /// </summary>
        private bool subscridedToGameEvents;
        /// <summary>
        /// Set when a step completes; while true, OnPlayerMovedForward waits for the next step's
        /// needed cell to become visible.
        /// </summary>
        private bool monitorCellForTutorial;
        private List<ITutorialStep> _tutorial_steps;

        [SerializeField]
        private GameObject tutorialDescriptionRoot;

        [SerializeField]
        private TMP_Text tutorualDescription;

        [SerializeField]
        private GameObject arrows;

        /// <summary>
        /// The step-completed and pointer handlers stay attached for the object's lifetime and are
        /// removed in OnDestroy, while game-flow handlers are toggled by SubscribeToGameEvents.
        /// levelGenerator must be assigned before ResetTutorial, because ResetTutorial writes its
        /// chunkHeight.
        /// </summary>
        private void Awake()
        {
            chunkGenerator = GetComponent<ChunkGenerator>();
            backgroundSoundController =
                Singleton<BackgroundSoundController>.Instance;
            playerMapLinker = Singleton<PlayerMapLinker>.Instance;
            EventsManager.OnTutorialStepCompleted += OnTutorialStepCompleted;
            PlayerInputListener.PointerDownEvent += PlayerInputListener_PointerDownEvent;
            levelGenerator = Singleton<LevelGenerator>.Instance;
            ResetTutorial();
        }

        private void PlayerInputListener_PointerDownEvent(PointerEventData obj)
        {
            // Any pointer press while the description is visible dismisses it, which also ends a
            // pause.
            if (tutorialDescriptionRoot.activeInHierarchy)
                OnTutorialDescriptionClick();
        }

        private List<ITutorialStep> GenerateTapTutorial()
        {
            Debug.Log("Tutorial Controller::Generating Tap Tutorial");
            var tutorial_step = new List<ITutorialStep>
            {
                new MoveLeftTutorial(TapLeftTutorialText, TapLeftPopup, tutorialDescriptionRoot),
                new MoveRightTutorial(TapRightTutorialText, TapRightPopup, tutorialDescriptionRoot),
                new CubeCollectionTutorial(tutorialDescriptionRoot),
                new WallHitTutorial(tutorialDescriptionRoot),
                new BulletTimeTutorial(tutorialDescriptionRoot),
                new ShovelBonusTutorial(tutorialDescriptionRoot),
                new GhostBonusTutorial(tutorialDescriptionRoot),
            };
            // Must match WallHitTutorial's position in the list above; reordering the list means
            // updating this value too.
            wallHitTutorialIndex = 3;
            return tutorial_step;
        }

        private List<ITutorialStep> GenerateDragTutorial()
        {
            Debug.Log("Tutorial Controller::Generating Drag Tutorial");
            var tutorial_step = new List<ITutorialStep>
            {
                new InputTutorial(DragTutorialText, arrows),
                new CubeCollectionTutorial(tutorialDescriptionRoot),
                new WallHitTutorial(tutorialDescriptionRoot),
                new BulletTimeTutorial(tutorialDescriptionRoot),
                new ShovelBonusTutorial(tutorialDescriptionRoot),
                new GhostBonusTutorial(tutorialDescriptionRoot),
            };
            wallHitTutorialIndex = 2;
            return tutorial_step;
        }

        private void ResetTutorial()
        {
            Debug.Log("Tutorial Controller:Resetting Tutorial");
            arrows.SetActive(false);
            TapLeftPopup.SetActive(false);
            TapRightPopup.SetActive(false);
            tutorualDescription.text = string.Empty;
            
            levelGenerator.chunkHeight = 0;
            currentTutorialIndex = 0;
            monitorCellForTutorial = false;

            // Old steps are reset before they are replaced so they drop their event handlers;
            // otherwise they would keep reacting to game events.
            if (_tutorial_steps != null)
            {
                foreach (var tutorialStep in _tutorial_steps)
                {
                    tutorialStep.ResetValues();
                }
            }

            // The control scheme is read again on each reset, so a change of scheme takes effect
            // the next time the tutorial starts.
            _tutorial_steps = ControlSchemeManager.IsDefaultDrag() ? GenerateDragTutorial() : GenerateTapTutorial();
            currentTutorial = _tutorial_steps[0];
        }

        private void OnDestroy()
        {
            EventsManager.OnChunkRecycled -= OnChunkRecycled;
            EventsManager.OnTutorialStepCompleted -= OnTutorialStepCompleted;
            EventsManager.OnStartGame -= StartTutorial;
            PlayerInputListener.PointerDownEvent -= PlayerInputListener_PointerDownEvent;
        }

        private void OnPlayerMovedForward(int playerZ)
        {
            var neededCell = currentTutorial.NeededCellToShowTutorial();
            // Runs only after a step change, and only once the needed cell type is visible.
            // Clearing the flag first means each step is activated once.
            if (!monitorCellForTutorial || !playerMapLinker.IsCellVisible(neededCell)) return;
            monitorCellForTutorial = false;
            ActivateTutorial();
        }
        public void SubscribeToGameEvents(bool subscribe)
        {
            Debug.LogFormat("Tutorial Controller::Subscribing To Game Events::{0}", subscribe);
            tutorialDescriptionRoot.SetActive(false);
            // The description is hidden on every call, even when the subscription state does not
            // change.
            if (subscridedToGameEvents == subscribe) return;
            Debug.LogFormat("Tutorial Controller::Performing Subscription::{0}", subscribe);
            subscridedToGameEvents = subscribe;
            if (!subscribe)
            {
                EventsManager.OnChunkRecycled -= OnChunkRecycled;
                EventsManager.OnStartGame -= StartTutorial;
                EventsManager.OnPlayerMovedForward -= OnPlayerMovedForward;
                // Unsubscribing before the last step is done counts as cancelling.
                // OnTutorialStepCompleted reaches the full count before it calls this, so normal
                // completion skips TutorialCanceled.
                if (currentTutorialIndex != _tutorial_steps.Count)
                    Singleton<LevelMover>.Instance.TutorialCanceled();
                return;
            }

            EventsManager.OnChunkRecycled += OnChunkRecycled;
            EventsManager.OnStartGame += StartTutorial;
            EventsManager.OnPlayerMovedForward += OnPlayerMovedForward;
        }

        private void OnTutorialStepCompleted()
        {
            currentTutorialIndex++;
            if (currentTutorialIndex == _tutorial_steps.Count)
            {
                monitorCellForTutorial = false;
                SubscribeToGameEvents(false);
                PlayerPrefs.SetInt(GameController.TutorialPlayedKey, 1);
                PlayerPrefs.Save();
                EventsManager.TutorialCompleted();
            }
            else
            {
                tutorialDescriptionRoot.SetActive(false);
                // The finished step is reset to detach any handlers it still holds, and the next
                // step is reset before use. The next step is not activated here but in
                // OnPlayerMovedForward.
                currentTutorial.ResetValues();
                currentTutorial = _tutorial_steps[currentTutorialIndex];
                currentTutorial.ResetValues();
                monitorCellForTutorial = true;
            }
        }

        private void ActivateTutorial()
        {
            currentTutorial.SetActive();
            ShowTutorialDescription();
        }

        private void ShowTutorialDescription()
        {
            var message = currentTutorial.GetMessageText();
            if (string.IsNullOrEmpty(message)) return;
            tutorualDescription.text = message;
            tutorialDescriptionRoot.SetActive(true);
            // The game can pause only when a message was shown, because an empty message returns
            // above.
            if (!currentTutorial.PauseOnPopup()) return;
            Pause(true);
        }

        public void OnTutorialDescriptionClick()
        {
            tutorialDescriptionRoot.SetActive( false);
            currentTutorial.HidePopups();
            Pause(false);
        }

        /// <summary>
        /// A time scale of 0 freezes time-scaled updates and WaitForSeconds; clicking the
        /// description restores 1.
        /// </summary>
        private void Pause(bool pause)
        {
            backgroundSoundController.PauseRunningSound(pause);
            GuiController.paused = pause;
            Time.timeScale = pause ? 0 : 1;
        }

        private void OnChunkRecycled()
        {
            GenerateChunk();
        }

        private void StartTutorial()
        {
            // ResetTutorial rebuilds the step list before the generator restarts, so the first
            // chunks come from the first step of the current scheme.
            ResetTutorial();
            chunkGenerator.OnRestart();
            StartCoroutine(GenerateStartChunks());
            EventsManager.TutorialStarted();
        }

        /// <summary>
        /// Builds the start chunk and two tutorial chunks one frame apart. After one second of
        /// scaled time it activates the first step directly, without the needed-cell check used for
        /// later steps.
        /// </summary>
        private IEnumerator GenerateStartChunks()
        {
            
            chunkGenerator.GenerateStartChunk();
            yield return 0;
            GenerateChunk();
            yield return 0;
            GenerateChunk();
            yield return new WaitForSeconds(1);
            currentTutorial.ResetValues();
            currentTutorial.SetActive();
            ShowTutorialDescription();
        }

        private void GenerateChunk()
        {
            // Height is the running levelGenerator.chunkHeight, and the template index is read
            // here, before the step is told a chunk was generated.
            chunkGenerator.GenerateTutorialChunk(currentTutorial.GetChunkParameters(), levelGenerator.chunkHeight,
                currentTutorial.GetChunkTemplateIndex(), currentTutorialIndex == wallHitTutorialIndex);
            // Example: while WallHitTutorial is current, the first chunk adds 1 to chunkHeight;
            // TutorialChunkGenerated then sets its height to 0, so later chunks add nothing.
            levelGenerator.chunkHeight += currentTutorial.GetChunkHeight();
            currentTutorial.TutorialChunkGenerated();
        }
    }
}
