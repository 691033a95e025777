using UnityEngine;

namespace Assets.Scripts.Tools
{
    /// <summary>
    /// Gives the scene's one instance of T. It is looked up on first use, so another object's Awake
    /// finds it even before the instance's own Awake has run.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        /// <summary>
        /// A destroyed instance compares equal to null, so after a scene reload the new scene's
        /// instance is found again.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }

                return instance;
            }
        }
    }
}
