/*
 * Editor stub that discards writes, answers every read with null and ignores notifications, so
 * game code must cope with values never being stored.
 */
namespace TabTale.Plugins.PSDK
{
    public class UnityPsdkCrossDevicePersistencyService :  IPsdkCrossDevicePersistency, IPsdkCrossDevicePersistencyInternal, IPsdkService
    {
        public UnityPsdkCrossDevicePersistencyService()
        {
        }

        #region IPsdkCrossDevicePersistency

        public void SetObjectForKey(string obj, string key)
        {
        }

        /// <summary>
        /// Null here means every key reads as unset when running in the editor.
        /// </summary>
        public string ObjectForKey(string key)
        {
            return null;
        }

        public void OnStoreChangeResponse(CDPResponse response)
        {
        }
        #endregion

        #region IPsdkService

        public void psdkStartedEvent()
        {
        }
        #endregion

        #region IPsdkCrossDevicePersistencyInternal

        public void OnSignedInToGooglePlayServices()
        {
        }
        #endregion
    }
}
