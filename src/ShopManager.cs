/*
 * Shop panel for in-app purchases. Start parks the panel above view, ShowShop drops it in and
 * starts idle animations on the four item buttons, and BtnEvent_HideShop lifts it out, hides the
 * sibling BlackMask and destroys the panel. Each purchase button passes its slot index to
 * BtnEvent_BuyItem, which checks the unlock flags on IAPManager.GetIAPMgr and either starts that
 * purchase or pops up the tips box. Btnevent_Sure closes the tips box again.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class ShopManager : MonoBehaviour
{
    public Transform btnClose;
    /// <summary>
    /// Slot order matters: 0 is all decorations, 1 is the full version, 2 is no ads and 3 is all
    /// food. It matches both the idle animations in ShowShop and the cases in BuyItemSDK, so a
    /// button's index must stay within this array.
    /// </summary>
    public Transform[] itemSells = new Transform[4];
    public Transform tips;
    GameObject mask;
    // Use this for initialization
    void Start()
    {
        Init();
    }

    void Init()
    {
        // Parks the panel 1200 units above its parent's centre until ShowShop moves it.
        transform.localPosition = new Vector3(0, 1200, 0);
        // The mask must be a sibling named BlackMask; otherwise Find returns null and reading
        // gameObject throws.
        mask = transform.parent.Find("BlackMask").gameObject;
    }

    void ShowTips(string s )
    {
        // The message text sits on the tips box's second child, and scaling to one shows the box.
        tips.GetChild(1).GetComponent<Text>().text = s;
        tips.DOScale(Vector2.one, 0.25f);
    }

    public void ShowShop(bool show = true)
    {
        MyUtil.ShowWinDropDown(transform, () =>
        {
            MyUtil.StandbyAnimationRotate(itemSells[0], new Vector3(0.0f, 0.0f, 5.0f), 4.0f);

            MyUtil.StandbyAnimationScale(itemSells[1], new Vector2(0.95f, 1.0f), true, 4.0f);

            MyUtil.StandbyAnimationFloat(itemSells[2], -183, true, 3f);

            MyUtil.StandbyAnimationFloat(itemSells[3], -183, true, 3f);
        }, null, show);
    }

    public void BtnEvent_HideShop()
    {
        MyUtil.BtnOnClickAnimation(btnClose);
        MyUtil.BtnOnclickAudio("SHAKE5015/Sound/OnceM/Click button");
        // The second callback runs on hiding: it clears MyUtil.isShopLoad, hides the mask and
        // destroys the panel 1.2 s later.
        MyUtil.ShowWinDropDown(transform, null, () =>
        {
            MyUtil.isShopLoad = false;
            mask.SetActive(false);
            Destroy(this.gameObject, 1.2f);
        }, false);
    }

    public void BtnEvent_Restore()
    {
        IAPManager.GetIAPMgr.Restore();
    }

    public void BtnEvent_BuyItem(int index)
    {
        MyUtil.BtnOnClickAnimation(itemSells[index]);
        MyUtil.BtnOnclickAudio("SHAKE5015/Sound/OnceM/Click button");
        BuyItemSDK(index);
    }

    void BuyItemSDK(int index)
    {
        switch (index)
        {
            case 0:
                // Owning everything blocks every single-item purchase, so that check comes before
                // the item's own flag.
                if (IAPManager.GetIAPMgr._unLockAllVersion)
                {
                    ShowTips("You have already bought all !");
                }
                else if (!IAPManager.GetIAPMgr._unLockAllDec)
                {
                    IAPManager.GetIAPMgr.BuyAllDecorations();
                }
                else
                {
                    ShowTips("You have already bought this !");
                }
                break;
            case 1:
                // The full version counts as owned when the unlock-all flag is set or when all
                // three separate unlocks are set. For example, if decorations, no-ads and food
                // were each bought separately, the tip shows instead of a purchase.
                if (IAPManager.GetIAPMgr._unLockAllVersion || (IAPManager.GetIAPMgr._unLockAllDec
                    && IAPManager.GetIAPMgr._unLockNoAds && IAPManager.GetIAPMgr._unLockAllFood))
                {
                    ShowTips("You have already bought all !");
                }
                else
                {
                    IAPManager.GetIAPMgr.BuyFullVersion();
                }
                break;
            case 2:
                if (IAPManager.GetIAPMgr._unLockAllVersion)
                {
                    ShowTips("You have already bought all !");
                }
                else if (!IAPManager.GetIAPMgr._unLockNoAds)
                {
                    IAPManager.GetIAPMgr.BuyNoAds();
                }
                else
                {
                    ShowTips("You have already bought this !");
                }
                break;
            case 3:
                if (IAPManager.GetIAPMgr._unLockAllVersion)
                {
                    ShowTips("You have already bought all !");
                }
                else if (!IAPManager.GetIAPMgr._unLockAllFood)
                {
                    IAPManager.GetIAPMgr.BuyAllFood();
                }
                else
                {
                    ShowTips("You have already bought this !");
                }
                break;
        }
    }

    public void Btnevent_Sure()
    {
        tips.DOScale(Vector2.zero, 0.25f);
    }
}
