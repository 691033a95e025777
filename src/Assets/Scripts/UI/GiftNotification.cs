using System;
using System.Collections;
using Assets.Scripts.Tools;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class GiftNotification : MonoBehaviour
    {
        #region Fields
        /// <summary>
        /// The next gift details.
        /// </summary>
        [SerializeField]
        private TMP_Text timeLeftText;
		
        /// <summary>
        /// The gift time.
        /// </summary>
        [HideInInspector]
        public static DateTime nextGiftTime;

        /// <summary>
        /// The gui controller.
        /// </summary>
        private GuiController guiController;
		
        /// <summary>
        /// if <c>false</c> the countdown will be stopped.
        /// </summary>
        private bool countdown;

        /// <summary>
        /// The second delay.
        /// </summary>
        private readonly WaitForSeconds secondDelay = new WaitForSeconds(1f);

        /// <summary>
        /// Title shown on the local notification.
        /// </summary>
        private const string NotificationTitle = "Piggy Pile";
        private const string NotificationText = "New gift!";
        #endregion




        #region Unity lifecycle
        /// <summary>
        /// Awake this instance.
        /// </summary>
        private void Awake()
        {
            guiController = Singleton<GuiController>.Instance;
        }

        /// <summary>
        /// Raises the enable event.
        /// </summary>
        private void OnEnable()
        {
            // Restarts the countdown each time the panel is shown; ReturnToMainMenu stops it.
            countdown = true;
            StartCoroutine(Timer());
        }
        #endregion

        #region UI
        /// <summary>
        /// Raises the no button click event.
        /// </summary>
        public void OnNoClick()
        {
            ReturnToMainMenu();
        }

        /// <summary>
        /// Raises the yes button click event.
        /// </summary>
        public void OnYesClick()
        {
            // Stored so DailyPrize stops asking after later prizes.
            PlayerPrefs.SetInt(DailyPrize.NotifyAboutDailyPrize, 1);
            Shedule(nextGiftTime, NotificationText);
            ReturnToMainMenu();
        }
        #endregion

        /// <summary>
        /// Returns to main menu.
        /// </summary>
        private void ReturnToMainMenu()
        {
            countdown = false;
            guiController.OnHomeClick();
        }

        /// <summary>
        /// Timer coroutine.
        /// </summary>
        private IEnumerator Timer()
        {
            while (countdown)
            {
                TimeSpan timeLeft = nextGiftTime - DateTime.Now;
                // Only hours, minutes and seconds are shown; whole days are dropped and values are
                // not zero-padded.
                timeLeftText.text = string.Format("{0}:{1}:{2}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
                yield return secondDelay;
            }
        }
        
        /// <summary>
        /// Sheduele local notification about new gift.
        /// </summary>
        /// <param name="fireDate">Fire date.</param>
        /// <param name="text">Text.</param>
        private void Shedule(DateTime fireDate, string text)
        {
            // Id 0 is cancelled first so only one repeating gift notification exists.
            ClearShedule();

            TimeSpan timeUntilFire = fireDate - DateTime.Now;
            // First fires at the next gift time, then every 24 hours; the delay in seconds is
            // truncated to whole seconds.
            LocalNotification.SendRepeatingNotification(0, (long)timeUntilFire.TotalSeconds, (long)TimeSpan.FromDays(1).TotalSeconds,
                                                        NotificationTitle, text, Color.grey, false, false, true);
        }

        /// <summary>
        /// Clears sheduele.
        /// </summary>
        public void ClearShedule()
        {
            LocalNotification.CancelNotification(0);
        }
    }
}
