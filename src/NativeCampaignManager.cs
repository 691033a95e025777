/*
 * Shows a native campaign in videoRect at the configured location while the NativeCampaignBG
 * background is enabled. Enabling starts a coroutine that retries every half second until the
 * campaign reports it is shown. Disabling stops that retrying and hides the location.
 */
using System.Collections;
using TabTale.Plugins.PSDK;
using UnityEngine;

public class NativeCampaignManager : MonoBehaviour
{
    public Camera guiCamera;
    public GameObject videoFrame;
    public RectTransform videoRect;
    public string location = "homeScreen";

    private void Awake()
    {
        NativeCampaignBG.EnableEvent += NativeCampaignBgOnEnableEvent;
        NativeCampaignBG.DisableEvent += NativeCampaignBgOnDisableEvent;
    }


    private void OnDestroy()
    {
        NativeCampaignBG.EnableEvent -= NativeCampaignBgOnEnableEvent;
        NativeCampaignBG.DisableEvent -= NativeCampaignBgOnDisableEvent;
    }

    private void NativeCampaignBgOnDisableEvent()
    {
        // Stopping retries first keeps a pending attempt from showing the campaign after it has
        // been hidden.
        StopAllCoroutines();
        if (PSDKMgr.Instance != null && PSDKMgr.Instance.GetNativeCampaign() != null)
        {
            PSDKMgr.Instance.GetNativeCampaign().HideLocation(location);
        }
    }

    private void NativeCampaignBgOnEnableEvent()
    {
        StartCoroutine(CheckNativeCampaignCoro());
    }

    private IEnumerator CheckNativeCampaignCoro()
    {
        // The loop ends once ShowLocation returns true.
        while (!ShowLocation())
        {

            yield return new WaitForSeconds(0.5f);

        }
    }

    private bool ShowLocation()
    {
        // Stays false when the manager or campaign is missing, so the video frame is hidden after
        // every failed attempt.
        bool result = false;
        if (PSDKMgr.Instance != null && PSDKMgr.Instance.GetNativeCampaign() != null)
        {
            PsdkUtils.NativeLog("trying to show native campaign");
            result = PSDKMgr.Instance.GetNativeCampaign().ShowLocation(location, videoRect, guiCamera);
            PsdkUtils.NativeLog("show native campaign result: " + result);
        }
        videoFrame.SetActive(result);
        return result;
    }
}
