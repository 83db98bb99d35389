/*
 * Runs the rose-piping step of the flower ice cream: after an intro slide, the player drags a
 * spoon to one of eight cream items, then onto ten blinking guide lines in turn.
 * FlowerSpoonOnTrigger3 on the spoon reports those hits, calling PlaySpoonAnimi to load a cream
 * and PlayCreamDrop to fill the current line. _curLine and curCream carry progress between those
 * two calls. After the tenth line the spoon slides out and Next opens decorating, and a second
 * Next press hands the finished food to the eat screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class FlowerIceStreamStep7 : MonoBehaviour
{
    public FlowerIceCream flowerIceCream;
    public Transform listRoot;
    public Transform mask;
    public Transform handMove;
    public Transform lineRoot;
    public Transform sr; //控制图
    public Transform itemRoot;
    public Transform wafleDec;
    public UGUIDrag dragSpoon;
    public DynamicAsset creamOnSpoon;
    public Particle2DUGUI particle;
    public Transform btnNext;
    public Transform btnReset;
    private int _curLine = 0;
    private FlowerSpoonOnTrigger3 spoonOnCollision;
    private bool _decorateOver = false;
    /// <summary>
    /// Index of the cream held on the spoon, or -1 when it is empty; FlowerSpoonOnTrigger3 reads it
    /// to refuse the same cream twice and to pass it to PlayCreamDrop.
    /// </summary>
    [HideInInspector] public int curCream = -1;
    private DynamicAsset[] creamList = new DynamicAsset[8];
    private DynamicAsset[] lineList = new DynamicAsset[10];
    private bool _firstDec = true;
    private string _imgPath7 = "SHAKE5015/MakeFoodsScene/Flower/Step7/";
    private string _imgLinePath = "SHAKE5015/MakeFoodsScene/Flower/Step7/line/";
    private string _imgRosePath = "SHAKE5015/MakeFoodsScene/Flower/Step7/rose";
    private string[] randAduio1 = { "Wow you are very talented", "Great", "Nice", "Beautiful", "Yummy",
        "Fabulous", "Good", "Oh yeah ~~~~!", "Emmmmm~~~ I know what I want", "Ah ha!", "Uh-huh~", "Yo Ho!" };

    /// <summary>
    /// AddEvent runs before Enter, whose tween chain is what finally enables the spoon drag.
    /// </summary>
    void Start()
    {
        InitComponent();
        AddEvent();
        InitStep7();
        Enter();
    }

    private void InitComponent()
    {
        // listRoot must have at least eight children and lineRoot ten, since both loops fetch
        // children by index.
        for (int i = 0; i < creamList.Length; i++)
        {
            creamList[i] = listRoot.GetChild(i).GetComponent<DynamicAsset>();
            // Cream i gets ice_cream(i+1).png, so child 0 shows ice_cream1.png.
            creamList[i].url = _imgPath7 + "ice_cream" + (i + 1) + ".png";
        }
        for (int i = 0; i < lineList.Length; i++)
        {
            lineList[i] = lineRoot.GetChild(i).GetComponent<DynamicAsset>();
            lineList[i].url = _imgLinePath + (i + 1) + ".png";
            // Each line fades to 0 and back forever; PlayCreamDrop kills this tween once the line
            // is filled.
            lineList[i].GetComponent<Image>().DOFade(0, 0.5f).SetLoops(-1, LoopType.Yoyo);
            MyUtil.Showobject(lineList[i].transform, false);
        }
        spoonOnCollision = dragSpoon.GetComponent<FlowerSpoonOnTrigger3>();
    }
    private void AddEvent()
    {
        dragSpoon.OnBeginDragAction += OnSpoonBeginDrag;
        dragSpoon.OnEndDragAction += OnSpoonEndDrag;
    }
    private void InitStep7()
    {
        MakeFoodsMgr.instnce.bStep = 6;
        MakeFoodsMgr.instnce.mStep = 0;
        _curLine = 0;
        _decorateOver = false;

        // Intro start positions: the list sits at x 750 and the spoon at x 800, with spoon drag
        // off until Enter's chain completes.
        sr.localPosition = new Vector2(0, 356);
        listRoot.localPosition = new Vector2(750, 0);
        MyUtil.Showobject(mask, true);
        dragSpoon.enabled = false;
        dragSpoon.transform.localPosition = new Vector2(800, 0);
        handMove.localScale = new Vector2(0.5f, 0.5f);
        MyUtil.Showobject(handMove, false);
        MyUtil.SetImageAlpha(creamOnSpoon.transform, 0);
        MyUtil.Showobject(btnNext, false);
        MyUtil.Showobject(btnReset, false);
        MyUtil.SetImageAlpha(wafleDec, 0);
    }
    private void Enter()
    {
        MyUtil.PlayOnceM("Slide the sight");
        // The list slides from 750 to -750 over 2.5 s and back to 0 over 1.25 s; then the mask
        // goes, the spoon slides to x 136, the hint hand starts and drag is enabled.
        listRoot.DOLocalMoveX(-750, 2.5f).OnComplete(() =>
        {
            listRoot.DOLocalMoveX(0, 1.25f).OnComplete(() =>
            {
                MyUtil.Showobject(mask, false);
                MyUtil.PlayOnceM("Tools slide in and out");
                MyUtil.PlayMoveX(dragSpoon.transform, 136, 1.25f).OnComplete(()=> 
                {
                    HandMove3(new Vector2(137, -114), new Vector2(-161, 294), new Vector2(43, -222));
                    dragSpoon.enabled = true;
                });
            });
        });
    }
    /// <summary>
    /// Append returns the sequence, so SetDelay and SetLoops apply to the whole hint: start to
    /// end1, across to x 380 at end1's height, then to end2, each leg 1.25 s, repeating.
    /// </summary>
    private void HandMove3(Vector2 start, Vector2 end1, Vector2 end2)
    {
        MyUtil.Showobject(handMove, true);
        handMove.localPosition = start;
        Sequence sequence = DOTween.Sequence();
        sequence.Append(handMove.DOLocalMove(end1, 1.25f));
        sequence.Append(handMove.DOLocalMoveX(380, 1.25f))
                .Append(handMove.DOLocalMove(end2, 1.25f)).SetDelay(0.5f).SetLoops(-1, LoopType.Restart);
    }
    /// <summary>
    /// Fades in the cream on the spoon with sprite spoon2_&lt;index&gt;.png and records index in
    /// curCream for the next line hit.
    /// </summary>
    private void SetCreamOnSpoon(int index)
    {
        creamOnSpoon.GetComponent<Image>().DOFade(1, 0.35f);
        creamOnSpoon.url = _imgPath7 + "spoon2_" + index + ".png";
        curCream = index;
    }
    /// <summary>
    /// The spoon rises to y 500, tilts 30 degrees while dipping to 460, then straightens, takes the
    /// cream and reveals the current guide line.
    /// </summary>
    public void PlaySpoonAnimi(int index)
    {
        dragSpoon.transform.DOLocalMoveY(500, 0.25f).OnComplete(()=> 
        {
            MyUtil.PlayOnceM("Spoon ice cream");
            dragSpoon.transform.DOLocalRotate(new Vector3(0, 0, 30), 0.35f);
            dragSpoon.transform.DOLocalMoveY(460, 0.25f).OnComplete(()=> 
            {
                dragSpoon.transform.DOLocalRotate(Vector3.zero, 0.35f);
                SetCreamOnSpoon(index);
                SetCreamLine(_curLine);
            });
        });
    }
    /// <summary>
    /// The trigger disabled drag and set isCollision before calling in, so both are reset here or
    /// no further hit would be reported.
    /// </summary>
    private void SetCreamLine(int curline)
    {
        MyUtil.Showobject(lineList[curline].transform, true);
        dragSpoon.enabled = true;
        spoonOnCollision.isCollision = false;
    }
    /// <summary>
    /// index is the held cream; the line sprite becomes rose&lt;index&gt;/&lt;_curLine+1&gt;.png,
    /// so cream 3 on the first line loads rose3/1.png.
    /// </summary>
    public void PlayCreamDrop(int index)
    {
        MyUtil.PlayRandM(randAduio1, 0.25f);
        MyUtil.PlayOnceM("Liquid hit");
        creamOnSpoon.GetComponent<Image>().DOFade(0, 0.35f);
        MyUtil.Log("冰淇淋:" + index + "   进度：" + _curLine);

        DynamicAsset line = lineList[_curLine];
        // Disabling the filled line's collider stops it from triggering again, and DOKill stops
        // its blink before the alpha is set to 0 and faded to 1.
        line.GetComponent<CircleCollider2D>().enabled = false;
        line.GetComponent<Image>().DOKill();
        line.url = _imgRosePath + index + "/" + (_curLine + 1) + ".png";
        MyUtil.SetImageAlpha(line.transform, 0);
        line.GetComponent<Image>().DOFade(1, 0.35f);
        dragSpoon.enabled = true;
        spoonOnCollision.isCollision = false;
        curCream = -1;
        if (_curLine < 9)
        {
            _curLine++;
        }
        else
        {
            MyUtil.Log("完成");
            particle.Play();
            MyUtil.PlayOnceM("bling");
            // On completion sr slides up, spoon drag is disabled and the spoon slides out to x
            // 800; Next appears only after that slide.
            sr.DOLocalMoveY(1200, 2.5f);
            dragSpoon.enabled = false;
            MyUtil.PlayMoveX(dragSpoon.transform, 800, 1.25f).OnComplete(()=> 
            {
                MyUtil.Showobject(btnNext, true);
            });
        }
    }
    private void Update()
    {
        // Shows the decorate manager's hint hand once, on the first frame decorating has begun;
        // _firstDec blocks repeats.
        if (MakeFoodsMgr.instnce.decorateMgr.beginDecorate && _firstDec)
        {
            MakeFoodsMgr.instnce.decorateMgr.ShowHand(new Vector2(0, 260), true);
            _firstDec = false;
        }
    }
    /// <summary>
    /// 下一步
    /// </summary>
    public void BtnEvent_Next()
    {
        // The first press enters decorating: the manager is shown, types 3, 4 and 5 are passed to
        // ShowType with false, lineRoot's parent moves to y 0 and sr moves away; later presses end
        // decorating.
        if (!_decorateOver)
        {
            _decorateOver = true;
            MakeFoodsMgr.instnce.decorateMgr.gameObject.SetActive(true);
            MakeFoodsMgr.instnce.decorateMgr.ShowMe();
            MakeFoodsMgr.instnce.decorateMgr.ShowType(3, false);
            MakeFoodsMgr.instnce.decorateMgr.ShowType(4, false);
            MakeFoodsMgr.instnce.decorateMgr.ShowType(5, false);
            MyUtil.Showobject(btnNext, false);
            lineRoot.parent.DOLocalMoveY(0, 1.25f);
            sr.DOLocalMoveY(1200, 1.25f);
        }
        else
        {
            MakeFoodsMgr.instnce.decorateMgr.beginDecorate = false;
            MakeFoodsMgr.instnce.decorateMgr.gameObject.SetActive(false);
            MyUtil.Showobject(btnReset, false);
            MyUtil.Showobject(btnNext, false);
            // Only this object's first child goes into the list given to ScreenshotToEat with
            // lineRoot's parent; eatOverValue and the box info are set before the coroutine
            // starts.
            List<Transform> list = new List<Transform>();
            list.Add(transform.GetChild(0));
            MakeFoodsMgr.instnce.eatFood.eatOverValue = 0.17f;
            MakeFoodsMgr.instnce.eatFood.SetBoxInfo(new Vector2(0, 0.75f), new Vector2(4, 7));
            StartCoroutine(MakeFoodsMgr.instnce.eatFood.ScreenshotToEat(lineRoot.parent, list, true));
        }
        
    }

    /// <summary>
    /// 点击装饰物
    /// </summary>
    public void BtnEvent_CreamDec(bool left)
    {
        // Taps do nothing until decorating has begun; each placed item shows Reset and Next and
        // hides the hint hand.
        if (MakeFoodsMgr.instnce.decorateMgr.beginDecorate)
        {
            MakeFoodsMgr.instnce.decorateMgr.CreateItemSpecial(itemRoot, MyUtil.GetTouchWorldPos(), left);
            MyUtil.Showobject(btnReset, true);
            MyUtil.Showobject(btnNext, true);
            MakeFoodsMgr.instnce.decorateMgr.ShowHand(Vector2.zero, false);
        }
    }
    public void BtnEvent_WafleDec(bool left)
    {
        if (MakeFoodsMgr.instnce.decorateMgr.beginDecorate)
        {
            int index = MakeFoodsMgr.instnce.decorateMgr.ItemID;
            // The coating sprite comes from the manager's current ItemID, and wafleDec is made
            // fully opaque to show it.
            wafleDec.GetComponent<DynamicAsset>().url = "SHAKE5015/MakeFoodsScene/Decorate/coating/" + index + ".png";
            MyUtil.SetImageAlpha(wafleDec, 1);
            MyUtil.Showobject(btnReset, true);
            MyUtil.Showobject(btnNext, true);
            MakeFoodsMgr.instnce.decorateMgr.ShowHand(Vector2.zero, false);
        }
    }
    /// <summary>
    /// 重置
    /// </summary>
    public void BtnEvent_Reset()
    {
        // On confirm, items under itemRoot are reset and the coating hidden; the cancel callback
        // does nothing.
        MakeFoodsMgr.instnce.ShowTips(TipsManager.reset, ()=> 
        {
            MakeFoodsMgr.instnce.decorateMgr.ResetItem(itemRoot);
            MyUtil.SetImageAlpha(wafleDec, 0);
            MyUtil.Showobject(btnReset, false);
            MyUtil.PlayOnceM("Fall down");
        }, ()=> { });
    }
    #region 拖动事件

    private void OnSpoonBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        MyUtil.Log("开始拖动");
        // The hint hand is hidden here, but its looping sequence is left running.
        MyUtil.Showobject(handMove, false);
    }
    private void OnSpoonEndDrag(UGUIDrag drag, PointerEventData eventData)
    {
        MyUtil.Log("拖动结束: ");
    }
    #endregion
}
