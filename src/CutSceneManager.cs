/*
 * Two-part intro cutscene. Scene 1 drives the car in from the right, then slides and shakes the
 * table, chairs and menu board into place while narration plays; the skip button appears once the
 * car arrives. Skipping scene 1 snaps everything to its end position, stops audio and starts scene
 * 2 half a second later, where five foods pop in one after another, each firing a particle effect
 * and the last one the full-screen particles. Skipping scene 2 finishes the foods, makes sure the
 * full-screen particles played and loads SelectScene after two seconds; _curScene picks the skip
 * branch.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class CutSceneManager : MonoBehaviour
{

    public GameObject firstScene, secondScene;
    public GameObject btnSkip; //跳过按钮
    public GameObject blackMask;//黑色遮罩

    public Transform car;
    public Transform chair1, chair2;
    public Transform table;
    public Transform board;

    Tweener _twCar, _twChair1, _twChair2, _twTable, _twBoard;

    public Transform[] foods = new Transform[5];
    Tweener[] twFoods = new Tweener[5];
    Particle2DUGUI[] foodParticles = new Particle2DUGUI[5];

    public Transform particleRoot; //粒子的父物体

    /// <summary>
    /// Set when the last food's tween finishes, so a later scene-2 skip does not replay the
    /// full-screen particles.
    /// </summary>
    bool _isPlayFullSceneParticle;//全屏确保只播放一次
    public Particle2DUGUI[] particleFullScreen = new Particle2DUGUI[4]; //全屏确保只播放一次

    int _curScene = 1;//当前场景

    void Awake()
    {
    }
    void Start()
    {
        InitScene();
        PlayScene1();

    }

    //初始化场景
    void InitScene()
    {
        firstScene.SetActive(true);
        secondScene.SetActive(false);

        InitSkip();

        // Offstage start points; the tween targets in PlayScene1 must match the snap positions in
        // BtnEvent_Skip.
        car.localPosition = new Vector2(800, 210);
        table.localPosition = new Vector2(700, -400);
        chair1.localPosition = new Vector2(600, -270);
        chair2.localPosition = new Vector2(600, -357);
        board.localPosition = new Vector2(-500, -288);

        for (int i = 0; i < foods.Length; i++)
        {
            foods[i].localScale = Vector2.zero;
            // Particles are taken from particleRoot by the same index as the foods, so
            // particleRoot needs at least as many children as foods.
            foodParticles[i] = particleRoot.GetChild(i).GetComponent<Particle2DUGUI>();
            foodParticles[i].Stop(false);
        }
        // Clears the skip debounce flag so the first skip press is accepted.
        MyUtil.btnProtect = false;
    }

    //初始化跳过
    void InitSkip()
    {
        // The button stays hidden until the car tween completes, which guarantees the table, chair
        // and board tweens exist before a scene-1 skip kills them.
        MyUtil.Showobject(btnSkip.transform, false);
        _curScene = 1; //默认场景1
        MyUtil.StandbyAnimationScale(btnSkip.transform, new Vector2(0.8f, 0.8f));
    }

    //播放场景1的动画
    void PlayScene1()
    {
        //汽车动画
        _twCar = car.DOLocalMoveX(0, 5f)
            .SetDelay(0.5f).SetEase(Ease.InOutQuad);

        //汽车鸣笛音效
        MyUtil.PlayOnceM("Car horn", 0.5f);

        //汽车颠簸动画
        Tweener twCar = car.DOScaleY(1.02f, 0.45f).SetLoops(-1, LoopType.Yoyo);

        // Everything after the car's arrival is chained here: the car goes from x 800 to 0 after a
        // 0.5 s delay plus 5 s, so it arrives about 5.5 s in.
        _twCar.OnComplete(() =>
        {
            btnSkip.SetActive(true);
            // The bobbing loop is infinite, so it has to be killed explicitly when the car stops.
            twCar.Kill(false);//颠簸停止

            //桌子开始运动
            _twTable = table.DOLocalMoveX(125, 0.8f);
            table.DOShakeScale(0.85f, 0.85f, 6, 50, true);

            //加载音效
            MyUtil.PlayOnceM("loading_1");

            //椅子运动
            _twChair1 = chair1.DOLocalMoveX(224, 0.85f);
            chair1.DOShakeScale(0.9f, 0.8f, 6, 50, true);
            _twChair2 = chair2.DOLocalMoveX(223.8f, 0.85f);
            chair2.DOShakeScale(0.9f, 0.8f, 6, 50, true);
            //椅子运动伴随音效
            MyUtil.PlayOnceM("loading_2", 0.5f);

            //菜单板运动
            _twBoard = board.DOLocalMoveX(-271, 0.6f);
            board.DOShakeScale(0.65f, 0.9f, 7, 60, true);
        });

        //场景1的语音讲解
        PlayScene1Sound();

    }

    //播放场景2的动画
    IEnumerator PlayScene2(float waiteSeconds)
    {
        yield return new WaitForSeconds(waiteSeconds);
        PlayScene2Sound();
        firstScene.SetActive(false);
        secondScene.SetActive(true);
        _curScene = 2; //场景2

        float delay = 1.25f;

        for (int i = 0; i < foods.Length; i++)
        {
            // Staggered pop-in: food i starts at 1.25 × i s and takes 0.8 s, so food 0 finishes at
            // 0.8 s and food 4 at 5.8 s.
            twFoods[i] = foods[i].DOScale(Vector2.one, 0.8f).SetDelay(delay * i);
        }

        PlayParticle();
    }

    //播放粒子
    void PlayParticle()
    {
        // Callbacks are attached only after the tweens exist, which is why PlayParticle runs last;
        // the particle order 3, 4, 1, 2, 0 differs from the food order.
        twFoods[0].OnComplete(() =>
        {
            foodParticles[3].Play();
            MyUtil.PlayOnceM("Magic effect", 0.0f);
            // The skip button returns once the first food appears, and _curScene is already 2, so
            // the next press takes the scene-2 branch.
            btnSkip.SetActive(true);
        });

        twFoods[1].OnComplete(() =>
        {
            foodParticles[4].Play();
            MyUtil.PlayOnceM("Magic effect", 0.0f);
        });

        twFoods[2].OnComplete(() =>
        {
            foodParticles[1].Play();
            MyUtil.PlayOnceM("Magic effect", 0.0f);
        });

        twFoods[3].OnComplete(() =>
        {
            foodParticles[2].Play();
            MyUtil.PlayOnceM("Magic effect", 0.0f);
        });

        twFoods[4].OnComplete(() =>
        {
            foodParticles[0].Play();
            MyUtil.PlayOnceM("Magic effect", 0.0f);
            for (int i = 0; i < particleFullScreen.Length; i++)
            {
                _isPlayFullSceneParticle = true;
                particleFullScreen[i].Play();
            }
        });
    }

    //Scene1语音讲解
    void PlayScene1Sound()
    {
        MyUtil.PlayOnceM("Do you love sweet desserts", 0.1f);
        MyUtil.PlayOnceM("If the answer is YES", 4.25f);
        MyUtil.PlayOnceM("You will have a rare opportunity",8f);
        MyUtil.PlayOnceM("and make various trendy ice cream", 12f);
    }

    //Scene2 语音讲解
    void PlayScene2Sound()
    {
        MyUtil.PlayOnceM("Such as fish ice cream", 0.1f);
        MyUtil.PlayOnceM("peanut butter cup ice cream and classic ice cream", 4.25f);
        MyUtil.PlayOnceM("Come on! Let°Øs get start right now", 8f);
    }


    public void BtnEvent_Skip()
    {
        if (!MyUtil.btnProtect)
        {
            StartCoroutine(MyUtil.SetBtnCanBeClick(0.5f));
            MyUtil.BtnOnclickAudio("SHAKE5015/Sound/OnceM/Click button");
            MyUtil.Showobject(btnSkip.transform, false);
            //执行场景1跳过
            if (_curScene == 1)
            {
                // Kill(false) stops without jumping to the end or firing OnComplete, so the end
                // positions are set by hand below.
                _twCar.Kill(false);
                _twChair1.Kill(false);
                _twChair2.Kill(false);
                _twTable.Kill(false);
                _twBoard.Kill(false);

                car.localPosition = new Vector2(0, 210);
                table.localPosition = new Vector2(125, -400);
                chair1.localPosition = new Vector2(224, -270);
                chair2.localPosition = new Vector2(223.8f, -357);
                board.localPosition = new Vector2(-271, -288);

                MyUtil.Log("跳过了过场动画1");
                AudioManager.Instance.StopAll(false);

                StartCoroutine(PlayScene2(0.5f));
            }
            //执行场景2跳过
            else
            {
                for (int i = 0; i < foods.Length; i++)
                {
                    foods[i].localScale = Vector2.one;
                    // The foods are killed without completing, so their OnComplete particles never
                    // fire; the per-food particles are hidden and the full-screen set plays here
                    // if it has not played yet.
                    foods[i].DOKill(false);
                    foodParticles[i].gameObject.SetActive(false);
                }
                if (!_isPlayFullSceneParticle)
                {
                    for (int i = 0; i < particleFullScreen.Length; i++)
                    {
                        particleFullScreen[i].Play();
                    }
                }
                MyUtil.Log("跳过了过场动画2");
                AudioManager.Instance.StopAll(false);
                // The two-second wait leaves the full-screen particles time to play before the
                // scene changes.
                StartCoroutine(LoadNextScene(2f));
                //加载下一个场景
            }
        }
    }

    //加载下一个场景
    IEnumerator LoadNextScene(float delay)
    {
        yield return new WaitForSeconds(delay);
        MyUtil.selectShowAds = false;
        MyUtil.ChangeScene(transform, "SelectScene",string.Empty,true,false,1.25f);
    }

    void Update()
    {
        //退出黑色遮罩
        MyUtil.ShowModule(SceneManager.GetActiveScene().name, "food1.0_select", false,blackMask);
    }
}
