/*
 * Runs one step of a food-making sequence as a scripted UI tutorial: tools slide in, the player
 * drags and clicks the kettle, butter and salt, and DOTween animations play each reaction before a
 * Next button appears. Start wires the drag handlers, resets every object to its starting pose,
 * then plays the entrance. Progress is shared through MakeFoodsMgr.instnce.mStep, which the click
 * handlers compare against fixed values, so the NextmStep calls spread across the tween callbacks
 * decide when each click is accepted. The shared HandMove tween and the hand-prompt object are
 * reused by every prompt.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

/// <summary>
/// Plays one stage of the flowerIceCream sequence and hands over to the next stage through steps
/// when Next is pressed.
/// </summary>
public class FlowerIceStreamStep3 : MonoBehaviour
{
    public FlowerIceCream flowerIceCream;
    public GameObject plate;
    public GameObject handPrompt;
    public GameObject arrow1;
    public GameObject arrow2;
    public GameObject waterFall;
    public GameObject waterInBowl;
    public GameObject yolk;
    public GameObject saltFall;
    public DynamicAsset kettle;
    public DynamicAsset butter;
    public DynamicAsset salt;
    public DynamicAsset bowlButter;
    /// <summary>
    /// Drag components taken from the kettle, butter and salt assets; they stay disabled until the
    /// matching prompt enables them.
    /// </summary>
    UGUIDrag dragKettle, dragButter, dragSalt;
    public Transform[] partDown = new Transform[5];  //下面的黄油
    /// <summary>
    /// Parent containers used by index: 0 for the starting layout, 1 for the work area, and 2 for
    /// pressed butter, where it sits under the cloth.
    /// </summary>
    public Transform[] root;

    public UGUISpriteAnimation flour;
    public Button btnNext;

    /// <summary> 图片路径 </summary>
    string _imgPath = "SHAKE5015/MakeFoodsScene/Fish/Step3/";

    /// <summary>
    /// Looping tween for the sliding hand; HandPrompt_2 replaces it or kills it, and ButterPrompt
    /// kills it before starting a new one.
    /// </summary>
    Tweener HandMove;
    /// <summary>
    /// Counts butter clicks from 0; each accepted click increments it before ButterAnimi, so the
    /// first press draws frame 1.
    /// </summary>
    int butterClickCount;

    /// <summary>
    /// The order matters: the drag components must be fetched before events are added and before
    /// InitStep3 disables them.
    /// </summary>
    private void Start()
    {
        InitComponent();
        AddEvent();
        InitStep3();
        Enter();
    }


    /// <summary> 获取组件 </summary>
    void InitComponent()
    {
        dragKettle = kettle.GetComponent<UGUIDrag>();
        dragButter = butter.GetComponent<UGUIDrag>();
        dragSalt = salt.GetComponent<UGUIDrag>();
    }

    /// <summary> 添加事件 </summary>
    void AddEvent()
    {
        dragKettle.OnBeginDragAction += OnKettleBeginDrag;
        dragKettle.OnEndDragAction += OnKettleEndDrag;

        dragButter.OnBeginDragAction += OnButterBeginDrag;
        dragSalt.OnBeginDragAction += OnSaltBeginDrag;
        dragSalt.OnEndDragAction += OnSaltEndDrag;
    }

    /// <summary> 初始化第3步 </summary>
    void InitStep3()
    {
        //初始化
        MakeFoodsMgr.instnce.bStep = 2;
        // Resets the shared sub-step so the mStep checks in the click handlers start from a known
        // value.
        MakeFoodsMgr.instnce.mStep = 0;
        butterClickCount = 0;

        #region 烘焙流程  初始化

        // Tools start at x=800, the same x they tween back to when they leave.
        plate.transform.localPosition = new Vector2(800, 53);

        kettle.url = _imgPath + "kettle0.png";
        kettle.transform.parent = root[0];
        kettle.transform.localPosition = new Vector2(800, 186);

        butter.url = _imgPath + "butter0.png";
        butter.transform.parent = root[0];
        butter.transform.localPosition = new Vector2(800, 59);
        butter.GetComponent<Image>().color = new Color(1, 1, 1, 1);

        salt.transform.localPosition = new Vector2(800, 124);
        salt.transform.localRotation = new Quaternion(0, 0, 0, 1);
        salt.url = _imgPath + "salt0.png";

        saltFall.SetActive(false);
        yolk.transform.localPosition = new Vector2(25, -88);
        handPrompt.SetActive(false);
        arrow1.SetActive(false);
        arrow1.transform.localRotation = new Quaternion(0, 0, 0, 1);
        arrow2.SetActive(false);
        arrow2.transform.localPosition = new Vector3(152f, 47.42f, 0);
        arrow2.transform.localEulerAngles = new Vector3(0, 0, 180);
        waterFall.SetActive(false);
        waterInBowl.gameObject.SetActive(false);
        // The bowl water starts squashed to 0.78 on Y and DropWater grows it to 1.
        waterInBowl.transform.localScale = new Vector3(1, 0.78f, 0);

        // Nothing can be dragged during the entrance; Enter, ButterPrompt and ButterAnimi enable
        // each drag in turn.
        dragKettle.enabled = false;
        dragButter.enabled = false;
        dragSalt.enabled = false;

        for (int i = 0; i < partDown.Length; i++)
        {
            partDown[i].gameObject.SetActive(false);
        }
        #endregion
    }

    /// <summary> 进入第3步 </summary>
    void Enter()
    {
        MyUtil.PlayOnceM("Tools slide in and out");

        #region 烘焙流程 动画

        salt.transform.DOLocalMoveX(-150, 0.85f);
        plate.transform.DOLocalMoveX(105, 0.85f);
        butter.transform.DOLocalMoveX(102, 0.85f);
        // Only the kettle tween carries the callback, and all four tweens share the 0.85s
        // duration, so the prompt appears once every tool has arrived.
        kettle.transform.DOLocalMoveX(178, 0.85f).OnComplete(() =>
        {
            arrow2.SetActive(true);
            HandPrompt_2(new Vector2(154, 161), false, true, new Vector2(150, -100));
            MakeFoodsMgr.instnce.NextmStep();

            dragKettle.enabled = true;
        });
        #endregion
    }

    /// <summary> 手势提示_2 </summary>
    void HandPrompt_2(Vector2 pos, bool showCircle, bool move, Vector2 end)
    {
        // Child 0 is the circle marker and child 1 carries a DOTweenAnimation for the tap effect.
        handPrompt.SetActive(true);
        handPrompt.transform.localPosition = pos;
        handPrompt.transform.GetChild(0).gameObject.SetActive(showCircle);

        // A swipe hint loops the whole hand between pos and end every 2s with the tap effect
        // paused; a tap hint plays the tap effect and stops the swipe loop.
        if (move)
        {
            MyUtil.Log("滑动手势");
            HandMove = handPrompt.transform.DOLocalMove(end, 2f);
            // A loop count of -1 repeats forever, so the tween runs until it is killed or
            // DOTween.KillAll runs.
            HandMove.SetLoops(-1);
            handPrompt.transform.GetChild(1).GetComponent<DOTweenAnimation>().DOPause();
        }
        else
        {
            handPrompt.transform.GetChild(1).GetComponent<DOTweenAnimation>().DOPlay();
            HandMove.Kill();
        }
    }

    /// <summary> 拖动水壶的提示 </summary>
    public void DropWaterPrompt()
    {
        // Moves the kettle into the work area at index 0 so it draws beneath its siblings.
        kettle.transform.parent = root[1];
        kettle.transform.localPosition = new Vector3(175, 56, 0);
        kettle.transform.SetSiblingIndex(0);

        arrow1.SetActive(true);
        // The arrow rocks between 0 and 20 degrees; Yoyo reverses every 0.5s and never ends on its
        // own.
        Tweener t = arrow1.transform.DOLocalRotate(new Vector3(0, 0, 20), 0.5f);
        t.SetLoops(-1, LoopType.Yoyo);
        t.SetDelay(0.5f);
        // The kettle becomes clickable, and the step advances, only once the arrow starts after
        // its 0.5s delay.
        t.OnStart(() =>
        {
            kettle.GetComponent<Image>().raycastTarget = true;
            MakeFoodsMgr.instnce.NextmStep();
        });
    }

    /// <summary> 倒水 </summary>
    IEnumerator DropWater()
    {
        // The sub-step moves on at once, so a second kettle click no longer passes the mStep == 2
        // check.
        MakeFoodsMgr.instnce.NextmStep();
        arrow1.SetActive(false);
        yield return new WaitForSeconds(0.25f);

        Tweener tw;
        #region 倒水 动画

        // Timeline from coroutine start: wait 0.25s, tilt over 0.8s so the pour begins near 1.05s,
        // then fill the bowl from 2.1s to 3.6s.
        tw = kettle.transform.DOLocalRotate(new Vector3(0, 0, 90), 0.8f);
        tw.OnStart(() =>
        {
            kettle.url = _imgPath + "kettle2.png";
        });
        tw.OnComplete(() =>
        {
            MyUtil.PlayOnceM("Pouring juice");
            waterFall.SetActive(true);
            waterFall.transform.DOScaleY(1, 0.55f);
        });

        // This wait gives the water stream time to show before the bowl fills.
        yield return new WaitForSeconds(1.85f);

        waterInBowl.gameObject.SetActive(true);
        // Once the bowl is full the stream hides, the kettle tilts back over 0.8s and then slides
        // out to x=800.
        tw = waterInBowl.transform.DOScaleY(1, 1.5f);
        tw.OnComplete(() =>
        {
            MyUtil.PlayOnceM("Good");
            waterFall.SetActive(false);
            kettle.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.8f).OnComplete(() =>
            {
                kettle.transform.DOLocalMoveX(800, 1.2f);
            });
        });
        #endregion

        flour.Play();

        #region 蛋黄 动画
        // The 1.85s delay starts after the coroutine's earlier 2.1s, so the yolk moves from about
        // 3.95s to 5.0s and only then opens the butter prompt.
        tw = yolk.transform.DOLocalMove(new Vector3(30, -40, 0), 1.05f);
        tw.SetDelay(1.85f);
        tw.OnComplete(() =>
        {
            ButterPrompt();
            MakeFoodsMgr.instnce.NextmStep();
        });
        #endregion
    }

    /// <summary> 黄油的提示 </summary>
    void ButterPrompt()
    {
        // Stops the kettle swipe hint before the butter swipe hint replaces it.
        HandMove.Kill();
        HandPrompt_2(new Vector2(122f, 45f), false, true, new Vector2(-12, -74));
        arrow2.SetActive(true);
        arrow2.transform.localPosition = new Vector2(60, 13);
        arrow2.transform.localEulerAngles = new Vector3(0, 0, 136);

        dragButter.enabled = true;
    }

    /// <summary> 黄油 </summary>
    public IEnumerator ButterControl()
    {
        // The plate leaves while the butter settles in the work area; the hand then shows a tap
        // hint with its circle.
        plate.transform.DOLocalMoveX(800, 1.2f);
        butter.transform.parent = root[1];
        butter.transform.localPosition = new Vector3(0, -58, 0);
        yield return new WaitForSeconds(0.5f);
        HandPrompt_2(new Vector2(5, -36), true, false, Vector2.zero);
        yield return new WaitForSeconds(0.5f);
        // The butter only takes clicks after both waits, one second in all.
        butter.GetComponent<Image>().raycastTarget = true;
    }

    /// <summary>
    /// Turns click counts 1 to 5 into butter frames and drops the matching bottom piece; for
    /// example, count 3 loads butter3.png and drops partDown[2] to y=-156.
    /// </summary>
    void ButterAnimi(int clickCount)
    {
        MyUtil.PlayOnceM("Click button");
        MyUtil.Log("黄油：" + clickCount);

        butter.transform.parent = root[2];  //在黑色桌布的子元素
        butter.transform.SetSiblingIndex(0);

        #region 按黄油 动画
        // The click sound and reparenting still run past 5, but no frame or piece changes, which
        // keeps partDown indexing within its five elements.
        if (clickCount > 5)
        {
            return;
        }

        butter.url = _imgPath + "butter" + clickCount + ".png";
        partDown[clickCount - 1].gameObject.SetActive(true);  //显示下面对应的黄油
        partDown[clickCount - 1].DOLocalMoveY(-156, 0.45f);

        if (clickCount == 3)
        {
        }
        else if (clickCount == 5)
        {
            // On the fifth press the butter image goes fully transparent, the bowl butter slides
            // in, and the salt hint and salt drag take over.
            MyUtil.PlayOnceM("Wow you are very talented");
            butter.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            HandPrompt_2(new Vector2(-149, 116), false, true, new Vector2(-55, -88));
            arrow2.SetActive(true);
            arrow2.transform.localEulerAngles = new Vector3(0, 0, 215);
            arrow2.transform.localPosition = new Vector3(-109, 64, 0);

            MakeFoodsMgr.instnce.NextmStep();
            dragSalt.enabled = true;

            bowlButter.gameObject.SetActive(true);
            bowlButter.transform.DOLocalMoveY(60, 0.35f);
        }
        #endregion
    }

    /// <summary> 盐 </summary>
    public void SaltAnimi()
    {
        salt.transform.parent = root[0];
        salt.transform.DOLocalMove(new Vector2(-114, 30), 0.25f);
        // The tilt waits 0.25s for the move to finish, then turns the shaker to -142 degrees.
        Tweener t = salt.transform.DOLocalRotate(new Vector3(0, 0, -142), 0.85f);
        t.SetDelay(0.25f);
        t.OnComplete(() =>
        {
            MyUtil.PlayOnceM("Salt shaker");  //开始摇盐
            MyUtil.PlayOnceM("Salt shaker",1);  //开始摇盐

            Tweener tw = salt.transform.DOLocalMoveY(50, 0.6f);
            // Four Yoyo loops of 0.6s each go up, down, up, down, so the shaker ends back at its
            // starting Y after 2.4s.
            tw.SetLoops(4, LoopType.Yoyo);  //来回次数
            saltFall.SetActive(true);
            tw.OnComplete(() =>
            {
                MyUtil.PlayOnceM("Fabulous");  //结束摇盐
                saltFall.SetActive(false);
                salt.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.85f).OnComplete(() =>
                {
                    salt.transform.DOLocalMoveX(-500, 0.6f);
                    // The Next button appears only after the shaker has turned back, so the step
                    // cannot be left mid-animation.
                    btnNext.gameObject.SetActive(true);
                });
            });
        });
    }

    //=================== 按钮事件 ===================
    public void BtnEvent_Kettle()
    {
        // Accepts the click only at sub-step 2, reached after DropWaterPrompt advances the step;
        // turning off raycasts also blocks repeat clicks.
        if (MakeFoodsMgr.instnce.mStep == 2)
        {
            MyUtil.Log("点击水壶");
            kettle.GetComponent<Image>().raycastTarget = false;
            StartCoroutine(DropWater());
        }
    }

    public void BtnEvent_Butter()
    {
        // Accepts butter clicks only at sub-step 4, reached when the yolk animation completes.
        if (MakeFoodsMgr.instnce.mStep == 4)
        {
            MyUtil.Log("点击黄油");
            handPrompt.SetActive(false);
            ButterAnimi(++butterClickCount);
        }
    }

    public void BtnEvent_Next()
    {
        flowerIceCream.steps[2].SetActive(false);
        flowerIceCream.steps[3].SetActive(true);
        DOTween.KillAll();  //杀掉所有动画，否则新场景的动画进入不了
    }

    #region ========== 鼠标事件 ==========
    #region 水壶拖动
    /// <summary>
    /// The kettle frames are swapped by url: kettle0 at rest, kettle1 while dragged, kettle2 while
    /// pouring.
    /// </summary>
    void OnKettleBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        MyUtil.Log("开始拖动");

        handPrompt.SetActive(false);
        arrow2.SetActive(false);
        kettle.url = _imgPath + "kettle1.png";
    }

    void OnKettleEndDrag(UGUIDrag drag, PointerEventData eventData)
    {
        MyUtil.Log("拖动结束: ");

        kettle.url = _imgPath + "kettle0.png";
    }
    #endregion

    #region 黄油拖动
    void OnButterBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        handPrompt.SetActive(false);
        arrow2.SetActive(false);
    }

    void OnButterEndDrag(UGUIDrag drag, PointerEventData eventData)
    {
    }
    #endregion

    #region 盐拖动
    /// <summary>
    /// Hides the swipe hint and arrow as soon as a drag starts and shows the salt1 frame during the
    /// drag.
    /// </summary>
    void OnSaltBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        MyUtil.Log("开始拖动");

        handPrompt.SetActive(false);
        arrow2.SetActive(false);
        salt.url = _imgPath + "salt1.png";
    }

    /// <summary>
    /// Restores the resting salt0 frame whether or not the drop starts SaltAnimi.
    /// </summary>
    void OnSaltEndDrag(UGUIDrag drag, PointerEventData eventData)
    {
        MyUtil.Log("拖动结束: ");
        salt.url = _imgPath + "salt0.png";
    }
    #endregion
    #endregion
}
