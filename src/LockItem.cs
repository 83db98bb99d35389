/*
 * Shows a lock over an item until a purchase or a day-long unlock opens it. Update hides the
 * object as soon as CheckUnlockState reports it open. Clicking a locked food opens the mini store,
 * while other types play a rewarded ad and on success SetUnlockTime saves the current time under a
 * key built from type and id. CheckUnlockState rebuilds the same key and keeps the item open for
 * up to a day, unless a purchase flag or id 0 already opens it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

//解锁图标
public class LockItem : MonoBehaviour
{

    public int id;

    public DynamicAsset icon;//锁的图标
    string _iconPath = "SHAKE5015/";
    public enum EItemType
    {
        food,

        icecreamMachine_fish,
        icecreamMachine_watermelon,
        icecreamRoll,
        icecreamCup,
        iceceramMake,
        roseCrem,


        decorate
    }
    public EItemType itemType;

    public enum ELockType
    {
        ads, //广告解锁
        vedio//视频解锁
    }
    public ELockType lockType;

    public Transform selectFood;//在商城上选择的东西

    public int decorateType;

    // Use this for initialization
    void Start()
    {
        if (lockType == ELockType.ads)
        {
            icon.url = _iconPath + "lock_2.png";

            StartCoroutine(MyUtil.SetImgNativeSize(icon.transform, 0.5f));

            if (itemType==EItemType.decorate)
            {
                StartCoroutine(SetIconSize());
            }
        }
        else
        {
            icon.url = _iconPath + "vedioLock.png";
        }
        StartCoroutine(MyUtil.SetImgNativeSize(icon.transform, 0.2f));
    }

    IEnumerator SetIconSize()
    {
        // The 50x60 size for decoration locks is applied a quarter second after the native-size
        // reset at 0.5 s, so that reset does not undo it.
        yield return new WaitForSeconds(0.75f);
        icon.transform.GetComponent<RectTransform>().sizeDelta= new Vector2(50, 60);

    }


    //设置装饰类型  侧边0  顶部1
    public void SetDecorateType(int type)
    {
        decorateType = type;
    }

    // Update is called once per frame
    void Update()
    {
        // Once this sets the object inactive Unity stops calling Update, so the lock stays hidden
        // until something reactivates it.
        this.gameObject.SetActive(CheckUnlockState());
    }

    public void OnClick()
    {

        if (itemType == EItemType.food)
        {
            //弹出小商店
            transform.parent.DOShakeScale(0.8f, 0.15f, 5, 45f, true);
            MiniStoreMgr mini = MyUtil.LoadMiniStore(MakeFoodsMgr.instnce.transform.parent, new Vector2(0, 1200), Vector2.one);

            if (mini != null)
            {
                mini.lockItem = this;
            }
            MakeFoodsMgr.instnce.transform.parent.Find("BlackMask").gameObject.SetActive(true);
        }
        else
        {
            // In the editor the ad is skipped and the item unlocks at once.
            if (Application.isEditor == true)
            {
                MyUtil.Log("编辑器解锁");
                SetUnlockTime();
                this.gameObject.SetActive(false);
                return;
            }
            //看广告解锁
            MyUtil.Log("广告解锁");
            PluginManager.Instance.ShowInterstitialRewardAd(delegate (bool show)
            {
                // Unlocks only when the callback reports true.
                if (show)
                {
                    SetUnlockTime();
                    this.gameObject.SetActive(false);
                }
            });
        }
    }

    //解锁
    public void SetUnlockTime()
    {
        string str = itemType.ToString() + id.ToString();
        if (itemType == EItemType.decorate)
        {
            // Decoration keys add decorateType to the enum before converting: decorate + 0 prints
            // as decorate, while decorate + 1 is 8, which has no name and prints as 8, so id 3
            // gives decorate3 or 83.
            str = (itemType + decorateType).ToString() + id.ToString();
        }

        long unLockTime = MyUtil.NowTimeToUT();
        MyUtil.Log("当前秒数" + unLockTime);

        IAPManager.GetIAPMgr.unLockTimeDic.Add(str, unLockTime);
        // Saved as a string under the same key CheckUnlockState reads.
        PlayerPrefs.SetString(str, unLockTime.ToString());
    }

    /// <summary>
    /// 86400, the seconds in a day; an unlock stays in effect while curTime - srcTime is at most
    /// this.
    /// </summary>
    const long day = 24 * 60 * 60;
    //检查是否解锁完毕
    public bool CheckUnlockState()
    {
        // Returns true while the item is still locked, which keeps the lock object shown.
        if (IAPManager.GetIAPMgr._unLockAllVersion == true)
        {
            return false;
        }
        if (itemType == EItemType.food || itemType == EItemType.icecreamMachine_fish ||
            itemType == EItemType.icecreamMachine_watermelon || itemType == EItemType.icecreamRoll || itemType == EItemType.roseCrem
            || itemType == EItemType.iceceramMake)
        {
            // Id 0 of the food-like types never shows a lock.
            if (IAPManager.GetIAPMgr._unLockAllFood == true || id == 0)
            {
                return false;
            }

            string str = itemType.ToString() + id.ToString();
            long curTime = MyUtil.NowTimeToUT();
            // A missing key parses as 0, so the difference is the whole current time value, which
            // leaves the item locked whenever that value exceeds a day.
            long srcTime = long.Parse(PlayerPrefs.GetString(str, "0"));
            long total = curTime - srcTime;

            return total > day;

        }
        else if (itemType == EItemType.decorate || itemType == EItemType.icecreamCup)
        {
            // Decorations and cups share the all-decorations purchase flag.
            if (IAPManager.GetIAPMgr._unLockAllDec == true)
            {
                return false;
            }

            string str = itemType.ToString() + id.ToString();
            if (itemType == EItemType.decorate)
            {
                str = (itemType + decorateType).ToString() + id.ToString();
            }
            long curTime = MyUtil.NowTimeToUT();
            long srcTime = long.Parse(PlayerPrefs.GetString(str, "0"));
            long total = curTime - srcTime;

            return total > day;

        }
        else
        {
            if (IAPManager.GetIAPMgr._unLockNoAds == true)
            {
                return false;
            }

            string str = itemType.ToString() + id.ToString();
            long curTime = MyUtil.NowTimeToUT();
            long srcTime = long.Parse(PlayerPrefs.GetString(str, "0"));
            long total = curTime - srcTime;

            return total > day;

        }
    }
}
