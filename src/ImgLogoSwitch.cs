/*
 * On Awake, shows the Android logo and hides the iOS one; disabling hides both logos.
 */
using UnityEngine;

public class ImgLogoSwitch : MonoBehaviour
{

    public GameObject logoIOS;
    public GameObject logoAndroid;

    void Awake()
    {
        logoIOS.SetActive(false);
        logoAndroid.SetActive(true);
    }

    private void OnDisable()
    {
        logoIOS.SetActive(false);
        logoAndroid.SetActive(false);
    }
}
