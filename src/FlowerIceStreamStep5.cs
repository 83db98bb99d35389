/*
 * Runs one interactive stage of a cone-making scene: tools slide in, the player applies butter
 * with the spray or the butter block until the butter image on the machine is opaque enough, taps
 * a spoon to scoop the food, drops it onto the machine, presses the switch to bake, and then gets
 * a Next button. Progress is gated by MakeFoodsMgr.instnce.mStep: each stage ends with a NextmStep
 * call, and the click and drag handlers act only at a set value (1 for the drag starts, 2 for the
 * spoon, 5 for the switch). Chained DOTween callbacks carry control from one stage to the next.
 * The alpha of butterOnMachine, raised by butterOnMachineAnimi, decides when ending a drag closes
 * the butter stage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using UnityEngine.EventSystems;

/// <summary>
/// The methods butterOnMachineAnimi, PlayButter, PlaySpray and SpoonFoodDrop are public and are not
/// called inside this class, so outside components drive them during drags.
/// </summary>
public class FlowerIceStreamStep5 : MonoBehaviour
{
    //上一个
    public FlowerIceCream flowerIceCream;
    //松饼机
    public DynamicAsset waffe_machine;
    //喷雾
    public DynamicAsset spray;
    //黄油块
    public DynamicAsset butter;
    //盘子
    public Transform plate;
    //旋转手势
    public Transform handPromptRotate;
    //喷雾效果
    public Transform sprayOut;
    //机器上的黄油块
    public Image butterOnMachine;
    //勺子
    public DynamicAsset spoon;
    //碗
    public Transform bowl;
    //冰淇凌
    public Transform food;
    //机器的冰淇凌
    public Image foodOnMachine;
    //手势：点击
    public Transform handPromptClick;
    //烟雾
    public Transform smoke;
    //开关
    public DynamicAsset switchLight;
    //状态灯
    public DynamicAsset stateLight;
    /// <summary>
    /// Its CircleCollider2D stays disabled until Enter's tweens finish, so it cannot react while
    /// the tools are still sliding in.
    /// </summary>
    public Transform trigger;
    public Button btnNext;
    //喷雾拖拽
    UGUIDrag dragSpray;
    //黄油拖拽
    UGUIDrag dragButter;
    //勺子拖拽
    UGUIDrag dragSpoon;
    /// <summary>
    /// Spray and butter sprites load from this folder, and the machine, light and cone sprites load
    /// from _imgPath2.
    /// </summary>
    string _imgPath1 = "ZALDAVIA/MakeFoodsScene/Fish/Step5/";
    string _imgPath2 = "ZALDAVIA/MakeFoodsScene/Flower/Step5/";
    /// <summary>
    /// Order matters: the drag components are fetched before AddEvent subscribes to them, and
    /// InitStep5 places everything off screen before Enter animates it in.
    /// </summary>
    private void Start()
    {       
        InitComponent();
        AddEvent();
        InitStep5();
        Enter();
    }
    private void InitComponent()
    {
       dragSpray = spray.GetComponent<UGUIDrag>();
       dragButter = butter.GetComponent<UGUIDrag>();
       dragSpoon = spoon.GetComponent<UGUIDrag>();
    }
    private void AddEvent()
    {
        dragSpray.OnBeginDragAction += OnSprayBeginDrag;
        dragButter.OnBeginDragAction += OnButterBeginDrag;
        dragSpray.OnEndDragAction += OnSprayEndDrag;
        dragButter.OnEndDragAction += OnButterEndDrag;
    }
    private void InitStep5()
    {
        // The stage indices are reset here. If NextmStep adds one, the calls in Enter, BowlEnter,
        // SpoonAnimi, SpoonFoodDrop and RoastPrompt bring mStep to 1, 2, 3, 4 and 5, which matches
        // the guards below.
        MakeFoodsMgr.instnce.bStep = 4;
        MakeFoodsMgr.instnce.mStep = 0;
        waffe_machine.transform.localPosition = new Vector2(0, 56);
        waffe_machine.url = _imgPath2 + "waffe_machine1.png";
        // x 800 puts the spray, plate and spoon off to the right so Enter and BowlEnter can slide
        // them in.
        spray.transform.localPosition = new Vector2(800, -212);
        spray.url = _imgPath1 + "butter_spray0.png";
        plate.localPosition = new Vector2(800, -268);
        handPromptRotate.gameObject.SetActive(false);
        // All three drags start disabled. Enter enables spray and butter, and SpoonAnimi enables
        // the spoon.
        dragButter.enabled = false;
        dragSpray.enabled = false;
        dragSpoon.enabled = false;
        // Alpha 0 is the starting point that butterOnMachineAnimi raises toward the 0.5 and 0.85
        // thresholds checked on drag end.
        butterOnMachine.color = new Color(1, 1, 1, 0);
        sprayOut.localScale = Vector3.zero;
        bowl.gameObject.SetActive(false);
        spoon.transform.localPosition = new Vector2(800, 80);
        food.gameObject.SetActive(false);
        // The food on the machine starts invisible and SpoonFoodDrop fades it to full alpha.
        MyUtil.SetImageAlpha(foodOnMachine.transform, 0);
        foodOnMachine.GetComponent<DynamicAsset>().url = _imgPath2 + "waffle-cone0.png";
        handPromptClick.localScale = new Vector2(0.5f, 0.5f);
        MyUtil.Showobject(handPromptClick, false);
        MyUtil.Showobject(switchLight.transform, false);
        switchLight.url = _imgPath2 + "light_red.png";
        MyUtil.Showobject(stateLight.transform, false);
        stateLight.url = _imgPath2 + "light_0.png";
        smoke.localScale = Vector3.zero;
        MyUtil.Showobject(btnNext.transform, false);
        trigger.GetComponent<CircleCollider2D>().enabled = false;
    }
    /// <summary>
    /// 进入
    /// </summary>
    private void Enter()
    {
        MyUtil.PlayOnceM("Tools slide in and out");
        spray.transform.DOLocalMoveX(-222, 1.25f);
        // The spray arrives at 1.25 s, and the plate starts at 0.5 s and lands at 1.75 s, so input
        // is enabled only after both tools are in place.
        plate.DOLocalMoveX(195, 1.25f).SetDelay(0.5f).OnComplete(delegate ()
        {
            HandPromptRoate(true);
            dragButter.enabled = true;
            dragSpray.enabled = true;
            trigger.GetComponent<CircleCollider2D>().enabled = true;
            MakeFoodsMgr.instnce.NextmStep();
        });
    }
    /// <summary>
    /// 旋转手势
    /// </summary>
    /// <param name="show"></param>
    private void HandPromptRoate(bool show)
    {
        handPromptRotate.localScale = new Vector2(0.5f, 0.5f);
        handPromptRotate.gameObject.SetActive(show);
        // A new looping tween is built on every call, even when hiding. It swings the child to
        // -120° and back forever after a 0.5 s delay.
        var tweener = handPromptRotate.GetChild(0).DOLocalRotate(new Vector3(0, 0, -120), 1.2f).SetDelay(0.5f).SetLoops(-1, LoopType.Yoyo);        
        if (show){
            tweener.Play();
        }
        else{
            // DOKill(false) stops without snapping to the end, so the child keeps whatever
            // rotation it had reached.
            handPromptRotate.GetChild(0).DOKill(false); // 连同在转的引导动画一起停掉
        }
    }
    /// <summary>
    /// 黄油块渐现
    /// </summary>
    /// <param name="value"></param>
    public void butterOnMachineAnimi(float value = 0.005f)
    {
        // Each call adds value to the alpha. With the default 0.005, 100 calls from 0 reach 0.5
        // (the spray threshold) and 170 calls reach 0.85 (the butter threshold).
        butterOnMachine.color = new Color(1, 1, 1, butterOnMachine.color.a + value);
        MyUtil.Log("渐现" + butterOnMachine.color.a);
    }
    /// <summary>
    /// 开始点击黄油块 图片变为干净
    /// </summary>
    public void PlayButter()
    {         
        // The butter sprite changes only once the machine butter is more than half opaque.
        if (butterOnMachine.color.a > 0.5f)
        {
            butter.url = _imgPath1 + "butter2.png";
        }
    }
    /// <summary>
    /// 播放喷雾效果
    /// </summary>
    public void PlaySpray(bool Play = true)
    {
        if (Play)
        {
            spray.url = _imgPath1 + "butter_spray1.png";
            // The puff grows from scale zero to one every 0.5 s and restarts until
            // PlaySpray(false) kills it.
            sprayOut.DOScale(Vector3.one, 0.5f).SetLoops(-1, LoopType.Restart);
        }
        else
        {
            MyUtil.StopOnceM("Butter spray");
            sprayOut.DOKill(false);
            // It is reset to zero after the kill because the killed tween leaves the puff at
            // whatever size it had reached.
            sprayOut.localScale = Vector3.zero;
        }
    }
    /// <summary>
    /// 碗入场
    /// </summary>
    private void BowlEnter()
    {
        MyUtil.PlayOnceM("Tools slide in and out");
        MyUtil.PlayMoveX(waffe_machine.transform, -110, 0.5f);
        bowl.gameObject.SetActive(true);
        // The machine moves to x -110 while the bowl appears and the spoon slides to x 0. The
        // prompt and the next stage wait for the spoon's 1.25 s move.
        var tweener = MyUtil.PlayMoveX(spoon.transform, 0, 1.25f);
        tweener.OnComplete(delegate ()
        {
            MyUtil.Showobject(handPromptClick, true);
            handPromptClick.localPosition = new Vector2(290, -340);
            // The spoon click is accepted from this point (BtnEvent_Spoon checks mStep == 2).
            MakeFoodsMgr.instnce.NextmStep();
        });
    }
    /// <summary>
    /// 勺子猛击
    /// </summary>
    private void SpoonAnimi()
    {
        // The stage advances first so that repeated spoon clicks fail the mStep == 2 guard while
        // the animation runs.
        MakeFoodsMgr.instnce.NextmStep();
        handPromptClick.gameObject.SetActive(false);
        spoon.transform.DOLocalRotate(new Vector3(0, 0, 33), 0.8f);
        var tweener = spoon.transform.DOLocalMoveY(125, 0.85f).SetDelay(0.35f);
        tweener.OnStart(delegate ()
        {
            MyUtil.PlayOnceM("Spoon ice cream");
            // Sibling index 0 draws the spoon behind its siblings during the scoop.
            spoon.transform.SetSiblingIndex(0);
        });
        tweener.OnComplete(delegate ()
        {
            spoon.transform.DOLocalRotate(Vector3.zero, 0.8f);
            spoon.transform.DOLocalMoveY(-70, 0.85f);
            // The spoon is reparented to this stage and moved to the last sibling so it draws
            // above everything while it is dragged.
            spoon.transform.parent = transform;
            spoon.transform.SetAsLastSibling();
            food.gameObject.SetActive(true);
            food.GetComponent<Image>().color = Color.white;
            dragSpoon.enabled = true;
        });
    }
    /// <summary>
    /// 勺子滴落冰淇凌
    /// </summary>
    public void SpoonFoodDrop()
    {
        // Advancing immediately keeps a repeated drop from running this chain twice.
        MakeFoodsMgr.instnce.NextmStep();
        var tweento = spoon.transform.DOLocalRotate(new Vector3(0, 0, 45), 1.5f);
        tweento.OnStart(delegate ()
        {
            MyUtil.PlayOnceM("Pouring sauce");
            food.GetComponent<Image>().DOFade(0, 1.25f);
            // The food in the spoon fades out while the copy on the machine fades in over the same
            // 1.25 s, so the food looks like it transfers.
            foodOnMachine.DOFade(1, 1.25f).OnComplete(delegate ()
            {
                MyUtil.PlayOnceM("Good job");
                spoon.transform.DOLocalRotate(Vector3.zero, 1.5f);
                // The spoon goes back into the bowl at sibling 1, and (0,190) is in bowl space.
                // The bowl then leaves to x 800 with the spoon inside it.
                spoon.transform.parent = bowl;
                spoon.transform.SetSiblingIndex(1);
                spoon.transform.DOLocalMove(new Vector2(0, 190), 1.25f).OnComplete(delegate ()
                {
                    MyUtil.PlayMoveX(bowl, 800, 1.25f);
                    RoastPrompt();
                });
            });
        });        
    }
    /// <summary>
    /// 烘烤提示
    /// </summary>
    private void RoastPrompt()
    {
        MyUtil.PlayOnceM("Open and close door");
        // The butter and food on the machine are hidden and the machine sprite is swapped before
        // the machine slides back to x 0.
        MyUtil.Showobject(butterOnMachine.transform, false);
        waffe_machine.url = _imgPath2 + "waffe_machine2.png";
        MyUtil.Showobject(foodOnMachine.transform, false);
        MyUtil.PlayMoveX(waffe_machine.transform, 0, 0.5f).OnComplete(delegate ()
        {
            MyUtil.Showobject(switchLight.transform);
            switchLight.url = _imgPath2 + "light_red.png";
            MyUtil.Showobject(stateLight.transform);
            stateLight.url = _imgPath2 + "light_0.png";
            MyUtil.Showobject(handPromptClick, true);
            handPromptClick.localPosition = new Vector2(144, -175);
            // This is the stage where the switch responds (BtnEvent_SwitchOpen checks mStep == 5).
            MakeFoodsMgr.instnce.NextmStep();
        });        
    }
    /// <summary>
    /// From the switch press: 1 s wait, green lights and smoke, smoke stopped at 11 s, the machine
    /// opens at 12 s with the cone1 sprite, and Next appears at about 13.25 s.
    /// </summary>
    IEnumerator Roast()
    {
        yield return new WaitForSeconds(1);
        MyUtil.PlayOnceM("Freezer running", 2);
        MyUtil.PlayOnceM("Your ice cream cone will be ready soon");
        switchLight.url = _imgPath2 + "light_green.png";
        stateLight.url = _imgPath2 + "light_1.png";
        // 1.25 s delay plus 3 loops × 3.33 s is about 11.24 s, so the kill at 10 s cuts the third
        // loop short. The scale is then reset by hand.
        var tw = smoke.DOScale(new Vector3(1, 1.25f, 1), 3.33f);
        tw.SetDelay(1.25f);
        tw.SetLoops(3);
        yield return new WaitForSeconds(10);
        tw.Kill(false);
        smoke.localScale = Vector3.zero;
        yield return new WaitForSeconds(1);
        waffe_machine.url = _imgPath2 + "waffe_machine1.png";
        MyUtil.Showobject(foodOnMachine.transform);
        foodOnMachine.GetComponent<DynamicAsset>().url = _imgPath2 + "waffle-cone1.png";
        MyUtil.Showobject(switchLight.transform, false);
        MyUtil.Showobject(stateLight.transform, false);
        // A single short puff after 0.25 s ends by resetting the smoke to zero.
        var tw1 = smoke.DOScale(new Vector3(1, 1.25f, 1), 1.25f).OnComplete(delegate ()
        {
            smoke.localScale = Vector3.zero;
        });
        tw1.SetDelay(0.25f);
        MyUtil.PlayOnceM("Ding");
        MyUtil.PlayOnceM("Yummy");
        yield return new WaitForSeconds(1.25f);
        MyUtil.Showobject(btnNext.transform);
    }
    #region 按钮点击事件
    public void BtnEvent_Spoon()
    {
        if (MakeFoodsMgr.instnce.mStep==2)
        {
            MyUtil.Log("点击勺子");
            SpoonAnimi();
        }
    }
    public void BtnEvent_SwitchOpen()
    {
        // The guard plus the immediate NextmStep call means a second press during the roast is
        // ignored.
        if (MakeFoodsMgr.instnce.mStep==5)
        {
            MyUtil.PlayOnceM("Open Close Door");
            MyUtil.Showobject(handPromptClick, false);
            MakeFoodsMgr.instnce.NextmStep();
            StartCoroutine(Roast());
        }
    }
    public void BtnEvent_Next()
    {
        // Step objects are zero-based, so this hides this stage (index 4) and shows index 5.
        // KillAll stops every running tween. The newly activated object's Start runs later, before
        // its first Update, so tweens it creates are not killed.
        flowerIceCream.steps[4].SetActive(false);
        flowerIceCream.steps[5].SetActive(true);
        DOTween.KillAll();
    }
    #endregion
    #region 拖拽事件
    void OnSprayBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        // Choosing the spray dismisses the rival tool: the plate slides off to x 800.
        if (MakeFoodsMgr.instnce.mStep==1)
        {
            MyUtil.Log("用的喷雾");
            HandPromptRoate(false);
            spray.transform.DOLocalRotate(new Vector3(0, 0, -35), 0.8f);
            plate.DOLocalMoveX(800, 1.2f);
        }
    }
    /// <summary>
    /// This runs on every drag end. Reset happens first, and the spray leaves only once the butter
    /// alpha is above 0.5. Otherwise the player can drag again.
    /// </summary>
    void OnSprayEndDrag(UGUIDrag drag, PointerEventData eventData)
    {
        spray.transform.DOLocalRotate(Vector3.zero, 0.8f);
        spray.url = _imgPath1 + "butter_spray0.png";
        sprayOut.localScale = Vector3.zero;
        if (butterOnMachine.color.a>0.5f)
        {
            spray.transform.DOLocalMoveX(-800, 1.25f).OnComplete(delegate ()
            {
                BowlEnter();
            });
        }
    }
    void OnButterBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        if (MakeFoodsMgr.instnce.mStep == 1)
        {
            MyUtil.Log("用的黄油块");
            HandPromptRoate(false);
            // Choosing the butter sends the spray off to x -500.
            spray.transform.DOLocalMoveX(-500, 1.2f);
        }
    }
    void OnButterEndDrag(UGUIDrag drag, PointerEventData eventData)
    {
        butter.transform.DOLocalRotate(Vector3.zero, 0.8f);

        // The butter path needs a higher alpha (0.85) than the spray path (0.5) before the plate
        // and butter leave and the bowl enters.
        if (butterOnMachine.color.a > 0.85f)
        {
            plate.transform.DOLocalMoveX(800, 1.2f);
            butter.transform.DOLocalMoveX(800, 1.25f).OnComplete(delegate ()
            {
                 BowlEnter();
        });
        }      
    }
    #endregion
}
