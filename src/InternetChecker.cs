/*
 * Checks the connection by requesting a site chosen by system language, and publishes the result
 * in a static flag and through EventsManager. While offline during gameplay, it checks again every
 * two seconds.
 */
using Assets.Scripts.Tools;
using Assets.Scripts.UI;
using System.Collections;
using UnityEngine;

public class InternetChecker : MonoBehaviour
{
    /// <summary>
    /// Starts as true, so code that reads it before the first check finishes treats the device as
    /// online.
    /// </summary>
    public static bool InternetAvaiable = true;

    private static InternetChecker _instance;
    public static InternetChecker Instance
    {
        get { return _instance; }
    }

    private string internetCheckSite;

    void Awake()
    {
        Debug.Log("Internet Checker::Waking Up");
        // Chinese system languages use a different check site from every other language.
        internetCheckSite = Application.systemLanguage == SystemLanguage.Chinese ||
            Application.systemLanguage == SystemLanguage.ChineseSimplified ||
            Application.systemLanguage == SystemLanguage.ChineseTraditional ?
            "http://www.baidu.com/" : "http://google.com";
        _instance = this;
    }

    public void Start()
    {
        Debug.Log("Internet Checker::Starting");
        CheckInternet();
    }

    public void CheckInternet()
    {
        StartCoroutine(CheckInternetConnection());
    }

    IEnumerator CheckInternetConnection()
    {
            
        WWW www = new WWW(internetCheckSite);
        yield return www;
        if (www.error != null)
        {
                UpdateState(false);
            // Retries repeat only while the GUI is in gameplay; outside gameplay, a failed check
            // is not repeated until CheckInternet is called again.
            if (GuiController.Instance.GetCurrentState() == GuiState.Gameplay)
            {
                yield return new WaitForSeconds(2f);
                CheckInternet();
            }
        }
        else
        {
                UpdateState(true);
        }
    }
    void UpdateState(bool value)
    {
            Debug.LogFormat("Internet Checker::Connection::{0}", value);
        InternetAvaiable = value;

        // Raised on every check result, even when the value has not changed.
        EventsManager.InternetBecomeAvailable(value);

    }
}
