/*
 * Lets game code announce what happened to any number of listeners without holding references to
 * them. Raisers such as Pickup and PlayerTowerController call a static method, and each subscribed
 * handler runs at once, in subscription order, before that method returns. The events are static,
 * so subscriptions outlive scenes; PlayerTowerController pairs its += in Awake with -= in
 * OnDestroy. A handler that throws stops the handlers after it and passes the exception to the
 * raiser.
 */
using System;
using Assets.Scripts.Core;
using Assets.Scripts.UI;
using UnityEngine;

namespace Assets.Scripts.Tools
{
    /// <summary>
    /// Game-wide events. Each event has a raise method of the same name without the "On", which
    /// does nothing while no handler is subscribed.
    /// </summary>
    public static class EventsManager
    {
        /// <summary>
        /// Raised once per cube removed, so a wall of height 3 on a five-cube tower raises it three
        /// times.
        /// </summary>
        public static event Action OnCubeLost;
        /// <summary>
        /// Raised inside the same loop, right after the CubeLost that brings the count to zero,
        /// with lastObstacle already set for handlers to read.
        /// </summary>
        public static event Action OnAllCubesLost;
        /// <summary>
        /// AddCube raises it after the new cube exists, passing 6 when a five-cube tower picks one
        /// up; the loss and revive paths do not raise it.
        /// </summary>
        public static event Action<int> OnCollectedCubesAmountChanged;
        public static event Action<CoinType> OnCoinCollected;
        public static event Action OnShovelCollected;
        public static event Action OnSlowMotionBonusCollected;
        /// <summary>
        /// Carries the bubble pickup's transform; the tower's handler ignores it and starts its
        /// invincibility timer.
        /// </summary>
        public static event Action<Transform> OnGhostCollected;
        public static event Action<Vector3> OnChunkGenerated;
        public static event Action OnTransitionFaded;
        /// <summary>
        /// PlayerTowerController also runs its handler directly in Awake, so the tower is set up
        /// before the first Restart.
        /// </summary>
        public static event Action OnRestart;
        public static event Action OnStartGame;
        public static event Action OnChunkRecycled;
        public static event Action OnTutorialCompleted;
        public static event Action OnTutorialStarted;
        public static event Action OnTutorialStepCompleted;
        public static event Action<PlayerData> OnPlayerDataLoaded;
        public static event Action<PlayerData, GameSettingsData> OnAllDataLoaded;
        public static event Action<int> OnPlayerMovedForward;
        public static event Action<int> OnPlayerMovedSide;
        public static event Action OnRefreshCoinsCounter;
        public static event Action<InlayButton> OnInlayButtonClick;
        public static event Action<bool> OnInternetBecomeAvailable;
        public static event Action<Vector2, CommonButton.ButtonType> OnButtonClicked;
        public static event Action<Color, bool> OnBackgrounColorChange;

        public static void CubeLost()
        {
            // The null-conditional reads the delegate once: with no subscribers nothing runs, and
            // handlers added or removed during this raise take effect only from the next one.
            OnCubeLost?.Invoke();
        }

        public static void AllCubesLost()
        {
            OnAllCubesLost?.Invoke();
        }

        /// <summary>
        /// Carries the tower's cube count after the change.
        /// </summary>
        public static void CollectedCubesAmountChanged(int cubes)
        {
            OnCollectedCubesAmountChanged?.Invoke(cubes);
        }

        public static void CoinCollected(CoinType coinType)
        {
            OnCoinCollected?.Invoke(coinType);
        }

        public static void ShovelCollected()
        {
            // Pickup raises this before it buries the pits ahead, so handlers run while those pits
            // are still open.
            OnShovelCollected?.Invoke();
        }

        public static void SlowMotionBonusCollected()
        {
            OnSlowMotionBonusCollected?.Invoke();
        }

        public static void GhostCollected(Transform collected)
        {
            OnGhostCollected?.Invoke(collected);
        }

        public static void ChunkGenerated(Vector3 chunkPosition)
        {
            OnChunkGenerated?.Invoke(chunkPosition);
        }

        /// <summary>
        /// Raised while the transition image fully covers the screen.
        /// </summary>
        public static void TransitionFaded()
        {
            OnTransitionFaded?.Invoke();
        }

        public static void Restart()
        {
            OnRestart?.Invoke();
        }

        public static void StartGame()
        {
            OnStartGame?.Invoke();
        }

        public static void ChunkRecycled()
        {
            OnChunkRecycled?.Invoke();
        }

        public static void TutorialCompleted()
        {
            OnTutorialCompleted?.Invoke();
        }

        public static void TutorialStarted()
        {
            OnTutorialStarted?.Invoke();
        }

        public static void TutorialStepCompleted()
        {
            OnTutorialStepCompleted?.Invoke();
        }

        public static void PlayerDataLoaded(PlayerData playerData)
        {
            OnPlayerDataLoaded?.Invoke(playerData);
        }

        public static void AllDataLoaded(PlayerData playerData, GameSettingsData gameSettingsData)
        {
            OnAllDataLoaded?.Invoke(playerData, gameSettingsData);
        }

        public static void PlayerMovedForward(int row)
        {
            OnPlayerMovedForward?.Invoke(row);
        }

        public static void PlayerMovedSide(int column)
        {
            OnPlayerMovedSide?.Invoke(column);
        }

        public static void RefreshCoinsCounter()
        {
            OnRefreshCoinsCounter?.Invoke();
        }

        public static void InlayButtonClick(InlayButton inlayButton)
        {
            OnInlayButtonClick?.Invoke(inlayButton);
        }

        public static void InternetBecomeAvailable(bool available)
        {
            OnInternetBecomeAvailable?.Invoke(available);
        }

        public static void ButtonClicked(Vector2 position, CommonButton.ButtonType buttonType)
        {
            OnButtonClicked?.Invoke(position, buttonType);
        }

        public static void BackgrounColorChange(Color color, bool changeBackground)
        {
            OnBackgrounColorChange?.Invoke(color, changeBackground);
        }
    }
}
