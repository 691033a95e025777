/*
 * Bridges cross-device key/value storage on Android to a Java object, fetched by calling
 * "getCrossDevicePersistency" on the service manager's Unity Java object. The constructor caches
 * that object and registers a Java delegate through a static call on the manager's Java class.
 * Each public operation first re-fetches the object if the cache is still null. When the object
 * cannot be obtained, the operation does nothing, or returns null. GetUnityJavaObject is where the
 * object is fetched and cached.
 */
using System;
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    public class AndroidPsdkCrossDevicePersistencyService : IPsdkCrossDevicePersistency, IPsdkCrossDevicePersistencyInternal, IPsdkService
    {
        private AndroidPsdkServiceMgr _sm;
        private AndroidJavaObject _cdpService;

        public AndroidPsdkCrossDevicePersistencyService(IPsdkServiceManager sm)
        {
            // The cast yields null when sm is some other manager type; GetUnityJavaObject then
            // never fetches the Java object and the cache stays null.
            _sm = sm as AndroidPsdkServiceMgr;

            _cdpService = GetUnityJavaObject();

            var cdpDelegate = new AndroidJavaObject(
                "com.tabtale.publishingsdk.unity.UnityCrossDevicePersistencyDelegate");
            if (cdpDelegate == null)
            {
                Debug.LogError("com.tabtale.publishingsdk.unity.UnityCrossDevicePersistencyDelegate NULL");
                return;
            }

            _sm.JavaClass.CallStatic("setCrossDevicePersistencyDelegate", cdpDelegate);
        }

        #region IPsdkCrossDevicePersistency

        public void SetObjectForKey(string obj, string key)
        {
            if (_cdpService == null)
            {
                _cdpService = GetUnityJavaObject();
            }
            
            if (_cdpService != null)
            {
                // The Java method takes the key first and the value second, the reverse of this
                // method's parameters; its boolean result is discarded.
                _cdpService.Call<Boolean>("setObject", key, obj);
            }
        }

        public string ObjectForKey(string key)
        {
            if (_cdpService == null)
            {
                _cdpService = GetUnityJavaObject();
            }
            
            if (_cdpService != null)
            {
                // Falls through to return null when the Java object is still unavailable, the same
                // result a missing key would give.
                return _cdpService.Call<String>("objectForKey", key);
            }
            
            return null;
        }

        public void OnStoreChangeResponse(CDPResponse response)
        {
            if (_cdpService == null)
            {
                _cdpService = GetUnityJavaObject();
            }
            
            if (_cdpService != null)
            {
                // The response crosses to Java as its ToString text.
                _cdpService.Call("onStoreChangeResponse", response.ToString());
            }
        }

        #endregion

        #region IPsdkService

        public void psdkStartedEvent()
        {
        }
        #endregion

        public AndroidJavaObject GetUnityJavaObject()
        {
            try
            {
                // Fetches only while nothing is cached, so after the first success every later
                // call returns the same Java object.
                if (_cdpService == null && _sm != null && _sm.GetUnityJavaObject() != null)
                {
                    _cdpService = _sm.GetUnityJavaObject().Call<AndroidJavaObject>("getCrossDevicePersistency");
                }

            }
            catch (Exception e)
            {
                // Any bridge exception is logged and turned into a null result, so callers see the
                // same outcome as an unavailable service.
                Debug.LogException(e);
                return null;
            }

            return _cdpService;
        }

        #region IPsdkCrossDevicePersistencyInternal

        public void OnSignedInToGooglePlayServices()
        {
            if (_cdpService == null)
            {
                _cdpService = GetUnityJavaObject();
            }
            
            if (_cdpService != null)
            {
                _cdpService.Call("onSignedInToGooglePlayServices");
            }
        }
        #endregion
    }
}
