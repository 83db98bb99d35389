/*
 * Drives the cup, scoop, decorate and eat stage of the same sequence, mostly through
 * BtnEvent_Next, which picks its action from boolean flags rather than mStep. Choosing a cup sets
 * the cup, eating cup and lid sprites from the child's numeric name. The first Next slides the cup
 * list away and brings in the ice box and scoop, and three scoop taps fill the cup. Later Next
 * presses open the decorate manager, drop the lid, then capture a menu picture and start eating
 * through MakeFoodsMgr.instnce.eatFood.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using UnityEngine.Events;

public class PeanutIcecreamStep5 : MonoBehaviour {
    public PeanutIcecream peanutIcecream;
    public Transform btnNext, btnReset;
    public Transform cupscrollrect; // 杯子选择页面根节点
    public Transform cupListRoot; 	// 里面装Cup列表
    public Transform cupListMask; 	// 杯子列表遮罩
    public Transform selState; 	// 杯子选中状态提示框
    public Transform box1; 		// ice food box
    public Transform scoop; 	// scoop
    public Transform handClick; // 点击的手
    public Transform iceOnScoop; // scoop上的冰淇淋
    public Transform[] iceInCup = new Transform[3]; // cup中的冰淇淋
    public Transform iceInMachine; // box1中的
    public Transform bala; // 被吃掉的冰淇淋帮助吃的, 和CupOnEat一起指定给EatFood脚本
    public DynamicAsset cup, cupOnEat, lid; // 杯子和杯子盖
    public Transform[] root = new Transform[2]; // 0：吃冰淇淋画面--cup和lid 1：选择卡推根节点--zero
    public Particle2DUGUI particle;
    /// <summary>
    /// Filled from the first eight children of cupListRoot in InitComponent, so cupListRoot needs
    /// at least that many.
    /// </summary>
    Transform[] cupList = new Transform[8];

    bool _firstEnter = true; 	// 标记第一次进入需要设置Next按钮
    bool _firstDec = true; // 标记第一次装饰要显示手
    /// <summary>
    /// Scoops already in the cup, 0 to 3; it indexes iceInCup and sets how far iceInMachine
    /// shrinks.
    /// </summary>
    int _iceCount;
    string _cupIconPath = "SHAKE5015/MakeFoodsScene/PeanutIcecream/Step5/CupIcon/cup";
    string _cupPath = "SHAKE5015/MakeFoodsScene/PeanutIcecream/Step5/Cup/cup";
    string _lidPath = "SHAKE5015/MakeFoodsScene/PeanutIcecream/Step5/Lid/lid";

    UIMask decMask;

    /// <summary>
    /// BtnEvent_Next checks _iceBoxEnter, then _eatOver, _isShowDec and _beginEat in that order, so
    /// a later stage wins once its flag is set.
    /// </summary>
    bool _iceBoxEnter, _selectOver, _isShowDec, _beginEat, _eatOver; // 吃按钮流程标记
    string[] randAudioSel = new string[] { "Great", "Nice", "Fabulous", "Great choice", "Beautiful", "Good", "Ah ha", "Uh-huh", "Yo Ho" };
    string[] randAudioDrop = new string[] { "Great", "Good job", "Fabulous", "Oh yeah ~~~~!", "Emmmmm~~~ I know what I want", "Ah ha!", "Uh-huh~", "Yo Ho!" };
    void Start() {
        InitComponent();
        AddEvent();
        InitStep5();
        Enter();
    }

    void InitComponent() {
        for(int i = 0; i < cupList.Length; i++) {
            cupList[i] = cupListRoot.GetChild(i);
            // Icon files are numbered from 1, so child 0 loads cup1.png; each icon starts at zero
            // scale for CupListAnimi to grow.
            cupList[i].GetComponent<DynamicAsset>().url = _cupIconPath + (i + 1) + ".png";
            cupList[i].localScale = Vector2.zero;
        }
        for(int i = 0; i < 3; i++) {
            MyUtil.SetImageAlpha(iceInCup[i], 0);
        }
        // Kept disabled until the lid drops in BtnEvent_Next.
        decMask = root[2].GetComponent<UIMask>();
    }

    void AddEvent() {
    }

    void InitStep5() {
        MakeFoodsMgr.instnce.bStep = 4;
        MakeFoodsMgr.instnce.mStep = 0;
        MyUtil.Showobject(btnNext, false);
        MyUtil.Showobject(btnReset, false);
        MyUtil.Showobject(selState, false);
        MyUtil.Showobject(handClick, false);
        MyUtil.Showobject(cupOnEat.transform, false);
        MyUtil.SetOutPos(root[1], 0, 800);
        MyUtil.Showobject(iceOnScoop, false);
        MyUtil.SetOutPos(box1, 70, 800);
        MyUtil.SetOutPos(scoop, 380, 800);
        // The scoop stays untappable until IceFoodEnter has it in place.
        MyUtil.SetRaycastTarget(scoop, false);
        MyUtil.SetImageAlpha(cup.transform, 1);
        decMask.enabled = false;
        _beginEat = false;
        _eatOver = false;
    }

    void Enter() {
        CupListAnimi();
    }

    // 杯子列表展示动画
    void CupListAnimi() {
        // The list is masked while it slides left by 600 after 2s and returns over 1.25s after
        // another 0.5s, so the mask lifts at about 6.25s.
        MyUtil.PlayOnceM("Tools slide in and out", 0.5f, 1);
        MyUtil.PlayOnceM("See all those fancy cups", 0.85f, 1);
        // Icons grow 0.5s apart, so the eighth starts at 3.5s and finishes at 4.75s.
        float t = 0.5f;
        for(int i = 0; i < cupList.Length; i++) {
            cupList[i].DOScale(Vector2.one, 1.25f).SetEase(Ease.OutBack).SetDelay(i * t);
        }
        // 列表遮罩
        MyUtil.Showobject(cupListMask, true);
        // 杯子滑动
        cupListRoot.DOLocalMoveX(-600, 2.5f).SetDelay(2).OnComplete(() => {
            // 杯子归位
            cupListRoot.DOLocalMoveX(0, 1.25f).SetDelay(.5f).OnComplete(() => {
                // 遮罩隐藏
                MyUtil.Showobject(cupListMask, false);
            });
        });
    }

    void SelCup(Transform t) {
        MyUtil.PlayOnceM("Soda cup", 0, 1);
        MyUtil.PlayRandM(randAudioSel, 0, 1);
        // The frame moves under the list as first sibling so it draws behind the cups, then sits
        // on the tapped cup.
        selState.parent = cupListRoot;
        selState.SetAsFirstSibling();
        selState.localPosition = t.localPosition;
        MyUtil.Showobject(selState, true);
        // Child names must parse as integers: a cup named 2 gives id 3 and loads cup3.png and
        // lid3.png; int.Parse throws on any other name.
        SetCupLid(int.Parse(t.name) + 1);
        // The preview root jumps to the origin in a 120-unit arc; Next appears only after the
        // first selection.
        root[1].DOLocalJump(Vector2.zero, 120, 1, 1.25f).OnComplete(() => {
            // 选完第一个后把NEXT显示出来
            if(_firstEnter) {
                _firstEnter = false;
                MyUtil.Showobject(btnNext, true);
            }
        });
    }

    // 根据id 设置杯子和盖子
    void SetCupLid(int id) {
        MyUtil.Log("ID: " + id);
        cup.url = _cupPath + id + ".png";
        cupOnEat.url = _cupPath + id + ".png";
        lid.url = _lidPath + id + ".png";
        StartCoroutine(MyUtil.SetImgNativeSize(cup.transform, 0.1f));
        StartCoroutine(MyUtil.SetImgNativeSize(lid.transform, 0.1f));
    }

    void IceFoodEnter() {
        MyUtil.PlayOnceM("Tools slide in and out", 0, 1);
        MyUtil.PlayMoveX(box1, 234, 1.25f).OnComplete(() => {
            // 铲子进入
            MyUtil.PlayOnceM("Tools slide in and out", 0, 1);
            // The lid is thrown toward (-800, 800) while the scoop enters, leaving the cup open.
            lid.transform.DOLocalMove(new Vector2(-800, 800), 1.25f);
            MyUtil.PlayMoveX(scoop, 207, 1.25f).OnComplete(() => {
                MyUtil.HandPromptClick(handClick, new Vector2(120, 300));
                MyUtil.SetRaycastTarget(scoop, true);
                // mStep is advanced only here in this stage, so BtnEvent_Scoop keeps passing its
                // check; the Button's interactable flag is what blocks taps between scoops.
                MakeFoodsMgr.instnce.NextmStep();
            });
        });
    }
    // 铲子铲冰淇淋动画
    void ScoopAnimi() {
        scoop.GetComponent<Button>().interactable = false;
        scoop.DOLocalMove(new Vector2(330, 314), 0.85f);
        scoop.DOLocalRotate(new Vector3(0, 0, 30), 0.85f).OnComplete(() => {
            MyUtil.PlayOnceM("Spoon jam", 0, 1);
            scoop.DOLocalRotate(Vector3.zero, 0.85f).OnComplete(() => {
                // Box contents shrink per scoop: with _iceCount 0, 1, 2 the y scale becomes 0.7,
                // 0.4, 0.1; _iceCount is only incremented later in DropIce.
                iceInMachine.localScale = new Vector3(1, 1 - (_iceCount + 1) * 0.3f, 1);
                MyUtil.Showobject(iceOnScoop, true);
                MyUtil.SetImageAlpha(iceOnScoop, 1);
                scoop.DOLocalMove(new Vector2(100, 124), 1.25f).SetDelay(0.5f).OnComplete(() => {
                    DropIce();
                });
            });
        });
    }
    // 放冰淇淋动画 说话音频
    void DropIce() {
        scoop.DOLocalRotate(new Vector3(0, 0, 30), 0.85f).OnComplete(() => {
            MyUtil.PlayOnceM("Liquid hit", 0, 1);
            MyUtil.PlayRandM(randAudioDrop, 0.5f, 1);
            iceOnScoop.GetComponent<Image>().DOFade(0, 0.35f);
            // The layer is chosen before the increment, so scoops fill iceInCup[0], [1], [2] in
            // order.
            Tweener t = iceInCup[_iceCount].GetComponent<Image>().DOFade(1, 0.35f);
            ++_iceCount;
            // Only the third scoop ends the stage; earlier ones send the scoop back to (207, 380)
            // after the cup fade and re-enable it for the next tap.
            if(_iceCount == 3) {
                MyUtil.Log("drop完成");
                scoop.DOLocalRotate(Vector3.zero, 0.85f);
                MyUtil.PlayMoveX(scoop, 800, 1.25f);
                MyUtil.PlayMoveX(box1, 800, 1.25f);
                particle.Play();
                MyUtil.PlayOnceM("bling", 0, 1);
                MyUtil.Showobject(btnNext, true);
                _isShowDec = true; // 标记通过NEXT显示装饰栏
            }
            else {
                t.OnComplete(() => {
                    scoop.DOLocalRotate(Vector3.zero, 0.85f);
                    scoop.DOLocalMove(new Vector2(207, 380), 1.25f).OnComplete(() => {
                        // scoop回位完成后，当前装完3个冰淇淋前都可操作
                        scoop.GetComponent<Button>().interactable = true;
                    });
                });
            }
        });
    }
    // 更换杯子的遮罩材质
    void ChangeMask(bool showMask = true) {
        // Every child of root[2] must carry an Image; each gets the mask material, or has its
        // material set to null when showMask is false.
        for(int i = 0; i < root[2].childCount; i++) {
            Image img = root[2].GetChild(i).GetComponent<Image>();
            if(showMask) {
                img.material = MakeFoodsMgr.instnce.decorateMgr.GetMaterialAtResources("DecorateCupMask");
            }
            else {
                img.material = null;
            }
        }
    }
    // 用于拍照菜谱封面 导致帧率下降 在主线程单独执行
    IEnumerator CaptureForTheMenu() {
        // Hides the capture's objects, grabs a texture, shows them again, then waits for the end
        // of frame before turning the texture into the menu sprite.
        List<Transform> objList = new List<Transform>();
        MakeFoodsMgr.instnce.eatFood.InitHideObj(objList);
        MakeFoodsMgr.instnce.eatFood._capture.ShowObj(false);
        Texture2D tex = MakeFoodsMgr.instnce.eatFood._capture.CaptureTexture2D(true);
        MakeFoodsMgr.instnce.eatFood._capture.ShowObj(true);
        yield return new WaitForEndOfFrame();
        MakeFoodsMgr.instnce.SetMenu(MakeFoodsMgr.instnce.eatFood._capture.CaptureSprite(tex));
    }
    IEnumerator Eat() {
        // 杯子和盖子复制到当前正在研究的EatFood来开始吃冰淇淋
        MyUtil.Showobject(cupOnEat.transform, true);
        List<Transform> objList = new List<Transform>();
        objList.Add(bala);
        objList.Add(cupOnEat.transform);
        // The live cup turns transparent while the eating copy is shown, and the end-of-frame wait
        // lets both changes render before the screenshot.
        MyUtil.SetImageAlpha(cup.transform, 0);
        yield return new WaitForEndOfFrame();

        // Eating settings are applied before ScreenshotToEat starts on the cup's parent with bala
        // and the eating cup.
        MakeFoodsMgr.instnce.eatFood.eatOverValue = 0.025f;
        MakeFoodsMgr.instnce.eatFood.SetBoxInfo(new Vector2(0, 0.24f), new Vector2(3, 1.5f));
        StartCoroutine(MakeFoodsMgr.instnce.eatFood.ScreenshotToEat(cup.transform.parent, objList));
    }

    void Update() {
        if(MakeFoodsMgr.instnce.decorateMgr.beginDecorate) {
            // Runs every frame but shows the decorate hint only on the first frame decorating is
            // active.
            if(_firstDec) {
                MakeFoodsMgr.instnce.decorateMgr.ShowHand(Vector2.zero, true);
                _firstDec = false;
            }
        }
    }

    #region BtnEvent
    // 选择Cup
    public void BtnEvent_SelCup(Transform t) {
        SelCup(t);
        MyUtil.Log("点击了" + t.name);
    }
    // 点击铲子 一次只能盛入一球冰淇淋
    public void BtnEvent_Scoop() {
        if(MakeFoodsMgr.instnce.mStep == 1) {
            MyUtil.Showobject(handClick, false);
            ScoopAnimi();
        }
    }
    // 画奶油
    public void BtnEvent_Scream(bool left) {
        // Ignored outside decorating; each stroke is created under root[2] at the touch position
        // and makes Reset and Next available.
        if(MakeFoodsMgr.instnce.decorateMgr.beginDecorate) {
            MakeFoodsMgr.instnce.decorateMgr.CreateItemSpecial(root[2], MyUtil.GetTouchWorldPos(), left, true, "CupMask");
            MyUtil.Showobject(btnReset, true);
            MyUtil.Showobject(btnNext, true);
            MakeFoodsMgr.instnce.decorateMgr.ShowHand(Vector2.zero, false);
        }
    }
    // NEXT
    public void BtnEvent_Next() {
        // 点击NEXT后 出现ice food box
        if(!_iceBoxEnter) {
            // First press: the cup list is masked and slides out to x 1800 before the ice box and
            // scoop come in.
            _iceBoxEnter = true;
            MyUtil.Showobject(btnNext, false);
            MyUtil.Showobject(cupListMask, true);
            MyUtil.PlayMoveX(cupscrollrect, 1800, 1.25f).OnComplete(() => {
                IceFoodEnter();
            });
        }
        else {
            // 吃的环节
            if(_eatOver) {
                // Final state: this handler only hides Next.
                MyUtil.Log("进入拍照界面");
                MyUtil.Showobject(btnNext, false);
            }
            else if(_isShowDec) {
                // Reached once after the third scoop; the decorate panel opens with types 4 and 5
                // turned off, and Next stays hidden until a stroke is drawn.
                MyUtil.Showobject(MakeFoodsMgr.instnce.decorateMgr.transform, true);
                MakeFoodsMgr.instnce.decorateMgr.ShowMe();
                MakeFoodsMgr.instnce.decorateMgr.ShowType(4, false);
                MakeFoodsMgr.instnce.decorateMgr.ShowType(5, false);
                _isShowDec = false;
                MyUtil.Showobject(btnNext, false);
            }
            // 点击NEXT出现EAT
            else if(_beginEat) {
                // Menu capture starts at once with the lid still on; the lid leaves after 0.5s,
                // then eating begins and _eatOver is set for the last press.
                MyUtil.Showobject(btnNext, false); // EAT播放时不可按NEXT
                StartCoroutine(CaptureForTheMenu());
                lid.transform.DOLocalMove(new Vector2(-800, 800), 1.25f).SetDelay(0.5f).OnComplete(() => {
                    StartCoroutine(Eat());
                    _eatOver = true;
                });
            }
            else { // 点击NEXT出现EAT的过程
                // Reached after decorating: the lid drops to (0, 127), then decorating is switched
                // off, mask materials applied and _beginEat set so the next press leads to eating.
                MyUtil.Showobject(btnReset, false);
                MyUtil.Showobject(btnNext, false);
                MyUtil.PlayOnceM("Soda cup", 0.5f, 1);
                lid.transform.DOLocalMove(new Vector2(0, 127), 1.25f).OnComplete(() => {
                    MyUtil.PlayOnceM("Well done", 0, 1);
                    decMask.enabled = true; // 用线画时出现弧形重复笔画，这个是用来接收OnFill参数的
                    MyUtil.Showobject(btnReset, false);
                    MyUtil.Showobject(btnNext, true);
                    ChangeMask(true);
                    MakeFoodsMgr.instnce.decorateMgr.beginDecorate = false;
                    MakeFoodsMgr.instnce.decorateMgr.gameObject.SetActive(false);
                    _beginEat = true;
                });
            }
        }
    }
    // 重做
    public void BtnEvent_Reset() {
        // Strokes are cleared only in the confirm callback of the reset tip; the second callback
        // does nothing.
        MakeFoodsMgr.instnce.ShowTips(TipsManager.reset, () => {
            MyUtil.PlayOnceM("Click button", 0, 1);
            MyUtil.Showobject(btnReset, false);
            MakeFoodsMgr.instnce.decorateMgr.ResetItem(root[2]);
            MyUtil.PlayOnceM("Fall down", 0f, 1f);
        }, () => {
        });
    }
    #endregion
}
