using Assets.Scripts.Themes;
using System.Collections.Generic;

namespace Assets.Scripts.Core
{
    [System.Serializable]
    public class PlayerData
    {
        public SkinType selectedSkin;
        public List<SkinType> unlockedSkins;
        public int coinsCollected;
        public float distanceRecord;
        /// <summary>
        /// Stays null until set; a save reset leaves it null.
        /// </summary>
        public string LastPrizeOpenedDate;
    }
}
