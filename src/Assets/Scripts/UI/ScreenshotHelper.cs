using Assets.Scripts.Core;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Readies the distance-record share screen before it is shown.
    /// </summary>
    public class ScreenshotHelper : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text distanceRecordLabel;

        public void PrepareGuiScreenshot()
        {
            this.distanceRecordLabel.text = GameDataManager.playerData.distanceRecord.ToString("#");
            Debug.LogFormat("Screenshot Helper::Prepared record screenshot::{0}", this.distanceRecordLabel.text);
        }
    }
}
