/*
 * Holds the four purchase unlock flags and turns store purchases and restores into unlocks. Each
 * product ID string is also the PlayerPrefsX key its flag is saved under, so InitLockState reloads
 * what the unlock methods wrote. The Buy methods either unlock at once in the editor or debug mode
 * or start a purchase and wait for OnPurchaseSuccess, and restore results go through the same
 * unlock methods. Every unlock closes an open mini store, and the full version and no-ads unlocks
 * also turn ads off.
 */
using System.Collections.Generic;
using UnityEngine;

public class IAPManager
{

    static IAPManager _iapMgr = null;
    /// <summary>
    /// Created on first access and shared from then on.
    /// </summary>
    public static IAPManager GetIAPMgr
    {
        get
        {
            if (_iapMgr == null)
            {
                _iapMgr = new IAPManager();
            }
            return _iapMgr;
        }
    }

    public bool _unLockAllVersion;
    public bool _unLockAllFood;
    public bool _unLockAllDec;
    public bool _unLockNoAds;


    string FullVersionID = "com.welvato.ice_cream_master.unlockall";
    string AllFoodID = "com.welvato.ice_cream_master.food";
    string AllDecorationsID = "com.welvato.ice_cream_master.decorations";
    string NoAdsID = "com.welvato.ice_cream_master.noads";

    /// <summary>
    /// Filled by LockItem.SetUnlockTime; LockItem's lock check reads the saved PlayerPrefs value,
    /// not this dictionary.
    /// </summary>
    public Dictionary<string, long> unLockTimeDic = new Dictionary<string, long>();


    public void InitLockState()
    {
        _unLockAllVersion = PlayerPrefsX.GetBool(FullVersionID, false);
        _unLockAllFood = PlayerPrefsX.GetBool(AllFoodID, false);
        _unLockAllDec = PlayerPrefsX.GetBool(AllDecorationsID, false);
        _unLockNoAds = PlayerPrefsX.GetBool(NoAdsID, false);
    }

    public void BuyFullVersion()
    {
        // In the editor or debug mode no store call is made and the product counts as bought.
        if (Application.isEditor|| MyUtil.isDebug)
        {
            OnPurchaseSuccess(FullVersionID);
            return;
        }
        PluginManager.Instance.PurchaseById(FullVersionID, SkuType.Managed);
        // The success handler is attached after the purchase request has been sent.
        PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
    }

    public void BuyAllFood()
    {
        if (Application.isEditor || MyUtil.isDebug)
        {
            OnPurchaseSuccess(AllFoodID);
            return;
        }
        PluginManager.Instance.PurchaseById(AllFoodID, SkuType.Managed);
        PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
    }

    public void BuyAllDecorations()
    {
        if (Application.isEditor || MyUtil.isDebug)
        {
            OnPurchaseSuccess(AllDecorationsID);
            return;
        }
        PluginManager.Instance.PurchaseById(AllDecorationsID, SkuType.Managed);
        PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
    }

    public void BuyNoAds()
    {
        if (Application.isEditor || MyUtil.isDebug)
        {
            OnPurchaseSuccess(NoAdsID);
            return;
        }
        PluginManager.Instance.PurchaseById(NoAdsID, SkuType.Managed);
        PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;
    }

    void OnPurchaseSuccess(string s)
    {
        MyUtil.Log("购买成功" + s);
        if (s.Equals(FullVersionID))
        {
            HideShopStore();
            UnLockAllVersion();
        }
        else if (s.Equals(AllFoodID))
        {
            HideShopStore();
            UnLockAllFood();
        }
        else if (s.Equals(AllDecorationsID))
        {
            HideShopStore();
            UnLockAllDec();
        }
        else if (s.Equals(NoAdsID))
        {
            HideShopStore();
            UnLockNoAds();
        }
    }

    public void Restore()
    {
        // Handlers are attached before the restore request is sent.
        PluginManager.Instance.OnRestoreQuerySuccessEvent += OnRestoreQuerySuccess;
        PluginManager.Instance.OnRestoreSuccessEvent += OnRestoreSuccess;
        PluginManager.Instance.RestoreAllPurchases();
    }
    /// <summary>
    /// Each ID is checked against every product separately, so one restore can unlock several
    /// products.
    /// </summary>
    void OnRestoreQuerySuccess(string[] iapIds)
    {
        if (iapIds != null && iapIds.Length > 0)
        {

            for (int i = 0; i < iapIds.Length; i++)
            {
                string per = iapIds[i];
                Debug.Log("norsaren:" + per + "   <- " + i + " len = " + iapIds.Length);
                if (per.Equals(FullVersionID))
                {
                    HideShopStore();
                    UnLockAllVersion();
                }

                if (per.Equals(AllFoodID))

                {
                    HideShopStore();
                    UnLockAllFood();
                }

                if (per.Equals(AllDecorationsID))

                {
                    HideShopStore();
                    UnLockAllDec();
                }

                if (per.Equals(NoAdsID))
                {
                    HideShopStore();
                    UnLockNoAds();
                }
            }
        }
    }

    void OnRestoreSuccess(string str)
    {
        // Turns ads off on any restore success, whatever was restored.
        PluginManager.Instance.IsAdRemovedByIAP = true;
    }

    /// <summary>
    /// The flag is saved so InitLockState sees it on the next launch, and ads are turned off as
    /// part of the full version.
    /// </summary>
    void UnLockAllVersion()
    {
        _unLockAllVersion = true;
        PlayerPrefsX.SetBool(FullVersionID, _unLockAllVersion);
        //解锁完整版本后 ，广告自动消失

        PluginManager.Instance.IsAdRemovedByIAP = true;
    }

    void UnLockAllFood()
    {
        _unLockAllFood = true;
        PlayerPrefsX.SetBool(AllFoodID, _unLockAllFood);
    }

    void UnLockAllDec()
    {
        _unLockAllDec = true;
        PlayerPrefsX.SetBool(AllDecorationsID, _unLockAllDec);
    }

    void UnLockNoAds()
    {
        _unLockNoAds = true;
        PlayerPrefsX.SetBool(NoAdsID, _unLockNoAds);

        PluginManager.Instance.IsAdRemovedByIAP = true;
    }

    void HideShopStore()
    {
        // Finds the store by the name Unity gives an instantiated clone; GameObject.Find returns
        // only active objects, so a hidden store is left alone.
        GameObject store = GameObject.Find("MiniStore(Clone)");
        if (store != null)
        {
            store.GetComponent<MiniStoreMgr>().BtnEvent_HideStore();
        }
    }
}
