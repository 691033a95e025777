namespace Assets.Scripts.Core
{
    /// <summary>
    /// Chunk generating parameters.
    /// </summary>
    public class ChunkParameters
    {
        /// <summary>
        /// Minimum required difficulty.
        /// </summary>
        public int minDifficulty;
        /// <summary>
        /// Maximum required difficulty.
        /// </summary>
        public int maxDifficulty;
        /// <summary>
        /// Counts of each item type for one chunk. This class only holds data and applies no
        /// limits.
        /// </summary>
        public int cubesAmount;
        public int coinsAmount;
        public int chestAmount;
        public int obstaclesAmount;
        public int rollingObstaclesAmount;
        public int trapObstaclesAmount;
        public int shovelBonusAmount;
        public int slowMotionBonusAmount;
        public int ghostBonusAmount;
    }
}
