/*
 * Runs the first stage of a flower ice cream scene: tools slide in, the player taps the sugar jar
 * so a spoon pours sugar into the bowl, then taps each egg to crack its yolk into the bowl, and a
 * next button then switches to the following step object. Control moves through chains of DOTween
 * OnComplete callbacks and coroutines, each animation starting the next one when it ends. The
 * click handlers act only when MakeFoodsMgr.instnce.mStep holds the value they check for, and the
 * tween chains move mStep forward, which makes the player do the sugar before the eggs. _isBeatEgg
 * and _beatEggCount are shared between the egg click handler and the yolk animation.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class FlowerIceStreamStep1 : MonoBehaviour {

    public FlowerIceCream flowerIceCream;

    public DynamicAsset bowl;//碗
    public DynamicAsset sugarBowl;//糖罐
    public DynamicAsset egg1, egg2;//鸡蛋
    public DynamicAsset spoon;//勺子
    public DynamicAsset sugar;//糖
    public DynamicAsset yolk1, yolk2;//蛋黄

    public Transform handprompt;
    public Button btnNext;

    /// <summary>
    /// True from BeatEggs until that egg's yolk finishes falling in EggOut, so a second egg cannot
    /// start while one is animating.
    /// </summary>
    private bool _isBeatEgg;
    /// <summary>
    /// Counts yolks that have landed; when it reaches 2 the stage ends and the next button shows.
    /// </summary>
    private int _beatEggCount = 0;
    /// <summary>
    /// Prefix joined with a file name to form every DynamicAsset.url set in this class.
    /// </summary>
    private string _imgPath = "SHAKE5015/MakeFoodsScene/Fish/Step1/";
    void Start()
    {
        // Init runs first so every object sits at its start position before the intro tweens read
        // and move them.
        InitStep1();
        StartCoroutine(PlayStep1());

    }
    //初始化
    void InitStep1()
    {
        // mStep 0 makes both click handlers ignore taps until the intro tween sets it to 1.
        MakeFoodsMgr.instnce.bStep = 0;
        MakeFoodsMgr.instnce.mStep = 0;

        _isBeatEgg = false;
        _beatEggCount = 0;

        bowl.url = _imgPath + "bowl1_0.png";
        
        sugarBowl.url = _imgPath + "sugar0.png";

        egg1.url = _imgPath + "egg0.png";

        egg2.url = _imgPath + "egg0.png";

        // Sugar jar and eggs start at x 600, and PlayStep1 slides them in along X from there.
        sugarBowl.transform.localPosition = new Vector3(600f, 80f, 0);
        egg1.transform.localPosition = new Vector3(600f, 0f, 0);
        egg2.transform.localPosition = new Vector3(600f, -10f);
        // Both yolks start hidden at the same point; EggOut shows one and drops it.
        yolk1.transform.localPosition = new Vector3(-44f, -196f, 0);
        yolk1.gameObject.SetActive(false);
        yolk2.transform.localPosition = new Vector3(-44f, -196f, 0);
        yolk2.gameObject.SetActive(false);
        handprompt.gameObject.SetActive(false);
        handprompt.localPosition = Vector2.zero;
        spoon.gameObject.SetActive(false);
        spoon.url = _imgPath + "sugar_spoon0.png";
        spoon.transform.localPosition = new Vector2(-130f, 170f);
        // Identity rotation clears the 25 degree tilt that PlaySpoon applies.
        spoon.transform.localRotation = new Quaternion(0, 0, 0, 1);
        sugar.gameObject.SetActive(false);
        sugar.transform.localPosition = new Vector3(47f, -99f, 0f);
        btnNext.gameObject.SetActive(false);
    }

    /// <summary>
    /// 进入场景动画
    /// </summary>
    /// <returns></returns>
    IEnumerator PlayStep1()
    {
        yield return new WaitForSeconds(0.8f);
        MyUtil.PlayOnceM("Rose ice cream is the most romantic frozen dessert");
        MyUtil.PlayOnceM("Tools slide in and out");
        // The three tweens run together with durations 1.5, 1.55 and 1.6 s, so the callback on
        // egg2's tween, the longest, fires after all have arrived.
        sugarBowl.transform.DOLocalMoveX(-185.5f, 1.5f);
        egg1.transform.DOLocalMoveX(0, 1.55f);
        var twegg2 = egg2.transform.DOLocalMoveX(86, 1.6f);
        twegg2.OnComplete(
            () =>
            {
                StartCoroutine(HandPrompt_1(new Vector2(-93, 24), 0.05f));
                // Setting mStep to 1 is what lets BtnEvent_Sugar act.
                MakeFoodsMgr.instnce.mStep = 1;
            }
        );
    }

    //显示手指引导
    IEnumerator HandPrompt_1(Vector2 pos, float dalay = 1f, bool show = true)
    {
        // Scale is set before the wait so the hand is already half size when it appears.
        handprompt.localScale = new Vector2(0.5f, 0.5f);
        yield return new WaitForSeconds(dalay);
        handprompt.gameObject.SetActive(show);
        handprompt.localPosition = pos;
    }

    //拿起勺子
    void PlaySpoon()
    {
        spoon.gameObject.SetActive(true);
        // The spoon waits 1 s, moves for 1 s to (118, -32), then tilts to 25 degrees in 0.5 s, and
        // only then swaps its image and starts the sugar drop.
        Tweener tw = spoon.transform.DOLocalMove(new Vector2(118, -32), 1f).SetDelay(1f);
        tw.OnComplete(
            () =>
            {
                Tweener twrotate = spoon.transform.DOLocalRotate(new Vector3(0f, 0f, 25f), 0.5f);
                twrotate.OnComplete(
                    () =>
                    {
                        spoon.url = _imgPath + "sugar_spoon1.png";
                        SugarDropDown();
                    }
                );
            }
        );
    }

    //糖掉落
    void SugarDropDown()
    {
        MyUtil.PlayOnceM("Pour Cereal");
        sugar.gameObject.SetActive(true);
        // Sugar falls to y -296 in 0.8 s; the callback then also snaps x to 0.
        Tweener tw = sugar.transform.DOLocalMoveY(-296, 0.8f);
        tw.OnComplete(
            () =>
            {
                MyUtil.PlayOnceM("Good job");
                sugar.transform.localPosition = new Vector3(0f, -296, 0f);
                // Jar and spoon leave together; when the spoon's tween ends the hand points at
                // (183, 24) and mStep moves on toward the value that BtnEvent_Egg checks for.
                sugarBowl.transform.DOLocalMoveX(-500f, 1f);
                Tweener twspoon = spoon.transform.DOLocalMoveX(500f, 1f);
                twspoon.OnComplete(
                    () =>
                    {
                        MyUtil.HandPromptClick(handprompt, new Vector2(183f, 24f));
                        MakeFoodsMgr.instnce.NextmStep();
                    }
                );
            }
        );
    }

    //敲打鸡蛋
    void BeatEggs(Transform egg)
    {
        MyUtil.Log(egg.name + "动画");
        // Set before any tween starts so BtnEvent_Egg ignores taps on the other egg during this
        // animation.
        _isBeatEgg = true;
        MyUtil.SetRaycastTarget(egg, false);
        Tweener tw = egg.DOLocalMove(new Vector2(160f, -199f), 0.85f).SetDelay(0.85f);
        tw.OnComplete(() =>
        {
            // Four yoyo loops of 0.3 s swing the egg between x 160 and 200 and back twice, ending
            // at 160 because the loop count is even.
            Tweener twX = egg.DOLocalMoveX(200f, 0.3f).SetDelay(0.25f).SetLoops(4, LoopType.Yoyo);
            MyUtil.PlayOnceM("Egg break", 0.5f);
            twX.OnComplete(() =>
            {
                egg.GetComponent<DynamicAsset>().url = _imgPath + "egg1.png";
                EggDropDown(egg);
            });
        }
        );
    }

    //蛋黄掉落
    void EggDropDown(Transform egg)
    {
        // The yolk is picked by GameObject name: only an object named exactly "egg1" uses yolk1,
        // any other name uses yolk2.
        Transform yolk = egg.name == "egg1" ? yolk1.transform : yolk2.transform;
        Tweener twDD = egg.DOLocalMove(new Vector3(-56.5f, -135f, 0f), 0.85f).SetDelay(0.3f);
        twDD.OnComplete(() =>
        {
            StartCoroutine(EggOut(egg,yolk));
        }
        );
    }

    /// <summary>
    /// 鸡蛋出蛋黄
    /// </summary>
    /// <param name="egg">蛋对象</param>
    /// <param name="yolk">蛋黄对象</param>
    IEnumerator EggOut(Transform egg,Transform yolk)
    {
        // The shell image changes twice, egg2 then egg3, with SetNativeSize called a short wait
        // after each url change.
        egg.GetComponent<DynamicAsset>().url = _imgPath + "egg2.png";
        yield return new WaitForSeconds(0.1f);
        egg.GetComponent<Image>().SetNativeSize();
        yield return new WaitForSeconds(0.85f);
        egg.GetComponent<DynamicAsset>().url = _imgPath + "egg3.png";
        yield return new WaitForSeconds(0.05f);
        egg.GetComponent<Image>().SetNativeSize();
        yolk.gameObject.SetActive(true);
        Tweener tw = yolk.DOLocalMoveY(-326.8f, 0.8f);
        tw.OnComplete(
            () =>
            {
                // The tween moved only Y, so the snap also sets x to -63.8 for the yolk's final
                // resting place.
                yolk.transform.localPosition = new Vector3(-63.8f,-326.8f,0);
                egg.GetComponent<Image>().DOFade(0f, 0.85f);
                // Clearing the flag lets the other egg be tapped; the count reaching 2 ends the
                // stage.
                _isBeatEgg = false;
                _beatEggCount++;
                if (_beatEggCount >= 2)
                {
                    MyUtil.PlayOnceM("Good job");
                    MyUtil.Log("打蛋完成，准备下一步,撒面粉");
                    MakeFoodsMgr.instnce.NextmStep();
                    btnNext.gameObject.SetActive(true);
                }

            }
        );
    }


    /// <summary>
    /// 点击糖罐
    /// </summary>
    public void BtnEvent_Sugar()
    {
        if (MakeFoodsMgr.instnce.mStep == 1)
        {
            MyUtil.Log("点击糖罐");
            MakeFoodsMgr.instnce.NextmStep();
            handprompt.gameObject.SetActive(false);            
            sugarBowl.url = _imgPath + "sugar1.png";//糖动画
            PlaySpoon();
        }
    }

    //点击鸡蛋打蛋动画
    public void BtnEvent_Egg(Transform egg)
    {
        // Both the step value and the busy flag must pass, so taps during the sugar sequence or
        // another egg's animation are ignored.
        if (MakeFoodsMgr.instnce.mStep == 3 && !_isBeatEgg)
        {            
            MyUtil.Log("点击鸡蛋");
            handprompt.gameObject.SetActive(false);
            BeatEggs(egg);
        }
    }




    //下一步按钮事件
    public void BtnEvent_NextStep()
    {
        // Hides step 0, shows step 1, and kills every running DOTween tween, including looping
        // ones, so no callback from this stage fires later.
        flowerIceCream.steps[0].SetActive(false);
        flowerIceCream.steps[1].SetActive(true);
        DOTween.KillAll();
    }


}
