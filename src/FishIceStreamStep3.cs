/*
 * Runs one ingredient step of a cooking scene. The tools slide in, then the player drags the
 * kettle and taps it to pour water and drop the yolk into the bowl. Next they drag the butter and
 * tap it five times to drop pieces into the bowl, then drag the salt, after which the next button
 * is shown. Progress lives in the shared counter MakeFoodsMgr.instnce.mStep, which each stage
 * advances with NextmStep and which the tap handlers test before acting. Start must run
 * InitComponent before AddEvent, because the drag references are needed before handlers can be
 * attached.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

/// <summary>
/// 游戏面板Step4 Step3
/// </summary>

public class FishIceStreamStep3 : MonoBehaviour 
{
    public FishIceCream fishIceCream;
    public GameObject plate;
    public GameObject handPrompt;
    public GameObject arrow1;
    public GameObject arrow2;
    public GameObject waterFall;
    public GameObject waterInBowl;
    public GameObject yolk;
    public GameObject saltFall;
    /// <summary>
    /// Five butter pieces, shown one per tap: tap number N reveals element N-1.
    /// </summary>
    public Transform[] partDown = new Transform[5];

    public DynamicAsset kettle;
    public DynamicAsset butter;
    public DynamicAsset salt;
    public DynamicAsset bowlButter;
    private UGUIDrag dragKettle;
    private UGUIDrag dragButter;
    private UGUIDrag dragSalt;
    /// <summary>
    /// Folder prefix for every sprite swap, combined as prefix + name + ".png".
    /// </summary>
    private string _imgPath = "SHAKE5015/MakeFoodsScene/Fish/Step3/";
    /// <summary>
    /// Looping hand-hint move; kept so a later hint can stop it.
    /// </summary>
    private Tweener HandMove;
    /// <summary>
    /// Reset to 0 here and pre-incremented in BtnEvent_Butter, so the first tap passes 1.
    /// </summary>
    private int butterClickCount;

    public Transform[] root;
    public UGUISpriteAnimation flour;
    public Button btnNext;

    void Start()
    {
        InitComponent();
        AddEvent();
        InitStep3();
        Enter();
    }


    //初始化组件
    private void InitComponent()
    {
        dragKettle = kettle.GetComponent<UGUIDrag>();
        dragButter = butter.GetComponent<UGUIDrag>();
        dragSalt = salt.GetComponent<UGUIDrag>();
    }


    //添加事件
    private void AddEvent()
    {
        dragKettle.OnBeginDragAction += OnKettleBeginDrag;
        dragKettle.OnEndDragAction += OnKettleEndDrag;
        dragButter.OnBeginDragAction += OnButterBeginDrag;

        dragSalt.OnBeginDragAction += OnSaltBeginDrag;
        dragSalt.OnEndDragAction += OnSaltEndDrag;
    }



    //mStep步骤管理
    //1 入场动画 2 倒水 （水滴、液面上升、蛋黄入碗）3 提黄油（黄油提示）4 转黄油（正确 错误-复位） 

    //初始化
    private void InitStep3()
    {
        // Resets the shared counters; the tap guards later expect mStep 2 and then 4, counted up
        // from this 0.
        MakeFoodsMgr.instnce.bStep = 2;
        MakeFoodsMgr.instnce.mStep = 0;

        butterClickCount = 0;       //记录点击黄油的次数
        // X = 800 parks the plate, kettle and butter off to the right, and Enter slides them in
        // along X only.
        plate.transform.localPosition = new Vector2(800, 53);

        kettle.url = _imgPath + "kettle0.png";
        kettle.transform.parent = root[0];
        kettle.transform.localPosition = new Vector2(800, 186);       //携带物品， 设置层级在盘子前

        butter.url = _imgPath + "butter0.png";
        butter.transform.parent = root[0];
        butter.transform.localPosition = new Vector2(800, 59);       //携带物品， 设置层级在盘子前
        butter.GetComponent<Image>().color = new Color(1,1,1,1);       //显示黄油

        salt.transform.localPosition = new Vector2(800, 124);
        // Identity rotation undoes the -142 degree tilt that SaltAnimi leaves behind.
        salt.transform.localRotation = new Quaternion(0,0,0,1);       
        salt.url = _imgPath + "salt0.png";
        saltFall.SetActive(false);          //盐末掉落

        yolk.transform.localPosition = new Vector2(25, -88);     //蛋黄位置初始化

        handPrompt.SetActive(false);
        arrow1.SetActive(false);
        arrow1.transform.localRotation = new Quaternion(0, 0, 0, 1);
        arrow2.SetActive(false);
        // Default arrow pose; ButterPrompt and ButterAnimi move it, so it is restored here.
        arrow2.transform.localPosition = new Vector3(152.00f, 47.42f, 0);
        arrow2.transform.localEulerAngles = new Vector3(0, 0, 180);

        waterFall.SetActive(false);
        waterInBowl.gameObject.SetActive(false);            //碗里水到底了
        // The bowl water starts at 0.78 Y scale, and DropWater grows it to 1.
        waterInBowl.transform.localScale = new Vector3(1,0.78f,0);

        // Every drag is disabled; each is turned on only when its stage begins.
        dragKettle.enabled = false;
        dragButter.enabled = false;
        dragSalt.enabled = false;

        for (int i = 0; i < partDown.Length; i++)
        {
            partDown[i].gameObject.SetActive(false);
        }

    }


    //入场动画 - 盘子、水壶、黄油、盐
    private void Enter()
    {
        MyUtil.PlayOnceM("Tools slide in and out");
        // The salt, plate, butter and kettle all slide for 0.85 s, so they arrive together.
        salt.transform.DOLocalMoveX(-150, 0.85f);

        //盘子入场
        plate.transform.DOLocalMoveX(105, 0.85f);

        //黄油入场
        butter.transform.DOLocalMoveX(102, 0.85f);

        //水壶入场
        kettle.transform.DOLocalMoveX(178, 0.85f).OnComplete(()=> { 
            // Only the kettle tween has a callback. It shows the drag hint, advances mStep and
            // then enables the kettle drag.
            arrow2.SetActive(true);
            HandPrompt_2(new Vector2(154,161), false, true, new Vector2(150,-100));
            MakeFoodsMgr.instnce.NextmStep();
            dragKettle.enabled = true;
        });
    }



    //手势引导/触碰提示
    private void HandPrompt_2(Vector2 pos, bool showCircle, bool move, Vector2 end)
    {
        // Child 0 is the tap circle and child 1 holds a DOTweenAnimation. A sliding hint pauses
        // that animation, while a still hint plays it and stops the slide.
        handPrompt.transform.localScale = new Vector2(0.5f, 0.5f);
        handPrompt.SetActive(true);
        handPrompt.transform.localPosition = pos;

        handPrompt.transform.GetChild(0).gameObject.SetActive(showCircle);

        if (move)
        {
            MyUtil.Log("滑动手势");
            // Endless 2 s move from pos to end, restarting at pos each loop. The reference is
            // overwritten without killing any earlier slide.
            HandMove = handPrompt.transform.DOLocalMove(end, 2f).SetLoops(-1);
            handPrompt.transform.GetChild(1).GetComponent<DOTweenAnimation>().DOPause();
        }
        else
        {
            handPrompt.transform.GetChild(1).GetComponent<DOTweenAnimation>().DOPlay();
            // Kill(false) stops the slide where it is, without jumping to its end.
            HandMove.Kill(false);
        }
    }



    //滴水提示
    public void DropWaterPrompt()
    {
        // Moves the kettle under root[1] as its first child, so it draws behind that parent's
        // other children.
        kettle.transform.parent = root[1];
        kettle.transform.localPosition = new Vector3(175, 56, 0);
        kettle.transform.SetSiblingIndex(0);
        arrow1.SetActive(true);
        // The arrow rocks between 0 and 20 degrees. OnStart fires once after the 0.5 s delay, so
        // kettle taps only count from then on.
        var tw = arrow1.transform.DOLocalRotate(new Vector3(0, 0, 20), 0.5f);
        tw.SetLoops(-1, LoopType.Yoyo);
        tw.SetDelay(0.5f);
        tw.OnStart(() => {
            kettle.GetComponent<Image>().raycastTarget = true;
            MakeFoodsMgr.instnce.NextmStep();
        });
    }


    //掉水动画
    IEnumerator DropWater()
    {
        // Moves mStep off 2 at once, so repeated taps fail the guard in BtnEvent_Kettle.
        MakeFoodsMgr.instnce.NextmStep();
        arrow1.SetActive(false);
        yield return new WaitForSeconds(0.25f);

        // Timeline from coroutine start: the tilt runs from 0.25 s to 1.05 s, then the stream
        // scales in over 0.55 s.
        var tw = kettle.transform.DOLocalRotate(new Vector3(0, 0, 90), 0.8f);
        tw.OnStart(()=> {
            kettle.url = _imgPath + "kettle2.png";
        });

        tw.OnComplete(()=> { 
            //碗内水倒掉, 碗内水面上升，水面变黄（显示蛋黄）
            MyUtil.PlayOnceM("Pouring juice");
            waterFall.SetActive(true);
            waterFall.transform.DOScaleY(1, 0.55f);
        });

        // Resumes at about 2.1 s. The bowl fills until about 3.6 s, and then the kettle rights
        // itself and slides off to X 800.
        yield return new WaitForSeconds(1.85f);

        waterInBowl.gameObject.SetActive(true);
        var tw2 = waterInBowl.transform.DOScaleY(1, 1.5f);
        tw2.OnComplete(()=> {
            MyUtil.PlayOnceM("Good");
            waterFall.SetActive(false);
            //水倒出，水壶复位 滑出
            kettle.transform.DOLocalRotate(new Vector3(0,0,0), 0.8f).OnComplete(()=> {
                kettle.transform.DOLocalMoveX(800, 1.2f);
            });
        });

        //蛋黄入碗 动效
        flour.Play();
        var tw3 = yolk.transform.DOLocalMove(new Vector3(30,-40,0), 1.05f);
        // This delay counts from 2.1 s, so the yolk moves from about 3.95 s to 5.0 s before the
        // butter stage begins.
        tw3.SetDelay(1.85f);
        tw3.OnComplete(()=> {
            //入碗之后 穿黄油
            ButterPrompt();
            MakeFoodsMgr.instnce.NextmStep();
        });
    }



    //穿黄油-提示
    private void ButterPrompt()
    {
        // Stops the kettle slide started in Enter, because HandPrompt_2 would replace HandMove
        // without killing it.
        HandMove.Kill(false);//关闭滑动提示 
        HandPrompt_2(new Vector2(122, 45), false, true, new Vector2(-12, -74));
        arrow2.SetActive(true);
        arrow2.transform.localPosition = new Vector2(60, 13);
        arrow2.transform.localEulerAngles = new Vector3(0,0,136);
        dragButter.enabled = true;
    }



    //穿黄油-动画
    public IEnumerator ButterControl()
    {
        // Sends the plate off and puts the butter at (0, -58) under root[1]. After 0.5 s a still
        // tap hint appears, and 0.5 s later the butter accepts taps.
        plate.transform.DOLocalMoveX(800, 1.2f);
        butter.transform.parent = root[1];
        butter.transform.localPosition = new Vector3(0, -58, 0);
        yield return new WaitForSeconds(0.5f);

        HandPrompt_2(new Vector2(5, -36), true, false, Vector2.zero);
        yield return new WaitForSeconds(0.5f);

        butter.GetComponent<Image>().raycastTarget = true;
    }



    /// <summary>
    /// 点击次数变化，黄油动画变化
    /// </summary>
    /// <param name="clickCount"></param>
    void ButterAnimi(int clickCount)
    {
        // The sound and reparenting under root[2] happen on every tap, even past the fifth.
        MyUtil.PlayOnceM("Click button");
        MyUtil.Log("黄油：" + clickCount);
        butter.transform.parent = root[2];
        butter.transform.SetSiblingIndex(0);

        // Taps after the fifth change nothing else. Taps 1 to 5 select sprite butterN and drop
        // piece N-1 to Y -156.
        if (clickCount > 5)
        {
            return;
        }
        butter.url = _imgPath + "butter" + clickCount + ".png";     //图片变化
        partDown[clickCount - 1].gameObject.SetActive(true);
        partDown[clickCount - 1].DOLocalMoveY(-156, 0.45f);

        // On the fifth tap the held butter turns transparent rather than inactive. The hint and
        // arrow then point to the salt, mStep advances, the salt drag is enabled and the bowl
        // butter rises.
        if (clickCount == 5)
        {
            MyUtil.PlayOnceM("Sweet");
            butter.GetComponent<Image>().color = new Color(1,1,1,0);        //手上的黄油没了
            HandPrompt_2(new Vector2(-149, 116), false, true, new Vector2(-55, -88));
            arrow2.SetActive(true);
            arrow2.transform.localEulerAngles = new Vector3(0, 0, 215);
            arrow2.transform.localPosition = new Vector3(-109, 64, 0);
            MakeFoodsMgr.instnce.NextmStep();
            dragSalt.enabled = true;
            bowlButter.gameObject.SetActive(true);          //打开碗里的黄油
            bowlButter.transform.DOLocalMoveY(60, 0.35f);
        }
    }





    //盐-动画
    public void SaltAnimi()
    {
        // Places the salt at (-114, 30) under root[0] and tilts it to -142 degrees after 0.25 s.
        salt.transform.parent = root[0];
        salt.transform.localPosition = new Vector2(-114,30);
        var tw = salt.transform.DOLocalRotate(new Vector3(0,0,-142), 0.85f);
        tw.SetDelay(0.25f);
        tw.OnComplete(()=> {
            MyUtil.PlayOnceM("Salt shaker", 0);
            MyUtil.PlayOnceM("Salt shaker", 1);
            //开始抖动
            var twSalt = salt.transform.DOLocalMoveY(50, 0.6f).SetLoops(4, LoopType.Yoyo);
            saltFall.SetActive(true);
            twSalt.OnComplete(() => {
                MyUtil.PlayOnceM("Fabulous");
                saltFall.SetActive(false);
                salt.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.85f).OnComplete(()=> {
                    salt.transform.DOLocalMoveX(-500, 0.6f);
                    // The next button appears only after the salt has righted itself and begun
                    // sliding out.
                    btnNext.gameObject.SetActive(true);
                });
            });
        });
    }





    //点击-非黄油部分点击事件
    public void BtnEvent_Kettle()
    {
        // Accepts taps only at mStep 2, which is reached once the arrow tween from DropWaterPrompt
        // starts.
        if (MakeFoodsMgr.instnce.mStep == 2)
        {
            MyUtil.Log("点击水壶");
            // Disables hits on the kettle, which together with the advance in DropWater stops a
            // second pour.
            kettle.GetComponent<Image>().raycastTarget = false;
            StartCoroutine(DropWater());
        }
    }

    //点击事件-黄油部分点击事件
    public void BtnEvent_Butter()
    {
        // Accepts taps only at mStep 4, which is set after the yolk lands. The fifth tap moves it
        // past 4, so later taps are ignored.
        if (MakeFoodsMgr.instnce.mStep == 4)
        {
            MyUtil.Log("点击黄油");
            handPrompt.SetActive(false);
            ButterAnimi(++butterClickCount);
        }
    }

    //按钮事件-下一步
    public void BtnEvent_Next()
    {
        // Swaps the active step objects. KillAll then stops every DOTween tween in the app,
        // including the endless hand and arrow loops.
        fishIceCream.steps[2].SetActive(false);
        fishIceCream.steps[3].SetActive(true);
        DOTween.KillAll();
    }




    //----------------
    #region
    //拖动开始事件
    private void OnKettleBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        MyUtil.Log("开始拖动");
        handPrompt.SetActive(false);
        arrow2.SetActive(false);
        // The kettle shows kettle1 while held and goes back to kettle0 when released.
        kettle.url = _imgPath + "kettle1.png";
    }

    //拖动结束事件
    private void OnKettleEndDrag(UGUIDrag drag, PointerEventData eventData)
    {
        MyUtil.Log("拖动结束: ");
        kettle.url = _imgPath + "kettle0.png";
    }

    //拖动开始事件
    private void OnButterBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        handPrompt.SetActive(false);
        arrow2.SetActive(false);
    }

    //拖动结束事件
    private void OnButterEndDrag(UGUIDrag drag, PointerEventData eventData)
    {
    }


    //拖动开始事件
    private void OnSaltBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        MyUtil.Log("开始拖动");
        handPrompt.SetActive(false);
        arrow2.SetActive(false);
        // The salt shows salt1 while held and goes back to salt0 when released.
        salt.url = _imgPath + "salt1.png";
    }

    //拖动结束事件
    private void OnSaltEndDrag(UGUIDrag drag, PointerEventData eventData)
    {
        MyUtil.Log("拖动结束: ");
        salt.url = _imgPath + "salt0.png";
    }
    #endregion

}
