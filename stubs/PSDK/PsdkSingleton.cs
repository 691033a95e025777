// Stands in for the publishing SDK's singleton base: Instance is the scene's component, made on a new GameObject
// when there is none. The first one to wake starts the SDK (PSDKMgr.Instance).
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    public class PsdkSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                        instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            PSDKMgr.Start();
        }
    }
}
