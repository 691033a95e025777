/*
 * Opens one of two fixed web pages, chosen by buttonName, when buttonClick is called. The URL is
 * picked on every call, so a runtime change to buttonName applies on the next click.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForParentsButtons : MonoBehaviour
{
    public enum ButtonName
    {
        PrivacyPolicy,
        TermsOfUse
    };

    private string pUrl;
    public ButtonName buttonName;

    public void buttonClick()
    {
        if (buttonName == ButtonName.PrivacyPolicy)
            pUrl = "https://publisher.example/privacy_policy_none_multiview.html";
        if (buttonName == ButtonName.TermsOfUse)
            pUrl = "https://publisher.example/terms_of_use_none_multiview.html";
        Application.OpenURL(pUrl);
    }
}
