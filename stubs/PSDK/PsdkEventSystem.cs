// Stands in for the publishing SDK's event system: onPsdkReady fires once, half a second of real time after the SDK
// object starts (by then the game has loaded its data), and a rewarded ad closes unrewarded, as no ad network is here.
using System;
using System.Collections;
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    public class PsdkEventSystem : PsdkSingleton<PsdkEventSystem>
    {
        private const float ReadyDelay = 0.5f;

        public event Action onPsdkReady;
        public event Action<bool> onRewardedAdDidClosedWithResultEvent;

        private void Start()
        {
            StartCoroutine(RaiseReady());
        }

        private IEnumerator RaiseReady()
        {
            float readyAt = Time.realtimeSinceStartup + ReadyDelay;
            while (Time.realtimeSinceStartup < readyAt)
                yield return null;
            Debug.Log("[psdk] ready");
            onPsdkReady?.Invoke();
        }

        internal void RewardedAdClosed(bool rewarded)
        {
            Debug.Log($"[psdk] rewarded ad closed, rewarded: {rewarded}");
            onRewardedAdDidClosedWithResultEvent?.Invoke(rewarded);
        }
    }
}
