/*
 * Runs the mixing step of the peanut ice cream flow. A spoon and a mixer slide in, and the player
 * drags one of them into the bowl. Trigger callbacks and a once-per-second check in Update then
 * raise a fill bar in 0.06 steps. Start fetches components, subscribes events and resets the
 * scene, then plays the entry tweens that enable dragging. The _spoonInBowl and _mixerInBowl flags
 * are set by the trigger handlers and read by Update, and they are the shared state that drives
 * progress. At full fill MixOver shuts the tools down and shows the Next button, whose handler
 * swaps to the next step object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PeanutIcecreamStep2 : MonoBehaviour
{
    public PeanutIcecream peanutIceCream;
    public DynamicAsset spoon;
    public DynamicAsset mixer;
    public DynamicAsset milkInBowl;
    public GameObject handPrompt;
    public GameObject beforeMix;
    public GameObject starRoot;
    public GameObject loading;
    public GameObject bowl;
    public UGUISpriteAnimation mixerAnimi;
    public Image imgFill;
    public Particle2DUGUI mixComplete;
    public Button btnNext;
    private UGUIDrag dragMixer0;
    private UGUIDrag dragMixer1;
    private CheckTrigger _spoonCheck;
    private CheckTrigger _mixerCheck;
    private float _fillEndValue;
    /// <summary>
    /// Last sampled spoon position; Update counts spoon progress only when the spoon has moved
    /// since this was stored.
    /// </summary>
    private Vector3 spoonPos;
    private bool _mixerInBowl;
    private bool _spoonInBowl;
    /// <summary>
    /// Seconds accumulated since the last progress tick; Update resets it to 0 once it reaches 1.
    /// </summary>
    private float _fps;
    private float _playAudio;
    /// <summary>
    /// Filled from starRoot's children in InitStep2; LoadingAnimi reveals indexes 0 to 3 as the
    /// fill passes each stage.
    /// </summary>
    private GameObject[] stars = new GameObject[4];
    private float[] loadingData = new float[] { 0.2f, 0.42f, 0.7f, 1f };
    //资源路径
    private string _imgPath1 = "SHAKE5015/MakeFoodsScene/Fish/Step4/";
    private string _imgPath2 = "SHAKE5015/MakeFoodsScene/PeanutIcecream/Step1/";

    private void Start()
    {
        // Order matters: components must be fetched before events are subscribed to them, and the
        // reset must run before Enter starts the slide-in tweens.
        InitComponent();
        AddEvent();
        InitStep2();
        Enter();
    }

    private void InitComponent()
    {
        dragMixer0 = spoon.GetComponent<UGUIDrag>();
        dragMixer1 = mixer.GetComponent<UGUIDrag>();
        _spoonCheck = spoon.GetComponent<CheckTrigger>();
        _mixerCheck = mixer.GetComponent<CheckTrigger>();
    }

    private void AddEvent()
    {
        dragMixer0.OnBeginDragAction += OnSpoonBeginDrag;
        dragMixer1.OnBeginDragAction += OnMixerBeginDrag;
        _spoonCheck.OnTriggerEnterAction += SpoonEnterTrigger;
        _spoonCheck.OnTriggerStayAction += SpoonStayTrigger;
        _spoonCheck.OnTriggerExitAction += SpoonExitTrigger;
        _mixerCheck.OnTriggerStayAction += MixerStayTrigger;
        _mixerCheck.OnTriggerExitAction += MixerExitTrigger;
    }

    private void InitStep2()
    {
        // Resets the step counters; the begin-drag handlers react only once mStep equals 1.
        MakeFoodsMgr.instnce.bStep = 1;
        MakeFoodsMgr.instnce.mStep = 0;
        beforeMix.SetActive(true);
        spoon.transform.localPosition = new Vector3(800,115 ,0);
        spoon.url = _imgPath1 + "agitator0.png";
        mixer.url = _imgPath1 + "mixer0.png";
        // Dragging stays off until the entry tweens finish in Enter.
        spoon.GetComponent<UGUIDrag>().enabled = false;
        mixer.GetComponent<UGUIDrag>().enabled = false;
        loading.SetActive(false);
        imgFill.fillAmount = 0;

        for (var i = 0; i < starRoot.transform.childCount; i++)
        {
            stars[i] = starRoot.transform.GetChild(i).gameObject;
            // Stars start flattened on Y so StarAinmi can grow them to full height.
            stars[i].transform.localScale = new Vector3(1, 0, 1);
        }
    }

    private void Enter()
    {
        MyUtil.PlayOnceM("Tools slide in and out");
        MyUtil.PlayOnceM("Try automatic food mixer to mix your food even quicker");
        // The mixer slides in first, and the spoon follows only when it finishes. Dragging is
        // enabled and the manager advanced in the innermost callback, so neither tool can be
        // grabbed while it is still sliding.
        mixer.transform.DOLocalMoveX(-180, 0.85f).OnComplete(() =>
        {
            spoon.transform.DOLocalMoveX(170, 0.85f).OnComplete(() =>
            {
                HandPromptRoate(true);
                spoon.GetComponent<UGUIDrag>().enabled = true;
                mixer.GetComponent<UGUIDrag>().enabled = true;
                MakeFoodsMgr.instnce.NextmStep();
            });
        });
    }

    private void HandPromptRoate(bool show)
    {
        // Scale is reset on every call; while shown, the child swings to -100 degrees and back
        // without end after a half-second delay.
        handPrompt.transform.localScale = new Vector2(0.5f,0.5f);
        handPrompt.SetActive(show);
        var tween = handPrompt.transform.GetChild(0).DOLocalRotate(new Vector3(0, 0, -100), 1.2f).SetDelay(.5f).SetLoops(-1, LoopType.Yoyo);
        if (show)
        {
            tween.Play();
        }
        else
        {
            handPrompt.transform.GetChild(0).DOKill(); // 连同在转的引导动画一起停掉
        }
    }

    private void StarAinmi(GameObject star)
    {
        MyUtil.PlayOnceM("Magic effect");
        // The star first grows to full height, then plays its child particle and bobs to y -9 and
        // back twice (four yoyo loops).
        star.transform.DOScaleY(1, 0.35f).OnComplete(() =>
        {
            star.transform.GetChild(0).GetComponent<Particle2DUGUI>().Play();
            star.transform.DOLocalMoveY(-9, 0.25f).SetLoops(4, LoopType.Yoyo);
        });
    }

    private void SpoonEnterTrigger(Collider2D coll)
    {
        if (coll.transform.CompareTag("line"))
        {
            // Entering the line counts as one progress step by itself. It also records the spoon
            // position so Update can detect later movement.
            LoadingAnimi();
            spoonPos = spoon.transform.localPosition;
        }
    }

    private void SpoonStayTrigger(Collider2D coll)
    {
        if (coll.transform.CompareTag("line"))
        {
            spoon.url = _imgPath1 + "agitator1.png";
            _spoonInBowl = true;
        }
    }

    private void SpoonExitTrigger(Collider2D coll)
    {
        if (coll.transform.CompareTag("line"))
        {
            spoon.url = _imgPath1 + "agitator0.png";
            _spoonInBowl = false;
            MyUtil.StopOnceM("Liquid mixing");
        }
    }

    private void MixerStayTrigger(Collider2D coll)
    {
        if (coll.transform.CompareTag("food"))
        {
            _mixerInBowl = true;
            mixer.url = _imgPath1 + "mixer1.png";
        }
    }

    private void MixerExitTrigger(Collider2D coll)
    {
        if (coll.transform.CompareTag("food"))
        {
            _mixerInBowl = false;
            mixer.url = _imgPath1 + "mixer0.png";
            MyUtil.StopOnceM("Liquid mixing");
            mixerAnimi.Stop();
        }
    }

    /// <summary>
    /// Each call adds 0.06 to the fill and wobbles the milk. The stage values 0.24, 0.48 and 0.84
    /// equal the 4th, 8th and 14th increments. The 17th would reach 1.02, which the Image clamps to
    /// 1, and that finishes the mix.
    /// </summary>
    private void LoadingAnimi(int loopTimes = 4)
    {
        StartCoroutine(MyUtil.PlayOnceMProtect("Liquid mixing", 4f));
        loading.SetActive(true);
        imgFill.fillAmount += 0.06f;
        // The pre-mix graphic is hidden on the first progress step and stays hidden.
        beforeMix.SetActive(false);
        milkInBowl.transform.DOLocalMoveY(18, 0.85f).SetLoops(loopTimes, LoopType.Yoyo);
        milkInBowl.transform.DOScale(0.95f, 0.25f).SetLoops(loopTimes, LoopType.Yoyo);

        if (imgFill.fillAmount == 0.24f)
        {
            milkInBowl.url = _imgPath1 + "batter1_1.png";
            StarAinmi(stars[0]);
        }
        else if (imgFill.fillAmount == 0.48f)
        {
            milkInBowl.url = _imgPath1 + "batter1_2.png";
            StarAinmi(stars[1]);
        }
        else if (imgFill.fillAmount == 0.84f)
        {
            milkInBowl.url = _imgPath1 + "batter1_3.png";
            StarAinmi(stars[2]);
        }
        else if (imgFill.fillAmount >= 1f)
        {
            StarAinmi(stars[3]);
            StartCoroutine(MixOver());
        }
    }

    private System.Collections.IEnumerator MixOver()
    {
        yield return new WaitForEndOfFrame();
        spoon.url = _imgPath1 + "agitator0.png";
        mixer.url = _imgPath1 + "mixer0.png";
        // Stops the wobble tweens so the milk stops moving.
        milkInBowl.transform.DOKill();
        // Clearing both flags and disabling the colliders and drags keeps Update and the trigger
        // handlers from calling LoadingAnimi again after completion.
        _mixerInBowl = false;
        _spoonInBowl = false;
        mixer.GetComponent<BoxCollider2D>().enabled = false;
        spoon.GetComponent<BoxCollider2D>().enabled = false;
        dragMixer0.enabled = false;
        dragMixer1.enabled = false;
        MyUtil.PlayMoveX(spoon.transform, 800, 1.25f);
        MyUtil.PlayMoveX(mixer.transform, -800, 1.25f);
        // The loading bar is hidden and Next is shown half a second after the tools start sliding
        // away.
        yield return new WaitForSeconds(0.5f);
        MyUtil.Showobject(loading.transform, false);
        MyUtil.Showobject(btnNext.transform, true);
    }

    private void Update()
    {
        // Progress is sampled once per accumulated second rather than every frame, so a mixer held
        // in the bowl adds 0.06 per second.
        _fps += Time.deltaTime;
        _playAudio += Time.time;

        if (_fps >= 1)
        {
            _fps = 0;
            if (_mixerInBowl)
            {
                LoadingAnimi();
                mixerAnimi.Play();
            }
            if (_spoonInBowl)
            {
                // The spoon counts only when it has moved since the last tick, so holding it still
                // in the bowl adds nothing. Each counted tick restores the milk to (0, 13) and
                // scale 1 when its wobble ends.
                if (spoonPos != spoon.transform.localPosition)
                {
                    spoonPos = spoon.transform.localPosition;
                    LoadingAnimi();
                    milkInBowl.transform.DOLocalMoveY(18, 0.85f).SetLoops(4, LoopType.Yoyo).OnComplete(() =>
                    {
                        milkInBowl.transform.localPosition = new Vector2(0f, 13f);
                    });
                    milkInBowl.transform.DOScale(0.95f, 0.25f).SetLoops(4, LoopType.Yoyo).OnComplete(() =>
                    {
                        milkInBowl.transform.localScale = Vector2.one;
                    });
                }
            }
        }
    }

    public void BtnEvent_Next()
    {
        // Swaps step object 1 for step object 2 in the parent's list. It then kills every running
        // tween without completing it, so endless loops such as the hand prompt do not carry into
        // the next step.
        MyUtil.Showobject(peanutIceCream.steps[1].transform, false);
        MyUtil.Showobject(peanutIceCream.steps[2].transform, true);
        DOTween.KillAll(false);
    }

    private void OnSpoonBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        // Choosing the spoon slides the mixer off to x -800 and hides the hand prompt.
        if (MakeFoodsMgr.instnce.mStep == 1)
        {
            MyUtil.PlayOnceM("Hit");
            MyUtil.PlayOnceM("Great choice", 0.5f);
            MyUtil.Log("用的勺子");
            spoon.transform.DOLocalRotate(Vector3.zero, 0.25f);
            mixer.transform.DOLocalMoveX(-800, 1.25f);
            HandPromptRoate(false);
        }
    }

    private void OnSpoonEndDrag(UGUIDrag drag, PointerEventData eventData)
    {
        spoon.transform.DOLocalRotate(new Vector3(0, 0, -60), 0.25f);
    }

    private void OnMixerBeginDrag(UGUIDrag drag, PointerEventData eventData)
    {
        // Mirrors the spoon choice: here the spoon slides off to x 800.
        if (MakeFoodsMgr.instnce.mStep == 1)
        {
            MyUtil.PlayOnceM("Hit");
            MyUtil.PlayOnceM("Great choice", 0.5f);
            MyUtil.Log("用的搅拌机");
            mixer.transform.DOLocalRotate(Vector3.zero, 0.25f);
            spoon.transform.DOLocalMoveX(800, 1.25f);
            HandPromptRoate(false);
        }
    }

    private void OnMixerEndDrag(UGUIDrag drag, PointerEventData eventData)
    {
        mixer.transform.DOLocalRotate(new Vector3(0, -35.68f, 0), 0.25f);
    }

    enum MixType
    {
        type_Spoon,
        type_Mixer
    }
}
