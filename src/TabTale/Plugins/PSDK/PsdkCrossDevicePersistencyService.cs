/*
 * Picks a platform-specific cross-device persistency implementation at construction and forwards
 * calls to it. iPhone gets the native bindings, and Android gets the Java bridge built from the
 * manager's GetImplementation result. The Windows and macOS editors get an inert stub, and any
 * other platform throws at construction.
 */
using System;
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    public class PsdkCrossDevicePersistencyService : IPsdkCrossDevicePersistency, IPsdkCrossDevicePersistencyInternal, IPsdkService
	{
		IPsdkCrossDevicePersistency _impl;

		public PsdkCrossDevicePersistencyService(IPsdkServiceManager sm)
		{
			switch (Application.platform)
			{
			case RuntimePlatform.IPhonePlayer:
				_impl = new IphonePsdkCrossDevicePersistencyService();
				break;
			case RuntimePlatform.Android:
				// The Android class casts this argument to AndroidPsdkServiceMgr, so
				// GetImplementation must return that type for the bridge to work.
				_impl = new AndroidPsdkCrossDevicePersistencyService(sm.GetImplementation());
				break;
			case RuntimePlatform.WindowsEditor:
			case RuntimePlatform.OSXEditor:
				_impl = new UnityPsdkCrossDevicePersistencyService();
				break;
			default:
				throw new Exception("Platform not supported for External Configuration.");
			}
		}

	    #region IPsdkCrossDevicePersistency

        public void SetObjectForKey(string obj, string key)
        {
            _impl.SetObjectForKey(obj, key);
        }

        public string ObjectForKey(string key)
        {
            return _impl.ObjectForKey(key);
        }

        public void OnStoreChangeResponse(CDPResponse response)
        {
            _impl.OnStoreChangeResponse(response);
        }
        #endregion

        #region IPsdkService

        /// <summary>
        /// The started event is not forwarded to the selected implementation.
        /// </summary>
        public void psdkStartedEvent()
        {
        }
        #endregion

        #region IPsdkCrossDevicePersistencyInternal

        /// <summary>
        /// The cast to the internal interface holds because each of the three implementations
        /// chosen above also implements it.
        /// </summary>
        public void OnSignedInToGooglePlayServices()
        {
            ((IPsdkCrossDevicePersistencyInternal)_impl).OnSignedInToGooglePlayServices();
        }
        #endregion
    }
}
