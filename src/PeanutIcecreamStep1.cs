/*
 * Runs the first stage of a peanut ice cream recipe as a chain of tweens gated by the shared step
 * counter MakeFoodsMgr.instnce.mStep. Start resets the counter, hides props and parks tools, then
 * slides in the sugar box and butter jar. Each click handler acts only at one mStep value, bumps
 * the counter, and starts an animation whose callbacks bump it again and reveal the next prompt.
 * The path runs: sugar into the bowl, open the jar, spoon butter twice, then the Next button
 * brings milk and cheese for a third spoonful. The public ShowArrow and SpoonDropButter methods
 * are invoked from outside this class.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PeanutIcecreamStep1 : MonoBehaviour
{
    public PeanutIcecream peanutIcecream;
    public Transform btnNext;                    // 下一步
    public Transform butterUp;                   // 奶油
    public Transform butterDown;                 // 黄油罐
    public Transform milkInBowl;                 // 牛奶入碗
    public Transform sugarInBowl;                 // 砂糖入碗
    public Transform arrow1;                     // 牛奶箭头
    public Transform arrow2;                     // 砂糖箭头
    public Transform handMove;                   // 砂糖放碗手势提示
    public Transform flowSugar;                  // 砂糖流出


    public Transform flowMilk;                   // 牛奶流出


    public Transform handClick;                 // 点击手势提示
    public Transform cheese;                    // 奶酪

    public DynamicAsset milkBox;
    public DynamicAsset spoon;
    public DynamicAsset sugarBox;

    /// <summary>
    /// Drag components taken from the three DynamicAsset tools in InitComponent; they stay disabled
    /// until the matching slide-in or spoon animation finishes, so nothing can be dragged early.
    /// </summary>
    private UGUIDrag dragMilkBox;
    private UGUIDrag dragSpoon;
    private UGUIDrag dragSugarBox;

    /// <summary>
    /// Reparenting targets: root[0] is where the spoon returns after the first butter drop, root[1]
    /// is where poured or dropped items are moved.
    /// </summary>
    public Transform[] root = new Transform[3];
    /// <summary>
    /// Butter blobs shown on the spoon, one per scoop; CheckDrop tells them apart by GameObject
    /// name "1", "2" or "3", not by array index.
    /// </summary>
    public Transform[] butterOnSpoon = new Transform[3];


    /// <summary>
    /// The blob currently on the spoon, set by LadleButter and read when SpoonDropButter finishes.
    /// </summary>
    private Transform _curButter;

    /// <summary>
    /// True until the first Next press, so that press brings in milk and cheese and the second
    /// leaves the step.
    /// </summary>
    private bool _showMilk = true;
    private string _imgpath1 = "SHAKE5015/MakeFoodsScene/PeanutIcecream/Step1/";

    void Start()
    {
        InitComponent();
        AddEvent();
        InitStep1();
        Enter();
    }

    #region init
    // 初始化组件.
    void InitComponent()
    {
        dragMilkBox = milkBox.GetComponent<UGUIDrag>();
        dragSpoon = spoon.GetComponent<UGUIDrag>();
        dragSugarBox = sugarBox.GetComponent<UGUIDrag>();
    }

    // 添加事件
    void AddEvent()
    {
        dragMilkBox.OnBeginDragAction += OnMilkBoxBeginDrag;
        dragMilkBox.OnEndDragAction += OnMilkBoxEndDrag;

        dragSpoon.OnBeginDragAction += OnSpoonBeginDrag;
        dragSpoon.OnEndDragAction += OnSpoonEndDrag;

        dragSugarBox.OnBeginDragAction += OnSugarBeginDrag;
        dragSugarBox.OnEndDragAction += OnSugarEndDrag;
    }

    // 初始化第一步 
    void InitStep1()
    {
        // Both counters restart at zero; the button gates below compare mStep against fixed values
        // that depend on how many NextmStep calls happened before.
        MakeFoodsMgr.instnce.bStep = 0;
        MakeFoodsMgr.instnce.mStep = 0;
        MyUtil.Showobject(btnNext, false);
        MyUtil.Showobject(milkInBowl, false);
        MyUtil.Showobject(handMove, false);
        MyUtil.Showobject(handClick, false);
        MyUtil.Showobject(arrow1, false);
        MyUtil.Showobject(arrow2, false);
        MyUtil.Showobject(butterOnSpoon[0], false);
        MyUtil.Showobject(butterOnSpoon[1], false);
        MyUtil.Showobject(butterOnSpoon[2], false);


        MyUtil.SetOutPos(sugarBox.transform, 143f, 800f);
        MyUtil.SetOutPos(milkBox.transform, 120f, 800f);
        MyUtil.SetOutPos(butterDown, 120f, 800f);
        MyUtil.SetOutPos(spoon.transform, 342f, 800f);
        MyUtil.SetOutPos(cheese, 120f, 800f);
        MyUtil.SetImageAlpha(sugarInBowl, 0f);

        butterUp.localPosition = new Vector2(0f, 66f);

        // Drags are enabled later inside the slide-in callbacks.
        dragSugarBox.enabled = false;
        dragMilkBox.enabled = false;
        dragSpoon.enabled = false;

        milkBox.url = _imgpath1 + "milk0.png";
        sugarBox.url = _imgpath1 + "sugar1.png";

    }
    #endregion

    // 制作步骤入口
    void Enter()
    {
        MyUtil.PlayOnceM("Peanut butter cup ice cream can bring us fun and happiness");
        SugarButterEnter();
    }

    // 砂糖和奶酪进入
    void SugarButterEnter()
    {
        MyUtil.PlayOnceM("Tools slide in and out");

        // Nested callbacks make the jar wait for the sugar box, and the sugar drag and hand hint
        // wait for both.
        MyUtil.PlayMoveX(sugarBox.transform, -194f).OnComplete(() =>
        {
            MyUtil.PlayMoveX(butterDown, 156f).OnComplete(() =>
            {
                dragSugarBox.enabled = true;
                MyUtil.HandPromptMove(handMove, new Vector2(-150f, 70f), new Vector2(110f, -138f), 2.5f);
            });
        });
    }

    // 牛奶和奶酪进入
    void MilkCheeseEner()
    {
        MyUtil.PlayOnceM("Tools slide in and out");
        // The milk box slide is not awaited; only the cheese tween's completion enables the milk
        // drag.
        MyUtil.PlayMoveX(milkBox.transform, -200f);
        MyUtil.PlayMoveX(cheese, 156f).OnComplete(() =>
        {
            dragMilkBox.enabled = true;
            MyUtil.HandPromptMove(handMove, new Vector2(-158f, 90f), new Vector2(110f, -138f), 2.5f);
        });

    }

    /// <summary>
    /// Snaps the sugar box to its pour spot, shows the tap arrow and advances mStep; this first
    /// increment is what lets BtnEvent_SugarBox, gated on 1, respond.
    /// </summary>
    public void ShowArrow1()
    {
        sugarBox.transform.DOLocalMove(new Vector2(152f, 34f), 0.5f).OnComplete(() =>
        {
            MyUtil.Showobject(arrow1, true);
            MakeFoodsMgr.instnce.NextmStep();
            MyUtil.SetRaycastTarget(sugarBox.transform, true);
        });


    }

    public void ShowArrow2()
    {
        milkBox.transform.DOLocalMove(new Vector2(152f, 34f), 0.5f).OnComplete(() =>
        {
            MyUtil.Showobject(arrow2, true);
            MakeFoodsMgr.instnce.NextmStep();
            MyUtil.SetRaycastTarget(milkBox.transform, true);
        });

    }

    // 倒砂糖
    void DropSugar()
    {
        // Moving the box under root[1] at sibling index 1 changes its draw order among that
        // container's children for the pour.
        sugarBox.transform.parent = root[1];
        sugarBox.transform.SetSiblingIndex(1);
        // Sequence: tilt 70 degrees, play the flow and fade the sugar in the bowl to full over 2.5
        // s, stop the flow, tilt back, then slide out.
        MyUtil.PlayRoateZ(sugarBox.transform, 70f, 0.85f).OnComplete(() =>
       {
           MyUtil.PlayOnceM("Pour Cereal");
           flowSugar.GetComponent<DOTweenAnimation>().DOPlay();
           var tweener = sugarInBowl.GetComponent<Image>().DOFade(1f, 2.5f);
           tweener.OnComplete(() =>
           {
               MyUtil.PlayOnceM("Fabulous");
               flowSugar.GetComponent<DOTweenAnimation>().DOKill();
               MyUtil.Showobject(flowSugar, false);
               MyUtil.PlayRoateZ(sugarBox.transform, 0f, 0.85f).OnComplete(() =>
                {
                    MyUtil.PlayMoveX(sugarBox.transform, 800f).OnComplete(() =>
                    {
                        MyUtil.HandPromptClick(handClick, new Vector2(155f, 53f));
                    });
                    // Runs as soon as the tilt-back completes, before the slide-out ends; from
                    // mStep zero this is the third NextmStep call, matching the jar gate of 3.
                    MakeFoodsMgr.instnce.NextmStep();
                });
           });
       });
    }

    // 倒牛奶
    void DropMilk()
    {
        milkBox.transform.parent = root[1];
        milkBox.transform.SetSiblingIndex(1);
        MyUtil.PlayRoateZ(milkBox.transform, 70f, 0.85f).OnComplete(() =>
      {
          flowMilk.GetComponent<DOTweenAnimation>().DOPlay();
          // Milk grows by Y scale rather than alpha; OnStart first sets scale Y to 0.69 and shows
          // it, so the rise goes from 0.69 to 1.
          var tweener = milkInBowl.DOScaleY(1f, 1.5f);
          tweener.OnStart(() =>
          {
              MyUtil.PlayOnceM("Pouring juice");
              milkInBowl.localScale = new Vector3(1f, 0.69f, 1f);
              MyUtil.Showobject(milkInBowl, true);
          });
          tweener.OnComplete(() =>
          {
              MyUtil.PlayOnceM("Nice");
              flowMilk.GetComponent<DOTweenAnimation>().DOKill();
              MyUtil.Showobject(flowMilk, false);
              MyUtil.PlayRoateZ(milkBox.transform, 0f, 0.85f).OnComplete(() =>
                  {
                      // The spoon is repositioned and brought in when the milk box starts leaving,
                      // so the spoon enters for the third scoop.
                      MyUtil.PlayMoveX(milkBox.transform, 800f).OnStart(() =>
                          {
                              MyUtil.SetOutPos(spoon.transform, 520f, 800f);
                              SpoonEnter();
                          });
                      // Called before the OnStart above fires, so this increment lands before the
                      // one inside SpoonEnter.
                      MakeFoodsMgr.instnce.NextmStep();
                  });
          });
      });
    }

    // 勺子进入
    void SpoonEnter()
    {
        // On arrival shows a tap hint on the spoon and advances mStep, opening the spoon gate (5
        // the first time, 12 after the milk).
        MyUtil.PlayMoveX(spoon.transform, 213f, 0.85f).OnComplete(() =>

        {
            MyUtil.HandPromptClick(handClick, new Vector2(168, 236));
            MakeFoodsMgr.instnce.NextmStep();
        });
    }

    // 黄油罐动画效果
    void ButterJarAnimi()
    {
        MyUtil.PlayOnceM("Bottle open");
        MyUtil.Showobject(handClick, false);
        // Lifts the lid to y 165, then slides it out; the spoon starts entering as the lid starts
        // leaving.
        butterUp.DOLocalMoveY(165f, 0.85f).OnComplete(() =>
             {
                 MyUtil.PlayOnceM("Great");
                 MyUtil.PlayMoveX(butterUp, 800f).OnStart(() =>
                    {
                        SpoonEnter();
                    });
             });
    }

    // 勺子涂黄油
    void LadleButter(Transform butterOn, Vector2 pos)
    {
        // Move and the 30-degree tilt run together over 0.85 s; only after tilting back is the
        // blob shown and the spoon made draggable.
        MyUtil.Showobject(handClick, false);
        spoon.transform.DOLocalMove(pos, 0.85f);

        spoon.transform.DOLocalRotate(new Vector3(0f, 0f, 30f), 0.85f)
            .OnComplete(() =>
            {
                MyUtil.PlayOnceM("Spoon jam");
                spoon.transform.DOLocalRotate(Vector3.zero, 0.85f).OnComplete(() =>
                    {
                        MyUtil.Showobject(butterOn, true);
                        _curButter = butterOn;
                        dragSpoon.enabled = true;
                        // The collision flag is cleared before each drag so the spoon's trigger
                        // can fire again for this scoop.
                        spoon.GetComponent<OnSpoonTrigger>().IsCollision = false;
                        MyUtil.HandPromptMove(handMove, new Vector2(179, 175), new Vector2(24, -100));
                    });
            });
    }

    // 勺子涂黄油放下
    public void SpoonDropButter()
    {
        // Pose sequence for dropping: move to the bowl, tilt 30 degrees, slide the blob to (-130,
        // -200), then CheckDrop decides what follows.
        spoon.transform.parent = root[1];
        spoon.transform.SetSiblingIndex(1);
        spoon.transform.DOLocalMove(new Vector2(113, 234), 0.5f).OnComplete(() =>
             {
                 MyUtil.PlayOnceM("Liquid hit", 1f);
                 MyUtil.PlayRoateZ(spoon.transform, 30f, 0.85f).OnComplete(() =>
                     {
                         MyUtil.PlayOnceM("Good job");
                         _curButter.DOLocalMove(new Vector2(-130, -200), 0.85f).OnComplete(() =>
                         {
                             CheckDrop(_curButter);
                         });
                     });
             });
    }

    // 检测涂黄油后勺子放置
    void CheckDrop(Transform butterOn)
    {
        // The blob stays in the bowl under root[1] while the spoon leaves.
        butterOn.parent = root[1];
        butterOn.SetSiblingIndex(1);
        MyUtil.SetRaycastTarget(spoon.transform, true);
        // Branches on the blob's name: "1" returns the spoon for a second scoop and advances mStep
        // to open gate 7; "2" clears spoon and jar and shows Next; "3" clears spoon and cheese and
        // shows Next again.
        if (butterOn.name == "1")
        {
            spoon.transform.parent = root[0];
            spoon.transform.SetSiblingIndex(1);

            MyUtil.PlayRoateZ(spoon.transform, 0f, 0.85f);
            // The position is set at once while the rotation back to zero still animates.
            spoon.transform.localPosition = new Vector2(213, 342);
            MakeFoodsMgr.instnce.NextmStep();
        }
        else if (butterOn.name == "2")
        {
            MyUtil.PlayRoateZ(spoon.transform, 0f, 0.85f).OnComplete(() =>
            {
                MyUtil.PlayMoveX(spoon.transform, 800f);
            });
            MyUtil.PlayMoveX(butterDown, 800f).OnComplete(() =>
             {

                 MyUtil.Showobject(btnNext, true);
             });
        }
        else if (butterOn.name == "3")
        {
            MyUtil.PlayRoateZ(spoon.transform, 0f, 0.85f).OnComplete(() =>
            {
                MyUtil.PlayMoveX(spoon.transform, 800f);
            });
            MyUtil.PlayMoveX(cheese, 800f).OnComplete(() =>
                {
                    MyUtil.Showobject(btnNext, true);
                    // Redundant with BtnEvent_Next's own reset, but guarantees the next press
                    // leaves the step.
                    _showMilk = false;
                });
        }

    }

    #region btnEvent
    // 砂糖盒点击事件
    public void BtnEvent_SugarBox()
    {
        // The bump happens before the pour starts, so repeat taps during the animation fail the
        // gate.
        if (MakeFoodsMgr.instnce.mStep == 1)
        {
            MakeFoodsMgr.instnce.NextmStep();
            MyUtil.Showobject(arrow1, false);
            DropSugar();
        }
    }

    // 牛奶盒点击事件
    public void BtnEvent_MilkBox()
    {
        // Gate 9 matches ShowArrow2's increment after the second butter drop.
        if (MakeFoodsMgr.instnce.mStep == 9)
        {
            MakeFoodsMgr.instnce.NextmStep();
            MyUtil.Showobject(arrow2, false);
            DropMilk();
        }
    }

    // 黄油罐点击事件
    public void BtnEvent_ButterJar()
    {
        if (MakeFoodsMgr.instnce.mStep == 3)
        {
            MakeFoodsMgr.instnce.NextmStep();
            ButterJarAnimi();
        }
    }

    // 勺子点击事件
    public void BtnEvent_Spoon()
    {
        // The same button serves three scoops; the first two use the jar pose (176, 270), the
        // third the cheese pose (200, 456).
        if (MakeFoodsMgr.instnce.mStep == 5)
        {
            MakeFoodsMgr.instnce.NextmStep();
            LadleButter(butterOnSpoon[0], new Vector2(176, 270));
        }
        else if (MakeFoodsMgr.instnce.mStep == 7)
        {
            MakeFoodsMgr.instnce.NextmStep();
            LadleButter(butterOnSpoon[1], new Vector2(176, 270));
        }
        else if (MakeFoodsMgr.instnce.mStep == 12)
        {
            MakeFoodsMgr.instnce.NextmStep();
            LadleButter(butterOnSpoon[2], new Vector2(200, 456));
        }
    }

    // 下一步
    public void BtnEvent_Next()
    {
        if (_showMilk)
        {
            _showMilk = false;
            MilkCheeseEner();
        }
        else
        {
            // Leaving the step swaps the active step object in PeanutIcecream.steps.
            MyUtil.Showobject(peanutIcecream.steps[0].transform, false);
            MyUtil.Showobject(peanutIcecream.steps[1].transform, true);
            // Kills every running tween in the scene, including any leftover hint or slide from
            // this step.
            DOTween.KillAll();
        }
        // Hidden in both branches; CheckDrop shows it again after the next drop.
        MyUtil.Showobject(btnNext, false);
    }
    #endregion

    #region pointer event
    // 牛奶盒开始拖动事件
    void OnMilkBoxBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        MyUtil.Log("开始拖动");
        // Swaps the milk sprite while dragging and restores milk0 on release.
        milkBox.url = _imgpath1 + "milk1.png";
        MyUtil.Showobject(handMove, false);
        // Hiding the hand alone would leave its hint tween running, so the tween is killed too.
        handMove.DOKill();

    }

    // 牛奶盒结束拖动事件
    void OnMilkBoxEndDrag(UGUIDrag drag, PointerEventData eventData)
    {
        MyUtil.Log("拖动结束: ");
        milkBox.url = _imgpath1 + "milk0.png";
    }

    // 勺子开始拖动事件
    void OnSpoonBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        MyUtil.Showobject(handMove, false);
        handMove.DOKill();
    }

    // 勺子结束拖动事件
    void OnSpoonEndDrag(UGUIDrag drag, PointerEventData eventData)
    {


    }

    //砂糖盒开始拖动事件
    void OnSugarBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        MyUtil.Showobject(handMove, false);
        handMove.DOKill();
        // Sugar uses sugar2 while dragged and returns to sugar1, the sprite set in InitStep1, when
        // released.
        sugarBox.url = _imgpath1 + "sugar2.png";
    }

    // 砂糖盒结束拖动事件
    void OnSugarEndDrag(UGUIDrag drag, PointerEventData eventData)
    {

        sugarBox.url = _imgpath1 + "sugar1.png";
    }
    #endregion

}
