using System;
using System.Collections;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Shows the time left until the next daily prize as hh:mm:ss, updated once a second.
    /// </summary>
    public class UntilNewPrizeTimer : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text timerLabel;

        private DateTime targetTime;

        public void SetTimer(DateTime target)
        {
            this.targetTime = target;
            this.RestartCountdown();
        }

        private void OnEnable()
        {
            this.RestartCountdown();
        }

        /// <summary>
        /// An inactive timer starts counting when it is enabled again.
        /// </summary>
        private void RestartCountdown()
        {
            if (!this.gameObject.activeInHierarchy)
            {
                return;
            }

            this.StopAllCoroutines();
            this.StartCoroutine(this.Countdown());
        }

        /// <summary>
        /// Real time is used, so the timer also runs while Time.timeScale is 0. It stops at
        /// 00:00:00.
        /// </summary>
        private IEnumerator Countdown()
        {
            while (true)
            {
                TimeSpan left = this.targetTime - DateTime.Now;
                if (left < TimeSpan.Zero)
                {
                    left = TimeSpan.Zero;
                }

                this.timerLabel.text = string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
                if (left == TimeSpan.Zero)
                {
                    yield break;
                }

                float nextUpdate = Time.realtimeSinceStartup + 1f;
                while (Time.realtimeSinceStartup < nextUpdate)
                {
                    yield return null;
                }
            }
        }
    }
}
