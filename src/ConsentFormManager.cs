/*
 * Each time it is enabled, shows either the consent buttons or the no-consent buttons, depending
 * on whether the consent service asks for a privacy-policy option. The button click opens the
 * privacy settings.
 */
using System.Collections.Generic;
using TabTale.Plugins.PSDK;
using UnityEngine;

public class ConsentFormManager : MonoBehaviour {

    public List<GameObject> buttonsNoConsent;
    public List<GameObject> buttonsConsent;

    private void OnEnable()
    {
        foreach (var button in buttonsNoConsent)
        {
            button.SetActive(!ShouldShowPrivacyPolicyOption);
        }
        
        foreach (var button in buttonsConsent)
        {
            button.SetActive(ShouldShowPrivacyPolicyOption);
        }
    }

    public void OnPrivacySettingsButtonClick()
    {
        PSDKMgr.Instance.GetConsentService().ShowPrivacySettings();
    }

    /// <summary>
    /// False when the manager or its consent service is absent, which leaves the no-consent buttons
    /// showing.
    /// </summary>
    private bool ShouldShowPrivacyPolicyOption
    {
        get
        {
            return PSDKMgr.Instance != null
                   && PSDKMgr.Instance.GetConsentService() != null
                   && PSDKMgr.Instance.GetConsentService().ShouldShowPrivacyPolicyOption();
        }
    }

}
