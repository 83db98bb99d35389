/*
 * Runs one stage of a peanut ice cream sequence as a chain of DOTween callbacks gated by
 * MakeFoodsMgr.instnce.mStep. The bowl slides in and is tapped to pour. Next brings in the topping
 * plate, then each of three chocolates is dragged out and tapped twice to drop into the machine.
 * The switch then starts a timed freeze animation. Most stages advance mStep when their tween
 * finishes, and each button handler acts only on the mStep values it expects, so taps during an
 * animation are ignored; the second Next hands over to the following step object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class PeanutIcecreamStep4 : MonoBehaviour {
    public PeanutIcecream peanutIceCream;
    public Transform btnNext;
    public Transform bowlRoot; 	// Bowl
    public Transform arrow; 	// Bowl2箭头
    public Transform cheese, cheeseInMachine; // 巧克力奶油
    public Transform plate; // 配料列表
    public Transform handMovde, handClick; // 提示手
    public Transform plateMask; // 配料列表遮罩
    public Transform iceOver; // 做完后的冰淇淋遮罩
    public Button btnSwitch; 	// 开关ICON部分
    public Particle2DUGUI particle; // 粒子特效

    public DynamicAsset[] chocolate = new DynamicAsset[3];
    public Image[] ices = new Image[3]; // 做冰淇淋要动的遮罩
    /// <summary>
    /// Taken from the chocolate objects in InitComponent and kept disabled until PlateEnter has
    /// finished sliding the plate in.
    /// </summary>
    UGUIDrag[] dragChocolate = new UGUIDrag[3];

    /// <summary>
    /// Incremented only when a chocolate's fall into the machine completes; reaching 3 calls
    /// DropChocolate3Over.
    /// </summary>
    int _chocolateCount; // 当前点击巧克力的次数
    bool _showPlate = true; // 标记 按钮NEXT后显示的内容
    /// <summary>
    /// Set back to true after each drop, so every chocolate needs two taps: the first swaps its
    /// sprite, the second drops it.
    /// </summary>
    bool _firstClickChocolate = true; // 第一次点击显示巧克力其它口味
    string _imgPath3 = "SHAKE5015/MakeFoodsScene/PeanutIcecream/Step3/";
    string _imgPath4 = "SHAKE5015/MakeFoodsScene/PeanutIcecream/Step4/";
    string[] randAudio = new string[] { "Great", "Good job", "Fabulous", "Oh yeah ~~~~!", "Emmmmm~~~ I know what I want", "Ah ha!", "Uh-huh~", "Yo Ho!" };

    /// <summary>
    /// Components are wired and everything is hidden or placed before Enter starts the first tween.
    /// </summary>
    void Start() {
        InitComponent();
        AddEvent();
        InitStep4();
        Enter();
    }

    void InitComponent() {
        // Uses a fixed count of three, so chocolate and ices must each have three assigned
        // elements.
        for(int i = 0; i < 3; i++) {
            dragChocolate[i] = chocolate[i].GetComponent<UGUIDrag>();
            dragChocolate[i].enabled = false;
            dragChocolate[i].OnBeginDragAction += OnChocolateBeginDrag;
            dragChocolate[i].OnEndDragAction += OnChocolateEndDrag;
            MyUtil.SetImageAlpha(ices[i].transform, 0);
        }
    }

    void AddEvent() {}

    void InitStep4() {
        // Stage counter 3 with sub-step counter restarted at 0; every mStep check in this class
        // counts from here.
        MakeFoodsMgr.instnce.bStep = 3;
        MakeFoodsMgr.instnce.mStep = 0;
        MyUtil.Showobject(btnNext, false);
        MyUtil.SetImageAlpha(cheeseInMachine, 0);
        MyUtil.SetImageAlpha(iceOver, 0);
        MyUtil.Showobject(arrow, false);
        MyUtil.SetOutPos(bowlRoot, 369, 800);
        // The switch stays untappable until DropChocolate3Over enables it after the third
        // chocolate.
        MyUtil.SetRaycastTarget(btnSwitch.transform, false);
        MyUtil.SetOutPos(plate, 57, 800);
        MyUtil.Showobject(handMovde, false);
        MyUtil.Showobject(handClick, false);
    }

    void Enter() {
        MyUtil.PlayOnceM("Tools slide in and out", 0, 1);
        // The mStep advance waits for the slide to end, so BtnEvent_Bowl, which needs mStep 1,
        // ignores taps while the bowl moves.
        MyUtil.PlayMoveX(bowlRoot, 212, 1.25f).OnComplete(() => {
            MyUtil.Showobject(arrow, true);			// 箭头提示
            MakeFoodsMgr.instnce.NextmStep();
        });
    }

    // 倒奶油动画
    void DropCheese() {
        // Move and tilt run in parallel for the same 0.85s; only the rotate tween carries the
        // continuation.
        bowlRoot.DOLocalMove(new Vector2(120, 330), 0.85f);
        bowlRoot.DOLocalRotate(new Vector3(0, 0, 35), 0.85f).OnComplete(() => {
            MyUtil.PlayOnceM("Pouring sauce", 0, 1);
            // 显示冒奶油
            cheeseInMachine.GetComponent<Image>().DOFade(1, 2f);
            // 奶油消失
            cheese.GetComponent<Image>().DOFade(0, 2).OnComplete(() => {
                MyUtil.PlayOnceM("Wow you are very talented", 0, 1);
                // The bowl levels in 0.25s before it slides out to x 800 and Next appears, which
                // BtnEvent_Next uses to bring in the plate.
                bowlRoot.DOLocalRotate(Vector3.zero, 0.25f).OnComplete(() => {
                    MyUtil.PlayMoveX(bowlRoot, 800, 1.25f);
                    MyUtil.Showobject(btnNext, true);
                    MakeFoodsMgr.instnce.NextmStep();
                });
            });
        });
    }

    // 配置列表进入
    void PlateEnter() {
        MyUtil.PlayOnceM("Tools slide in and out", 0, 1);
        // Drags are enabled and the plate mask hidden only after the plate stops, so no chocolate
        // can be dragged while it moves.
        MyUtil.PlayMoveX(plate, 230, 1.25f).OnComplete(() => {
            MakeFoodsMgr.instnce.NextmStep();
            MyUtil.HandPromptMove(handMovde, new Vector2(312, 50), new Vector2(43, 252), 2.5f);
            MyUtil.Showobject(plateMask, false);
            for(int i = 0; i < 3; i++) {
                dragChocolate[i].enabled = true;
            }
        });
    }

    // 拖巧克力到机器里
    public void PlayChocolate(Transform t) {
        MyUtil.PlayOnceM("Drag corn", 0, 1);
        // The plate mask stays shown until OnClickChocolate's drop completes.
        MyUtil.Showobject(plateMask, true);
        // Assigning parent keeps the world position, so the local move below starts from the
        // chocolate's current spot and glides to (-280, 230); SetAsLastSibling draws it above the
        // other plate items.
        t.parent = plate;
        t.SetAsLastSibling();
        t.DOLocalMove(new Vector2(-280, 230), 0.5f).OnComplete(() => {
            MyUtil.HandPromptClick(handClick, new Vector2(0, 247));
            MyUtil.SetRaycastTarget(t, true);
            // Reading NextmStep as +1, the first pick lands on 5, the second on 7 and the third on
            // 9, the values BtnEvent_Chocolate accepts.
            MakeFoodsMgr.instnce.NextmStep();
        });
    }
    void OnClickChocolate(Transform t) {
        MyUtil.PlayOnceM("Click button", 0, 1);
        // The first tap only swaps the sprite and leaves mStep alone, so the second tap still
        // passes BtnEvent_Chocolate's check.
        if(_firstClickChocolate) {
            MyUtil.Log("first点击巧克力");
            t.GetComponent<DynamicAsset>().url = _imgPath4 + "chocolate2.png";
            _firstClickChocolate = false;
        }
        else {
            MyUtil.Log("second点击巧克力");
            t.GetComponent<DynamicAsset>().url = _imgPath4 + "chocolate1.png";
            t.parent = cheeseInMachine.parent;
            t.SetSiblingIndex(3);
            // Raycasts off so the falling chocolate cannot be tapped again mid-tween.
            MyUtil.SetRaycastTarget(t, false);
            t.DOLocalMoveY(123, 0.85f).SetEase(Ease.InExpo).OnComplete(() => {
                // Counter and mStep change only when the fall ends; after the third drop mStep
                // reaches 10, the value BtnEvent_Switch waits for.
                ++_chocolateCount;
                _firstClickChocolate = true;
                MyUtil.Showobject(plateMask, false);
                MakeFoodsMgr.instnce.NextmStep();
                if(_chocolateCount >= 3) { // 巧克力的三种口味都倒入机器后执行
                    MyUtil.PlayRandM(randAudio, 0, 1);
                    DropChocolate3Over();
                }
            });
        }
    }
    // 3种口味的巧克力都放入机器后执行
    void DropChocolate3Over() {
        MyUtil.PlayMoveX(plate, 800, 1.25f);
        MyUtil.HandPromptClick(handClick, new Vector2(0, -155));
        MyUtil.SetRaycastTarget(btnSwitch.transform, true);
    }

    // 启动机器
    void MachineRun() {
        MyUtil.PlayOnceM("Good", 0, 1);
        MyUtil.PlayOnceM("Freezer running", 1, 1);
        // Overlays pulse in staggered windows: ices[0] from 0.5s for 20 half-cycles of 0.5s (to
        // 10.5s), ices[1] from 4s for 10 of 0.4s (to 8s), ices[2] from 9s for 4 of 0.45s (to
        // 10.8s), each with a magic sound at its start delay.
        ices[0].DOFade(1, 0.5f).SetDelay(0.5f).SetLoops(20, LoopType.Yoyo);
        MyUtil.PlayOnceM("Magic effect", 0.5f, 1);
        ices[1].DOFade(1, 0.4f).SetDelay(4).SetLoops(10, LoopType.Yoyo);
        MyUtil.PlayOnceM("Magic effect", 4f, 1);
        ices[2].DOFade(1, 0.45f).SetDelay(9).SetLoops(4, LoopType.Yoyo);
        MyUtil.PlayOnceM("Magic effect", 9f, 1);
        btnSwitch.GetComponent<DynamicAsset>().url = _imgPath3 + "button2.png";
        // 震动 DOTween免费版用缓动效果差些
        cheeseInMachine.parent.DOLocalMoveX(-1, 0.1f).SetLoops(80, LoopType.Yoyo);
        // The 10s iceOver fade drives completion; pulses still running then are killed and all
        // overlays reset to transparent. The shake's 80 yoyo loops of 0.1s end after 8s back at
        // the start x, as an even loop count returns to the start.
        iceOver.GetComponent<Image>().DOFade(1, 10).OnComplete(() => {
            MyUtil.PlayOnceM("Ding", 0, 1);
            MyUtil.PlayOnceM("Well done", 0.5f, 1);
            particle.Play();
            MyUtil.PlayOnceM("bling", 0, 1);
            btnSwitch.GetComponent<DynamicAsset>().url = _imgPath3 + "button1.png";
            for(int i = 0; i < ices.Length; i++) {
                ices[i].DOKill();
                MyUtil.SetImageAlpha(ices[i].transform, 0);
            }
            MyUtil.Showobject(btnNext, true);
        });
    }

    #region BtnEvent
    public void BtnEvent_Bowl() {
        // Advancing at once blocks repeat taps while the pour runs.
        if(MakeFoodsMgr.instnce.mStep == 1) {
            MakeFoodsMgr.instnce.NextmStep();
            DropCheese();
            MyUtil.Showobject(arrow, false);
        }
    }
    // 点击巧克力
    public void BtnEvent_Chocolate(Transform t) {
        // These are the values reached after each chocolate settles on the plate (see
        // PlayChocolate).
        if(MakeFoodsMgr.instnce.mStep == 5 || MakeFoodsMgr.instnce.mStep == 7 || MakeFoodsMgr.instnce.mStep == 9) {
            MyUtil.Showobject(handClick, false);
            OnClickChocolate(t);
        }
    }
    // 点击开关
    public void BtnEvent_Switch() {
        // Advancing to the next mStep at once blocks a second press during the 10s run.
        if(MakeFoodsMgr.instnce.mStep == 10) {
            MyUtil.PlayOnceM("Press keyboard", 0, 1);
            MakeFoodsMgr.instnce.NextmStep();
            MyUtil.Showobject(handClick, false);
            MachineRun();
        }
    }
    // 点击NEXT
    public void BtnEvent_Next() {
        // Next is shown twice: after the pour it brings in the plate, after the freeze it swaps
        // the visible step objects from index 3 to 4.
        if(_showPlate) {
            PlateEnter();
            _showPlate = false;
        }
        else {
            MyUtil.Showobject(peanutIceCream.steps[3].transform, false);
            MyUtil.Showobject(peanutIceCream.steps[4].transform, true);
            // KillAll stops every DOTween tween, including ones not started here, before the next
            // step takes over.
            DOTween.KillAll();
        }
        MyUtil.Showobject(btnNext, false);
    }
    #endregion

    /// <summary>
    /// Any chocolate drag start hides the drag hint shown by PlateEnter.
    /// </summary>
    void OnChocolateBeginDrag(UGUIDrag drag, PointerEventData eventData) {
        MyUtil.Showobject(handMovde, false);
    }
    void OnChocolateEndDrag(UGUIDrag drag, PointerEventData eventData) {
    }
}
