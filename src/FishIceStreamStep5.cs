/*
 * Runs one stage of a food-making scene. The player drags either the spray or the butter block
 * onto both halves of a mould. The player then taps a spoon and pours food into both halves, and a
 * timed machine run ends by showing the Next button. Progress is kept in
 * MakeFoodsMgr.instnce.mStep: Enter, BowlEnter, SpoonAnimi, BtnEvent_Spoon and SpoonDropOut call
 * NextmStep, and the drag and tap handlers act only at certain values. Each half counts as done
 * once the alpha of butterLeft/butterRight or foodLeft/foodRight reaches 1, which the ButterAlpha
 * coroutine raises over time.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FishIceStreamStep5 : MonoBehaviour
{
    public FishIceCream fishIceCream;//脚本类
    public DynamicAsset spray;//喷雾
    public DynamicAsset butter;//黄油
    public DynamicAsset spoon;//勺子
    public DynamicAsset machineControl;//机器

    public Transform plate;//底盘
    public Transform machineEnter;//机器进入
    public Transform handPrompt;//引导语
    public Transform handPromptClick;//引导语二
    public Transform sprayOut;//喷雾粒子
    public Transform bowl;//碗
    public Transform food;//食物
    public Transform baked;//出锅
    public Transform smoke0;//烟雾粒子
    public Transform smoke1;//烟雾粒子

    public Image butterLeft;//左黄油
    public Image butterRight;//右黄油
    public Image foodLeft;//左食物
    public Image foodRight;//右食物

    public Button btnNext;//下一步

    public Particle2DUGUI particleSmoke;//冒烟
    public Particle2DUGUI particlePaintOver;//粒子

    //组件
    UGUIDrag dragSpray;
    UGUIDrag dragButter;
    UGUIDrag dragSpoon;
    /// <summary>
    /// Rest positions of the spray and the butter, captured once the slide-in ends; PaintAnimi
    /// returns the tool here after each pass.
    /// </summary>
    Vector2 oldPos1;//喷子
    Vector2 oldPos2;//黄油
    /// <summary>
    /// Loop count of the up/down painting tween; 8 yoyo loops of 0.8 s take 6.4 s and leave the
    /// tool back at its starting Y.
    /// </summary>
    int _paintTimes = 8;//喷涂的次数
    /// <summary>
    /// Only the first tool chosen plays a praise line; both begin-drag handlers clear this flag.
    /// </summary>
    bool _firstSelect = true;
    /// <summary>
    /// Prefix joined with a file name and assigned to a DynamicAsset's url to swap its image.
    /// </summary>
    string _imgPath = "SHAKE5015/MakeFoodsScene/Fish/Step5/";
    /// <summary>
    /// Order matters: drag handlers are wired and every object is reset before Enter starts the
    /// slide-in tweens from those reset positions.
    /// </summary>
    void Start()
    {
        InitComponent();
        AddEvent();
        InitStep5();
        Enter();
    }
    void InitComponent()
    {
        dragSpray = spray.GetComponent<UGUIDrag>();
        dragButter = butter.GetComponent<UGUIDrag>();
        dragSpoon = spoon.GetComponent<UGUIDrag>();
    }
    //添加事件监听
    void AddEvent()
    {
        dragSpray.OnBeginDragAction += OnSprayBeginDrag;
        dragButter.OnBeginDragAction += OnButterBeginDrag;
        dragSpray.OnEndDragAction += OnSprayEndDrag;
        dragButter.OnEndDragAction += OnButterEndDrag;
    }
    /// <summary>
    /// 初始化
    /// </summary>
    void InitStep5()
    {
        // Resets the shared step counters; the drag handlers below only react once Enter's
        // completion moves mStep off 0.
        MakeFoodsMgr.instnce.bStep = 4;
        MakeFoodsMgr.instnce.mStep = 0;
        _firstSelect = true;
        _paintTimes = 8;
        // Tools and plate start at x = 800 so that Enter can slide them in to their working X
        // positions.
        spray.transform.localPosition = new Vector2(800, 156);
        spray.url = _imgPath + "butter_spray0.png";
        sprayOut.localScale = Vector3.zero;
        plate.localPosition = new Vector2(800, 86);
        butter.transform.localPosition = new Vector2(800, 98);
        spray.GetComponent<UGUIDrag>().enabled = false;
        butter.GetComponent<UGUIDrag>().enabled = false;
        spoon.GetComponent<UGUIDrag>().enabled = false;
        // Both butter layers start fully transparent, because PaintTwoOver reads their alpha to
        // decide when painting is finished.
        butterLeft.color = new Color(1f, 1f, 1f, 0);
        butterRight.color = new Color(1f, 1f, 1f, 0);
        handPrompt.gameObject.SetActive(false);
        handPromptClick.gameObject.SetActive(false);
        handPromptClick.localScale = new Vector2(0.5f, 0.5f);
        bowl.gameObject.SetActive(false);
        food.gameObject.SetActive(false);
        machineEnter.gameObject.SetActive(true);
        machineControl.gameObject.SetActive(false);
        baked.gameObject.SetActive(false);
        smoke0.localScale = Vector3.zero;
        smoke1.localScale = Vector3.zero;
        particleSmoke.Stop(false);
    }
    /// <summary>
    /// 第一步 进入
    /// </summary>
    void Enter()
    {
        //工具滑入滑出，然后把鱼脸脚手架黄油一下
        MyUtil.PlayOnceM("Tools slide in and out", 0f);
        MyUtil.PlayOnceM("Then, butter the fish cone maker", 1f);
        //工具伸出
        spray.transform.DOLocalMoveX(-170, 1.2f);
        plate.DOLocalMoveX(156, 1.2f);
        // Only the butter tween's completion is used, since all three slides share the 1.2 s
        // duration.
        butter.transform.DOLocalMoveX(156, 1.2f).OnComplete(() =>
        {
            // Dragging becomes possible only here, after the tools have stopped, so the captured
            // rest positions are the final ones.
            HandPromptRoate(true);
            spray.GetComponent<UGUIDrag>().enabled = true;
            butter.GetComponent<UGUIDrag>().enabled = true;
            oldPos1 = spray.transform.localPosition;
            oldPos2 = butter.transform.localPosition;
            MakeFoodsMgr.instnce.NextmStep();
        });
    }
    //引导语 播放动画
    void HandPromptRoate(bool show)
    {
        handPrompt.localScale = new Vector2(0.5f, 0.5f);
        handPrompt.gameObject.SetActive(show);
        // A new looping tween is built on every call, even when hiding; the hide branch then kills
        // all tweens on the child, which stops this one and any earlier loops too.
        Tweener rotateTweener = handPrompt.GetChild(0).DOLocalRotate(new Vector3(0, 0, -85), 1.2f);
        rotateTweener.SetDelay(0.5f);
        rotateTweener.SetLoops(-1, LoopType.Yoyo);
        if (show)
        {
            rotateTweener.Play();
        }
        else
        {
            handPrompt.GetChild(0).DOKill(false); // 连同在转的引导动画一起停掉
        }
    }
    /// <summary>
    /// 喷涂 t 运动对象 left 左,right 右
    /// </summary>
    /// <param name="t"></param>
    /// <param name="left"></param>
    public void PaintAnimi(Transform t, Vector2 startPos1, Vector2 startPos2, bool left)
    {
        Image img = left ? butterLeft : butterRight;
        // The tool is told apart by its GameObject name; any name other than "spray" follows the
        // butter path.
        Vector2 startPos = t.name == "spray" ? startPos1 : startPos2;
        Vector2 oldPos = t.name == "spray" ? oldPos1 : oldPos2;
        t.localPosition = startPos;
        // Each yoyo loop of 0.8 s moves the tool between its start Y and -198, so the motion
        // repeats while the layer fades in.
        Tweener moveTweener = t.DOLocalMoveY(-198, 0.8f);
        moveTweener.SetLoops(_paintTimes, LoopType.Yoyo);
        moveTweener.OnStart(() =>
        {
            if (t.name == "spray")
            {
                MyUtil.PlayOnceM("Butter spray", 0);
                MyUtil.PlayOnceM("Butter spray", 4f);
            }
            else
            {
                MyUtil.PlayOnceM("Pouring sauce", 0);
                MyUtil.PlayOnceM("Pouring sauce", 2f);
                MyUtil.PlayOnceM("Pouring sauce", 3f);
            }
            // The same sprayOut particle is used for both tools and is scaled in repeatedly until
            // completion pauses and hides it.
            sprayOut.DOScale(Vector2.one, 0.85f).SetLoops(-1, LoopType.Restart);
            // With the default step of 0.025 every 0.1 s, the alpha reaches 1 after about 40 ticks
            // (4 s), which is within the 6.4 s paint tween, so that side reads as done when the
            // tween completes.
            StartCoroutine(ButterAlpha(img));
        });
        moveTweener.OnComplete(() =>
        {
            sprayOut.DOPause();
            sprayOut.localScale = Vector3.zero;
            t.DOLocalRotate(Vector3.zero, 0.85f).OnComplete(() =>
            {
                if (t.name == "spray")
                {
                    spray.url = _imgPath + "butter_spray0.png";
                }
                t.DOLocalMove(oldPos, 0.85f).OnComplete(() =>
                {
                    // When both sides are not yet full, the tool is made draggable and hittable
                    // again and its trigger flag is reset. The painted side's collider is then
                    // turned off so the next drag goes to the other half.
                    if (!PaintTwoOver(t))
                    {
                        t.GetComponent<UGUIDrag>().enabled = true;
                        t.GetComponent<Image>().raycastTarget = true;
                        t.GetComponent<ButterOnTrigger2>().isCollision = false;
                        if (left)
                        {
                            butterLeft.GetComponent<BoxCollider2D>().enabled = false;
                        }
                        else
                        {
                            butterRight.GetComponent<BoxCollider2D>().enabled = false;
                        }
                    }
                });
            });
        });
    }
    /// <summary>
    /// 黄油透明度逐渐显示
    /// </summary>
    /// <returns></returns>
    IEnumerator ButterAlpha(Image img, float value = 0.025f)
    {
        // Keeps raising alpha past 1, up to just over 1.25, so the checks of "at least 1" are
        // reached before the loop stops.
        do
        {
            yield return new WaitForSeconds(0.1f);
            img.color = new Color(1f, 1f, 1f, img.color.a + value);
        } while (img.color.a <= 1.25f);
    }
    /// <summary>
    /// 抹面包是否完成
    /// </summary>
    bool PaintTwoOver(Transform t)
    {
        MyUtil.Log("alpha1:" + butterLeft.color.a + "alpha2:" + butterRight.color.a);
        // When both halves are full, the tool slides off and the bowl stage starts after that 1.25
        // s slide. The butter path also removes the plate, which the spray path already removed
        // when its drag began.
        if (butterLeft.color.a >= 1f)
        {
            if (butterRight.color.a >= 1f)
            {
                MyUtil.PlayOnceParticle(particlePaintOver, true, "bling");
                t.DOLocalMoveX(800, 1.25f).OnComplete(() =>
                {
                    BowlEnter();
                });
                if (t.name == "butter")
                {
                    MyUtil.PlayOnceM("Great", 0);
                    plate.DOLocalMoveX(800, 0.85f);//底盘滑出
                }
                else
                {
                    MyUtil.PlayOnceM("Nice", 0);
                }
            }
        }
        // The result tells PaintAnimi whether to re-arm the tool for the second side.
        return butterLeft.color.a >= 1f && butterRight.color.a >= 1f;
    }
    /// <summary>
    /// 碗滑入
    /// </summary>
    void BowlEnter()
    {
        MyUtil.PlayOnceM("Tools slide in and out", 0);
        bowl.gameObject.SetActive(true);
        // The spoon slides in after a 0.35 s delay, and the tap hint appears only once it has
        // stopped.
        Tweener moveTweener = spoon.transform.DOLocalMoveX(45, 0.85f);
        moveTweener.SetDelay(0.35f);
        moveTweener.OnComplete(() =>
        {
            handPromptClick.gameObject.SetActive(true);
        });
        // Advances mStep to the state in which BtnEvent_Spoon accepts the first tap.
        MakeFoodsMgr.instnce.NextmStep();
    }
    /// <summary>
    /// 舀食物的动画
    /// </summary>
    void SpoonAnimi()
    {
        MakeFoodsMgr.instnce.NextmStep();
        handPromptClick.gameObject.SetActive(false);
        spoon.transform.DOLocalRotate(new Vector3(0, 0, 33), 0.8f);
        Tweener moveTweener = spoon.transform.DOLocalMoveY(125, 0.85f);
        moveTweener.SetDelay(0.35f);
        moveTweener.OnStart(() =>
        {
            // Moved to the first child slot while dipping, so it draws behind its siblings as if
            // inside the bowl.
            spoon.transform.SetSiblingIndex(0);
        });
        moveTweener.OnComplete(() =>
        {
            MyUtil.PlayOnceM("Spoon ice cream", 0);
            spoon.transform.DOLocalRotate(Vector3.zero, 0.8f);
            spoon.transform.DOLocalMoveY(194, 0.85f);
            // Reparented under this object and placed last so the full spoon draws above the bowl;
            // it goes back under the bowl after each pour.
            spoon.transform.parent = this.transform;
            spoon.transform.SetAsLastSibling();
            food.gameObject.SetActive(true);
            food.GetComponent<Image>().color = Color.white;
            spoon.GetComponent<UGUIDrag>().enabled = true;
            // The butter-layer colliders are switched back on for the pouring phase, since
            // painting turned one of them off.
            butterLeft.GetComponent<BoxCollider2D>().enabled = true;
            butterRight.GetComponent<BoxCollider2D>().enabled = true;
        });
    }
    /// <summary>
    /// 食物倒出
    /// </summary>
    public void SpoonDropOut(Transform spoon, Vector2 pos, bool left)
    {
        // Inside this method, spoon is the parameter, not the field of the same name;
        // FoodTwoDropOver still uses the field.
        spoon.localPosition = pos;
        Tweener rotateTweener = spoon.transform.DOLocalRotate(new Vector3(0, 0f, 45), 1.5f);
        rotateTweener.OnStart(() =>
        {
            MyUtil.PlayOnceM("Pouring sauce", 0);
            // A step of 0.1 every 0.1 s fills the side in about 1 s, well before the 2.5 s food
            // fade ends and the completion check runs.
            if (left) StartCoroutine(ButterAlpha(foodLeft, 0.1f));
            else StartCoroutine(ButterAlpha(foodRight, 0.1f));
        });
        food.GetComponent<Image>().DOFade(0, 2.5f).OnComplete(() =>
        {
            spoon.transform.DOLocalRotate(Vector3.zero, 0.5f);
            Tweener moveTweener = spoon.transform.DOLocalMove(new Vector2(45, 184), 0.85f);
            moveTweener.OnComplete(() =>
            {
                MyUtil.PlayOnceM("Good job", 0);
                // The spoon is put back in the bowl at child index 1, so that a further tap starts
                // it from inside the bowl.
                spoon.transform.parent = bowl;
                spoon.transform.SetSiblingIndex(1);
                // After the first pour, the spoon is made clickable again and the poured side's
                // collider is turned off. The hint then moves to the spoon, and mStep is advanced
                // so that the second tap is accepted.
                if (!FoodTwoDropOver())
                {
                    MyUtil.Log("倒汤完成一个");
                    spoon.GetComponent<Image>().raycastTarget = true;
                    spoon.GetComponent<SpoonOnTrigger2>().isCollision = false;
                    if (left)
                    {
                        foodLeft.GetComponent<BoxCollider2D>().enabled = false;
                    }
                    else
                    {
                        foodRight.GetComponent<BoxCollider2D>().enabled = false;
                    }
                    handPromptClick.gameObject.SetActive(true);
                    handPromptClick.localPosition = new Vector2(150, 15);
                    MakeFoodsMgr.instnce.NextmStep();
                }
            });
        });
    }
    /// <summary>
    /// 是否往碗里倒两次食物完成
    /// </summary>
    bool FoodTwoDropOver()
    {
        if (foodLeft.color.a >= 1f)
        {
            if (foodRight.color.a >= 1f)
            {
                // When both halves are full, the spoon and bowl slide off to the right, and the
                // machine stage starts only after the bowl's 0.85 s slide.
                spoon.transform.DOLocalMoveX(800, 0.85f);
                bowl.transform.DOLocalMoveX(800, 0.85f).OnComplete(() =>
                {
                    StartCoroutine(Roast());
                });
            }
        }
        return foodLeft.color.a >= 1f && foodRight.color.a >= 1f;
    }
    /// <summary>
    /// 烤制中
    /// </summary>
    IEnumerator Roast()
    {
        // The timeline runs as a 1 s pause, the machine swap with looping smoke for 10 s, and then
        // the finished image. A single smoke puff follows, and the Next button appears only after
        // that puff ends.
        yield return new WaitForSeconds(1f);
        MyUtil.PlayOnceM("Freezer running", 1.5f);
        MyUtil.PlayOnceM("Your fish cone will be ready soon", 2f);
        machineEnter.gameObject.SetActive(false);
        machineControl.gameObject.SetActive(true);
        smoke0.DOScale(new Vector3(1, 1.25f, 1), 3.33f).SetLoops(-1, LoopType.Restart);
        particleSmoke.Play();
        yield return new WaitForSeconds(10f);
        MyUtil.PlayOnceM("Yummy", 0);
        // The looping smoke tween must be killed before its scale is zeroed, or it would keep
        // scaling back up.
        smoke0.DOKill();
        smoke0.localScale = Vector3.zero;
        particleSmoke.Stop(false);
        machineControl.url = _imgPath + "machine1.png";
        baked.gameObject.SetActive(true);
        smoke1.DOScale(new Vector3(1, 1.25f, 1), 1.25f).SetDelay(0.25f).SetLoops(1, LoopType.Restart).OnComplete(() =>
        {
            smoke1.localScale = Vector3.zero;
            btnNext.gameObject.SetActive(true);
        });
    }
    //--------------------------按钮回调-------------------------//
    public void BtnEvent_Spoon()
    {
        // Accepted only at the two states meant for the spoon tap. Each tap calls NextmStep twice,
        // once inside SpoonAnimi and once below.
        if (MakeFoodsMgr.instnce.mStep == 2 || MakeFoodsMgr.instnce.mStep == 5)
        {
            MyUtil.Log("点击勺子");
            SpoonAnimi();
            MakeFoodsMgr.instnce.NextmStep();
        }
    }
    public void BtnEvent_Next()
    {
        // Swaps the active step objects by index, then kills every running DOTween tween,
        // including those on objects outside this step.
        fishIceCream.steps[4].SetActive(false);
        fishIceCream.steps[5].SetActive(true);
        DOTween.KillAll(false);
    }
    //---------------------------拖拽回调--------------------------//
    void OnSprayBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        // The drag itself is not blocked at other steps; only the tilt, the image swap and the
        // removal of the other tools depend on mStep.
        if (MakeFoodsMgr.instnce.mStep == 1)
        {
            MyUtil.Log("用的喷雾");
            HandPromptRoate(false);
            if (_firstSelect)
            {
                MyUtil.PlayOnceM("Great", 0);
            }
            _firstSelect = false;
            spray.transform.DOLocalRotate(new Vector3(0f, 0f, -35), 0.8f);
            spray.url = _imgPath + "butter_spray1.png";
            // Choosing the spray removes the plate and the butter block, leaving only the spray on
            // screen.
            plate.DOLocalMoveX(800, 1.2f);//底盘滑出
            butter.transform.DOLocalMoveX(800, 1.2f);//黄油块滑出
        }
    }
    void OnSprayEndDrag(UGUIDrag drag, PointerEventData eventData)
    {
        // Runs at any step, resetting the tilt and the idle image whenever a spray drag ends.
        spray.transform.DOLocalRotate(Vector3.zero, 0.8f);
        spray.url = _imgPath + "butter_spray0.png";
    }
    void OnButterBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        if (MakeFoodsMgr.instnce.mStep == 1)
        {
            MyUtil.Log("用的黄油块");
            if (_firstSelect)
            {
                MyUtil.PlayOnceM("Great choice", 0);
            }
            _firstSelect = false;
            HandPromptRoate(false);
            butter.transform.DOLocalRotate(new Vector3(0f, 0f, 45), 0.8f);
            // Choosing the butter removes only the spray; the plate stays until PaintTwoOver
            // slides it out after the second side.
            spray.transform.DOLocalMoveX(800, 1.2f);//喷壶滑出
        }
    }
    void OnButterEndDrag(UGUIDrag drag, PointerEventData eventData)
    {
        // Runs at any step and clears the 45-degree tilt applied when the drag began.
        butter.transform.DOLocalRotate(Vector3.zero, 0.8f);
    }
}
