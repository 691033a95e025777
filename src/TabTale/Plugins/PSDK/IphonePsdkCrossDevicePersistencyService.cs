/*
 * Implements cross-device storage on iOS by forwarding each call to native functions linked into
 * the app binary ("__Internal"). Constructing an instance registers the native Unity delegate. The
 * store operations pass strings straight through to native code. The Google Play sign-in
 * notification and the started event do nothing on this platform.
 */
using UnityEngine;
using System.Runtime.InteropServices;

namespace TabTale.Plugins.PSDK
{
    public class IphonePsdkCrossDevicePersistencyService : IPsdkCrossDevicePersistency, IPsdkCrossDevicePersistencyInternal, IPsdkService
	{
	    [DllImport("__Internal", EntryPoint = "psdkSetupCrossDevicePersistencyUnityDelegate")]
	    private static extern void psdkSetupCrossDevicePersistencyUnityDelegate();

		public IphonePsdkCrossDevicePersistencyService()
		{
			psdkSetupCrossDevicePersistencyUnityDelegate();
		}

	    #region iOS entry points
        /// <summary>
        /// Value comes before key here, matching the native signature and the public method's
        /// parameter order.
        /// </summary>
        [DllImport("__Internal", EntryPoint = "psdkSetObjectForKey")]
        private static extern void psdkSetObjectForKey(string obj, string key);

        [DllImport("__Internal", EntryPoint = "psdkObjectForKey")]
        private static extern string psdkObjectForKey(string key);

        /// <summary>
        /// Receives the response as its ToString text, the same form the Android bridge sends.
        /// </summary>
        [DllImport("__Internal", EntryPoint = "psdkOnStoreChangeResponse")]
        private static extern void psdkOnStoreChangeResponse(string response);

        #endregion

        #region IPsdkCrossDevicePersistency

        public void SetObjectForKey(string obj, string key)
        {
            psdkSetObjectForKey(obj, key);
        }

        public string ObjectForKey(string key)
        {
            return psdkObjectForKey(key);
        }

        public void OnStoreChangeResponse(CDPResponse response)
        {
            psdkOnStoreChangeResponse(response.ToString());
        }
        #endregion

        #region IPsdkService

        public void psdkStartedEvent()
        {
        }
        #endregion

        #region IPsdkCrossDevicePersistencyInternal

        /// <summary>
        /// Intentionally empty: Google Play sign-in has no effect on iOS storage.
        /// </summary>
        public void OnSignedInToGooglePlayServices()
        {
        }
        #endregion
    }
}
