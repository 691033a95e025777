// Stands in for the publishing SDK's facade (ads, analytics, purchase reports). No ad network is here: nothing is
// shown, callbacks are called at once, and rewarded video and ad locations are never ready unless a test's own call
// sets RvReadyForTests or LocationsReadyForTests. Events and purchase reports are logged as "[psdk] ..." lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    public class PsdkWrapper : PsdkSingleton<PsdkWrapper>
    {
        /// <summary>The SDK's own PlayerPrefs flag for ads disabled.</summary>
        public const string AdsDisabledKey = "publishing_service/are_ads_disabled";

        public static bool RvReadyForTests;
        public static bool LocationsReadyForTests;

        /// <summary>Seconds of real time since start-up.</summary>
        public static float GetTimeForLogEvents() => Time.realtimeSinceStartup;

        public void LogEvent(string eventName, Dictionary<string, object> eventParams)
        {
            var pairs = eventParams == null ? Enumerable.Empty<string>()
                : eventParams.Select(p => string.Format(CultureInfo.InvariantCulture, "{0}={1}", p.Key, p.Value));
            Debug.Log($"[psdk] event {eventName} {{{string.Join(", ", pairs)}}}");
        }

        public void ShowFail(Action onClosed) => ShowNothing("fail", onClosed);

        public void ShowSessionStart(Action onClosed) => ShowNothing("session start", onClosed);

        public void ShowSessionStart(bool firstSession, Action onClosed) => ShowNothing("session start", onClosed);

        public bool IsRvReady() => RvReadyForTests;

        public bool IsLocationReady(string location) => LocationsReadyForTests;

        public void Show(string location) => Debug.Log($"[psdk] show {location}: nothing to show");

        /// <summary>The ad closes unrewarded one frame later.</summary>
        public void ShowRewardAd()
        {
            Debug.Log("[psdk] show rewarded ad: no ad network");
            StartCoroutine(CloseRewardAd());
        }

        public void DisableAdsPermanently()
        {
            PlayerPrefs.SetInt(AdsDisabledKey, 1);
            Debug.Log("[psdk] ads disabled");
        }

        public void ReportPurchase(string price, string currency, string productId)
        {
            Debug.Log($"[psdk] purchase {productId} {price} {currency}");
        }

        private static void ShowNothing(string placement, Action onClosed)
        {
            Debug.Log($"[psdk] {placement} ad: nothing shown");
            onClosed?.Invoke();
        }

        private IEnumerator CloseRewardAd()
        {
            yield return null;
            PsdkEventSystem.Instance.RewardedAdClosed(false);
        }
    }
}
