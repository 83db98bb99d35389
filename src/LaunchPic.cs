/*
 * Keeps a launch picture alive across scene loads and hides it either two seconds after showing it
 * or, when an ad is shown, once the plugin reports the ad is being removed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LaunchPic : MonoBehaviour
{

    public GameObject shakeIt;
    public GameObject kidFood;

    // Use this for initialization
    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void ShowLauncherPic()
    {
        kidFood.SetActive(true);
        Debug.Log("显示launchPic");

        bool isShow = false;
        // An ad is tried only at or after showBannerSceneIdx and only when ads were not removed by
        // purchase; the result of ShowAd decides which hiding path runs.
        if (SceneManager.GetActiveScene().buildIndex >= PluginManager.Instance.showBannerSceneIdx)
        {
            if (PluginManager.Instance.IsAdRemovedByIAP == false)
            {
                isShow = PluginManager.Instance.adsPlugin.ShowAd((int)AdType.BannerAndInterstitialAtOnce);

            }
        }

        if (isShow == false)
        {
            StartCoroutine(HideLuanchPic());
        }
        else
        {
            System.Action<AdType> hidePic = null;
            hidePic = delegate
            {
                PluginManager.Instance.OnAdsWillRemoveHandler -= hidePic;
                kidFood.SetActive(false);
                shakeIt.SetActive(false);
                Debug.Log("关闭launchPic");
            };
            PluginManager.Instance.OnAdsWillRemoveHandler += hidePic;
        }
    }

    IEnumerator HideLuanchPic()
    {
        yield return new WaitForSeconds(2);
        kidFood.SetActive(false);
        shakeIt.SetActive(false);
    }
}
