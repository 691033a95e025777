using UnityEngine;

namespace Assets.Scripts.Core
{
    /// <summary>
    /// Serializable so Unity can store it in serialized fields and lists.
    /// </summary>
    [System.Serializable]
    public class ObstacleData
    {
        public int position;
        public int width;
        public int depth;
        public bool active;
    }
}
