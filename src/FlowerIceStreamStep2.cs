/*
 * Runs the second stage: a sieve and a flour bag slide in, the player taps the flour to scoop it
 * with a spoon, drags the spoon into the sieve to sprinkle flour along a fixed path, then taps the
 * sieve to shake flour into the bowl before a next button appears. As in the first stage,
 * animation chains are built from DOTween callbacks and coroutines, and each click handler checks
 * MakeFoodsMgr.instnce.mStep, which Enter, SpoonFlour, FlourSpoonOut and BtnEvent_Sieve advance
 * through NextmStep. Dragging goes through UGUIDrag: Start subscribes OnBeginDrag, and OnEndDrag
 * starts sprinkling only when the spoon's SpoonOnTrigger reports isInSide. HandPrompt_2 gives both
 * the tap hint and the sliding hint.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FlowerIceStreamStep2 : MonoBehaviour
{

    public FlowerIceCream flowerIceCream;

    public Transform sieve, sieveOut, handPrompt;
    public Transform spoon;//勺子
    public Transform flourInSpoon;//勺子中面粉
    public Transform flourDropDown;//撒面粉效果
    public Transform flourDropDown2;//面粉不断下落效果
    /// <summary>
    /// SiftingFlour starts a looping scale tween on every element, so each slot must hold a
    /// Transform.
    /// </summary>
    public Transform[] flourDropDown2Animi = new Transform[5];
    public Transform arrow;

    public DynamicAsset flour;//面粉
    public UGUIDrag dragSpoon;
    public UGUISpriteAnimation flourInSieve;//筛子中面粉动画
    public UGUISpriteAnimation flourInBowl;

    public Button btnNext;//下一步按钮

    private string _imgPath = "SHAKE5015/MakeFoodsScene/Fish/Step2/";

    /// <summary>
    /// Eleven points: the last three repeat the first three, so the spoon goes once around the loop
    /// back to (78, 218) and then on through (134, 197) to end at (177, 160).
    /// </summary>
    private Vector3[] path = {
        new Vector3(78f,218f,0),
        new Vector3(134f,197f,0),
        new Vector3(177f,160f,0),
        new Vector3(141f,108f,0),
        new Vector3(72f,87f,0),
        new Vector3(-15f,120f,0),
        new Vector3(-51f,151f,0),
        new Vector3(-2f,200f,0),
        new Vector3(78f,218f,0),
        new Vector3(134f,197f,0),
        new Vector3(177f,160f,0)
    };

    private void Start()
    {
        AddEvent();
        InitStep2();
    }

    void AddEvent()
    {
        // Only the begin-drag event is subscribed here.
        dragSpoon.OnBeginDragAction += OnBeginDrag;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    void InitStep2()
    {
        // bStep 1 marks the second stage; mStep 0 blocks every handler until Enter's tween
        // finishes.
        MakeFoodsMgr.instnce.bStep = 1;
        MakeFoodsMgr.instnce.mStep = 0;
        sieve.localPosition = new Vector2(-800, 0);
        sieveOut.gameObject.SetActive(false);
        flour.transform.localPosition = new Vector2(800, 195);
        flour.url = _imgPath + "flour0.png";
        handPrompt.localPosition = new Vector3(228, 140, 0);
        handPrompt.gameObject.SetActive(false);        
        spoon.localPosition = new Vector3(277f, 276f, 0f);
        spoon.localRotation = new Quaternion(0f, 0f, 0f, 8f);
        spoon.gameObject.SetActive(false);
        flourInSpoon.gameObject.SetActive(false);
        flourDropDown.gameObject.SetActive(false);
        flourDropDown2.gameObject.SetActive(false);
        // Dragging stays off until SpoonFlour has scooped flour into the spoon.
        dragSpoon.enabled = false;
        btnNext.gameObject.SetActive(false);
        Enter();
    }

    /// <summary>
    /// 进入动画
    /// </summary>
    void Enter()
    {
        MyUtil.PlayOnceM("Tools slide in and out");
        sieve.DOLocalMoveX(0, 1.2f);        
        MyUtil.PlayOnceM("Sieve the flour");
        // The 1.2 s delay matches the sieve's 1.2 s slide, so the flour moves in after the sieve
        // arrives; its callback shows the hand and advances mStep so BtnEvent_Flour's step check
        // can pass.
        Tweener tw = flour.transform.DOLocalMoveX(243, 1.2f).SetDelay(1.2f);
        tw.OnComplete(
            () =>
            {
                handPrompt.localScale = new Vector2(0.5f, 0.5f);
                handPrompt.gameObject.SetActive(true);
                MakeFoodsMgr.instnce.NextmStep();
            }
        );
    }

    /// <summary>
    /// 显示手势引导
    /// </summary>
    /// <param name="pos">位置</param>
    /// <param name="showCircle">是否显示光圈</param>
    /// <param name="move">是否滑动</param>
    /// <param name="end">最终点位置</param>
    void HandPrompt_2(Vector2 pos, bool showCircle, bool move, Vector2 end)
    {
        handPrompt.localScale = new Vector2(0.5f, 0.5f);
        handPrompt.gameObject.SetActive(true);
        handPrompt.localPosition = pos;
        // Child 1's DOTweenAnimation is paused for the sliding hint and played for the tap hint.
        handPrompt.GetChild(0).gameObject.SetActive(showCircle);
        //是否显示光圈 
        if (move)
        {
            MyUtil.Log("滑动手势");
            // Loops -1 repeats the move from pos to end forever; OnBeginDrag stops it with DOKill.
            Tweener tw = handPrompt.DOLocalMove(end, 2).SetLoops(-1);
            handPrompt.GetChild(1).GetComponent<DOTweenAnimation>().DOPause();
        }
        else
        {
            handPrompt.GetChild(1).GetComponent<DOTweenAnimation>().DOPlay();
        }
    }

    /// <summary>
    /// 舀面粉
    /// </summary>
    IEnumerator SpoonFlour()
    {        
        flour.url = _imgPath + "flour1.png";
        yield return new WaitForSeconds(0.1f);
        flour.GetComponent<Image>().SetNativeSize();
        spoon.gameObject.SetActive(true);
        MakeFoodsMgr.instnce.NextmStep();
        // The spoon rises to (277, 400) while turning to 60 degrees over 1.2 s, then dips to (283,
        // 281) and turns back to 8 degrees, which shows the scoop.
        spoon.DOLocalRotate(new Vector3(0, 0, 60), 1.2f);
        Tweener tw1 = spoon.DOLocalMove(new Vector2(277, 400), 1.2f);
        tw1.OnComplete(
            () =>
            {
                MyUtil.PlayOnceM("Spoon");
                Tweener tw = spoon.DOLocalMove(new Vector3(283f, 281f), 0.85f);                
                spoon.DOLocalRotate(new Vector3(0, 0, 8), 1.2f);
                tw.OnComplete(
                    () =>
                    {
                        flourInSpoon.gameObject.SetActive(true);
                        HandPrompt_2(new Vector2(228, 140), false, true, new Vector2(0, -44));
                        // Drag input is enabled only once the spoon holds flour, together with the
                        // slide hint from (228, 140) toward (0, -44).
                        dragSpoon.enabled = true;
                        arrow.gameObject.SetActive(true);

                    }
                );
            }
        );
        yield return 1;
    }

    /// <summary>
    /// 撒面粉
    /// </summary>
    /// <returns></returns>
    public IEnumerator SprinkleFlour()
    {
        // The spoon follows the path for 6 s after a 0.25 s delay; OnStart queues the pour sound
        // at 0, 1.5 and 3 s.
        Tweener tw = spoon.DOLocalPath(path, 6, PathType.Linear, PathMode.Full3D).SetDelay(0.25f);
        tw.OnStart(
            () =>
            {
                MyUtil.PlayOnceM("Pour flour");
                MyUtil.PlayOnceM("Pour flour", 1.5f);
                MyUtil.PlayOnceM("Pour flour", 3f);
                flourDropDown.gameObject.SetActive(true);
                // This scale tween loops without end; flourDropDown is hidden again in
                // FlourSpoonOut.
                Tweener twdown = flourDropDown.DOScaleY(0.5f, 1.25f).SetLoops(-1);
                sieveOut.gameObject.SetActive(true);
                StartCoroutine(MyUtil.PlaySpriteAnimation(flourInSieve, 1f, true));
            }
        );
        tw.OnComplete(
            () =>
            {
                
                
                MyUtil.PlayOnceM("Great");
                StartCoroutine(FlourSpoonOut());
            }
        );        
        yield return new WaitForSeconds(1.2f);
    }

    /// <summary>
    /// 舀面粉完成隐藏舀面粉动画
    /// </summary>
    /// <returns></returns>
    IEnumerator FlourSpoonOut()
    {
        // mStep advances twice here, about 1.7 s apart, and the second call comes after the tap
        // hint at (0, -44); BtnEvent_Sieve checks for mStep 4.
        MakeFoodsMgr.instnce.NextmStep();
        flourInSpoon.gameObject.SetActive(false);
        flourDropDown.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.85f);
        flour.transform.DOLocalMoveX(800f, 1.2f);
        spoon.DOLocalMoveX(800f, 1.2f);
        yield return new WaitForSeconds(0.85f);
        HandPrompt_2(new Vector2(0, -44), true, false, Vector2.zero);
        MakeFoodsMgr.instnce.NextmStep();
    }

    /// <summary>
    /// 搅拌面粉动画
    /// </summary>
    void SiftingFlour()
    {
        // Thirty yoyo loops of 0.3 s shake the sieve between x 0 and 25 for 9 s, ending at 0
        // because the count is even; shake sounds are queued at 0, 2, 4 and 6 s.
        Tweener tw1 = sieve.DOLocalMoveX(25f, 0.3f).SetDelay(0.5f).SetLoops(30, LoopType.Yoyo);
        tw1.OnStart(
            () =>
            {
                
                MyUtil.PlayOnceM("Shake bowl");
                MyUtil.PlayOnceM("Shake bowl", 2f);
                MyUtil.PlayOnceM("Shake bowl", 4f);
                MyUtil.PlayOnceM("Shake bowl", 6f);
                // The sieve's sprite animation is set to reverse before it is played, while the
                // bowl's plays forward.
                flourInSieve.PlayReverse();
                StartCoroutine(MyUtil.PlaySpriteAnimation(flourInSieve, 0.5f, false));
                StartCoroutine(MyUtil.PlaySpriteAnimation(flourInBowl, 0.5f, true));
                flourDropDown2.gameObject.SetActive(true);

                for (int i = 0; i < flourDropDown2Animi.Length; i++)
                {
                    Tweener twdown2 = flourDropDown2Animi[i].DOScaleY(1.05f, 1.25f).SetLoops(-1);
                }
            }
        );
        tw1.OnComplete(
            () =>
            {                
                MyUtil.PlayOnceM("ding");
                MyUtil.PlayOnceM("Well done", 0.5f);
                flourDropDown2.gameObject.SetActive(false);                
                // The falling flour is hidden first, then the sieve slides off to x -800, and the
                // next button appears only after it has left.
                Tweener twComplete = sieve.DOLocalMoveX(-800f, 1.2f);
                twComplete.OnComplete(
                    () => { btnNext.gameObject.SetActive(true); }
                );
            }
        );
    }


    /// <summary>
    /// 面粉
    /// </summary>
    public void BtnEvent_Flour()
    {
        if (MakeFoodsMgr.instnce.mStep == 1)
        {
            MyUtil.Log("点击面粉");
            handPrompt.gameObject.SetActive(false);
            StartCoroutine(SpoonFlour());
        }
    }

    //筛子
    public void BtnEvent_Sieve()
    {
        // The step check keeps the shaking from starting before the flour has been sprinkled.
        if (MakeFoodsMgr.instnce.mStep == 4)
        {
            MyUtil.Log("点击筛子");
            handPrompt.gameObject.SetActive(false);
            MakeFoodsMgr.instnce.NextmStep();
            SiftingFlour();
        }
    }

    //下一步按钮
    public void BtnEvent_Next()
    {
        // Hides step 1, shows step 2, and kills all tweens so this stage's looping tweens stop.
        flowerIceCream.steps[1].SetActive(false);
        flowerIceCream.steps[2].SetActive(true);
        DOTween.KillAll();
    }


    void OnBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        MyUtil.Log("开始拖动");
        // Stops the endless slide tween on the hand before hiding it.
        handPrompt.DOKill();
        handPrompt.gameObject.SetActive(false);
        arrow.gameObject.SetActive(false);
    }

    void OnEndDrag(UGUIDrag drag, PointerEventData eventData)
    {
        SpoonOnTrigger sp = dragSpoon.GetComponent<SpoonOnTrigger>();
        // If the spoon is not inside, nothing happens and dragSpoon stays enabled.
        if (sp.isInSide)
        {
            MyUtil.Log("在塞子里面");
            // Disabling the drag here stops a second sprinkle from starting.
            dragSpoon.enabled = false;
            StartCoroutine(SprinkleFlour());            
        }
    }


}
