// Stands in for the publishing SDK's manager and its consent service: no privacy-policy option is due in this region,
// and showing the privacy settings is only logged. Also PsdkUtils.NativeLog.
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    public class PSDKMgr
    {
        /// <summary>Null until the SDK starts (its first component wakes).</summary>
        public static PSDKMgr Instance { get; private set; }

        private readonly PsdkConsentService consentService = new PsdkConsentService();

        internal static void Start()
        {
            if (Instance != null)
                return;
            Instance = new PSDKMgr();
            Debug.Log("[psdk] started");
        }

        public PsdkConsentService GetConsentService() => consentService;
    }

    public class PsdkConsentService
    {
        public bool ShouldShowPrivacyPolicyOption() => false;

        public void ShowPrivacySettings() => Debug.Log("[psdk] show privacy settings");
    }

    public static class PsdkUtils
    {
        public static void NativeLog(string message) => Debug.Log("[psdk] " + message);
    }
}
