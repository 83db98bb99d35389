/*
 * Runs a small store popup for one locked item. It starts off-screen and drops in with a sibling
 * "BlackMask" overlay. The player can close it, switch to the full shop, buy through IAPManager,
 * or unlock the item for free by watching an ad. The opener must set lockItem before the free
 * button is used. Both ad paths end in OnUnlocked, which records the unlock time and hides that
 * item's lock. Closing or leaving for the shop unsubscribes the ad-closing handler, clears
 * MyUtil.isMiniStoreLoad and destroys the popup 1.2 s later.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MiniStoreMgr : MonoBehaviour
{
    public Transform btnClose;

    /// <summary>
    /// Child 1 must carry the Text shown by ShowTips; the panel is shown and hidden by scaling it
    /// to one and zero.
    /// </summary>
    public Transform tips;
    /// <summary>
    /// lock item you open
    /// </summary>
    [NonSerialized]
    public LockItem lockItem;

    private GameObject mask;
    private Transform _root;

    void Start()
    {
        // Parks the popup 1200 units up, the same offset used when loading the full shop.
        this.transform.localPosition = new Vector3(0, 1200, 0);
        mask = transform.parent.Find("BlackMask").gameObject;
    }

    void ShowTips(string s)
    {
        tips.GetChild(1).GetComponent<Text>().text = s;
        tips.DOScale(Vector2.one, 0.25f);
    }

    /// <summary>
    /// show store open animation
    /// </summary>
    /// <param name="root"></param>
    public void ShowStore(Transform root,bool show = true)
    {
        // Kept so the full shop can later be loaded under the same parent.
        _root = root;
        MyUtil.ShowWinDropDown(transform, delegate
        {
            mask.SetActive(true);
        }, null,show);
    }

    /// <summary>
    /// hide store and set event close
    /// </summary>
    public void BtnEvent_HideStore()
    {
        // Unsubscribed before closing so the ad plugin cannot call back into this object after it
        // is destroyed.
        PluginManager.Instance.OnAdsWillRemoveHandler -= OnAdsWillRemoveHandler;
        MyUtil.BtnOnClickAnimation(btnClose);
        MyUtil.ShowWinDropDown(transform, null, delegate
        {
            MyUtil.isMiniStoreLoad = false;
            mask.SetActive(false);
            Destroy(this.gameObject, 1.2f);
        }, false);
    }

    /// <summary>
    /// delay show shop.
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowShop()
    {
        // 0.85 s is less than the 1.2 s destroy delay; the coroutine runs on this object and would
        // stop if the object were destroyed first.
        yield return new WaitForSeconds(0.85f);
        MyUtil.LoadShop(_root, new Vector3(0, 1200, 0), Vector3.one);
    }

    /// <summary>
    /// open the shop
    /// </summary>
    public void BtnEvent_OpenShop()
    {
        PluginManager.Instance.OnAdsWillRemoveHandler -= OnAdsWillRemoveHandler;
        MyUtil.ShowWinDropDown(transform, null, delegate
        {
            MyUtil.isMiniStoreLoad = false;
            StartCoroutine(ShowShop());
            Destroy(this.gameObject, 1.2f);
        }, false);
    }

    /// <summary>
    /// buy item using sdk
    /// </summary>
    /// <param name="index"></param>
    public void BtnEvent_BuyItem(int index)
    {
        MyUtil.PlayOnceM("Click button");
        BuyItemSDK(index);
    }

    private void BuyItemSDK(int index)
    {
        // Indices 0 and 2 do nothing. Index 1 buys the full version unless all three separate
        // flags are already set. Index 3 buys all food unless the full version or food is already
        // owned.
        switch (index)
        {
            case 0:
                break;
            case 1:
                if (IAPManager.GetIAPMgr._unLockAllDec && IAPManager.GetIAPMgr._unLockNoAds && IAPManager.GetIAPMgr._unLockAllFood)
                {
                    ShowTips("You have already bought all !");
                }
                else
                {
                    IAPManager.GetIAPMgr.BuyFullVersion();
                }
                break;
            case 2:
                break;
            case 3:
                if (IAPManager.GetIAPMgr._unLockAllVersion)
                {
                    ShowTips("You have already bought all !");
                }
                else if (IAPManager.GetIAPMgr._unLockAllFood)
                {
                    ShowTips("You have already bought this !");
                }
                else
                {
                    IAPManager.GetIAPMgr.BuyAllFood();
                }
                break;
        }
    }

    /// <summary>
    /// unlock item using ads
    /// </summary>
    public void BtnEvent_GetFree()
    {
        // In the editor, ads are skipped and the item unlocks immediately.
        if (Application.isEditor)
        {
            OnUnlocked();
            return;
        }

        if (lockItem.lockType == LockItem.ELockType.vedio)
        {
            MyUtil.Log("视频解锁");
            // Sound is muted for the video and restored on reward, when a rewarded ad is removed,
            // or right away if no ad could be shown.
            AudioManager.Instance.volume = 0;
            PluginManager.Instance.OnAdsRemoveHandler += OnAdsRemovedHandler;
            bool state = PluginManager.Instance.ShowRewardAdOrShowCrossIfRewardNotReady((itemName, amount, isSkipped) =>
            {
                OnAdsRewardHandler(itemName, amount, isSkipped);
                // The store closes only after the reward callback has unlocked the item.
                BtnEvent_HideStore();
            });
            if (!state)
            {
                AudioManager.Instance.volume = 1;
            }
        }
        else
        {
            MyUtil.Log("广告解锁");
            PluginManager.Instance.ShowInterstitialRewardAd(OnAdsHandle);
            // Removing before adding keeps exactly one subscription even if the button is pressed
            // repeatedly.
            PluginManager.Instance.OnAdsWillRemoveHandler -= OnAdsWillRemoveHandler;
            PluginManager.Instance.OnAdsWillRemoveHandler += OnAdsWillRemoveHandler;
        }
    }

    void OnAdsWillRemoveHandler(AdType adType)
    {
        BtnEvent_HideStore();
    }

    /// <summary>
    /// The flag is ignored; the item unlocks whatever the ad reports.
    /// </summary>
    void OnAdsHandle(bool s)
    {
        OnUnlocked();
    }

    void OnAdsRewardHandler(string itemName, int amount, bool isSkipped)
    {
        RemoveAllVideoListeners();
        OnUnlocked();
        AudioManager.Instance.volume = 1;
    }

    /// <summary>
    /// Removal of other ad types is ignored; only a closed rewarded ad detaches the video listeners
    /// and restores volume.
    /// </summary>
    void OnAdsRemovedHandler(AdType adType)
    {
        if (adType == AdType.AdTypeRewardedAds)
        {

            RemoveAllVideoListeners();
            AudioManager.Instance.volume = 1;
        }
    }

    void RemoveAllVideoListeners()
    {
        PluginManager.Instance.OnAdsRewardHandler -= OnAdsRewardHandler;
        PluginManager.Instance.OnAdsRemoveHandler -= OnAdsRemovedHandler;
    }

    void OnUnlocked()
    {
        AudioManager.Instance.volume = 1;
        lockItem.SetUnlockTime();
        lockItem.gameObject.SetActive(false);
    }

    /// <summary>
    /// i know tips
    /// </summary>
    public void Btnevent_Sure()
    {
        tips.DOScale(Vector2.zero, 0.25f);
    }
}
