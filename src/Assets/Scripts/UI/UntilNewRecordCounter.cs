using Assets.Scripts.Core;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Counts down the distance left to the record once a run comes within reach of it, and hides
    /// itself once the record is passed, while there is no record, and during the tutorial.
    /// </summary>
    public class UntilNewRecordCounter : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text distanceLeftLabel;
        [SerializeField]
        private GameObject counterRoot;
        [SerializeField]
        private float showWithinDistance = 25f;

        private PlayerData playerData;
        private bool tutorialInProgress;

        /// <summary>
        /// The data is kept, not copied, so the counter follows a record set in a later run.
        /// </summary>
        public void OnPlayerDataLoaded(PlayerData playerData)
        {
            this.playerData = playerData;
            this.counterRoot.SetActive(false);
        }

        /// <summary>
        /// The counter is on while the distance left to the record is above 0 and within
        /// showWithinDistance.
        /// </summary>
        public void OnDistancePassed(float distancePassed)
        {
            float record = this.playerData.distanceRecord;
            float distanceLeft = record - distancePassed;
            bool show = !this.tutorialInProgress && record > 0f && distanceLeft > 0f && distanceLeft <= this.showWithinDistance;
            if (this.counterRoot.activeSelf != show)
            {
                this.counterRoot.SetActive(show);
            }

            if (show)
            {
                this.distanceLeftLabel.text = Mathf.Ceil(distanceLeft).ToString("0");
            }
        }

        /// <summary>
        /// The distance LevelMover reports starts again from 0 when the tutorial ends, so the
        /// turn-on point needs no shift by tutorialDistance; the counter is hidden until the next
        /// distance report decides again.
        /// </summary>
        public void RecalcDistanceToTurnOnCounter(float tutorialDistance)
        {
            this.counterRoot.SetActive(false);
        }

        public void TutorialInProgress(bool inProgress)
        {
            this.tutorialInProgress = inProgress;
            if (inProgress)
            {
                this.counterRoot.SetActive(false);
            }
        }
    }
}
