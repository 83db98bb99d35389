/*
 * Runs the rating popup spawned by MyUtil.LoadRateUs. The popup starts above the view at y 1200
 * and drops in through MyUtil.ShowWinDropDown. Sure opens the SDK rating page and closes the
 * popup. Yes also rates, then closes after the tips panel shrinks. Why shows the tips panel. Not
 * Now hides the tips panel and closes. Closing hides the sibling BlackMask, clears
 * MyUtil.isRateUsLoad so another popup may load, and destroys the object after 1.2 s, the length
 * of its rise off screen.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RateUSManager : MonoBehaviour
{
    public Transform btnSure;
    public Transform btnYes;
    public Transform btnWhy;
    public Transform btnNotNow;
    public GameObject firstWin;
    public GameObject tipsWin;

    public GameObject mask;

    private Tweener _twShow;
    private void Start()
    {
        Init();
    }

    void Init()
    {
        this.gameObject.SetActive(true);
        this.transform.localPosition = new Vector3(0, 1200, 0);
        // The tips panel starts at zero scale, so it is invisible until BtnEvent_Why scales it up.
        tipsWin.transform.localScale = Vector2.zero;
        // The mask is looked up as a sibling named BlackMask under the same parent, replacing any
        // value set in the Inspector.
        mask = this.transform.parent.Find("BlackMask").gameObject;
    }
    /// <summary>
    /// 显示
    /// </summary>
    public void ShowWin(bool show = true)
    {
        MyUtil.ShowWinDropDown(this.transform,null, () =>
        {
            this.transform.DOLocalMoveY(1500, 1.2f);
        }, show);
        if (!show)
        {
            mask.SetActive(false);
            MyUtil.isRateUsLoad = false;
            // The 1.2 s delay matches the rise to y 1500, so the object is removed once it is off
            // screen.
            Destroy(this.gameObject, 1.2f);
        }
    }
    /// <summary>
    /// 确认去评分，关闭界面
    /// </summary>
    public void BtnEvent_Sure()
    {
        MyUtil.BtnOnClickAnimation(btnSure);
        MyUtil.BtnOnclickAudio();
        MyUtil.Log("确认");
        PluginManager.Instance.internalSDk.rateUs();
        ShowWin(false);
    }

    /// <summary>
    /// Yes 
    /// </summary>
    public void BtnEvent_Yes()
    {
        MyUtil.BtnOnClickAnimation(btnYes);
        MyUtil.BtnOnclickAudio();
        PluginManager.Instance.internalSDk.rateUs();
         // The tips panel shrinks first, and the popup closes from that tween's callback.
         MyUtil.ShowWinScale(tipsWin.transform,()=> {
             ShowWin(false);
         }, false);
        
    }
    /// <summary>
    /// why 提示
    /// </summary>
    public void BtnEvent_Why()
    {
        MyUtil.BtnOnClickAnimation(btnWhy);
        MyUtil.BtnOnclickAudio();
        MyUtil.ShowWinScale(tipsWin.transform, null);
    }

    /// <summary>
    /// 暂时不评论
    /// </summary>
    public void BtnEvent_NotNow()
    {
        MyUtil.BtnOnClickAnimation(btnNotNow);
        MyUtil.BtnOnclickAudio();
        MyUtil.ShowWinScale(tipsWin.transform, () => {
            ShowWin(false);
        }, false);
        MyUtil.Log("暂不");
    }

}
