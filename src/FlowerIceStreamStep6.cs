/*
 * Runs the rolling stage: a draggable roller (dragDrum) slides in with a moving hand hint.
 * RollUpPrompt then snaps the roller into place and passes pointer input from the roller to the
 * waffle. RollUp plays a frame-by-frame roll of the waffle sprite before showing the finished
 * pieces and a Next button. Raycast targets are toggled so pointer input goes to the roller before
 * the snap and to the waffle after it, and neither receives input once rolling starts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using UnityEngine.EventSystems;

public class FlowerIceStreamStep6 : MonoBehaviour
{
    //上一个
    public FlowerIceCream flowerIceCream;
    //松饼机结束状态
    public Transform[] root = new Transform[2];
    //松饼
    public DynamicAsset wafle;
    //松饼结束状态
    public Transform wafleEnd;
    //拖拽物品结束状态
    public Transform drunEnd;
    //拖拽
    public UGUIDrag dragDrum;
    //箭头
    public Transform arrow;
    //手势
    public Transform handPrompt;
    public Button btnNext;
    string _imgPath6 = "ZALDAVIA/MakeFoodsScene/Flower/Step6/";
    private void Start()
    {
        // Events are subscribed before setup, and InitStep6 places objects before Enter animates
        // the roller in from x 800.
        AddEvent();
        InitStep6();
        Enter();
    }
    private void AddEvent()
    {
        dragDrum.OnBeginDragAction += OnDrumBeginDrag;
    }
    private void InitStep6()
    {
        // The stage indices are reset, but no handler in this class checks mStep.
        MakeFoodsMgr.instnce.bStep = 5;
        MakeFoodsMgr.instnce.mStep = 0;
        wafle.url = _imgPath6 + "waffle-cone2.png";
        // The waffle ignores pointer input until RollUpPrompt finishes, so only the roller can be
        // interacted with first.
        wafle.GetComponent<Image>().raycastTarget = false;
        wafle.transform.localPosition = new Vector2(-37, -173);
        MyUtil.Showobject(arrow, false);
        MyUtil.Showobject(handPrompt, false);
        dragDrum.transform.localPosition = new Vector2(800, 100);
        dragDrum.enabled = false;
        dragDrum.GetComponent<Image>().raycastTarget = true;
        MyUtil.Showobject(wafleEnd, false);
        // drunEnd starts at y 130 and is later tweened up to y 1200 to clear it off screen.
        drunEnd.localPosition = new Vector2(0, 130);
        MyUtil.Showobject(btnNext.transform, false);
    }
    /// <summary>
    /// 教具入场
    /// </summary>
    private void Enter()
    {
        MyUtil.PlayOnceM("Tools slide in and out");
        // Dragging is enabled and the hand hint between (16,70) and (-25,-333) starts only after
        // the 1.25 s slide-in ends.
        MyUtil.PlayMoveX(dragDrum.transform, 0, 1.25f).OnComplete(delegate ()
        {
            MyUtil.HandPromptMove(handPrompt, new Vector2(16, 70), new Vector2(-25, -333), 2.5f);
            dragDrum.enabled = true;
        });
    }
    /// <summary>
    /// 让卷滚提示
    /// </summary>
    public void RollUpPrompt()
    {
        // The tween reads its start value on its first update, after the reparent below, so
        // (-60,-250) is a position in root[0]'s local space.
        dragDrum.transform.DOLocalMove(new Vector2(-60, -250),0.25f).OnComplete(delegate () 
        {
            MyUtil.Showobject(arrow);
            dragDrum.GetComponent<Image>().raycastTarget = false;
            // On completion pointer input passes from the roller to the waffle, and the arrow
            // shows.
            wafle.GetComponent<Image>().raycastTarget = true;
        });
        dragDrum.transform.parent = root[0];
        dragDrum.transform.SetSiblingIndex(2);
    }
    /// <summary>
    /// 卷滚
    /// </summary>
    public void RollUp()
    {
        MyUtil.Log("拖拽");
        StartCoroutine(WafleAnimi());
    }
    /// <summary>
    /// Waffle raycasts are switched off first so a second trigger cannot restart the sequence.
    /// </summary>
    IEnumerator WafleAnimi()
    {
        MyUtil.PlayOnceM("Rolling pin");
        wafle.GetComponent<Image>().raycastTarget = false;
        MyUtil.Showobject(dragDrum.transform, false);
        MyUtil.Showobject(arrow, false);
        // Seven frames, cone2 to cone8, are shown 0.25 s apart, so the roll takes 1.5 s before the
        // sound stops.
        wafle.url = _imgPath6 + "waffle-cone2.png";
        yield return new WaitForSeconds(0.25f);
        wafle.url = _imgPath6 + "waffle-cone3.png";
        yield return new WaitForSeconds(0.25f);
        wafle.url = _imgPath6 + "waffle-cone4.png";
        yield return new WaitForSeconds(0.25f);
        wafle.url = _imgPath6 + "waffle-cone5.png";
        yield return new WaitForSeconds(0.25f);
        wafle.url = _imgPath6 + "waffle-cone6.png";
        yield return new WaitForSeconds(0.25f);
        wafle.url = _imgPath6 + "waffle-cone7.png";
        yield return new WaitForSeconds(0.25f);
        wafle.url = _imgPath6 + "waffle-cone8.png";
        MyUtil.StopOnceM("Rolling pin");

        wafle.transform.DOLocalMoveY(0, 1.25f);
        // The waffle rises to y 0 in 1.25 s while it turns to -60° over 2.25 s. The finished image
        // replaces it only when the rotation ends.
        wafle.transform.DOLocalRotate(new Vector3(0, 0, -60), 2.25f).OnComplete(delegate () 
        {
            MyUtil.Showobject(wafle.transform,false);
            MyUtil.Showobject(wafleEnd);          
            // drunEnd leaves after a 1.25 s delay plus a 1.25 s move, and only then do the cheer
            // and the Next button appear.
            Tweener tw1 = drunEnd.DOLocalMoveY(1200, 1.25f);
            tw1.SetDelay(1.25f);
            tw1.OnComplete(delegate ()
            {
                MyUtil.PlayOnceM("Fabulous", 0, 0.5f);
                MyUtil.Showobject(btnNext.transform);
            });
        });
    }
    #region 按钮点击
    public void BtnEvent_Next()
    {
        // This hides this stage (index 5) and shows index 6, and KillAll stops every running
        // tween. The next step's Start runs later, so its tweens survive.
        flowerIceCream.steps[5].SetActive(false);
        flowerIceCream.steps[6].SetActive(true);
        DOTween.KillAll();
    }
    #endregion
    #region 拖拽事件
    void OnDrumBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        // Starting a drag hides the hand hint.
        MyUtil.Showobject(handPrompt, false);
    }
    void OnDrumEndDrag(UGUIDrag drag, PointerEventData eventData)
    {
        
    }
    #endregion
  }
