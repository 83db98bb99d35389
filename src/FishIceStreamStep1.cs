/*
 * Plays the sugar-and-egg step. The sugar bowl and two eggs slide in; a tap on the sugar bowl
 * sends a spoon to pour sugar, and a tap on each egg cracks it in with its yolk. Progress is gated
 * by MakeFoodsMgr.instnce.mStep. The slide-in sets it to 1 for the sugar tap, while BtnEvent_Egg
 * needs 3, so egg taps depend on the NextmStep calls made by the sugar tap and the pour. After
 * both eggs land, the Next button appears, and BtnEvent_NextStep switches to the second step
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FishIceStreamStep1 : MonoBehaviour
{
    public FishIceCream fishIceCream;

    // 碗（隐藏）
    public DynamicAsset bowl;
    // 糖
    public DynamicAsset sugarBowl;
    // 鸡蛋1
    public DynamicAsset egg1;
    // 鸡蛋2
    public DynamicAsset egg2;

    // 糖勺
    public DynamicAsset spoon;
    // 倒糖
    public DynamicAsset sugar;

    // 蛋黄1（隐藏）
    public DynamicAsset yolk1;
    // 蛋黄2（隐藏）
    public DynamicAsset yolk2;

    public Transform handprompt;
    public Button btnNext;

    /// <summary>
    /// True while an egg animation runs, so BtnEvent_Egg ignores taps on the other egg until the
    /// current yolk lands.
    /// </summary>
    private bool _isBeatEgg;
    private int _beatEggCount;
    private string _imgPath = "SHAKE5015/MakeFoodsScene/Fish/Step1/";

    void Start()
    {
        // InitStep1 must run first because it parks the items at x 600, which the tweens in
        // PlayStep1 slide them in from.
        InitStep1();
        StartCoroutine(PlayStep1());
        MyUtil.PlayOnceM("Fish ice cream is the perfect combination of");
    }

    // 初始化第一步
    private void InitStep1()
    {
        MakeFoodsMgr.instnce.bStep = 0;
        MakeFoodsMgr.instnce.mStep = 0;

        _isBeatEgg = false;
        _beatEggCount = 0;

        //初始加载器状态
        bowl.url = _imgPath + "bowl1_0.png";
        sugarBowl.url = _imgPath + "sugar0.png";
        egg1.url = _imgPath + "egg0.png";
        egg2.url = _imgPath + "egg0.png";

        //重置状态
        sugarBowl.transform.localPosition = new Vector3(600f, 80f, 0f);
        egg1.transform.localPosition = new Vector3(600f, 0f, 0f);
        egg2.transform.localPosition = new Vector3(600f, -10f);

        yolk1.transform.localPosition = new Vector3(-44f, -196f, 0f);
        yolk1.gameObject.SetActive(false);
        yolk2.transform.localPosition = new Vector3(-44f, -196f, 0f);
        yolk2.gameObject.SetActive(false);
        handprompt.gameObject.SetActive(false);
        handprompt.localPosition = Vector2.zero;

        spoon.gameObject.SetActive(false);
        spoon.url = _imgPath + "sugar_spoon0.png";
        spoon.transform.localPosition = new Vector2(-130f, 170f);
        spoon.transform.localRotation = new Quaternion(0f, 0f, 0f, 1f);

        sugar.gameObject.SetActive(false);
        sugar.transform.localPosition = new Vector3(47f, -99f, 0f);


        btnNext.gameObject.SetActive(false);
    }

    // 动画播放第一步
    private IEnumerator PlayStep1()
    {
        yield return new WaitForSeconds(0.8f);

        MyUtil.PlayOnceM("Tools slide in and out");
        sugarBowl.transform.DOLocalMoveX(-185.5f, 1.5f);
        egg1.transform.DOLocalMoveX(0, 1.55f);
        // Egg2's tween is the longest at 1.6 s, so its completion marks the end of all three
        // slide-ins.
        Tweener twegg2 = egg2.transform.DOLocalMoveX(86f, 1.6f);
        twegg2.OnComplete(() =>
        {
            // The prompt appears 0.05 s after the slide-in, and stage 1 lets BtnEvent_Sugar
            // respond.
            StartCoroutine(HandPrompt_1(new Vector2(-85f, 25f), 0.05f));
            MakeFoodsMgr.instnce.mStep = 1;
        });
    }

    // 显示手势提示1
    private IEnumerator HandPrompt_1(Vector2 pos, float dalay = 1f, bool show = true)
    {
        yield return new WaitForSeconds(dalay);
        handprompt.gameObject.SetActive(show);
        handprompt.localPosition = pos;
    }

    // 播放糖勺动画
    private void PlaySpoon()
    {
        spoon.gameObject.SetActive(true);
        Tweener twspoon1 = spoon.transform.DOLocalMove(new Vector2(118f, -32f), 1f);
        // The spoon waits 1 s, moves for 1 s, tilts to 25 degrees, then switches to the pouring
        // sprite and drops the sugar.
        twspoon1.SetDelay(1f);
        twspoon1.OnComplete(() =>
        {
            Tweener twspoon2 = spoon.transform.DOLocalRotate(new Vector3(0, 0, 25), 0.5f);
            twspoon2.OnComplete(() =>
            {
                spoon.url = _imgPath + "sugar_spoon1.png";
                SugarDropDown();
            });
        });
    }

    // 倒糖
    private void SugarDropDown()
    {
        MyUtil.PlayOnceM("Pour Cereal");
        sugar.gameObject.SetActive(true);
        Tweener twsugar = sugar.transform.DOLocalMoveY(-296f, 0.8f);
        twsugar.OnComplete(() =>
        {
            MyUtil.PlayOnceM("Good job");
            // After the fall, x is snapped from 47 to 0 and the final y is kept.
            sugar.transform.localPosition = new Vector3(0, -296f, 0);
            sugarBowl.transform.DOLocalMoveX(-500f, 1f);
            Tweener twspoonOut = spoon.transform.DOLocalMoveX(500f, 1f);
            twspoonOut.OnComplete(() =>
            {
                MyUtil.HandPromptClick(handprompt, new Vector2(190, 36));
                // This advance is what lets BtnEvent_Egg's stage check pass.
                MakeFoodsMgr.instnce.NextmStep();
            });
        });
    }

    // 打蛋动画
    private void BeatEggs(Transform egg)
    {
        MyUtil.Log(egg.name + "动画");
        _isBeatEgg = true;
        // Turning off raycasts on this egg stops it from being tapped again. Together with
        // _isBeatEgg, this makes the eggs run one at a time and each only once.
        MyUtil.SetRaycastTarget(egg, false);

        Tweener tweggUp = egg.DOLocalMove(new Vector2(160, -199), 0.85f);
        tweggUp.SetDelay(0.85f);
        tweggUp.OnComplete(() =>
        {
            Tweener tweggBeat = egg.DOLocalMoveX(200, 0.3f);
            tweggBeat.SetDelay(0.25f);
            // Four yoyo loops of 0.3 s after a 0.25 s delay, which is two knocks out to x 200 and
            // back.
            tweggBeat.SetLoops(4, LoopType.Yoyo);
            MyUtil.PlayOnceM("Egg break", 0.5f);
            tweggBeat.OnComplete(() =>
            {
                egg.GetComponent<DynamicAsset>().url = _imgPath + "egg1.png";
                EggDropDown(egg);
            });
        });
    }

    // 鸡蛋碎到碗里
    private void EggDropDown(Transform egg)
    {
        // Only an egg named egg1 uses yolk1; any other name uses yolk2.
        Transform yolk = egg.name == "egg1" ? yolk1.transform : yolk2.transform;
        Tweener tweggDown = egg.DOLocalMove(new Vector3(-56.5f, -135f, 0), 0.85f);
        tweggDown.SetDelay(0.3f);
        tweggDown.OnComplete(() =>
        {
            StartCoroutine(EggOut(egg, yolk));
        });
    }

    // 破蛋
    private IEnumerator EggOut(Transform egg, Transform yolk)
    {
        egg.GetComponent<DynamicAsset>().url = _imgPath + "egg2.png";
        // Each url change is followed by a short wait before SetNativeSize, which sizes the Image
        // to the sprite it holds at that moment.
        yield return new WaitForSeconds(0.1f);
        egg.GetComponent<Image>().SetNativeSize();
        yield return new WaitForSeconds(0.85f);
        egg.GetComponent<DynamicAsset>().url = _imgPath + "egg3.png";
        yield return new WaitForSeconds(0.05f);
        egg.GetComponent<Image>().SetNativeSize();

        yolk.gameObject.SetActive(true);

        // The yolk drops to y -326.8 over 0.8 s and is then snapped to x -63.8.
        Tweener twYolk = yolk.DOLocalMoveY(-326.8f, 0.8f);
        twYolk.OnComplete(() =>
        {
            yolk.transform.localPosition = new Vector3(-63.8f, -326.8f, 0f);
            egg.GetComponent<Image>().DOFade(0, 0.85f);

            // The flag is cleared and the count taken only after the yolk lands. The first landing
            // frees the other egg, and the second advances the stage and shows Next.
            _isBeatEgg = false;
            _beatEggCount++;
            // 打完所有的蛋，进入下一步
            if (_beatEggCount >= 2)
            {
                MyUtil.Log("打蛋完成，准备下一步,撒面粉");
                MyUtil.PlayOnceM("Great");
                MakeFoodsMgr.instnce.NextmStep();
                btnNext.gameObject.SetActive(true);
            }
        });
    }

    #region 按钮事件

    public void BtnEvent_Sugar()
    {
        // Taps count only at stage 1, which is set when the slide-in completes.
        if (MakeFoodsMgr.instnce.mStep == 1)
        {
            MyUtil.Log("点击糖罐");
            MakeFoodsMgr.instnce.NextmStep();
            handprompt.gameObject.SetActive(false);
            sugarBowl.url = _imgPath + "sugar1.png";

            PlaySpoon();
        }
    }

    public void BtnEvent_Egg(Transform egg)
    {
        if (MakeFoodsMgr.instnce.mStep == 3 && !_isBeatEgg)
        {
            MyUtil.Log("点击鸡蛋");
            handprompt.gameObject.SetActive(false);

            BeatEggs(egg);
        }
    }

    public void BtnEvent_NextStep()
    {
        fishIceCream.steps[0].SetActive(false);
        fishIceCream.steps[1].SetActive(true);

        // KillAll(false) stops every running DOTween tween without completing it, so pending
        // OnComplete callbacks from this step do not fire.
        DOTween.KillAll(false);
    }

    #endregion
}
