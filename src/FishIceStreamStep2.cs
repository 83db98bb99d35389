/*
 * Runs the flour stage of the fish ice-cream recipe as a chain of DOTween animations. The tools
 * slide in, BtnEvent_Flour scoops flour with the spoon, dropping the dragged spoon over the sieve
 * pours it along a looping path, and BtnEvent_Sieve shakes the flour into the bowl before the Next
 * button appears. Progress is shared through MakeFoodsMgr.instnce.mStep: the tap handlers act only
 * at 1 and 4, and the animation callbacks call NextmStep. The one hand prompt is reused between
 * stages and repositioned by HandPrompt_2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class FishIceStreamStep2 : MonoBehaviour
{
    public FishIceCream fishIceCream;
    public Transform sieve;
    public Transform sieveOut;
    public Transform handPrompt;
    public Transform spoon;
    public Transform flourInSpoon;
    public Transform flourDropDown;
    public Transform flourDropDown2;
    public Transform arrow;

    public DynamicAsset flour;

    public UGUIDrag dragSpoon;

    public UGUISpriteAnimation flourInSieve;
    public UGUISpriteAnimation flourInBowl;

    private string _imgPath = "SHAKE5015/MakeFoodsScene/Fish/Step2/";

    public Transform[] flourDropDown2Animi = new Transform[5];
    /// <summary>
    /// Spoon route in local coordinates for SprinkleFlour. Points 0 to 8 form a closed loop, since
    /// the first point is repeated at index 8, and the last two repeat points 1 and 2, so the spoon
    /// circles once and a bit more within the 6-second tween.
    /// </summary>
    Vector3[] path = new Vector3[]
    {
       new Vector3(78f,218f,0f),
       new Vector3(134f,197f,0f),
       new Vector3(177f,160f,0f),
       new Vector3(141f,108f,0f),
       new Vector3(72f,87f,0f),
       new Vector3(-15f,120f,0f),
       new Vector3(-51f,151f,0f),
       new Vector3(-2f,200f,0f),
       new Vector3(78f,218f,0f),
       new Vector3(134f,197f,0f),
       new Vector3(177f,160f,0f)
    };
    public Button btnNext;
    // Use this for initialization
    void Start()
    {
        AddEvent();
        InitStep2();
    }

    private void AddEvent()
    {
        dragSpoon.OnBeginDragAction += OnBeginDrag;
    }

    private void InitStep2()
    {
        // Resets the shared step counters so the mStep checks in the tap handlers start from zero.
        MakeFoodsMgr.instnce.bStep = 1;
        MakeFoodsMgr.instnce.mStep = 0;
        // The tools start off screen at x -800 and 800 so that Enter can slide them in.
        sieve.localPosition = new Vector2(-800, 0);
        sieveOut.gameObject.SetActive(false);
        flour.transform.localPosition = new Vector2(800, 195);
        flour.url = _imgPath + "flour0.png";
        handPrompt.localPosition = new Vector3(228, 140, 0);
        handPrompt.gameObject.SetActive(false);
        spoon.localPosition = new Vector3(277, 276, 0);
        spoon.localRotation = new Quaternion(0, 0, 0, 8);
        spoon.gameObject.SetActive(false);
        flourInSpoon.gameObject.SetActive(false);
        flourDropDown.gameObject.SetActive(false);
        flourDropDown2.gameObject.SetActive(false);
        dragSpoon.enabled = false;
        btnNext.gameObject.SetActive(false);
        Enter();
    }

    private void Enter()
    {
        MyUtil.PlayOnceM("Tools slide in and out", 0);
        sieve.DOLocalMoveX(0, 1.2f);
        MyUtil.PlayOnceM("Sieve the flour", 0);
        // The 1.2 s delay equals the sieve's slide time, so the flour arrives after the sieve.
        // Only this tween's completion shows the hand and calls NextmStep, ahead of the mStep 1
        // check in BtnEvent_Flour.
        var tw = flour.transform.DOLocalMoveX(243, 1.2f)
        .SetDelay(1.2f)
        .OnComplete(() =>
        {
            handPrompt.localScale = new Vector2(0.5f, 0.5f);
            handPrompt.gameObject.SetActive(true);
            MakeFoodsMgr.instnce.NextmStep();
        });

    }

    /// <summary>
    /// Shows the hand at pos, and showCircle toggles child 0. With move set, it repeats a 2-second
    /// slide to end forever and pauses the tap animation on child 1; otherwise it plays that tap
    /// animation in place.
    /// </summary>
    private void HandPrompt_2(Vector2 pos, bool showCircle, bool move, Vector2 end)
    {
        handPrompt.localScale = new Vector2(0.5f, 0.5f);
        handPrompt.gameObject.SetActive(true);
        handPrompt.localPosition = pos;
        handPrompt.GetChild(0).gameObject.SetActive(showCircle);
        if (move)
        {
            MyUtil.Log("滑动手势");
            // This endless tween runs until OnBeginDrag calls DOKill on the hand.
            var _tw = handPrompt.DOLocalMove(end, 2f)
            .SetLoops(-1);
            handPrompt.GetChild(1).GetComponent<DOTweenAnimation>().DOPause();
        }
        else
        {
            handPrompt.GetChild(1).GetComponent<DOTweenAnimation>().DOPlay();
        }


    }

    /// <summary>
    /// The spoon rises to y 400 while tilting to 60 degrees over 1.2 s, then dips to (283, 281) in
    /// 0.85 s while a 1.2 s rotation back to 8 degrees runs. Only when the dip ends are the drag,
    /// arrow and swipe prompt from (228, 140) to (0, -44) enabled.
    /// </summary>
    private IEnumerator SpoonFlour()
    {
        flour.url = _imgPath + "flour1.png";
        yield return new WaitForSeconds(0.1f);
        flour.GetComponent<Image>().SetNativeSize();
        spoon.gameObject.SetActive(true);
        MakeFoodsMgr.instnce.NextmStep();
        spoon.DOLocalRotate(new Vector3(0, 0, 60), 1.2f, RotateMode.Fast);
        var tw1 = spoon.DOLocalMove(new Vector2(277, 400), 1.2f)
        .OnComplete(() =>
        {
            MyUtil.PlayOnceM("Spoon", 0);
            var _tw2 = spoon.DOLocalMove(new Vector3(283, 281, 0), 0.85f)
            .OnComplete(() =>
            {
                flourInSpoon.gameObject.SetActive(true);
                HandPrompt_2(new Vector2(228, 140), false, true, new Vector2(0, -44));
                dragSpoon.enabled = true;
                arrow.gameObject.SetActive(true);
            });
            spoon.DOLocalRotate(new Vector3(0, 0, 8), 1.2f, RotateMode.Fast);
        });
        yield return 1;
    }

    /// <summary>
    /// After a 0.25 s delay the spoon follows path for 6 s. OnStart schedules pour sounds at 0, 1.5
    /// and 3 s and starts the endless stream loop, and completion hands over to FlourSpoonOut. The
    /// final 1.2 s wait does not hold back the tween.
    /// </summary>
    public IEnumerator SprinkleFlour()
    {

        var tw = spoon.DOLocalPath(path, 6f, PathType.Linear, PathMode.Full3D, 10)
        .SetDelay(0.25f)
        .OnStart(() =>
        {
            MyUtil.PlayOnceM("Pour flour", 0);
            MyUtil.PlayOnceM("Pour flour", 1.5f);
            MyUtil.PlayOnceM("Pour flour", 3);
            flourDropDown.gameObject.SetActive(true);
            var _tw1 = flourDropDown.DOScaleY(0.5f, 1.25f)
            .SetLoops(-1);
            sieveOut.gameObject.SetActive(true);
            StartCoroutine(MyUtil.PlaySpriteAnimation(flourInSieve, 1, true));
        })
        .OnComplete(() =>
       {
           MyUtil.PlayOnceM("Great", 0);
           StartCoroutine(FlourSpoonOut());
       });
        yield return new WaitForSeconds(1.2f);
    }

    /// <summary>
    /// Calls NextmStep on entry and again after the sieve tap prompt is shown. The second 0.85 s
    /// wait ends before the 1.2 s slide-out does, so the prompt appears while the flour and spoon
    /// are still leaving.
    /// </summary>
    private IEnumerator FlourSpoonOut()
    {
        MakeFoodsMgr.instnce.NextmStep();
        flourInSpoon.gameObject.SetActive(false);
        flourDropDown.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.85f);
        flour.transform.DOLocalMoveX(800, 1.2f);
        spoon.DOLocalMoveX(800, 1.2f);

        yield return new WaitForSeconds(0.85f);
        HandPrompt_2(new Vector2(0, -44), true, false, Vector2.zero);
        MakeFoodsMgr.instnce.NextmStep();

    }

    /// <summary>
    /// Thirty yoyo loops of 0.3 s move the sieve between x 0, where Enter left it, and x 25. That
    /// makes 15 round trips, or 9 s after a 0.5 s delay, spanning the shake sounds at 0, 2, 4 and 6
    /// s.
    /// </summary>
    private void SiftingFlour()
    {
        var tw = sieve.DOLocalMoveX(25, 0.3f)
        .SetLoops(30, LoopType.Yoyo)
        .SetDelay(0.5f)
        .OnStart(() =>
        {
            MyUtil.PlayOnceM("Shake bowl", 0);
            MyUtil.PlayOnceM("Shake bowl", 2);
            MyUtil.PlayOnceM("Shake bowl", 4);
            MyUtil.PlayOnceM("Shake bowl", 6);
            StartCoroutine(MyUtil.PlaySpriteAnimation(flourInSieve, 0.5f, false));
            StartCoroutine(MyUtil.PlaySpriteAnimation(flourInBowl, 0.5f, true));
            flourDropDown2.gameObject.SetActive(true);
            // These scale loops never end on their own; DOTween.KillAll in BtnEvent_Next stops
            // them.
            for (int i = 0; i < flourDropDown2Animi.Length; i++)
            {
                var _tw = flourDropDown2Animi[i].transform.DOScaleY(1.05f, 1.25f)
                .SetLoops(-1);
            }
        })
        .OnComplete(() =>
        {
            MyUtil.PlayOnceM("ding", 0);
            MyUtil.PlayOnceM("Well done", 0.5f);
            flourDropDown2.gameObject.SetActive(false);
            var _tw1 = sieve.DOLocalMoveX(-800, 1.2f)
            .OnComplete(() =>
            {
                btnNext.gameObject.SetActive(true);

            });

        });
    }

    public void BtnEvent_Flour()
    {
        // Acts only at mStep 1, and SpoonFlour calls NextmStep after its 0.1 s wait.
        if (MakeFoodsMgr.instnce.mStep == 1)
        {

            MyUtil.Log("点击面粉");
            handPrompt.gameObject.SetActive(false);
            StartCoroutine(SpoonFlour());
        }

    }

    public void BtnEvent_Sieve()
    {
        // Acts only at mStep 4, after FlourSpoonOut has shown the tap prompt; the step advances
        // before the 9-second shake begins.
        if (MakeFoodsMgr.instnce.mStep == 4)
        {
            MyUtil.Log("点击筛子");
            handPrompt.gameObject.SetActive(false);
            MakeFoodsMgr.instnce.NextmStep();
            SiftingFlour();
        }

    }

    public void BtnEvent_Next()
    {
        fishIceCream.steps[1].SetActive(false);
        fishIceCream.steps[2].SetActive(true);
        // Kills every running tween, including the endless stream, drop and hand loops started in
        // this step.
        DOTween.KillAll();

    }

    void OnBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        MyUtil.Log("开始拖动");
        // Stops the endless swipe tween from HandPrompt_2 before hiding the hand.
        handPrompt.DOKill();
        handPrompt.gameObject.SetActive(false);
        arrow.gameObject.SetActive(false);
    }

    void OnEndDrag(UGUIDrag drag, PointerEventData eventData)
    {
        // SpoonOnTrigger.isInSide decides the outcome. Inside the sieve, dragging is disabled and
        // the pour starts; outside, nothing changes and the spoon can be dragged again.
        SpoonOnTrigger spoon = dragSpoon.GetComponent<SpoonOnTrigger>();
        if (spoon.isInSide)
        {
            MyUtil.Log("在塞子里面");
            dragSpoon.enabled = false;
            StartCoroutine(SprinkleFlour());
        }
    }
}
